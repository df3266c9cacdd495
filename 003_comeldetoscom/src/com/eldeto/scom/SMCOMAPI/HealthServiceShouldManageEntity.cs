/*
 * Builds a HealthServiceShouldManageEntity relationship from the health service on the local
 * computer to a given object. The relationship class is looked up once and cached. CreateRelation
 * finds the health service whose hosting computer's PrincipalName equals the local DNS host name
 * and sets it as source. The relationship is returned uncommitted, so the caller decides when to
 * save it.
 */
using com.Eldeto.Log;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using System.Net;

namespace com.eldeto.scom.SMCOMAPI
{
    public class HealthServiceShouldManageEntity
    {
        private static ManagementPackRelationship _relationshipClass;
        public static ManagementPackRelationship RelationshipClass
        {
            get
            {
                // A null lookup result leaves the cache empty, so the next read looks it up again.
                if (_relationshipClass == null)
                {
                    _relationshipClass = OMCF.GetManagementPackRelationship("Microsoft.SystemCenter.HealthServiceShouldManageEntity");
                }
                return _relationshipClass;
            }
        }

        public static CreatableEnterpriseManagementRelationshipObject CreateRelation(EnterpriseManagementObject ManagementObject)
        {
            CreatableEnterpriseManagementRelationshipObject myrelationship = new CreatableEnterpriseManagementRelationshipObject(OMCF.connector.ManagementGroup, RelationshipClass);
            var MicrosoftSystemCenterHealthService = OMCF.GetManagementPackClass("Microsoft.SystemCenter.HealthService");
            string hostName = Dns.GetHostEntry("LocalHost").HostName;
            string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + hostName + "'";
            var objs = OMCF.GetManagementObjects(MicrosoftSystemCenterHealthService, criteria);
            // When no health service matches, source and target stay unset and the bare
            // relationship is still returned.
            if (objs.Count > 0)
            {
                myrelationship.SetSource(objs.GetData(0));
                myrelationship.SetTarget(ManagementObject);
            }
            return myrelationship;
        }
    }
}
