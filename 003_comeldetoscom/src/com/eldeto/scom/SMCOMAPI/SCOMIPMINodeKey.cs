/*
 * Keeps a SCOM instance of Eldeto.Server.IPMI.Nodekey for each BMC IP and key name. CreateObject
 * searches on both values and, on a match, has UpdateObject refresh and commit the status.
 * Otherwise it returns a new, uncommitted object carrying the key's status and name, the linked
 * device, service and computer properties, and the display name "Product Key".
 */
using System;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Common;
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
                // Cached after the first non-null lookup, as in the FRU class.
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.Nodekey");
                }
                return _class;
            }
        }

        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, SOLNETORClass.NodekeyItem item)
        {
            try
            {
                // Both values are quote-escaped; the IP and KeyName together decide which existing
                // instance is reused.
                string WhereQuery = @"[Eldeto.Server.IPMI.Device].[IP]='" + EscapeCriteriaValue(bmcIP) + @"' And [Eldeto.Server.IPMI.Nodekey].[KeyName]='" + EscapeCriteriaValue(item.KeyName) + @"'";

                IObjectReader<EnterpriseManagementObject> reader = OMCF.GetManagementObjects(Class, WhereQuery);
                EnterpriseManagementObject mo;
                if (reader.Count > 0)
                {
                    mo = reader.GetData(0);
                    UpdateObject(mo, item);
                    return mo;
                }

                // Returned without Commit; null is returned instead if any step throws.
                CreatableEnterpriseManagementObject emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                emo[Class, "NodekeyStatus"].Value = StringExt.Truncate(item.NodekeyStatus, 255);
                emo[Class, "KeyName"].Value = StringExt.Truncate(item.KeyName, 255);
                emo[SCOMIPMIDevice.Class, "IP"].Value = StringExt.Truncate(bmcIP, 255);
                emo[TELRAVOService.Class, "ServiceName"].Value = StringExt.Truncate("Eldeto.IPMI.Connector", 255);
                emo[SCOMWinComp.Class, "PrincipalName"].Value = StringExt.Truncate(dmsName, 255);
                emo[SCOMSysEntity.Class, "DisplayName"].Value = StringExt.Truncate("Product Key", 255);
                return emo;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Only the status changes, since the IP and KeyName are the values the instance was found
        /// by; failures are logged under "smcomapi" and not rethrown.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SOLNETORClass.NodekeyItem item)
        {

            try
            {
                ManagementObject[Class, "NodekeyStatus"].Value = StringExt.Truncate(item.NodekeyStatus, 255);
                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
            }
        }
    }
}
