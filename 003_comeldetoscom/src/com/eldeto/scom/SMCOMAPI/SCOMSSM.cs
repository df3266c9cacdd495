/*
 * Finds or creates the object for one SSM, keyed by the hosting computer's PrincipalName and the
 * SSM's IP, and records the version and counts it reported. An existing match is refreshed and
 * committed through UpdateObject; otherwise a new object is filled in and returned uncommitted.
 * Both paths stamp LastCheck with the current UTC time. The class lookup is cached in a static
 * field. Errors are logged and yield null or a skipped update.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using System;
using System.Globalization;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMSSM
    {
        private static ManagementPackClass _class;
        public static ManagementPackClass Class
        {
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.SSM");
                }
                return _class;
            }
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, SSMItem item)
        {
            try
            {
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + dmsName.EscapeCriteria() + "' And [Eldeto.Server.SSM].[IP]='" + item.IP.EscapeCriteria() + "'";
                var objs = OMCF.GetManagementObjects(Class, criteria);

                if (objs.Count > 0)
                {
                    EnterpriseManagementObject ManagementObject = objs.GetData(0);
                    UpdateObject(ManagementObject, item);
                    return ManagementObject;
                }

                CreatableEnterpriseManagementObject newObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);
                newObject[Class, "IP"].Value = item.IP.Truncate(255);
                newObject[Class, "Version"].Value = item.Version.Truncate(255);
                newObject[Class, "HostCount"].Value = item.HostCount.Truncate(255);
                newObject[Class, "ServiceCount"].Value = item.ServiceCount.Truncate(255);
                // A fixed en-US culture keeps the ':' time separator and the Gregorian calendar
                // independent of the computer's culture. The 'Z' is copied literally and marks the
                // value taken from DateTime.UtcNow.
                CultureInfo culture = new CultureInfo("en-US");
                string dateTimeString = DateTime.UtcNow.ToString(@"yyyy-MM-ddTHH:mm:ssZ", culture);
                newObject[Class, "LastCheck"].Value = dateTimeString.Truncate(255);
                // ServiceName is fixed to the SSM connector's name rather than taken from the
                // item.
                newObject[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                newObject[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                // The suffix is appended before truncating, so an IP value of 250 characters gives
                // 258 characters and loses the trailing "Web".
                newObject[SCOMSysEntity.Class, "DisplayName"].Value = (item.IP + "/SSM Web").Truncate(255);
                return newObject;
            }
            catch (Exception exp)
            {
                com.Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + exp.StackTrace + " " + Environment.NewLine + "[" + exp.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return null;
            }
        }


        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SSMItem item)
        {
            try
            {
                // IP and the identity fields stay unchanged. Version, the counts and LastCheck are
                // rewritten and committed on every call.
                ManagementObject[Class, "Version"].Value = item.Version.Truncate(255);
                ManagementObject[Class, "HostCount"].Value = item.HostCount.Truncate(255);
                ManagementObject[Class, "ServiceCount"].Value = item.ServiceCount.Truncate(255);
                CultureInfo culture = new CultureInfo("en-US");
                string dateTimeString = DateTime.UtcNow.ToString(@"yyyy-MM-ddTHH:mm:ssZ", culture);
                ManagementObject[Class, "LastCheck"].Value = dateTimeString.Truncate(255);
                ManagementObject.Commit();
            }
            catch (Exception exp)
            {
                com.Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + exp.StackTrace + " " + Environment.NewLine + "[" + exp.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
            }
        }
    }
}
