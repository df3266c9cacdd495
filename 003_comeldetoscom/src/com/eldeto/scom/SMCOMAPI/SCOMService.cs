/*
 * Synchronises SSM service status from a ServiceItem into objects of the Eldeto.Server.SSM.Service
 * class. CreateObject looks for an existing object by computer principal name, SSM IP, host OID
 * argument and ServiceOID. A hit is passed to UpdateObject, which overwrites every field but
 * ServiceOID and commits; the same object is returned. A miss produces a new, uncommitted object
 * whose fields and lookup properties are filled from the arguments and the item. Exceptions are
 * logged, after which CreateObject returns null and UpdateObject simply returns.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using System;

using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMService
    {
        /// <summary>
        /// Class definition cache, null until the first read of Class.
        /// </summary>
        static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            // The first read resolves the class by name and later reads reuse it; a null result is
            // resolved again next time.
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM.Service");
                }
                return _class;
            }
        }

        /// <summary>
        /// Doubles single quotes so a value like it's becomes it''s and cannot break out of its
        /// literal. Null passes through unchanged and concatenates as an empty literal.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
 
        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, ServiceItem item)
        {
            try
            {
                // The host filter uses the hostOID argument, not item.HostOID, so the two can
                // differ without affecting which object is found.
                string strCriteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "' And [Eldeto.Server.SSM.Service].[ServiceOID]='" + EscapeCriteria(item.ServiceOID) + "'";
                IObjectReader<EnterpriseManagementObject> SCOMObjects = OMCF.GetManagementObjects(Class, strCriteria);

                // Extra matches beyond the first are ignored.
                if (SCOMObjects.Count > 0)
                {
                    EnterpriseManagementObject SCOMObject = SCOMObjects.GetData(0);
                    // UpdateObject catches and logs its own errors, so the found object comes back
                    // even if updating it failed.
                    UpdateObject(SCOMObject, item);

                    return SCOMObject;
                }

                // Built only in memory; nothing here commits it.
                CreatableEnterpriseManagementObject ManagementObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                ManagementObject[Class, "SSMAddress"].Value = item.SSMAddress.Truncate(255);
                // This is the item's own HostOID stored as a service field; the hostOID argument
                // is set separately below on the host class.
                ManagementObject[Class, "HostOID"].Value = item.HostOID.Truncate(255);
                ManagementObject[Class, "ServiceOID"].Value = item.ServiceOID.Truncate(255);
                ManagementObject[Class, "HostName"].Value = item.HostName.Truncate(255);
                ManagementObject[Class, "HostAddress"].Value = item.HostAddress.Truncate(255);
                ManagementObject[Class, "ServiceName"].Value = item.ServiceName.Truncate(255);
                ManagementObject[Class, "LastCheck"].Value = item.LastCheck.Truncate(255);
                ManagementObject[Class, "Status"].Value = item.Status.Truncate(255);
                // StatusInformation gets the larger 4000 limit; every other field uses 255.
                ManagementObject[Class, "StatusInformation"].Value = item.StatusInformation.Truncate(4000);
                ManagementObject[Class, "StateType"].Value = item.StateType.Truncate(255);

                // HostOID, IP and PrincipalName carry the same values the criteria used, so a
                // later call with these arguments finds this object once stored.
                ManagementObject[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                ManagementObject[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                ManagementObject[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                ManagementObject[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                ManagementObject[SCOMSysEntity.Class, "DisplayName"].Value = "Service".Truncate(255);

                return ManagementObject;
            }
            catch (Exception e)
            {
                // Any failure, including a null item, ends here and the caller receives null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " +
                    Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }

        /// <summary>
        /// ServiceOID is the only service field left untouched, since changing it would break the
        /// lookup that found this object.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, ServiceItem item)
        {
            try
            {
                ManagementObject[Class, "SSMAddress"].Value = item.SSMAddress.Truncate(255);
                // The stored host OID field is overwritten from the item, while the lookup matched
                // on the separate hostOID argument.
                ManagementObject[Class, "HostOID"].Value = item.HostOID.Truncate(255);
                ManagementObject[Class, "HostName"].Value = item.HostName.Truncate(255);
                ManagementObject[Class, "HostAddress"].Value = item.HostAddress.Truncate(255);
                ManagementObject[Class, "ServiceName"].Value = item.ServiceName.Truncate(255);
                ManagementObject[Class, "LastCheck"].Value = item.LastCheck.Truncate(255);
                ManagementObject[Class, "Status"].Value = item.Status.Truncate(255);
                ManagementObject[Class, "StatusInformation"].Value = item.StatusInformation.Truncate(4000);
                ManagementObject[Class, "StateType"].Value = item.StateType.Truncate(255);

                // Commit errors are logged and swallowed, so the caller cannot tell whether the
                // update was stored.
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
