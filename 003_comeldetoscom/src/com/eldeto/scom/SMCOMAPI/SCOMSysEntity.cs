using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysEntity
    {
        private static ManagementPackClass _class;
        /// <summary>
        /// Resolved on first read and reused afterwards: System.Entity, the base class that owns
        /// DisplayName.
        /// </summary>
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("System.Entity");
                }
                return _class;
            }
        }
    }
}
