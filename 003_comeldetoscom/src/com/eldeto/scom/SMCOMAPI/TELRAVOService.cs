/*
 * Caches the Eldeto.Server.TELRAVOServiceSoftware management pack class, resolved on first read.
 * The other types use it to set and query the ServiceName property.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class TELRAVOService
    {
        private static ManagementPackClass _class;
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.TELRAVOServiceSoftware");
                }
                return _class;
            }
        }
    }
}
