/*
 * Creates or refreshes the Operations Manager object for one product key of a device. Objects are
 * matched on both the BMC IP and the key name, so one device can hold several keys. A match gets
 * its status updated and committed and is returned; otherwise a new object is filled, with each
 * field cut to 255 characters, and returned uncommitted. Exceptions are logged and lead to null or
 * no change.
 */
using System;
using com.Eldeto.SMIP;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement;
using com.Eldeto.Log;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMINodekey
    {

        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.Nodekey");
                }
                return _class;
            }
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, NodekeyItem item)
        {
            try
            {
                // Both values have single quotes doubled and null treated as empty, so a name such
                // as it's is searched as 'it''s'.
                string searchCriteria = "[Eldeto.Server.IPMI.Device].[IP]='" + (bmcIP ?? "").Replace("'", "''") + "' And [Eldeto.Server.IPMI.Nodekey].[KeyName]='" + (item.KeyName ?? "").Replace("'", "''") + "'";
                IObjectReader<EnterpriseManagementObject> scomNodekeys = OMCF.GetManagementObjects(Class, searchCriteria);
                if (scomNodekeys.Count > 0)
                {
                    EnterpriseManagementObject mo = scomNodekeys.GetData(0);
                    UpdateObject(mo, item);
                    return mo;
                }
                // Built but not committed here; the caller commits it.
                CreatableEnterpriseManagementObject obj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                obj[Class, "NodekeyStatus"].Value = StringExt.Truncate(item.NodekeyStatus, 255);
                obj[Class, "KeyName"].Value = StringExt.Truncate(item.KeyName, 255);

                obj[SCOMIPMIDevice.Class, "IP"].Value = StringExt.Truncate(bmcIP, 255);
                obj[TELRAVOService.Class, "ServiceName"].Value = StringExt.Truncate("Eldeto.IPMI.Connector", 255);
                obj[SCOMWinComp.Class, "PrincipalName"].Value = StringExt.Truncate(dmsName, 255);
                // Every key object gets the same fixed display name, and the key name tells them
                // apart.
                obj[SCOMSysEntity.Class, "DisplayName"].Value = StringExt.Truncate("Product Key", 255);

                return obj;
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }

        }

        /// <summary>
        /// Only NodekeyStatus changes, since the key name and IP are what the search matched on.
        /// The commit happens here.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, NodekeyItem item)
        {
            try
            {
                ManagementObject[Class, "NodekeyStatus"].Value = StringExt.Truncate(item.NodekeyStatus, 255);
                ManagementObject.Commit();
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
