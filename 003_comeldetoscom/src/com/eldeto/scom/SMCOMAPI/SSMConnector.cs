/*
 * Keeps one SSM connector object for each local computer and ServiceName, with its Interval
 * matching the given item. CreateObject queries by the local DNS host name and the escaped
 * ServiceName. A match goes to UpdateObject, which commits only when the Interval changed; a miss
 * yields a new, uncommitted object for the caller to save. The class is looked up on first use and
 * cached. Failures are logged, and CreateObject then returns null.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using System;
using System.Net;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SSMConnector
    {
        private static ManagementPackClass _class;
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSMConnector");
                }
                return _class;
            }
        }

        public static EnterpriseManagementObject CreateObject(SSMConnectorItem item)
        {
            try
            {
                // The name that DNS resolution returns for LocalHost serves both as the query key
                // and as the new object's PrincipalName, so the two agree.
                string hostName = Dns.GetHostEntry("LocalHost").HostName;
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + hostName + "' And [Eldeto.Server.TELRAVOServiceSoftware].[ServiceName]='" + item.ServiceName.EscapeCriteria() + "'";
                var objs = OMCF.GetManagementObjects(Class, criteria);
                if (objs.Count > 0)
                {
                    EnterpriseManagementObject ManagementObject = objs.GetData(0);
                    UpdateObject(ManagementObject, item);
                    return ManagementObject;
                }
                CreatableEnterpriseManagementObject newObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                newObject[Class, "Interval"].Value = item.Interval.Truncate(255);
                newObject[TELRAVOService.Class, "ServiceName"].Value = item.ServiceName.Truncate(255);
                newObject[SCOMWinComp.Class, "PrincipalName"].Value = hostName.Truncate(255);
                // DisplayName is a fixed label, so connector objects on different computers share
                // it.
                newObject[SCOMSysEntity.Class, "DisplayName"].Value = "SSM Connector".Truncate(255);
                return newObject;
            }
            catch (Exception exp)
            {
                com.Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + exp.StackTrace + " " + Environment.NewLine + "[" + exp.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return null;
            }
        }

        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SSMConnectorItem item)
        {
            try
            {
                // This is an ordinal, case-sensitive comparison; for example, stored "60" against
                // incoming "60 " differs and triggers a write.
                if (ManagementObject[Class, "Interval"].Value.ToString().NotEquals(item.Interval))
                {
                    ManagementObject[Class, "Interval"].Value = item.Interval.Truncate(255);
                    ManagementObject.Commit();
                }
            }
            catch (Exception exp)
            {
                com.Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + exp.StackTrace + " " + Environment.NewLine + "[" + exp.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
            }
        }
    }
}
