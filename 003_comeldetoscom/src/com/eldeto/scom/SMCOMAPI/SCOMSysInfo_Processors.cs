/*
 * Finds or creates the monitoring object for one processor socket of a host, keyed by computer
 * principal name, SSM IP, host OID and socket designation. CreateObject queries for that key and,
 * on a hit, refreshes the first match through UpdateObject; otherwise it fills a new object from
 * the item and the identifiers. Both methods rely on the Class property, which loads the processor
 * class once into a static field. Exceptions are logged under smcomapi and not rethrown.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using com.eldeto.scom.SOLNETORClass;
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_Processors
    {
        /// <summary>
        /// Cached processor class, loaded on the first read of Class.
        /// </summary>
        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Processors");
                }
                return _class;
            }
        }

        /// <summary>
        /// Escapes embedded quotes by doubling them, e.g. CPU'1 becomes CPU''1; null passes
        /// through.
        /// </summary>
        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, String ssmIP, String hostOID, SysInfo_ProcessorsItem item)
        {
            try
            {

                // The socket designation is the per-CPU key, so each socket on the same host gets
                // its own object.
                String criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteriaValue(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteriaValue(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteriaValue(hostOID) + "' And [Eldeto.Server.SSM.SystemInfo.Processors].[cpuSocketDesignation]='" + EscapeCriteriaValue(item.cpuSocketDesignation) + "'";

                IObjectReader<EnterpriseManagementObject> objReader = OMCF.GetManagementObjects(Class, criteria);

                // With duplicate matches, index 0 wins and the rest are ignored.
                if (objReader.Count > 0)
                {
                    EnterpriseManagementObject obj = objReader.GetData(0);
                    // Errors during the refresh are logged inside UpdateObject; obj is returned
                    // regardless.
                    UpdateObject(obj, item);
                    return obj;
                }

                CreatableEnterpriseManagementObject newMo =
                new CreatableEnterpriseManagementObject(
                OMCF.connector.ManagementGroup,
                Class);



                newMo[Class, "cpuName"].Value = item.cpuName.Truncate(255);
                newMo[Class, "cpuDescription"].Value = item.cpuDescription.Truncate(255);
                // Stored on creation only; UpdateObject never changes it, keeping the object
                // findable by the same criteria.
                newMo[Class, "cpuSocketDesignation"].Value = item.cpuSocketDesignation.Truncate(255);
                newMo[Class, "cpuManufacturer"].Value = item.cpuManufacturer.Truncate(255);
                newMo[Class, "cpuCurrentSpeed"].Value = item.cpuCurrentSpeed.Truncate(255);
                newMo[Class, "cpuCoreCount"].Value = item.cpuCoreCount.Truncate(255);
                newMo[Class, "cpuCoreEnabled"].Value = item.cpuCoreEnabled.Truncate(255);
                // These values repeat the query identifiers through the classes that own them,
                // plus fixed service and display names.
                newMo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                newMo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                newMo[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                newMo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                newMo[SCOMSysEntity.Class, "DisplayName"].Value = "CPU".Truncate(255);

                // No Commit in this method; the caller receives the populated object.
                return newMo;
            }
            catch (Exception e)
            {
                Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace +
                           " " + Environment.NewLine + "[" + e.Message + "]", Eldeto.Log.MyLog.LogLevel.Error, true);
            }


            // A null result signals that an exception was logged above.
            return null;
        }


        /// <summary>
        /// Rewrites every processor property except cpuSocketDesignation, then commits; a throw
        /// before Commit leaves the stored object unchanged.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_ProcessorsItem item)
        {
            try
            {
                ManagementObject[Class, "cpuName"].Value = item.cpuName.Truncate(255);
                ManagementObject[Class, "cpuDescription"].Value = item.cpuDescription.Truncate(255);
                ManagementObject[Class, "cpuManufacturer"].Value = item.cpuManufacturer.Truncate(255);
                ManagementObject[Class, "cpuCurrentSpeed"].Value = item.cpuCurrentSpeed.Truncate(255);
                ManagementObject[Class, "cpuCoreCount"].Value = item.cpuCoreCount.Truncate(255);
                ManagementObject[Class, "cpuCoreEnabled"].Value = item.cpuCoreEnabled.Truncate(255);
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
