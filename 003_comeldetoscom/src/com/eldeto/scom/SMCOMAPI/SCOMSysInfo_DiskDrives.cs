/*
 * Finds or creates the monitoring object for one disk drive of a host, matched by computer
 * principal name, SSM IP, host OID and disk name. CreateObject queries existing objects of the
 * disk class with those four values; a match is refreshed through UpdateObject and returned,
 * otherwise a new object is filled from the item. Both methods read the management pack class
 * through the cached Class property, and both log failures instead of throwing.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using com.eldeto.scom.SOLNETORClass;
using System;
namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_DiskDrives
    {
        /// <summary>
        /// Holds the loaded class; it stays null until Class is first read.
        /// </summary>
        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.DiskDrives");
                }
                return _class;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value cannot close its quoted literal in the criteria,
        /// e.g. a'b becomes a''b; null stays null and concatenates as empty text.
        /// </summary>
        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, String ssmIP, String hostOID, SysInfo_DiskDrivesItem item)
        {
            try
            {

                // All four conditions must hold, so disks with the same name on different hosts or
                // SSM addresses remain separate objects.
                String criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteriaValue(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteriaValue(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteriaValue(hostOID) + "' And [Eldeto.Server.SSM.SystemInfo.DiskDrives].[diskName]='" + EscapeCriteriaValue(item.diskName) + "'";

                IObjectReader<EnterpriseManagementObject> objReader = OMCF.GetManagementObjects(Class, criteria);

                // When several objects match, only the first is used.
                if (objReader.Count > 0)
                {
                    EnterpriseManagementObject obj = objReader.GetData(0);
                    // UpdateObject catches its own errors, so obj is returned even if the refresh
                    // failed.
                    UpdateObject(obj, item);
                    return obj;
                }

                // Built only when no existing object matched the criteria.
                CreatableEnterpriseManagementObject newMo =
                new CreatableEnterpriseManagementObject(
                OMCF.connector.ManagementGroup,
                Class);

                newMo[Class, "diskName"].Value = item.diskName.Truncate(255);
                newMo[Class, "diskInterfaceType"].Value = item.diskInterfaceType.Truncate(255);
                newMo[Class, "diskSize"].Value = item.diskSize.Truncate(255);
                newMo[Class, "diskModel"].Value = item.diskModel.Truncate(255);
                newMo[Class, "diskSerialNumber"].Value = item.diskSerialNumber.Truncate(255);
                newMo[Class, "diskControllerName"].Value = item.diskControllerName.Truncate(255);
                // Besides the disk's own properties, the new object carries the identifiers used
                // in the query, set through the classes that define them, plus fixed service and
                // display names.
                newMo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                newMo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                newMo[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                newMo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                newMo[SCOMSysEntity.Class, "DisplayName"].Value = "DiskDrive".Truncate(255);

                // No Commit is called on this path; the object goes back to the caller with its
                // properties set.
                return newMo;
            }
            catch (Exception e)
            {
                Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace +
                           " " + Environment.NewLine + "[" + e.Message + "]", Eldeto.Log.MyLog.LogLevel.Error, true);
            }


            // Reached only after an exception, so any lookup or build failure gives the caller
            // null.
            return null;
        }


        /// <summary>
        /// Rewrites every disk property except diskName, which is the match key, then commits.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_DiskDrivesItem item)
        {
            try
            {
                ManagementObject[Class, "diskInterfaceType"].Value = item.diskInterfaceType.Truncate(255);
                ManagementObject[Class, "diskSize"].Value = item.diskSize.Truncate(255);
                ManagementObject[Class, "diskModel"].Value = item.diskModel.Truncate(255);
                ManagementObject[Class, "diskSerialNumber"].Value = item.diskSerialNumber.Truncate(255);
                ManagementObject[Class, "diskControllerName"].Value = item.diskControllerName.Truncate(255);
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
