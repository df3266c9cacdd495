/*
 * Links an SSM object into the SSM group through the EldetoSSMGroupContainsSSM relationship, whose
 * class is resolved once and cached. The first object of Eldeto.Server.SSMGroup, queried with
 * empty criteria, becomes the source. The result is returned uncommitted.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSSMGroupContainsSSM
    {
        private static ManagementPackRelationship _relationshipClass;
        public static ManagementPackRelationship RelationshipClass
        {
            get
            {
                if (_relationshipClass == null)
                {
                    _relationshipClass = OMCF.GetManagementPackRelationship("EldetoSSMGroupContainsSSM");
                }
                return _relationshipClass;
            }
        }

        public static CreatableEnterpriseManagementRelationshipObject CreateRelation(EnterpriseManagementObject ManagementObject)
        {
            CreatableEnterpriseManagementRelationshipObject myrelationship = new CreatableEnterpriseManagementRelationshipObject(OMCF.connector.ManagementGroup, RelationshipClass);
            // At least one SSM group object must already exist for GetData(0) to return a source.
            var source = OMCF.GetManagementObjects("Eldeto.Server.SSMGroup", "");
            myrelationship.SetSource(source.GetData(0));
            myrelationship.SetTarget(ManagementObject);
            return myrelationship;
        }

    }
}
