/*
 * Builds and refreshes operations-manager objects for an IPMI device and for its sensor group. The
 * two management-pack classes are fetched through OMCF on first use and cached in static fields.
 * CreateObject looks up a device by IP. If one exists, UpdateObject refreshes and commits it;
 * otherwise a new, unsaved object is filled in and returned for the caller to submit.
 * CreateSensorGroupObject always builds a new unsaved object without a lookup, and failures are
 * logged and give null.
 */
using System;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Log;
using Microsoft.EnterpriseManagement.Configuration;
using System.Diagnostics;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement;
using System.Data;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMIDevice
    {
        /// <summary>
        /// Each cached class stays null until its property is first read.
        /// </summary>
        static ManagementPackClass _class;
        static ManagementPackClass _sensorGroupclass;

        public static ManagementPackClass Class
        {
            get
            {
                // The lookup runs once; later reads reuse the cached class.
                if (_class == null)
                {
                    _class = OMCF.GetManagementPackClass("Eldeto.Server.IPMI.Device");
                }
                return _class;
            }
        }

        public static ManagementPackClass SensorGroupClass
        {
            get
            {
                if (_sensorGroupclass == null)
                {
                    _sensorGroupclass = OMCF.GetManagementPackClass("Eldeto.Server.IPMISensorGroup");
                }
                return _sensorGroupclass;
            }
        }

        /// <summary>
        /// Sets the device IP, the connector service name and dmsName on a new sensor-group object.
        /// Nothing is queried or committed here, so two calls with the same item yield two separate
        /// unsaved objects.
        /// </summary>
        public static EnterpriseManagementObject CreateSensorGroupObject(string dmsName, IPMIItem item)
        {
            try
            {
                CreatableEnterpriseManagementObject newobj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, SensorGroupClass);

                // The indexer pairs a class with a property name, so properties declared on the
                // device, service, computer and system-entity classes are all set on this one
                // object by naming the class that holds each.
                newobj[Class, "IP"].Value = item.IP.Truncate(255);
                newobj[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.IPMI.Connector".Truncate(255);
                newobj[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);

                newobj[SCOMSysEntity.Class, "DisplayName"].Value = "Sensors".Truncate(255);
                return newobj;
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                // Callers get null on any failure; the error is only written to the log.
                return null;
            }
        }
        public static EnterpriseManagementObject CreateObject(string dmsName, IPMIItem item)
        {
            try
            {
                // Single quotes are doubled so the IP stays inside the string literal, e.g. a'b
                // becomes 'a''b'. A null IP gives an empty literal.
                string criteria = "[Eldeto.Server.IPMI.Device].[IP]='" + (item.IP ?? "").Replace("'", "''") + "'";
                IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(Class, criteria);

                // When several objects match, only the first is refreshed and returned.
                if (objs.Count > 0)
                {
                    EnterpriseManagementObject obj = objs.GetData(0);
                    // UpdateObject commits by itself and swallows its own errors, so obj is
                    // returned even if that commit failed.
                    UpdateObject(obj, item);

                    return obj;
                }

                // The new object is returned uncommitted; storing it in the management group is
                // left to the caller.
                CreatableEnterpriseManagementObject newobj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, Class);

                newobj[Class, "IP"].Value = item.IP.Truncate(255);
                newobj[Class, "Version"].Value = item.Version.Truncate(255);
                newobj[Class, "FWVer"].Value = item.FWVer.Truncate(255);
                newobj[Class, "IPMIVer"].Value = item.IPMIVer.Truncate(255);
                newobj[Class, "ACPIPowerState"].Value = item.ACPIPowerState.Truncate(255);

                newobj[TELRAVOService.Class, "ServiceName"].Value = "Eldeto.IPMI.Connector".Truncate(255);
                newobj[SCOMWinComp.Class, "PrincipalName"].Value = dmsName.Truncate(255);
                // The display name reuses the IP, so devices are shown by their address.
                newobj[SCOMSysEntity.Class, "DisplayName"].Value = item.IP.Truncate(255);
                return newobj;
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return null;
            }
        }
        /// <summary>
        /// Overwrites the four descriptive properties and commits at once. IP, ServiceName,
        /// PrincipalName and DisplayName keep the values set at creation.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, IPMIItem item)
        {
            try
            {
                ManagementObject[Class, "Version"].Value = item.Version.Truncate(255);
                ManagementObject[Class, "FWVer"].Value = item.FWVer.Truncate(255);
                ManagementObject[Class, "IPMIVer"].Value = item.IPMIVer.Truncate(255);
                ManagementObject[Class, "ACPIPowerState"].Value = item.ACPIPowerState.Truncate(255);
                ManagementObject.Commit();
            }
            catch (Exception e)
            {
                // Errors are logged, not rethrown, so a caller cannot tell a failed commit from a
                // successful one.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
