/*
 * Creates or refreshes the operations-manager object that holds a BMC's LAN settings: address,
 * MAC, gateway and netmask. The LanCfg class is fetched through OMCF once and cached. CreateObject
 * searches by the device IP property, updating and committing a match through UpdateObject. If
 * nothing matches, it returns a new unsaved object linked by bmcIP, service name and dmsName.
 * Failures are logged and yield null.
 */
using System;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Log;
using SCOM = Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using System.Diagnostics;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement;
using System.Data;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMILanCfg
    {
        static ManagementPackClass _class;
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    // Fetched on first access only; later reads reuse the cached value.
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.LanCfg");
                }
                return _class;
            }
        }
        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, LanCfgItem item)
        {
            try
            {
                // Quotes are doubled so bmcIP cannot end the literal early; a null bmcIP queries
                // an empty IP.
                string criteria = "[Eldeto.Server.IPMI.Device].[IP]='" + (bmcIP ?? "").Replace("'", "''") + "'";
                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);

                if (objs.Count > 0)
                {
                    EnterpriseManagementObject obj = objs.GetData(0);
                    // Only the first match is refreshed. UpdateObject commits and swallows its own
                    // errors, so obj comes back even if the commit failed.
                    UpdateObject(obj, item);
                    return obj;
                }
                // The new object is returned uncommitted for the caller to store.
                CreatableEnterpriseManagementObject newobj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                newobj[Class, "LanIP"].Value = item.LanIP.Truncate(255);
                newobj[Class, "LanMAC"].Value = item.LanMAC.Truncate(255);
                newobj[Class, "LanGateway"].Value = item.LanGateway.Truncate(255);
                newobj[Class, "LanNetmask"].Value = item.LanNetmask.Truncate(255);

                // This IP matches the criteria above, so a later call with the same bmcIP finds
                // this object.
                newobj[SCOMIPMIDevice.Class, "IP"].Value = bmcIP.Truncate(255);
                newobj[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.IPMI.Connector".Truncate(255);
                newobj[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                newobj[SCOMSysEntity.Class, "DisplayName"].Value = "Lan Information".Truncate(255);

                return newobj;
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }
        /// <summary>
        /// Overwrites the four LAN properties and commits; failures are logged and not rethrown.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, LanCfgItem item)
        {
            try
            {
                ManagementObject[Class, "LanIP"].Value = item.LanIP.Truncate(255);
                ManagementObject[Class, "LanMAC"].Value = item.LanMAC.Truncate(255);
                ManagementObject[Class, "LanGateway"].Value = item.LanGateway.Truncate(255);
                ManagementObject[Class, "LanNetmask"].Value = item.LanNetmask.Truncate(255);
                ManagementObject.Commit();
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
