/*
 * Keeps product-key records of the Eldeto.Server.NodePK class in step with NodePKItem data.
 * CreateObject queries by computer principal name, SSM IP, host OID and the item's KeyName. When a
 * stored object matches, UpdateObject rewrites its other fields and commits it, and that object is
 * returned. Otherwise a fresh object is populated, including the properties the query used, and
 * handed back uncommitted so the caller decides how to store it. Exceptions are logged;
 * CreateObject then returns null and UpdateObject returns normally.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using System;

using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMNodePK
    {
        /// <summary>
        /// Holds the class definition once Class has resolved it; null before that.
        /// </summary>
        static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            // Resolves the class by name on the first read and reuses it afterwards; a null result
            // is looked up again on the next read.
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.NodePK");
                }
                return _class;
            }
        }

        /// <summary>
        /// Replaces ' with '' so the value stays inside its quoted literal, e.g. A'B becomes A''B.
        /// A null value is kept as null and ends up as an empty literal after concatenation.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, NodePKItem item)
        {
            try
            {
                // KeyName is the item's identifying field here, so one record exists per key name
                // under a given host, SSM and computer.
                string strCriteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "' And [Eldeto.Server.NodePK].[KeyName]='" + EscapeCriteria(item.KeyName) + "'";
                IObjectReader<EnterpriseManagementObject> SCOMObjects = OMCF.GetManagementObjects(Class, strCriteria);

                // If several objects match, only the first is used.
                if (SCOMObjects.Count > 0)
                {
                    EnterpriseManagementObject SCOMObject = SCOMObjects.GetData(0);
                    // Failures inside UpdateObject are logged there, so this branch still returns
                    // the object even when its commit did not succeed.
                    UpdateObject(SCOMObject, item);

                    return SCOMObject;
                }

                // The new object is only built in memory; no commit happens in this method.
                CreatableEnterpriseManagementObject ManagementObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                ManagementObject[Class, "LicenseId"].Value = item.LicenseId.Truncate(255);
                ManagementObject[Class, "KeyName"].Value = item.KeyName.Truncate(255);
                ManagementObject[Class, "LastCheck"].Value = item.LastCheck.Truncate(255);
                ManagementObject[Class, "CreationDate"].Value = item.CreationDate.Truncate(255);
                ManagementObject[Class, "ExpirationDate"].Value = item.ExpirationDate.Truncate(255);
                ManagementObject[Class, "SwVersion"].Value = item.SwVersion.Truncate(255);
                ManagementObject[Class, "InvoiceNum"].Value = item.InvoiceNum.Truncate(255);

                // These values match the criteria above, so once stored the object is found by a
                // repeated call instead of being created twice.
                ManagementObject[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                ManagementObject[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                ManagementObject[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                ManagementObject[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                // A fixed display name is used for every product-key object.
                ManagementObject[SCOMSysEntity.Class, "DisplayName"].Value = "Product Key".Truncate(255);

                return ManagementObject;
            }
            catch (Exception e)
            {
                // Reached on any failure, including a null item, and the caller then gets null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " +
                    Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }

        /// <summary>
        /// KeyName is not rewritten because it is part of the lookup key; the other six fields are
        /// replaced and committed in one step.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, NodePKItem item)
        {
            try
            {
                ManagementObject[Class, "LicenseId"].Value = item.LicenseId.Truncate(255);
                ManagementObject[Class, "LastCheck"].Value = item.LastCheck.Truncate(255);
                ManagementObject[Class, "CreationDate"].Value = item.CreationDate.Truncate(255);
                ManagementObject[Class, "ExpirationDate"].Value = item.ExpirationDate.Truncate(255);
                ManagementObject[Class, "SwVersion"].Value = item.SwVersion.Truncate(255);
                ManagementObject[Class, "InvoiceNum"].Value = item.InvoiceNum.Truncate(255);

                // A failed commit is only logged; the method returns normally either way.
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
