/*
 * Creates or refreshes the operations-manager object that holds a BMC's fan-mode settings. The Fan
 * class is fetched through OMCF once and then cached. CreateObject queries Fan objects using a
 * criteria on the device IP property. An existing match is updated and committed through
 * UpdateObject. A missing one is built unsaved and tied to its device by bmcIP, the connector
 * service name and dmsName. Errors are logged and give null, or no effect on update.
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
    public class SCOMIPMIFan
    {
        /// <summary>
        /// Null until Class is first read; after that the fetched class is reused.
        /// </summary>
        static ManagementPackClass _class;
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.Fan");
                }
                return _class;
            }
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, FanItem item)
        {
            try
            {
                // Quotes in bmcIP are doubled to keep the literal intact; a null bmcIP becomes an
                // empty literal.
                string criteria = "[Eldeto.Server.IPMI.Device].[IP]='" + (bmcIP ?? "").Replace("'", "''") + "'";
                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);

                if (objs.Count > 0)
                {
                    // Only the first match is used; it is updated and committed before being
                    // returned.
                    EnterpriseManagementObject obj = objs.GetData(0);
                    UpdateObject(obj, item);
                    return obj;
                }
                // The new object is not committed here; the caller must submit it.
                CreatableEnterpriseManagementObject newobj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                newobj[Class, "CurrentMode"].Value = item.CurrentMode.Truncate(255);
                newobj[Class, "SupportStandard"].Value = item.SupportStandard.Truncate(255);
                newobj[Class, "SupportFull"].Value = item.SupportFull.Truncate(255);
                newobj[Class, "SupportOptimal"].Value = item.SupportOptimal.Truncate(255);
                newobj[Class, "SupportPUE2"].Value = item.SupportPUE2.Truncate(255);
                newobj[Class, "SupportHeavyIO"].Value = item.SupportHeavyIO.Truncate(255);
                newobj[Class, "SupportPUE3"].Value = item.SupportPUE3.Truncate(255);
                // IP is set through the device class, on the same property the criteria above
                // filters on. Once this object is stored, later calls with this bmcIP find it
                // instead of creating another.
                newobj[SCOMIPMIDevice.Class, "IP"].Value = bmcIP.Truncate(255);
                newobj[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.IPMI.Connector".Truncate(255);
                newobj[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                // Every fan object gets the fixed name "Fan Mode"; objects differ only by their IP
                // and owner.
                newobj[SCOMSysEntity.Class, "DisplayName"].Value = "Fan Mode".Truncate(255);

                return newobj;

            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }
        /// <summary>
        /// Overwrites the seven mode properties and commits them. The IP and naming properties stay
        /// as created, and exceptions are logged, not rethrown.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, FanItem item)
        {
            try
            {
                ManagementObject[Class, "CurrentMode"].Value = item.CurrentMode.Truncate(255);
                ManagementObject[Class, "SupportStandard"].Value = item.SupportStandard.Truncate(255);
                ManagementObject[Class, "SupportFull"].Value = item.SupportFull.Truncate(255);
                ManagementObject[Class, "SupportOptimal"].Value = item.SupportOptimal.Truncate(255);
                ManagementObject[Class, "SupportPUE2"].Value = item.SupportPUE2.Truncate(255);
                ManagementObject[Class, "SupportHeavyIO"].Value = item.SupportHeavyIO.Truncate(255);
                ManagementObject[Class, "SupportPUE3"].Value = item.SupportPUE3.Truncate(255);

                ManagementObject.Commit();
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
