/*
 * Maintains one operating-system monitoring object per host, identified by computer principal
 * name, SSM IP and host OID only. CreateObject looks that object up; if found it is refreshed with
 * the four OS properties via UpdateObject, otherwise a new object is built from the item. The
 * class is resolved once and cached in a static field. Errors in either method are logged and
 * swallowed.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using com.eldeto.scom.SOLNETORClass;
using System;
namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_OS
    {
        /// <summary>
        /// Null until Class is first read, then reused.
        /// </summary>
        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.OS");
                }
                return _class;
            }
        }

        /// <summary>
        /// Doubles single quotes, e.g. a'b becomes a''b, so values fit inside the quoted criteria
        /// literals.
        /// </summary>
        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, String ssmIP, String hostOID, SysInfo_OSItem item)
        {
            try
            {

                // No OS property is part of the key, so the first match is reused and a later OS
                // item for the same host refreshes that object instead of adding another.
                String criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteriaValue(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteriaValue(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteriaValue(hostOID) + "'";
                IObjectReader<EnterpriseManagementObject> objReader = OMCF.GetManagementObjects(Class, criteria);

                if (objReader.Count > 0)
                {
                    EnterpriseManagementObject obj = objReader.GetData(0);
                    UpdateObject(obj, item);
                    // Returned even if UpdateObject logged an error.
                    return obj;
                }

                CreatableEnterpriseManagementObject newMo =
                new CreatableEnterpriseManagementObject(
                OMCF.connector.ManagementGroup,
                Class);

                newMo[Class, "osCaption"].Value = item.osCaption.Truncate(255);
                newMo[Class, "osVersion"].Value = item.osVersion.Truncate(255);
                newMo[Class, "osManufacturer"].Value = item.osManufacturer.Truncate(255);
                newMo[Class, "osCSDVersion"].Value = item.osCSDVersion.Truncate(255);
                // Host, SSM, computer and entity properties are set through their own classes,
                // with the same identifiers as the query.
                newMo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                newMo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                newMo[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                newMo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                newMo[SCOMSysEntity.Class, "DisplayName"].Value = "OS".Truncate(255);

                // The new object is handed back without a Commit call here.
                return newMo;
            }
            catch (Exception e)
            {
                Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace +
                           " " + Environment.NewLine + "[" + e.Message + "]", Eldeto.Log.MyLog.LogLevel.Error, true);
            }


            // Only reached after a logged exception.
            return null;
        }


        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_OSItem item)
        {
            try
            {
                // All four properties are rewritten, since none of them serves as a key.
                ManagementObject[Class, "osCaption"].Value = item.osCaption.Truncate(255);
                ManagementObject[Class, "osVersion"].Value = item.osVersion.Truncate(255);
                ManagementObject[Class, "osManufacturer"].Value = item.osManufacturer.Truncate(255);
                ManagementObject[Class, "osCSDVersion"].Value = item.osCSDVersion.Truncate(255);
                ManagementObject.Commit();
            }
            catch (Exception e)
            {

                Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace +
                            " " + Environment.NewLine + "[" + e.Message + "]", Eldeto.Log.MyLog.LogLevel.Error, true);
            }

        }
    }
}
