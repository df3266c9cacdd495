/*
 * Creates or refreshes the Operations Manager object for one IPMI sensor reading. The concrete
 * class comes from OMCF.GetSensorClass for the sensor name, while the status, reading and
 * threshold fields are written through OMCF.TELRAVOSensorClass. Objects are matched on BMC IP plus
 * sensor name. A match is updated and committed, a miss gives a new uncommitted object, and every
 * value is cut to 255 characters.
 */
using System;
using String = System.String;
using com.Eldeto.SMIP;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement;
using com.Eldeto.Log;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMISensor
    {
        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, SensorItem item)
        {
            // This call sits outside the try, so an exception while choosing the class reaches the
            // caller instead of being logged.
            ManagementPackClass sensorClass = OMCF.GetSensorClass(item.Sensor);

            try
            {
                // The search runs on the chosen class but matches the name through the
                // TELRAVOSensor Sensor property. Single quotes are doubled and null is searched as
                // empty, e.g. Fan'1 becomes 'Fan''1'.
                string searchCriteria = "[Eldeto.Server.IPMI.Device].[IP]='" + (bmcIP ?? "").Replace("'", "''") + "' And [Eldeto.Server.TELRAVOSensor].[Sensor]='" + (item.Sensor ?? "").Replace("'", "''") + "'";
                IObjectReader<EnterpriseManagementObject> scomSensors = OMCF.GetManagementObjects(sensorClass, searchCriteria);
                if (scomSensors.Count > 0)
                {
                    EnterpriseManagementObject mo = scomSensors.GetData(0);
                    UpdateObject(mo, item);
                    return mo;
                }
                CreatableEnterpriseManagementObject obj = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, sensorClass);

                // Sensor is written under the chosen class here and under TELRAVOSensorClass
                // below, so the name is set through both class handles.
                obj[sensorClass, "Sensor"].Value = StringExt.Truncate(item.Sensor, 255);
                obj[OMCF.TELRAVOSensorClass, "SensorStatus"].Value = StringExt.Truncate(item.SensorStatus, 255);
                obj[OMCF.TELRAVOSensorClass, "SensorID"].Value = StringExt.Truncate(item.SensorID, 255);
                obj[OMCF.TELRAVOSensorClass, "SensorNum"].Value = StringExt.Truncate(item.SensorNum, 255);
                obj[OMCF.TELRAVOSensorClass, "Sensor"].Value = StringExt.Truncate(item.Sensor, 255);
                obj[OMCF.TELRAVOSensorClass, "Reading"].Value = StringExt.Truncate(item.Reading, 255);
                obj[OMCF.TELRAVOSensorClass, "LowNR"].Value = StringExt.Truncate(item.LowNR, 255);
                obj[OMCF.TELRAVOSensorClass, "LowCT"].Value = StringExt.Truncate(item.LowCT, 255);
                obj[OMCF.TELRAVOSensorClass, "HighCT"].Value = StringExt.Truncate(item.HighCT, 255);
                obj[OMCF.TELRAVOSensorClass, "HighNR"].Value = StringExt.Truncate(item.HighNR, 255);

                obj[SCOMIPMIDevice.Class, "IP"].Value = StringExt.Truncate(bmcIP, 255);
                obj[TELRAVOService.Class, "ServiceName"].Value = StringExt.Truncate("Eldeto.IPMI.Connector", 255);
                obj[SCOMWinComp.Class, "PrincipalName"].Value = StringExt.Truncate(dmsName, 255);
                // The sensor name doubles as the display name, so each sensor object shows under
                // its own name.
                obj[SCOMSysEntity.Class, "DisplayName"].Value = StringExt.Truncate(item.Sensor, 255);

                return obj;
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                // A null return covers both a failed search and a failed build.
                return null;
            }
        }

        /// <summary>
        /// Refreshes status, IDs, reading and the four thresholds, then commits. The sensor name is
        /// not rewritten because it is part of the match.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SensorItem item)
        {
            ManagementPackClass sensorClass = OMCF.GetSensorClass(item.Sensor);

            try
            {
                ManagementObject[OMCF.TELRAVOSensorClass, "SensorStatus"].Value = StringExt.Truncate(item.SensorStatus, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "SensorID"].Value = StringExt.Truncate(item.SensorID, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "SensorNum"].Value = StringExt.Truncate(item.SensorNum, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "Reading"].Value = StringExt.Truncate(item.Reading, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "LowCT"].Value = StringExt.Truncate(item.LowCT, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "LowNR"].Value = StringExt.Truncate(item.LowNR, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "HighCT"].Value = StringExt.Truncate(item.HighCT, 255);
                ManagementObject[OMCF.TELRAVOSensorClass, "HighNR"].Value = StringExt.Truncate(item.HighNR, 255);
                // A failure here is logged and swallowed, so callers get no signal that the values
                // were not saved.
                ManagementObject.Commit();
            }
            catch (Exception e)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
            }
        }
    }
}
