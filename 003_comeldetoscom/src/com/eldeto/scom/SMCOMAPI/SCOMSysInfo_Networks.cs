/*
 * Keeps network records keyed by computer principal name, SSM IP, host OID and MAC address, so one
 * host can own several of them, one per netMACAddress. CreateObject escapes all four keys into a
 * criteria string and queries instances of Class. A match is refreshed and committed through
 * UpdateObject. Otherwise a new uncommitted object is filled with the network fields and key
 * values. Errors are caught and logged in both methods; CreateObject then returns null.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_Networks
    {
        /// <summary>
        /// Lazily cached class definition; it remains null until Class is first read.
        /// </summary>
        private static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass _class;
        public static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass Class
        {
            get
            {
                // The lookup is done once and then reused; a null result leaves the field empty,
                // so the lookup is tried again later.
                if (_class == null)
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Networks");
                return _class;
            }
        }

        /// <summary>
        /// Makes a value safe inside a quoted criteria literal by doubling quotes: a'b becomes
        /// a''b. Null passes through and concatenates as nothing.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, SysInfo_NetworksItem item)
        {
            try
            {
                // The MAC address is a fourth key, so each adapter of a host gets its own record;
                // a null MAC is compared against the empty literal ''.
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' " + 
                    "And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' " + 
                    "And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "' " +
                    "And [Eldeto.Server.SSM.SystemInfo.Networks].[netMACAddress]='" + EscapeCriteria(item.netMACAddress) + "'";

                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);
                // Only the first matching object is updated; further matches are ignored.
                if (objs.Count > 0)
                {
                    EnterpriseManagementObject oMO = objs.GetData(0);
                    UpdateObject(oMO, item);
                    return oMO;
                }
                else
                {
                    // The object is only built in memory here; it is not stored until the caller
                    // commits or submits it.
                    var emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                    emo[Class, "netIPv4Address"].Value = item.netIPv4Address.Truncate(255);
                    emo[Class, "netIPv6Address"].Value = item.netIPv6Address.Truncate(255);
                    // netMACAddress is written only on creation, because it is part of the lookup
                    // key.
                    emo[Class, "netMACAddress"].Value = item.netMACAddress.Truncate(255);
                    emo[Class, "netMACAddress2"].Value = item.netMACAddress2.Truncate(255);
                    emo[Class, "netMACAddress3"].Value = item.netMACAddress3.Truncate(255);
                    emo[Class, "netMACAddress4"].Value = item.netMACAddress4.Truncate(255);
                    emo[Class, "netSubnetMask"].Value = item.netSubnetMask.Truncate(255);
                    emo[Class, "netDescription"].Value = item.netDescription.Truncate(255);

                    // These values match the criteria filters, so a stored object is found again
                    // by the same four keys.
                    emo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                    emo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                    emo[TELRAVOService.Class, "ServiceName"].Value = ("Eldeto.SSM.Connector").Truncate(255);
                    emo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                    emo[SCOMSysEntity.Class, "DisplayName"].Value = ("Network").Truncate(255);

                    return emo;
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged with its stack trace and message, and null is returned
                // in place of an object.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }

        /// <summary>
        /// Overwrites every network field except netMACAddress and commits. When called from
        /// CreateObject, the matched object already has that MAC from the criteria, so leaving it
        /// untouched keeps the key stable.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_NetworksItem item)
        {
            try
            {
                ManagementObject[Class, "netIPv4Address"].Value = item.netIPv4Address.Truncate(255);
                ManagementObject[Class, "netIPv6Address"].Value = item.netIPv6Address.Truncate(255);
                ManagementObject[Class, "netMACAddress2"].Value = item.netMACAddress2.Truncate(255);
                ManagementObject[Class, "netMACAddress3"].Value = item.netMACAddress3.Truncate(255);
                ManagementObject[Class, "netMACAddress4"].Value = item.netMACAddress4.Truncate(255);
                ManagementObject[Class, "netSubnetMask"].Value = item.netSubnetMask.Truncate(255);
                ManagementObject[Class, "netDescription"].Value = item.netDescription.Truncate(255);

                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so CreateObject returns the matched object
                // even if this update or its commit failed.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }

        }

    }
}
