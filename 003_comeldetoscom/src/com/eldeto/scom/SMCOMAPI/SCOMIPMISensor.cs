/*
 * Syncs one IPMI sensor reading into SCOM. No class is cached here: the management pack class is
 * picked per sensor through OMCF.GetSensorClass, and the instance is located by BMC IP and sensor
 * name. A match has its status, identifiers, reading and threshold fields rewritten and committed
 * by UpdateObject. Otherwise CreateObject fills a new, uncommitted object whose display name is
 * the sensor name. Reading and threshold values are written through OMCF.TELRAVOSensorClass,
 * whichever class the sensor resolves to.
 */
using System;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.Common;
using com.Eldeto.Log;

namespace com.eldeto.scom.SMCOMAPI
{
    public class SCOMIPMISensor
    {
        private static string EscapeCriteriaValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static EnterpriseManagementObject CreateObject(string dmsName, string bmcIP, SOLNETORClass.SensorItem item)
        {
            // Resolved outside the try, so an exception here reaches the caller instead of being
            // logged and turned into null.
            ManagementPackClass SensorClass = OMCF.GetSensorClass(item.Sensor);
            try
            {
                // The sensor name is matched as a TELRAVOSensor property together with the device
                // IP, and the first matching instance is reused.
                string WhereQuery = @"[Eldeto.Server.IPMI.Device].[IP]='" + EscapeCriteriaValue(bmcIP) + @"' And [Eldeto.Server.TELRAVOSensor].[Sensor]='" + EscapeCriteriaValue(item.Sensor) + @"'";

                IObjectReader<EnterpriseManagementObject> reader = OMCF.GetManagementObjects(SensorClass, WhereQuery);
                EnterpriseManagementObject mo;
                if (reader.Count > 0)
                {
                    mo = reader.GetData(0);
                    UpdateObject(mo, item);
                    return mo;
                }

                // The new instance takes the class picked for this sensor name; its properties are
                // then set through that class, TELRAVOSensorClass and the linked device, service
                // and computer classes.
                CreatableEnterpriseManagementObject emo = new CreatableEnterpriseManagementObject(OMCF.connector.ManagementGroup, SensorClass);

                // The sensor name is written through both SensorClass and OMCF.TELRAVOSensorClass.
                emo[SensorClass, "Sensor"].Value = StringExt.Truncate(item.Sensor, 255);
                emo[OMCF.TELRAVOSensorClass, "SensorStatus"].Value = StringExt.Truncate(item.SensorStatus, 255);
                emo[OMCF.TELRAVOSensorClass, "SensorID"].Value = StringExt.Truncate(item.SensorID, 255);
                emo[OMCF.TELRAVOSensorClass, "SensorNum"].Value = StringExt.Truncate(item.SensorNum, 255);
                emo[OMCF.TELRAVOSensorClass, "Sensor"].Value = StringExt.Truncate(item.Sensor, 255);
                emo[OMCF.TELRAVOSensorClass, "Reading"].Value = StringExt.Truncate(item.Reading, 255);
                // The four threshold values are stored as given, each passed through
                // StringExt.Truncate with a limit of 255 like every other field.
                emo[OMCF.TELRAVOSensorClass, "LowNR"].Value = StringExt.Truncate(item.LowNR, 255);
                emo[OMCF.TELRAVOSensorClass, "LowCT"].Value = StringExt.Truncate(item.LowCT, 255);
                emo[OMCF.TELRAVOSensorClass, "HighCT"].Value = StringExt.Truncate(item.HighCT, 255);
                emo[OMCF.TELRAVOSensorClass, "HighNR"].Value = StringExt.Truncate(item.HighNR, 255);

                emo[SCOMIPMIDevice.Class, "IP"].Value = StringExt.Truncate(bmcIP, 255);
                emo[TELRAVOService.Class, "ServiceName"].Value = StringExt.Truncate("Eldeto.IPMI.Connector", 255);
                emo[SCOMWinComp.Class, "PrincipalName"].Value = StringExt.Truncate(dmsName, 255);
                // The sensor name also serves as the display name, and the object is returned
                // without Commit.
                emo[SCOMSysEntity.Class, "DisplayName"].Value = StringExt.Truncate(item.Sensor, 255);
                return emo;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Rewrites the status, ID, number, reading and four thresholds, then commits; the sensor
        /// name is left as it is because it is one of the lookup values. Exceptions are logged
        /// under "smcomapi" and swallowed.
        /// </summary>
        public static void UpdateObject(EnterpriseManagementObject ManagementObject, SOLNETORClass.SensorItem item)
        {
            ManagementPackClass SensorClass = OMCF.GetSensorClass(item.Sensor);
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
                ManagementObject.Commit();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
            }
        }
    }
}
