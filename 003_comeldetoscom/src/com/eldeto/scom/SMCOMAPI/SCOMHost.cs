/*
 * Finds or creates the host object that an SSM reports, one for each hosting computer, SSM IP and
 * HostOID. The management pack class comes from the item's Type, so hosts of different types are
 * stored under different classes. An existing match is refreshed and committed by UpdateObject;
 * otherwise a new object is filled from the item and returned uncommitted. Errors inside the try
 * blocks are logged, and CreateObject then returns null.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using System;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMHost
    {
        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, HostItem item)
        {
            // This is resolved before the try block, so a failure in this lookup reaches the
            // caller instead of the log.
            ManagementPackClass _class = OMCF.GetHostClass(item.Type);
            try
            {
                // All three keys are escaped by doubling single quotes; for example, a HostOID of
                // a'b is sent as a''b and stays inside its quoted literal.
                string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + dmsName.EscapeCriteria() + "' And [Eldeto.Server.SSM].[IP]='" + ssmIP.EscapeCriteria() + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + item.HostOID.EscapeCriteria() + "'";

                var objs = OMCF.GetManagementObjects(_class, criteria);

                if (objs.Count > 0)
                {
                    EnterpriseManagementObject ManagementObject = objs.GetData(0);
                    UpdateObject(ManagementObject, item);
                    return ManagementObject;
                }

                // Text fields are cut to 255 characters and StatusInformation to 4000. The SSM IP
                // and the computer name come from the parameters rather than the item, and
                // DisplayName reuses HostName.
                CreatableEnterpriseManagementObject newObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, _class);
                newObject[_class, "SSMAddress"].Value = item.SSMAddress.Truncate(255);
                newObject[_class, "HostOID"].Value = item.HostOID.Truncate(255);
                newObject[_class, "HostName"].Value = item.HostName.Truncate(255);
                newObject[_class, "Address"].Value = item.Address.Truncate(255);
                newObject[_class, "LastCheck"].Value = item.LastCheck.Truncate(255);
                newObject[_class, "Status"].Value = item.Status.Truncate(255);
                newObject[_class, "StateType"].Value = item.StateType.Truncate(255);
                newObject[_class, "StatusInformation"].Value = item.StatusInformation.Truncate(4000);
                newObject[_class, "Type"].Value = item.Type.Truncate(255);
                newObject[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                newObject[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                newObject[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                newObject[SCOMSysEntity.Class, "DisplayName"].Value = item.HostName.Truncate(255);
                return newObject;
            }
            catch (Exception exp)
            {
                com.Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + exp.StackTrace + " " + Environment.NewLine + "[" + exp.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return null;
            }
        }


        public static void UpdateObject(EnterpriseManagementObject ManagementObject, HostItem item)
        {
            // The class is resolved again from item.Type, not read from the object passed in.
            ManagementPackClass _class = OMCF.GetHostClass(item.Type);
            try
            {
                // Every listed property except the HostOID key is overwritten and committed on
                // each call, even when nothing changed. DisplayName, IP and PrincipalName are left
                // as they were.
                ManagementObject[_class, "SSMAddress"].Value = item.SSMAddress.Truncate(255);
                ManagementObject[_class, "HostName"].Value = item.HostName.Truncate(255);
                ManagementObject[_class, "Address"].Value = item.Address.Truncate(255);
                ManagementObject[_class, "LastCheck"].Value = item.LastCheck.Truncate(255);
                ManagementObject[_class, "Status"].Value = item.Status.Truncate(255);
                ManagementObject[_class, "StateType"].Value = item.StateType.Truncate(255);
                ManagementObject[_class, "StatusInformation"].Value = item.StatusInformation.Truncate(4000);
                ManagementObject[_class, "Type"].Value = item.Type.Truncate(255);
                ManagementObject.Commit();
            }
            catch (Exception exp)
            {
                com.Eldeto.Log.MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + exp.StackTrace + " " + Environment.NewLine + "[" + exp.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
            }
        }
    }
}
