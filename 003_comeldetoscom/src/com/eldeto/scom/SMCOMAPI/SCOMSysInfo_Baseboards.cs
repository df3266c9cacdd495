/*
 * Keeps one baseboard record for each computer principal name, SSM IP and host OID. CreateObject
 * escapes those keys into a criteria string and queries instances of Class. A hit is refreshed and
 * committed through UpdateObject and then returned. A miss yields a new, uncommitted object
 * carrying the five board fields plus the key, service and display values. Exceptions in either
 * method are logged at Error level and swallowed, and CreateObject then returns null.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_Baseboards
    {
        /// <summary>
        /// Filled lazily by Class and shared by every call; nothing resets it.
        /// </summary>
        private static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass _class;
        public static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass Class
        {
            get
            {
                // Loaded only while still null, so a lookup that returned null is retried on the
                // next access.
                if (_class == null)
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Baseboards");
                return _class;
            }
        }

        /// <summary>
        /// Quote doubling for criteria literals: a'b is written as a''b, which keeps the quote
        /// inside the literal instead of ending it. A null value stays null and adds nothing when
        /// concatenated.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, SysInfo_BaseboardsItem item)
        {
            try
            {
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' " +
                    "And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' " +
                    "And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "'";

                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);
                // Only the first match is used; any other objects matching the same keys are not
                // updated.
                if (objs.Count > 0)
                {
                    EnterpriseManagementObject oMO = objs.GetData(0);
                    UpdateObject(oMO, item);
                    return oMO;
                }
                else
                {
                    // Nothing in this method commits the new object, so it is not stored until the
                    // caller does so.
                    var emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                    emo[Class, "boardProduct"].Value = item.boardProduct.Truncate(255);
                    emo[Class, "boardManufacturer"].Value = item.boardManufacturer.Truncate(255);
                    emo[Class, "boardSerialNumber"].Value = item.boardSerialNumber.Truncate(255);
                    emo[Class, "boardAssetTag"].Value = item.boardAssetTag.Truncate(255);
                    emo[Class, "boardVersion"].Value = item.boardVersion.Truncate(255);

                    // The key values mirror the criteria above, and the service and display names
                    // are fixed strings; with them set, a stored object is found by the same query
                    // next time.
                    emo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                    emo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                    emo[TELRAVOService.Class, "ServiceName"].Value = ("Eldeto.SSM.Connector").Truncate(255);
                    emo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                    emo[SCOMSysEntity.Class, "DisplayName"].Value = ("Baseboard").Truncate(255);

                    return emo;
                }
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and null is returned instead of an object.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }


        /// <summary>
        /// Replaces every board field with the item's values and commits at once, whether it is
        /// called from CreateObject or directly.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_BaseboardsItem item)
        {
            try
            {
                ManagementObject[Class, "boardProduct"].Value = item.boardProduct.Truncate(255);
                ManagementObject[Class, "boardManufacturer"].Value = item.boardManufacturer.Truncate(255);
                ManagementObject[Class, "boardSerialNumber"].Value = item.boardSerialNumber.Truncate(255);
                ManagementObject[Class, "boardAssetTag"].Value = item.boardAssetTag.Truncate(255);
                ManagementObject[Class, "boardVersion"].Value = item.boardVersion.Truncate(255);
                
                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                // Failures are logged and not rethrown, so CreateObject still returns the matched
                // object after a failed update.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }

        }
    }
}
