/*
 * Caches the Microsoft.Windows.Computer management pack class. The other types use it to set and
 * query PrincipalName, the hosting computer's name, on the objects they create.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMWinComp
    {
        private static ManagementPackClass _class;
        /// <summary>
        /// Resolved on first read and reused afterwards.
        /// </summary>
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Microsoft.Windows.Computer");
                }
                return _class;
            }
        }

    }
}
