/*
 * Keeps one BMC record for each computer principal name, SSM IP and host OID. CreateObject builds
 * an escaped criteria string from those keys and queries instances of Class. The first match is
 * refreshed with the item's seven BMC fields and committed through UpdateObject. With no match, a
 * new object is filled with those fields and the key values, then returned uncommitted. Every
 * exception is caught and logged at Error level; CreateObject reports failure by returning null.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_IPMI
    {
        /// <summary>
        /// Class definition cached after the first successful lookup and shared by all calls.
        /// </summary>
        private static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass _class;
        public static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass Class
        {
            get
            {
                // A null result is not cached as found, so the lookup repeats until it returns a
                // class.
                if (_class == null)
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.IPMI");
                return _class;
            }
        }

        /// <summary>
        /// Each single quote becomes two so the value cannot end its quoted literal early, e.g. a'b
        /// becomes a''b; null is returned unchanged and contributes nothing to the string.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, SysInfo_IPMIItem item)
        {
            try
            {
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' " +
                    "And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' " +
                    "And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "'";

                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);
                // When several objects match, only the one at index 0 is updated and returned.
                if (objs.Count > 0)
                {
                    EnterpriseManagementObject oMO = objs.GetData(0);
                    UpdateObject(oMO, item);
                    return oMO;
                }
                else
                {
                    // The created object stays in memory only; committing or submitting it is left
                    // to the caller.
                    var emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                    emo[Class, "bmcIPAddress"].Value = item.bmcIPAddress.Truncate(255);
                    emo[Class, "bmcMACAddress"].Value = item.bmcMACAddress.Truncate(255);
                    emo[Class, "bmcIPMIRevision"].Value = item.bmcIPMIRevision.Truncate(255);
                    emo[Class, "bmcType"].Value = item.bmcType.Truncate(255);
                    emo[Class, "bmcFWRevision"].Value = item.bmcFWRevision.Truncate(255);
                    emo[Class, "bmcNMRevision"].Value = item.bmcNMRevision.Truncate(255);
                    emo[Class, "bmcMEFWVersion"].Value = item.bmcMEFWVersion.Truncate(255);

                    // These fields repeat the lookup keys and add the fixed service name and
                    // display name, so a stored object matches the criteria on the next call.
                    emo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                    emo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                    emo[TELRAVOService.Class, "ServiceName"].Value = ("Eldeto.SSM.Connector").Truncate(255);
                    emo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                    emo[SCOMSysEntity.Class, "DisplayName"].Value = ("BMC").Truncate(255);

                    return emo;
                }
            }
            catch (Exception ex)
            {
                // The exception is logged with its stack trace and message at Error level and not
                // rethrown; callers get null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }


        /// <summary>
        /// Writes all seven BMC properties and commits immediately; key and display properties keep
        /// their existing values.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_IPMIItem item)
        {
            try
            {
                ManagementObject[Class, "bmcIPAddress"].Value = item.bmcIPAddress.Truncate(255);
                ManagementObject[Class, "bmcMACAddress"].Value = item.bmcMACAddress.Truncate(255);
                ManagementObject[Class, "bmcIPMIRevision"].Value = item.bmcIPMIRevision.Truncate(255);
                ManagementObject[Class, "bmcType"].Value = item.bmcType.Truncate(255);
                ManagementObject[Class, "bmcFWRevision"].Value = item.bmcFWRevision.Truncate(255);
                ManagementObject[Class, "bmcNMRevision"].Value = item.bmcNMRevision.Truncate(255);
                ManagementObject[Class, "bmcMEFWVersion"].Value = item.bmcMEFWVersion.Truncate(255);
            
                // Commit persists the changes; an exception here is logged below, so the caller is
                // not told that the update failed.
                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
