/*
 * Maps an EventItem onto an object of the Eldeto.Server.Event management pack class, either
 * refreshing the one already stored or building a new one. CreateObject searches by computer
 * principal name, SSM IP, host OID and event OID. A match goes to UpdateObject, which overwrites
 * the mutable fields and commits. With no match, a new object is filled in and returned without
 * being committed. Failures are written to the "smcomapi" log and become a null return or are
 * swallowed.
 */
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using System;

using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMEvent
    {
        /// <summary>
        /// Cached class definition; stays null until Class is first read.
        /// </summary>
        static ManagementPackClass _class;

        public static ManagementPackClass Class
        {
            // The lookup by name runs on first read and the result is reused; if it yields null,
            // the next read looks it up again.
            get
            {
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.Event");
                }
                return _class;
            }
        }

        /// <summary>
        /// Doubles each single quote so a value cannot close the quoted criteria literal early,
        /// e.g. O'Neil becomes O''Neil. Null stays null, which C# concatenation turns into an empty
        /// literal.
        /// </summary>
        private static string EscapeCriteria(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string ssmIP, string hostOID, EventItem item)
        {
            try
            {
                // EventOID is the item's own key, so each event is unique per host, SSM and
                // computer.
                string strCriteria = "[Microsoft.Windows.Computer].[PrincipalName]='" + EscapeCriteria(dmsName) + "' And [Eldeto.Server.SSM].[IP]='" + EscapeCriteria(ssmIP) + "' And [Eldeto.Server.SSM.Host].[HostOID]='" + EscapeCriteria(hostOID) + "' And [Eldeto.Server.Event].[EventOID]='" + EscapeCriteria(item.EventOID) + "'";
                IObjectReader<EnterpriseManagementObject> SCOMObjects = OMCF.GetManagementObjects(Class, strCriteria);

                // Only the first match is used; any further matches are ignored.
                if (SCOMObjects.Count > 0)
                {
                    EnterpriseManagementObject SCOMObject = SCOMObjects.GetData(0);
                    // UpdateObject logs its own errors, so the existing object is returned even if
                    // its commit failed.
                    UpdateObject(SCOMObject, item);

                    return SCOMObject;
                }

                // From here the object exists only in memory; this method never commits it.
                CreatableEnterpriseManagementObject ManagementObject = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                ManagementObject[Class, "EventOID"].Value = item.EventOID.Truncate(255);
                ManagementObject[Class, "TargetOID"].Value = item.TargetOID.Truncate(255);
                ManagementObject[Class, "Type"].Value = item.Type.Truncate(255);
                ManagementObject[Class, "Severity"].Value = item.Severity.Truncate(255);
                // Message is the one field given a 4000 limit; the rest use 255.
                ManagementObject[Class, "Message"].Value = item.Message.Truncate(4000);
                ManagementObject[Class, "Time"].Value = item.Time.Truncate(255);

                // HostOID, IP and PrincipalName repeat the values the lookup filtered on, so a
                // later call with the same arguments finds this object once it is stored.
                ManagementObject[OMCF.HostClass, "HostOID"].Value = hostOID.Truncate(255);
                ManagementObject[SCOMSSM.Class, "IP"].Value = ssmIP.Truncate(255);
                ManagementObject[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.SSM.Connector".Truncate(255);
                ManagementObject[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                ManagementObject[SCOMSysEntity.Class, "DisplayName"].Value = "Event".Truncate(255);

                return ManagementObject;
            }
            catch (Exception e)
            {
                // Any failure, including a null item, lands here and the caller receives null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " +
                    Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }

        /// <summary>
        /// EventOID is left alone because it is part of the lookup key; the other five fields are
        /// overwritten and committed together.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, EventItem item)
        {
            try
            {
                ManagementObject[Class, "TargetOID"].Value = item.TargetOID.Truncate(255);
                ManagementObject[Class, "Type"].Value = item.Type.Truncate(255);
                ManagementObject[Class, "Severity"].Value = item.Severity.Truncate(255);
                ManagementObject[Class, "Message"].Value = item.Message.Truncate(4000);
                ManagementObject[Class, "Time"].Value = item.Time.Truncate(255);

                // An exception from Commit is logged and swallowed, so the caller gets no signal
                // that the write failed.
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
