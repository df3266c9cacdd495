/*
 * Records hardware details from a SysInfo_ComputerSystemsItem as objects of the
 * Eldeto.Server.SSM.SystemInfo.ComputerSystems class. CreateObject searches only by computer
 * principal name, SSM IP and host OID, so each host has at most one such object in use. On a match
 * UpdateObject rewrites all five cs fields and commits. Otherwise a new object is filled and
 * returned uncommitted. Errors are logged and turn into a null result or an ignored update.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using System;

using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSysInfo_ComputerSystems
    {
        /// <summary>
        /// Cached class definition; null until Class is read for the first time.
        /// </summary>
        static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            // The class is resolved by name on first use and then reused; a null result leads to
            // another lookup on the next read.
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.ComputerSystems");
                }
                return _class;
            }
        }

        /// <summary>
        /// Turns each ' into '' so a value such as a'b becomes a''b and stays within its quoted
        /// literal. Null is returned as null and appears as an empty literal in the criteria.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, SysInfo_ComputerSystemsItem item)
        {
            try
            {
                // The criteria include no field from the item, so different items for the same
                // host always resolve to the same object.
                string strCriteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "'";
                IObjectReader<EnterpriseManagementObject> SCOMObjects = OMCF.GetManagementObjects(Class, strCriteria);

                // Only the first match is taken; any others are ignored.
                if (SCOMObjects.Count > 0)
                {
                    EnterpriseManagementObject SCOMObject = SCOMObjects.GetData(0);
                    // UpdateObject logs its own exceptions, so the existing object is returned
                    // even if the update was not stored.
                    UpdateObject(SCOMObject, item);

                    return SCOMObject;
                }

                // The new object is never committed in this method.
                CreatableEnterpriseManagementObject ManagementObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                ManagementObject[Class, "csName"].Value = item.csName.Truncate(255);
                ManagementObject[Class, "csManufacturer"].Value = item.csManufacturer.Truncate(255);
                ManagementObject[Class, "csModel"].Value = item.csModel.Truncate(255);
                ManagementObject[Class, "csNumOfProcessors"].Value = item.csNumOfProcessors.Truncate(255);
                ManagementObject[Class, "csTotalMemory"].Value = item.csTotalMemory.Truncate(255);

                // These properties repeat the lookup values, so once stored the object is found by
                // the next call for the same host.
                ManagementObject[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                ManagementObject[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                ManagementObject[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                ManagementObject[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                ManagementObject[SCOMSysEntity.Class, "DisplayName"].Value = "Computer System".Truncate(255);

                return ManagementObject;
            }
            catch (Exception e)
            {
                // Any failure, including a null item, is logged and the caller gets null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " +
                    Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other record types, all item fields are rewritten here, csName included,
        /// because none of them belongs to the lookup key.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SysInfo_ComputerSystemsItem item)
        {
            try
            {
                ManagementObject[Class, "csName"].Value = item.csName.Truncate(255);
                ManagementObject[Class, "csManufacturer"].Value = item.csManufacturer.Truncate(255);
                ManagementObject[Class, "csModel"].Value = item.csModel.Truncate(255);
                ManagementObject[Class, "csNumOfProcessors"].Value = item.csNumOfProcessors.Truncate(255);
                ManagementObject[Class, "csTotalMemory"].Value = item.csTotalMemory.Truncate(255);

                // If the commit throws, the error is logged and the method still returns normally.
                ManagementObject.Commit();
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " +
                    Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
