/*
 * Keeps one BIOS record for each combination of computer principal name, SSM IP and host OID.
 * CreateObject escapes those three keys into a criteria string and queries instances of the lazily
 * loaded Class. If a match exists, UpdateObject refreshes it and commits it, and the match is
 * returned. Otherwise a new in-memory object is filled with the six BIOS fields plus the key and
 * display values. Both methods catch every exception and log it under the smcomapi source:
 * CreateObject then returns null, while UpdateObject just returns, so a failed update still lets
 * CreateObject return the object it found.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_BIOS
    {
        /// <summary>
        /// Cached class definition; it stays null until Class is first read.
        /// </summary>
        private static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass _class;
        public static Microsoft.EnterpriseManagement.Configuration.ManagementPackClass Class
        {
            get
            {
                // The lookup runs on first access and its result is reused for the life of the
                // process; if the lookup yields null, the next access tries again.
                if (_class == null)
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.BIOS");
                return _class;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside the quoted literals of the criteria,
        /// e.g. a'b becomes a''b. Null stays null, and C# concatenation turns null into nothing, so
        /// a null key is compared against the empty literal ''.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, SysInfo_BIOSItem item)
        {
            try
            {
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' " +
                    "And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' " +
                    "And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "'";

                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);
                // Only the first returned object is refreshed; any further objects matching the
                // same three keys are left as they are.
                if (objs.Count > 0)
                {
                    EnterpriseManagementObject oMO = objs.GetData(0);
                    UpdateObject(oMO, item);
                    return oMO;
                }
                else
                {
                    // The new object is not committed here; it exists only in memory until the
                    // caller commits or submits it.
                    var emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                    emo[Class, "biosManufacturer"].Value = item.biosManufacturer.Truncate(255);
                    emo[Class, "biosVersion"].Value = item.biosVersion.Truncate(255);
                    emo[Class, "biosReleaseDate"].Value = item.biosReleaseDate.Truncate(255);
                    emo[Class, "biosSMBIOSMajorVersion"].Value = item.biosSMBIOSMajorVersion.Truncate(255);
                    emo[Class, "biosSMBIOSMinorVersion"].Value = item.biosSMBIOSMinorVersion.Truncate(255);
                    emo[Class, "biosSMBIOSPresent"].Value = item.biosSMBIOSPresent.Truncate(255);

                    // These are the same values the criteria filter on, so once this object is
                    // stored, a later call with the same keys finds it instead of building
                    // another.
                    emo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                    emo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                    emo[TELRAVOService.Class, "ServiceName"].Value = ("Eldeto.SSM.Connector").Truncate(255);
                    emo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                    emo[SCOMSysEntity.Class, "DisplayName"].Value = ("BIOS").Truncate(255);

                    return emo;
                }
            }
            catch (Exception ex)
            {
                // Logs the stack trace and message at Error level; the caller only sees a null
                // result.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }
       

        /// <summary>
        /// Overwrites all six BIOS properties and commits straight away; key and display properties
        /// are not touched.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_BIOSItem item)
        {
            try
            {
                ManagementObject[Class, "biosManufacturer"].Value = item.biosManufacturer.Truncate(255);
                ManagementObject[Class, "biosVersion"].Value = item.biosVersion.Truncate(255);
                ManagementObject[Class, "biosReleaseDate"].Value = item.biosReleaseDate.Truncate(255);
                ManagementObject[Class, "biosSMBIOSMajorVersion"].Value = item.biosSMBIOSMajorVersion.Truncate(255);
                ManagementObject[Class, "biosSMBIOSMinorVersion"].Value = item.biosSMBIOSMinorVersion.Truncate(255);
                ManagementObject[Class, "biosSMBIOSPresent"].Value = item.biosSMBIOSPresent.Truncate(255);
                    
                // Commit sends the changed values to the management group; if it throws, the catch
                // below logs the error and does not rethrow it.
                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
            }

        }
    }
}
