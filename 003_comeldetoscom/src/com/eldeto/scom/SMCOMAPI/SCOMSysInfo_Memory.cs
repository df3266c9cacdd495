/*
 * Keeps one monitoring object per memory module of a host, keyed by computer principal name, SSM
 * IP, host OID and the module's memTag. CreateObject runs a criteria query for that key; an
 * existing object is refreshed by UpdateObject and handed back, otherwise a fresh object is
 * populated from the item and the identifiers. The class definition is loaded lazily into a static
 * field that both methods share. Exceptions are written to the smcomapi log and do not reach the
 * caller.
 */
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using com.eldeto.scom.SOLNETORClass;
using System;
namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_Memory
    {
        /// <summary>
        /// Cache for the memory class; null until the first read of Class.
        /// </summary>
        private static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            get
            {
                // Only the first read performs the lookup by name; later reads return the cached
                // value.
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Memory");
                }
                return _class;
            }
        }

        /// <summary>
        /// Quotes are doubled so the value stays inside its literal, e.g. Bank'0 becomes Bank''0;
        /// null is returned unchanged.
        /// </summary>
        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, String ssmIP, String hostOID, SysInfo_MemoryItem item)
        {
            try
            {

                // memTag is the per-module key, so two modules with the same tag on the same host,
                // IP and principal name resolve to one object.
                String criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteriaValue(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteriaValue(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteriaValue(hostOID) + "' And [Eldeto.Server.SSM.SystemInfo.Memory].[memTag]='" + EscapeCriteriaValue(item.memTag) + "'";

                IObjectReader<EnterpriseManagementObject> objReader = OMCF.GetManagementObjects(Class, criteria);

                // Only the first match is used if the query returns more than one.
                if (objReader.Count > 0)
                {
                    EnterpriseManagementObject obj = objReader.GetData(0);
                    // Refreshes the existing object in place; a failure there is logged inside
                    // UpdateObject and the object is still returned.
                    UpdateObject(obj, item);
                    return obj;
                }

                CreatableEnterpriseManagementObject newMo =
                new CreatableEnterpriseManagementObject(
                OMCF.connector.ManagementGroup,
                Class);


                newMo[Class, "memTag"].Value = item.memTag.Truncate(255);
                newMo[Class, "memDeviceLocator"].Value = item.memDeviceLocator.Truncate(255);
                newMo[Class, "memManufacturer"].Value = item.memManufacturer.Truncate(255);
                newMo[Class, "memManufacturingDate"].Value = item.memManufacturingDate.Truncate(255);
                newMo[Class, "memPartNumber"].Value = item.memPartNumber.Truncate(255);
                newMo[Class, "memSerialNumber"].Value = item.memSerialNumber.Truncate(255);
                newMo[Class, "memCapacity"].Value = item.memCapacity.Truncate(255);
                newMo[Class, "memSpeed"].Value = item.memSpeed.Truncate(255);
                // These identifiers belong to other classes in the hierarchy and repeat the values
                // used in the criteria, so a later query with the same inputs finds this object.
                newMo[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                newMo[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                newMo[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                newMo[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                newMo[SCOMSysEntity.Class, "DisplayName"].Value = "Memory".Truncate(255);

                // Returned without a Commit call in this method.
                return newMo;
            }
            catch (Exception e)
            {
                Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace +
                           " " + Environment.NewLine + "[" + e.Message + "]", Eldeto.Log.MyLog.LogLevel.Error, true);
            }


            // Any exception above ends here, so callers must handle a null result.
            return null;
        }


        /// <summary>
        /// Writes all module properties except memTag, which stays as the lookup key.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_MemoryItem item)
        {
            try
            {
                ManagementObject[Class, "memDeviceLocator"].Value = item.memDeviceLocator.Truncate(255);
                ManagementObject[Class, "memManufacturer"].Value = item.memManufacturer.Truncate(255);
                ManagementObject[Class, "memManufacturingDate"].Value = item.memManufacturingDate.Truncate(255);
                ManagementObject[Class, "memPartNumber"].Value = item.memPartNumber.Truncate(255);
                ManagementObject[Class, "memSerialNumber"].Value = item.memSerialNumber.Truncate(255);
                ManagementObject[Class, "memCapacity"].Value = item.memCapacity.Truncate(255);
                ManagementObject[Class, "memSpeed"].Value = item.memSpeed.Truncate(255);
                // If any assignment above throws, Commit is skipped and the error is only logged.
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
