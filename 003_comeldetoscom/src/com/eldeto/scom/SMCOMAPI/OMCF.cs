/*
 * Connects to the Operations Manager management group on the local machine and sends every query
 * in the class through one connector that is registered under a fixed id. The mg property supplies
 * a connected group. The connector property finds or registers that connector on top of the group
 * and initializes it. Class lookups, object readers and deletions all go through
 * connector.ManagementGroup, so each of them runs both getters first. Management pack classes are
 * resolved by name once and then kept in static fields, and objects read from the group are copied
 * into item objects or serialized strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EnterpriseManagement;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Monitoring;
using System.ComponentModel;
using com.eldeto.scom.SELLEZOSerialization;
using com.Eldeto.Log;

namespace com.eldeto.scom.SMCOMAPI
{
    /// <summary>
    /// All state is static, so every caller in the process shares the same management group,
    /// connector and cached classes. DeleteObject and CreateManagementObject are the instance
    /// members, so they can only be called on an OMCF instance.
    /// </summary>
    class OMCF
    {
        /// <summary>
        /// Taken only by the connector getter. The mg getter and the cached class properties run
        /// without it.
        /// </summary>
        private static object thisLock = new object();
        /// <summary>
        /// Created on the first mg access and reused after that. When it is found disconnected, the
        /// getter calls Reconnect on it rather than replacing it.
        /// </summary>
        private static ManagementGroup _managementGroup = null;
        /// <summary>
        /// Overwritten on every connector access with the result of GetConnector or Setup, so it
        /// holds the most recently fetched connector rather than serving as a lookup cache.
        /// </summary>
        private static MonitoringConnector _monitoringConnector = null;
        /// <summary>
        /// Taken again from mg on each connector access, so it always belongs to the group object
        /// that mg currently returns.
        /// </summary>
        private static IConnectorFrameworkManagement _cfMgmt = null;

        #region ManagementPackClass
        /// <summary>
        /// Each of these fields starts null and is filled by its matching property on first access
        /// through GetManagementPackClass. A failed lookup returns null and leaves the field null,
        /// so the next access tries the lookup again. A successful result is never refreshed or
        /// cleared, not even after RemoveMP uninstalls a pack.
        /// </summary>
        private static ManagementPackClass _ssmClass = null;
        private static ManagementPackClass _hostClass = null;
        private static ManagementPackClass _agentless_hostClass = null;
        private static ManagementPackClass _ipmi_hostClass = null;
        private static ManagementPackClass _agent_hostClass = null;
        private static ManagementPackClass _serviceClass = null;
        private static ManagementPackClass _eventClass = null;
        private static ManagementPackClass _nodePKClass = null;
        private static ManagementPackClass _sysInfo_ComputerSystemsClass = null;
        private static ManagementPackClass _sysInfo_OSClass = null;
        private static ManagementPackClass _sysInfo_ProcessorsClass = null;
        private static ManagementPackClass _sysInfo_MemoryClass = null;
        private static ManagementPackClass _sysInfo_DiskDrivesClass = null;
        private static ManagementPackClass _sysInfo_NetworksClass = null;
        private static ManagementPackClass _sysInfo_BIOSClass = null;
        private static ManagementPackClass _sysInfo_IPMIClass = null;
        private static ManagementPackClass _sysInfo_BaseboardsClass = null;
        private static ManagementPackClass _ipmiClass = null;
        private static ManagementPackClass _ipmiFan = null;
        private static ManagementPackClass _ipmiLanCfg = null;
        private static ManagementPackClass _ipmiFRUClass = null;
        private static ManagementPackClass _sensorClass = null;
        private static ManagementPackClass _sensorGeneralClass = null;
        private static ManagementPackClass _sensorTempClass = null;
        private static ManagementPackClass _sensorVoltClass = null;
        private static ManagementPackClass _sensorFanClass = null;
        private static ManagementPackClass _sensorPSClass = null;
        private static ManagementPackClass _ipmiNodeKeyClass = null;
        #endregion
        /// <summary>
        /// ManagementGroup
        /// </summary>
        public static ManagementGroup mg
        {
            // Creates the group on first use and calls Reconnect when IsConnected is false.
            // Nothing here catches an exception from the constructor or from Reconnect, so such a
            // failure reaches whoever first touched mg, connector or any class property.
            get
            {
                // Null only before the first access. After that the same object is kept for the
                // life of the process.
                if (_managementGroup == null)
                {
                    // Connects to the SDK service on the same machine, so the process must run
                    // where that service can be reached under the name localhost.
                    _managementGroup = new ManagementGroup("localhost");
                }
                // A cached group can lose its connection while the process keeps running.
                // Reconnecting reuses the same object instead of building a new one.
                if (!_managementGroup.IsConnected)
                {
                    _managementGroup.Reconnect();
                }
                return _managementGroup;
            }
        }

        /// <summary>
        /// Connector Properties
        /// </summary>
        public static MonitoringConnector connector
        {
            // Every read takes the lock, looks up the connector by its fixed id, registers it if
            // the lookup reports it missing, and initializes it if needed. Only
            // ObjectNotFoundException leads to registration. Any other failure from GetConnector
            // or from Setup leaves the getter as an exception, and the lock is released on the way
            // out.
            get
            {
                // Serializes concurrent callers, so two threads cannot both see the connector as
                // missing and both call Setup for the same id.
                lock (thisLock)
                {
                    // Because the id is fixed, every run and every call refer to the same
                    // connector record. The catch below registers it only when it does not exist
                    // yet.
                    Guid id = new Guid("31e554a0-375d-49a1-ac28-12c8130d116f");

                    // _cfMgmt is only assigned here; RemoveConnector reads connector first.
                    _cfMgmt = mg.ConnectorFramework;

                    // GetConnector reports an unknown id by throwing ObjectNotFoundException
                    // rather than returning null, which is why the registration path lives in the
                    // catch.
                    try
                    {
                        // Even when the connector already exists, this call runs on every access,
                        // so each class lookup or object query in the class costs one extra round
                        // trip to the management group.
                        _monitoringConnector = _cfMgmt.GetConnector(id);
                    }
                    catch (ObjectNotFoundException)
                    {
                        // Registration data used only the first time: the name, display name and
                        // description this connector carries in the management group.
                        ConnectorInfo connectorInfo = new ConnectorInfo();
                        connectorInfo.Description = "This is a connector for communicate Eldeto systems";
                        connectorInfo.DisplayName = "Eldeto SCOM Connector";
                        connectorInfo.Name = "Eldeto SCOM Connector";
                        // Setup registers the connector under the same fixed id that the lookup
                        // used and returns it, so the code after the catch treats both paths
                        // alike.
                        _monitoringConnector = _cfMgmt.Setup(connectorInfo, id);
                    }

                    // Initialization has its own try, so a failure here is kept apart from the
                    // lookup and registration failures above.
                    try
                    {
                        // Initialize is called only when the connector reports itself
                        // uninitialized, so repeated reads do not run it again.
                        if (!_monitoringConnector.Initialized)
                        {
                            _monitoringConnector.Initialize();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed Initialize is logged at Error level and not rethrown, so
                        // callers still receive the connector object even when initialization did
                        // not succeed.
                        MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                    }

                    // Returned inside the lock. The lock is released as soon as the getter exits,
                    // so callers use the connector without holding it.
                    return _monitoringConnector;
                }
            }
        }

        /// <summary>
        /// Clear Eldeto Connector
        /// </summary>
        public static void RemoveConnector()
        {
            // When the connector was missing, this read registers it first, so Cleanup always
            // receives a connector object for the fixed id.
            MonitoringConnector monitoringConnector = connector;
            // Exceptions from Cleanup are not caught and reach the caller. After cleanup, the next
            // connector access finds nothing under the fixed id and registers the connector again
            // through the getter's catch.
            _cfMgmt.Cleanup(monitoringConnector);
        }

        #region Eldeto Management Pack Class
        /// <summary>
        /// SSM Management Pack Class
        /// </summary>
        public static ManagementPackClass SSMClass
        {
            // Resolved on first read. Because GetManagementPackClass returns null on any failure,
            // callers have to be ready for null when no class of that name can be found.
            get
            {
                if (_ssmClass == null)
                {
                    // The string must equal the class's Name in the imported packs exactly,
                    // because the lookup compares names in a criteria expression.
                    _ssmClass = GetManagementPackClass("Eldeto.Server.SSM");
                }
                return _ssmClass;
            }
        }

        /// <summary>
        /// Host Management Pack Class
        /// </summary>
        public static ManagementPackClass HostClass
        {
            // Base host class. ManagementObjectData2Json, GetHost and GetHostObjects read host
            // properties through it, while GetHostClass chooses among the three more specific host
            // classes below.
            get
            {
                if (_hostClass == null)
                {
                    _hostClass = GetManagementPackClass("Eldeto.Server.SSM.Host");
                }
                return _hostClass;
            }
        }

        /// <summary>
        /// Returned by GetHostClass when the host type text mentions agentless in any letter case.
        /// </summary>
        public static ManagementPackClass Agentless_HostClass
        {
            get
            {
                if (_agentless_hostClass == null)
                {
                    _agentless_hostClass = GetManagementPackClass("Eldeto.Server.SSM.Host.Agentless");
                }
                return _agentless_hostClass;
            }
        }

        /// <summary>
        /// Returned by GetHostClass when the host type mentions ipmi but not agentless, because the
        /// agentless test runs first.
        /// </summary>
        public static ManagementPackClass IPMI_HostClass
        {
            get
            {
                if (_ipmi_hostClass == null)
                {
                    _ipmi_hostClass = GetManagementPackClass("Eldeto.Server.SSM.Host.IPMI");
                }
                return _ipmi_hostClass;
            }
        }

        /// <summary>
        /// Fallback class of GetHostClass for any host type that mentions neither keyword.
        /// </summary>
        public static ManagementPackClass Agent_HostClass
        {
            get
            {
                if (_agent_hostClass == null)
                {
                    _agent_hostClass = GetManagementPackClass("Eldeto.Server.SSM.Host.AgentManaged");
                }
                return _agent_hostClass;
            }
        }

        /// <summary>
        /// Maps a free-form host type to one of three host classes by case-insensitive substring
        /// tests in a fixed order: agentless first, then ipmi, then everything else. For example,
        /// "IPMI-Agentless" yields the agentless class because that test runs first, "ipmi_bmc"
        /// yields the IPMI class, and an empty string falls through to the agent-managed class. A
        /// null argument throws at ToLower, because nothing in the method catches exceptions.
        /// </summary>
        public static ManagementPackClass GetHostClass(string HostType)
        {
            // ToLower makes the test case-insensitive, and Contains matches anywhere in the text,
            // so "SNMP-Agentless-v2" also counts as agentless.
            if (HostType.ToLower().Contains("agentless"))
            {
                return OMCF.Agentless_HostClass;
            }
            else if (HostType.ToLower().Contains("ipmi"))
            {
                return OMCF.IPMI_HostClass;
            }
            else
            {
                // The default branch also covers misspelled or unknown types, so such a value maps
                // to the agent-managed class instead of failing.
                return OMCF.Agent_HostClass;
            }
        }

        /// <summary>
        /// Service Management Pack Class
        /// </summary>
        public static ManagementPackClass ServiceClass
        {
            // Service class. Its properties are read in ManagementObjectData2Json, GetService and
            // GetServiceObjects, and both of those methods enumerate every instance of it.
            get
            {
                if (_serviceClass == null)
                {
                    _serviceClass = GetManagementPackClass("Eldeto.Server.SSM.Service");
                }
                return _serviceClass;
            }
        }

        /// <summary>
        /// Event Management Pack Class
        /// </summary>
        public static ManagementPackClass EventClass
        {
            // Event class. In this class it is read only by the matching branch of
            // ManagementObjectData2Json, which indexes the event properties through it.
            get
            {
                if (_eventClass == null)
                {
                    _eventClass = GetManagementPackClass("Eldeto.Server.Event");
                }
                return _eventClass;
            }
        }

        /// <summary>
        /// NodePK Management Pack Class
        /// </summary>
        public static ManagementPackClass NodePKClass
        {
            // Read only by the NodePK branch of ManagementObjectData2Json, which copies the key,
            // license and date properties through it.
            get
            {
                if (_nodePKClass == null)
                {
                    _nodePKClass = GetManagementPackClass("Eldeto.Server.NodePK");
                }
                return _nodePKClass;
            }
        }

        /// <summary>
        /// SystemInfo ComputerSystems Management Pack Class
        /// </summary>
        public static ManagementPackClass SysInfo_ComputerSystemsClass
        {
            // The system-information classes from here on follow the same lazy pattern. Each is
            // read only by its own branch of ManagementObjectData2Json, where it is the first
            // argument of the emo[class, name] indexer.
            get
            {
                if (_sysInfo_ComputerSystemsClass == null)
                {
                    _sysInfo_ComputerSystemsClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.ComputerSystems");
                }
                return _sysInfo_ComputerSystemsClass;
            }
        }

        /// <summary>
        /// SystemInfo OS Management Pack Class
        /// </summary>
        public static ManagementPackClass SysInfo_OSClass
        {
            // Used for the operating-system fields. A null result here makes the matching
            // serialization branch fail and return the empty string.
            get
            {
                if (_sysInfo_OSClass == null)
                {
                    _sysInfo_OSClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.OS");
                }
                return _sysInfo_OSClass;
            }
        }

        /// <summary>
        /// SystemInfo Processors Management Pack Class
        /// </summary>
        public static ManagementPackClass SysInfo_ProcessorsClass
        {
            // Read by the processors branch when it copies the CPU name, speed and core counts.
            get
            {
                if (_sysInfo_ProcessorsClass == null)
                {
                    _sysInfo_ProcessorsClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Processors");
                }
                return _sysInfo_ProcessorsClass;
            }
        }

        /// <summary>
        /// SystemInfo Memory Management Pack Class
        /// </summary>
        public static ManagementPackClass SysInfo_MemoryClass
        {
            // Read by the memory branch for tag, locator, part data, capacity and speed.
            get
            {
                if (_sysInfo_MemoryClass == null)
                {
                    _sysInfo_MemoryClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Memory");
                }
                return _sysInfo_MemoryClass;
            }
        }

        /// <summary>
        /// SystemInfo DiskDrives Management Pack Class
        /// </summary>
        public static ManagementPackClass SysInfo_DiskDrivesClass
        {
            // Read by the disk branch for name, interface, size, model, serial number and
            // controller.
            get
            {
                if (_sysInfo_DiskDrivesClass == null)
                {
                    _sysInfo_DiskDrivesClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.DiskDrives");
                }
                return _sysInfo_DiskDrivesClass;
            }
        }

        /// <summary>
        /// SystemInfo Networks Management Pack Class
        /// </summary>
        public static ManagementPackClass SysInfo_NetworksClass
        {
            // Read by the networks branch, which copies the IPv4 and IPv6 addresses, four MAC
            // address slots, the mask and the description.
            get
            {
                if (_sysInfo_NetworksClass == null)
                {
                    _sysInfo_NetworksClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Networks");
                }
                return _sysInfo_NetworksClass;
            }
        }

        /// <summary>
        /// Read by the BIOS branch, including the SMBIOS version and presence fields.
        /// </summary>
        public static ManagementPackClass SysInfo_BIOSClass
        {
            get
            {
                if (_sysInfo_BIOSClass == null)
                {
                    _sysInfo_BIOSClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.BIOS");
                }
                return _sysInfo_BIOSClass;
            }
        }

        /// <summary>
        /// Read by the system-information IPMI branch for the controller's addresses and revision
        /// fields. It is a separate class from IPMIClass below.
        /// </summary>
        public static ManagementPackClass SysInfo_IPMIClass
        {
            get
            {
                if (_sysInfo_IPMIClass == null)
                {
                    _sysInfo_IPMIClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.IPMI");
                }
                return _sysInfo_IPMIClass;
            }
        }

        /// <summary>
        /// Read by the baseboards branch for product, manufacturer, serial number, asset tag and
        /// version.
        /// </summary>
        public static ManagementPackClass SysInfo_BaseboardsClass
        {
            get
            {
                if (_sysInfo_BaseboardsClass == null)
                {
                    _sysInfo_BaseboardsClass = GetManagementPackClass("Eldeto.Server.SSM.SystemInfo.Baseboards");
                }
                return _sysInfo_BaseboardsClass;
            }
        }
        
        /// <summary>
        /// IPMI Device Management Pack Class
        /// </summary>
        public static ManagementPackClass IPMIClass
        {
            // Device-level IPMI class. The IPMI device branch of ManagementObjectData2Json reads
            // IP, versions and power state through it.
            get
            {
                if (_ipmiClass == null)
                {
                    _ipmiClass = GetManagementPackClass("Eldeto.Server.IPMI.Device");
                }
                return _ipmiClass;
            }
        }

        /// <summary>
        /// IPMI Fan Management Pack Class
        /// </summary>
        public static ManagementPackClass IPMIFanClass
        {
            // Read by the fan branch, which copies the current fan mode and the set of supported
            // mode flags.
            get
            {
                if (_ipmiFan == null)
                {
                    _ipmiFan = GetManagementPackClass("Eldeto.Server.IPMI.Fan");
                }
                return _ipmiFan;
            }
        }

        /// <summary>
        /// IPMI LanCfg Management Pack Class
        /// </summary>
        public static ManagementPackClass IPMILanCfgClass
        {
            // Read by the LAN configuration branch for the address, MAC, gateway and netmask of
            // the interface.
            get
            {
                if (_ipmiLanCfg == null)
                {
                    _ipmiLanCfg = GetManagementPackClass("Eldeto.Server.IPMI.LanCfg");
                }
                return _ipmiLanCfg;
            }
        }

        /// <summary>
        /// IPMI FRU Management Pack Class
        /// </summary>
        public static ManagementPackClass IPMIFRUClass
        {
            // Read by the FRU branch, which copies the chassis, board and product inventory
            // fields.
            get
            {
                if (_ipmiFRUClass == null)
                {
                    _ipmiFRUClass = GetManagementPackClass("Eldeto.Server.IPMI.FRU");
                }
                return _ipmiFRUClass;
            }
        }

        /// <summary>
        /// IPMI Sensor Management Pack Class
        /// </summary>
        public static ManagementPackClass TELRAVOSensorClass
        {
            // Base sensor class, used by the matching branch of ManagementObjectData2Json.
            // GetSensorClass never returns it and chooses among the five more specific sensor
            // classes below instead.
            get
            {
                if (_sensorClass == null)
                {
                    _sensorClass = GetManagementPackClass("Eldeto.Server.TELRAVOSensor");
                }
                return _sensorClass;
            }
        }

        /// <summary>
        /// IPMI Sensor General Management Pack Class
        /// </summary>
        public static ManagementPackClass SensorGeneralClass
        {
            // Fallback of GetSensorClass for sensor names that match none of its keywords.
            get
            {
                if (_sensorGeneralClass == null)
                {
                    _sensorGeneralClass = GetManagementPackClass("Eldeto.Server.IPMI.Sensor.General");
                }
                return _sensorGeneralClass;
            }
        }

        /// <summary>
        /// IPMI Sensor Temperature Management Pack Class
        /// </summary>
        public static ManagementPackClass SensorTempClass
        {
            // Returned by GetSensorClass for any name containing temp. That test runs before all
            // the others, so it wins over every other keyword.
            get
            {
                if (_sensorTempClass == null)
                {
                    _sensorTempClass = GetManagementPackClass("Eldeto.Server.IPMI.Sensor.Temperature");
                }
                return _sensorTempClass;
            }
        }

        /// <summary>
        /// IPMI Sensor Voltage Management Pack Class
        /// </summary>
        public static ManagementPackClass SensorVoltClass
        {
            // Returned by GetSensorClass for names that contain one of the voltage rail fragments
            // but neither temp nor fan.
            get
            {
                if (_sensorVoltClass == null)
                {
                    _sensorVoltClass = GetManagementPackClass("Eldeto.Server.IPMI.Sensor.Voltage");
                }
                return _sensorVoltClass;
            }
        }

        /// <summary>
        /// IPMI Sensor Fan Management Pack Class
        /// </summary>
        public static ManagementPackClass SensorFanClass
        {
            // Returned by GetSensorClass for names containing fan, unless temp also appears in
            // them.
            get
            {
                if (_sensorFanClass == null)
                {
                    _sensorFanClass = GetManagementPackClass("Eldeto.Server.IPMI.Sensor.Fan");
                }
                return _sensorFanClass;
            }
        }

        /// <summary>
        /// IPMI Sensor PowerSupply Management Pack Class
        /// </summary>
        public static ManagementPackClass SensorPSClass
        {
            // Returned only when no temperature, fan or voltage keyword matched, because the power
            // supply test runs last.
            get
            {
                if (_sensorPSClass == null)
                {
                    _sensorPSClass = GetManagementPackClass("Eldeto.Server.IPMI.Sensor.PowerSupply");
                }
                return _sensorPSClass;
            }
        }

        /// <summary>
        /// IPMI Sensor Management Pack Class
        /// </summary>
        public static ManagementPackClass GetSensorClass(string SensorName)
        {
            // The tests run in the order temperature, fan, voltage, power supply, general, and the
            // first hit wins. For example, "CPU Temp" gives temperature, "FAN1" gives fan, "P12V"
            // gives voltage through 12v, "PS1 Status" gives power supply, "Fan 12V" gives fan
            // because fan is tested earlier, "PS1 12V" gives voltage because voltage is tested
            // before power supply, and "Chassis Intru" gives general. ToLower makes every test
            // case-insensitive, and a null name throws.
            if (SensorName.ToLower().Contains("temp"))
            {
                return OMCF.SensorTempClass;
            }
            else if (SensorName.ToLower().Contains("fan"))
            {
                return OMCF.SensorFanClass;
            }
            else if (SensorName.ToLower().Contains("vcore")
                     || SensorName.ToLower().Contains("vdimm")
                     || SensorName.ToLower().Contains("vccp")
                     || SensorName.ToLower().Contains("12v")
                     || SensorName.ToLower().Contains("5v")
                     || SensorName.ToLower().Contains("3.3v")
                     || SensorName.ToLower().Contains("vbat")
                     || SensorName.ToLower().Contains("vtt"))
            {
                // Any of the eight rail fragments selects the voltage class. The short fragments
                // also match inside longer names, so "P5V_STBY" and "VCC5V" both count through 5v.
                return OMCF.SensorVoltClass;
            }
            else if (SensorName.ToLower().Contains("ps status")
                     || SensorName.ToLower().Contains("ps1")
                     || SensorName.ToLower().Contains("ps2"))
            {
                // Power supply keywords come after the voltage tests, so a name that carries both
                // a rail fragment and ps1 ends in the voltage class.
                return OMCF.SensorPSClass;
            }
            else
            {
                // Names matching none of the keywords, including an empty string, end up in the
                // general class rather than causing an error.
                return OMCF.SensorGeneralClass;
            }
        }

        /// <summary>
        /// IPMI NodeKey Management Pack Class
        /// </summary>
        public static ManagementPackClass IPMINodeKeyClass
        {
            // The class name is spelled Nodekey, with a lowercase k, exactly like the case label
            // in ManagementObjectData2Json that reads through this property.
            get
            {
                if (_ipmiNodeKeyClass == null)
                {
                    _ipmiNodeKeyClass = GetManagementPackClass("Eldeto.Server.IPMI.Nodekey");
                }
                return _ipmiNodeKeyClass;
            }
        }
        #endregion

        #region Eldeto Management Object Function
        /// <summary>
        /// Get ManagementPackClass with class name
        /// </summary>
        /// <param name="classname">class name</param>
        /// <returns>class</returns>
        public static ManagementPackClass GetManagementPackClass(string classname)
        {
            // Builds a criteria expression comparing Name with the given text, asks the group's
            // type store for the matching classes and returns the first. Both no match and any
            // exception end in a logged error and a null result, so callers cannot tell the two
            // apart from the return value.
            try
            {
                // Goes through connector.ManagementGroup, so each lookup also runs the connector
                // getter, with its lock and its GetConnector call.
                IList<ManagementPackClass> ret = connector.ManagementGroup.EntityTypes.GetClasses(new ManagementPackClassCriteria("Name='" + classname + "'"));
                // An empty result is logged together with the requested name, which shows any
                // class name that does not exist in the group.
                if (ret.Count == 0)
                {
                    MyLog.writeLog("smcomapi", "ManagementPackClass not found [" + classname + "]", MyLog.LogLevel.Error);
                    return null;
                }
                // Only the first entry is used when more than one class comes back.
                return ret[0];
            }
            catch (Exception ex)
            {
                // A failing query, such as a lost connection, is logged and turned into null here
                // instead of reaching the caller.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Get ManagementPackRelationship with class name
        /// </summary>
        /// <param name="relationshipName">Relationship name</param>
        /// <returns>Relationship</returns>
        public static ManagementPackRelationship GetManagementPackRelationship(string relationshipName)
        {
            // Works like GetManagementPackClass, but for relationship types. It uses the same Name
            // criteria, keeps the first match and returns null after logging on no match or on any
            // exception.
            try
            {
                // GetRelationshipClasses searches relationship types only, so a class name passed
                // here finds nothing and returns null.
                IList<ManagementPackRelationship> ret = connector.ManagementGroup.EntityTypes.GetRelationshipClasses(new ManagementPackRelationshipCriteria("Name='" + relationshipName + "'"));
                if (ret.Count == 0)
                {
                    MyLog.writeLog("smcomapi", "ManagementPackRelationship not found [" + relationshipName + "]", MyLog.LogLevel.Error);
                    return null;
                }
                // Only the first relationship type is used when more than one comes back, just as
                // in the class lookup.
                return ret[0];
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// EnterpriseManagementObject
        /// </summary>
        /// <param name="strGuid">Object Guid</param>
        /// <returns>EnterpriseManagementObject Object</returns>
        public static EnterpriseManagementObject GetEnterpriseManagementObject(string strGuid)
        {
            try
            {
                // new Guid throws FormatException for text that is not a GUID. That failure, and
                // any lookup failure for an unknown id, lands in the catch, so the method returns
                // null instead of throwing.
                return connector.ManagementGroup.EntityObjects.GetObject<EnterpriseManagementObject>(new Guid(strGuid), ObjectQueryOptions.Default);
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// The same lookup, typed as MonitoringObject, which also carries health state. That is the
        /// type SetState and ManagementObjectData2Json take.
        /// </summary>
        public static MonitoringObject GetMonitoringObject(string strGuid)
        {
            try
            {
                return connector.ManagementGroup.EntityObjects.GetObject<MonitoringObject>(new Guid(strGuid), ObjectQueryOptions.Default);
            }
            catch (Exception ex)
            {
                // As in the method above, any failure, including bad GUID text, is logged and
                // yields null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Remove Eldeto Management EnterpriseManagementObject
        /// </summary>
        /// <param name="strGuid">EnterpriseManagementObject Object Guid</param>
        public bool DeleteObject(string strGuid)
        {
            // Looks up the object by id, queues its removal in an IncrementalDiscoveryData batch
            // and commits the batch through the connector. True means Commit returned normally.
            // False means some step threw, for example a malformed id or an unknown object.
            try
            {
                // A new batch is made for each call, so each deletion is committed on its own and
                // nothing queued here carries over to later calls.
                IncrementalDiscoveryData data = new IncrementalDiscoveryData();
                EnterpriseManagementObject emo = connector.ManagementGroup.EntityObjects.GetObject<EnterpriseManagementObject>(new Guid(strGuid), ObjectQueryOptions.Default);
                // Only the object itself is added to the batch. What else the management group
                // removes with it depends on the platform, not on this code.
                data.Remove(emo);
                // Commit takes the connector as the source of the discovery data, so the connector
                // getter runs here as well as in the lookup above.
                data.Commit(connector);
                return true;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns a reader over objects of the class. An empty queryStr reads every instance. Any
        /// other value is used as a criteria expression over the class's properties. Every
        /// exception, including criteria text the SDK rejects, is logged and turns into null, so
        /// callers must check for null before enumerating.
        /// </summary>
        public static IObjectReader<EnterpriseManagementObject> GetManagementObjects(ManagementPackClass classObject, string queryStr = "")
        {
            IObjectReader<EnterpriseManagementObject> eoCollection;
            try
            {
                // The empty string is the only value that skips the criteria. A null queryStr
                // throws NullReferenceException at this call, and the catch turns that into a null
                // result.
                if (queryStr.Equals(""))
                {
                    // Without criteria, the reader covers every instance of the class in the
                    // group.
                    eoCollection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<EnterpriseManagementObject>(classObject, ObjectQueryOptions.Default);
                }
                else
                {
                    // The criteria object is bound to classObject, so property names inside
                    // queryStr refer to that class.
                    EnterpriseManagementObjectCriteria classEOCriteria = new EnterpriseManagementObjectCriteria(queryStr, classObject);
                    eoCollection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<EnterpriseManagementObject>(classEOCriteria, ObjectQueryOptions.Default);
                }
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
            return eoCollection;
        }

        /// <summary>
        /// Resolves the name through GetManagementPackClass on every call instead of using the
        /// cached properties, so each call costs a class lookup as well as the query.
        /// </summary>
        public static IObjectReader<EnterpriseManagementObject> GetManagementObjects(string classString, string queryStr = "")
        {
            return GetManagementObjects(OMCF.GetManagementPackClass(classString), queryStr);
        }

        /// <summary>
        /// Same rules as the management object reader, including the empty-string and null
        /// handling, but it yields MonitoringObject, which exposes health state.
        /// </summary>
        public static IObjectReader<MonitoringObject> GetMonitoringObjects(ManagementPackClass classObject, string queryStr = "")
        {
            IObjectReader<MonitoringObject> moCollection;
            try
            {
                // As in the other reader, only an exactly empty string means no filter.
                if (queryStr.Equals(""))
                {
                    moCollection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<MonitoringObject>(classObject, ObjectQueryOptions.Default);
                }
                else
                {
                    // MonitoringObjectCriteria is the monitoring-object counterpart of the
                    // criteria above, bound to the same class.
                    MonitoringObjectCriteria classMOCriteria = new MonitoringObjectCriteria(queryStr, classObject);
                    moCollection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<MonitoringObject>(classMOCriteria, ObjectQueryOptions.Default);
                }
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
            return moCollection;
        }

        /// <summary>
        /// Like the string overload above, it looks the class up by name each time and passes the
        /// result on unchanged, null included.
        /// </summary>
        public static IObjectReader<MonitoringObject> GetMonitoringObjects(string classString, string queryStr = "")
        {
            return GetMonitoringObjects(OMCF.GetManagementPackClass(classString), queryStr);
        }

        /// <summary>
        /// Picks the output shape by exact match of ClassString against the class names used by the
        /// cached properties. It copies a fixed set of properties from emo into the matching item
        /// type and returns the serialized item. A null emo yields a freshly constructed item of
        /// that type in serialized form. An unknown ClassString yields the empty string, and so
        /// does any exception, after it is logged.
        /// </summary>
        public static string ManagementObjectData2Json(string ClassString, MonitoringObject emo)
        {
            // Stays empty unless a branch finishes its Serialize call, which is what makes both
            // the unknown-class path and the failure path return the empty string.
            string str = "";

            try
            {
                // The match is on the literal, case-sensitive string, so a name that differs only
                // in letter case reaches no branch and returns the empty string.
                switch (ClassString)
                {
                    // Each branch follows the same steps: the common fields Id, HealthState and
                    // LastModified first, then the class-specific properties read through
                    // emo[class, name]. The item type and the class used for indexing always
                    // belong to the same case.
                    case "Eldeto.Server.IPMI.Device":
                        // The null check comes before any property access, so a missing object
                        // never throws and the empty-item path below is taken instead.
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.IPMIItem item = new com.eldeto.scom.SOLNETORClass.IPMIItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            // LastModified is converted to UTC and then formatted with
                            // DateTime.ToString, so the text follows the current culture of the
                            // process.
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            // Every property goes through Value.ToString. A property whose Value
                            // is null makes ToString throw, which sends the whole call to the
                            // catch, so the caller gets the empty string rather than a partly
                            // filled item.
                            item.IP = emo[OMCF.IPMIClass, "IP"].Value.ToString();
                            item.Version = emo[OMCF.IPMIClass, "Version"].Value.ToString();
                            item.FWVer = emo[OMCF.IPMIClass, "FWVer"].Value.ToString();
                            item.IPMIVer = emo[OMCF.IPMIClass, "IPMIVer"].Value.ToString();
                            item.ACPIPowerState = emo[OMCF.IPMIClass, "ACPIPowerState"].Value.ToString();
                            // Serialization happens only after every property has been copied, so
                            // str never holds a half-built item.
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            // With a null emo the empty item is still serialized, so callers get
                            // the item's default shape rather than the empty string.
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.IPMIItem());
                        }
                        break;
                    // Fan modes are copied as text from their properties, whatever type the
                    // management pack declares for them.
                    case "Eldeto.Server.IPMI.Fan":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.FanItem item = new com.eldeto.scom.SOLNETORClass.FanItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.CurrentMode = emo[OMCF.IPMIFanClass, "CurrentMode"].Value.ToString();
                            item.SupportStandard = emo[OMCF.IPMIFanClass, "SupportStandard"].Value.ToString();
                            item.SupportFull = emo[OMCF.IPMIFanClass, "SupportFull"].Value.ToString();
                            item.SupportOptimal = emo[OMCF.IPMIFanClass, "SupportOptimal"].Value.ToString();
                            item.SupportPUE2 = emo[OMCF.IPMIFanClass, "SupportPUE2"].Value.ToString();
                            item.SupportHeavyIO = emo[OMCF.IPMIFanClass, "SupportHeavyIO"].Value.ToString();
                            item.SupportPUE3 = emo[OMCF.IPMIFanClass, "SupportPUE3"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.FanItem());
                        }
                        break;
                    // The LAN configuration branch copies four network properties.
                    case "Eldeto.Server.IPMI.LanCfg":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.LanCfgItem item = new com.eldeto.scom.SOLNETORClass.LanCfgItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.LanIP = emo[OMCF.IPMILanCfgClass, "LanIP"].Value.ToString();
                            item.LanMAC = emo[OMCF.IPMILanCfgClass, "LanMAC"].Value.ToString();
                            item.LanGateway = emo[OMCF.IPMILanCfgClass, "LanGateway"].Value.ToString();
                            item.LanNetmask = emo[OMCF.IPMILanCfgClass, "LanNetmask"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.LanCfgItem());
                        }
                        break;
                    // The FRU branch copies the longest fixed set of inventory fields. Any one of
                    // them being null fails the whole conversion.
                    case "Eldeto.Server.IPMI.FRU":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.FRUItem item = new com.eldeto.scom.SOLNETORClass.FRUItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.ChassisType = emo[OMCF.IPMIFRUClass, "ChassisType"].Value.ToString();
                            item.ChassisPartNumber = emo[OMCF.IPMIFRUClass, "ChassisPartNumber"].Value.ToString();
                            item.ChassisSerialNumber = emo[OMCF.IPMIFRUClass, "ChassisSerialNumber"].Value.ToString();
                            item.BoardMfgDatetime = emo[OMCF.IPMIFRUClass, "BoardMfgDatetime"].Value.ToString();
                            item.BoardManufacturerName = emo[OMCF.IPMIFRUClass, "BoardManufacturerName"].Value.ToString();
                            item.BoardProductName = emo[OMCF.IPMIFRUClass, "BoardProductName"].Value.ToString();
                            item.BoardSerialNumber = emo[OMCF.IPMIFRUClass, "BoardSerialNumber"].Value.ToString();
                            item.BoardPartNumber = emo[OMCF.IPMIFRUClass, "BoardPartNumber"].Value.ToString();
                            item.ProductManufacturerName = emo[OMCF.IPMIFRUClass, "ProductManufacturerName"].Value.ToString();
                            item.ProductName = emo[OMCF.IPMIFRUClass, "ProductName"].Value.ToString();
                            item.ProductPartModelNumber = emo[OMCF.IPMIFRUClass, "ProductPartModelNumber"].Value.ToString();
                            item.ProductVersion = emo[OMCF.IPMIFRUClass, "ProductVersion"].Value.ToString();
                            item.ProductSerialNumber = emo[OMCF.IPMIFRUClass, "ProductSerialNumber"].Value.ToString();
                            item.ProductAssetTag = emo[OMCF.IPMIFRUClass, "ProductAssetTag"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.FRUItem());
                        }
                        break;
                    // Reading and thresholds are copied as the text their properties produce, not
                    // as numbers.
                    case "Eldeto.Server.TELRAVOSensor":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SensorItem item = new com.eldeto.scom.SOLNETORClass.SensorItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.SensorStatus = emo[OMCF.TELRAVOSensorClass, "SensorStatus"].Value.ToString();
                            item.SensorID = emo[OMCF.TELRAVOSensorClass, "SensorID"].Value.ToString();
                            item.SensorNum = emo[OMCF.TELRAVOSensorClass, "SensorNum"].Value.ToString();
                            item.Sensor = emo[OMCF.TELRAVOSensorClass, "Sensor"].Value.ToString();
                            item.Reading = emo[OMCF.TELRAVOSensorClass, "Reading"].Value.ToString();
                            item.LowNR = emo[OMCF.TELRAVOSensorClass, "LowNR"].Value.ToString();
                            item.LowCT = emo[OMCF.TELRAVOSensorClass, "LowCT"].Value.ToString();
                            item.HighCT = emo[OMCF.TELRAVOSensorClass, "HighCT"].Value.ToString();
                            item.HighNR = emo[OMCF.TELRAVOSensorClass, "HighNR"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SensorItem());
                        }
                        break;
                    // Reads through IPMINodeKeyClass. Its case label must match that property's
                    // class name exactly.
                    case "Eldeto.Server.IPMI.Nodekey":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.NodekeyItem item = new com.eldeto.scom.SOLNETORClass.NodekeyItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.KeyName = emo[OMCF.IPMINodeKeyClass, "KeyName"].Value.ToString();
                            item.NodekeyStatus = emo[OMCF.IPMINodeKeyClass, "NodekeyStatus"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.NodekeyItem());
                        }
                        break;
                    // The SSM, Host, Service, Event and NodePK branches also copy emo.Name. The
                    // IPMI, sensor, node key and system-information branches leave Name unset.
                    case "Eldeto.Server.SSM":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SSMItem item = new com.eldeto.scom.SOLNETORClass.SSMItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            // Name is read with ToString as well, so a null name sends the call to
                            // the catch like any other missing value.
                            item.Name = emo.Name.ToString();
                            item.IP = emo[OMCF.SSMClass, "IP"].Value.ToString();
                            item.Version = emo[OMCF.SSMClass, "Version"].Value.ToString();
                            item.HostCount = emo[OMCF.SSMClass, "HostCount"].Value.ToString();
                            item.ServiceCount = emo[OMCF.SSMClass, "ServiceCount"].Value.ToString();
                            item.LastCheck = emo[OMCF.SSMClass, "LastCheck"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SSMItem());
                        }
                        break;
                    // Host properties are always read through the base HostClass, whichever of the
                    // three specific host classes GetHostClass would choose for the object.
                    case "Eldeto.Server.SSM.Host":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.HostItem item = new com.eldeto.scom.SOLNETORClass.HostItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.Name = emo.Name.ToString();
                            item.SSMAddress = emo[OMCF.HostClass, "SSMAddress"].Value.ToString();
                            item.HostOID = emo[OMCF.HostClass, "HostOID"].Value.ToString();
                            item.HostName = emo[OMCF.HostClass, "HostName"].Value.ToString();
                            item.Address = emo[OMCF.HostClass, "Address"].Value.ToString();
                            item.LastCheck = emo[OMCF.HostClass, "LastCheck"].Value.ToString();
                            item.Status = emo[OMCF.HostClass, "Status"].Value.ToString();
                            item.StateType = emo[OMCF.HostClass, "StateType"].Value.ToString();
                            item.StatusInformation = emo[OMCF.HostClass, "StatusInformation"].Value.ToString();
                            item.Type = emo[OMCF.HostClass, "Type"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.HostItem());
                        }
                        break;
                    // The Service branch copies its own copy of the host identifiers. No separate
                    // host lookup is made.
                    case "Eldeto.Server.SSM.Service":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.ServiceItem item = new com.eldeto.scom.SOLNETORClass.ServiceItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.Name = emo.Name.ToString();
                            item.SSMAddress = emo[OMCF.ServiceClass, "SSMAddress"].Value.ToString();
                            item.HostOID = emo[OMCF.ServiceClass, "HostOID"].Value.ToString();
                            item.ServiceOID = emo[OMCF.ServiceClass, "ServiceOID"].Value.ToString();
                            item.HostName = emo[OMCF.ServiceClass, "HostName"].Value.ToString();
                            item.HostAddress = emo[OMCF.ServiceClass, "HostAddress"].Value.ToString();
                            item.ServiceName = emo[OMCF.ServiceClass, "ServiceName"].Value.ToString();
                            item.LastCheck = emo[OMCF.ServiceClass, "LastCheck"].Value.ToString();
                            item.Status = emo[OMCF.ServiceClass, "Status"].Value.ToString();
                            item.StatusInformation = emo[OMCF.ServiceClass, "StatusInformation"].Value.ToString();
                            item.StateType = emo[OMCF.ServiceClass, "StateType"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.ServiceItem());
                        }
                        break;
                    // The event's Time property is copied as plain text. Only LastModified gets
                    // the UTC conversion.
                    case "Eldeto.Server.Event":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.EventItem item = new com.eldeto.scom.SOLNETORClass.EventItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.Name = emo.Name.ToString();
                            item.EventOID = emo[OMCF.EventClass, "EventOID"].Value.ToString();
                            item.TargetOID = emo[OMCF.EventClass, "TargetOID"].Value.ToString();
                            item.Type = emo[OMCF.EventClass, "Type"].Value.ToString();
                            item.Severity = emo[OMCF.EventClass, "Severity"].Value.ToString();
                            item.Message = emo[OMCF.EventClass, "Message"].Value.ToString();
                            item.Time = emo[OMCF.EventClass, "Time"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.EventItem());
                        }
                        break;
                    // CreationDate and ExpirationDate arrive as the text of their property values.
                    // They are neither converted to UTC nor reformatted, unlike LastModified.
                    case "Eldeto.Server.NodePK":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.NodePKItem item = new com.eldeto.scom.SOLNETORClass.NodePKItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.Name = emo.Name.ToString();
                            item.KeyName = emo[OMCF.NodePKClass, "KeyName"].Value.ToString();
                            item.LicenseId = emo[OMCF.NodePKClass, "LicenseId"].Value.ToString();
                            item.SwVersion = emo[OMCF.NodePKClass, "SwVersion"].Value.ToString();
                            item.InvoiceNum = emo[OMCF.NodePKClass, "InvoiceNum"].Value.ToString();
                            item.CreationDate = emo[OMCF.NodePKClass, "CreationDate"].Value.ToString();
                            item.ExpirationDate = emo[OMCF.NodePKClass, "ExpirationDate"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.NodePKItem());
                        }
                        break;
                    // The system-information branches copy Id, HealthState and LastModified but
                    // not Name.
                    case "Eldeto.Server.SSM.SystemInfo.ComputerSystems":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_ComputerSystemsItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_ComputerSystemsItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.csName = emo[OMCF.SysInfo_ComputerSystemsClass, "csName"].Value.ToString();
                            item.csManufacturer = emo[OMCF.SysInfo_ComputerSystemsClass, "csManufacturer"].Value.ToString();
                            item.csModel = emo[OMCF.SysInfo_ComputerSystemsClass, "csModel"].Value.ToString();
                            item.csNumOfProcessors = emo[OMCF.SysInfo_ComputerSystemsClass, "csNumOfProcessors"].Value.ToString();
                            item.csTotalMemory = emo[OMCF.SysInfo_ComputerSystemsClass, "csTotalMemory"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_ComputerSystemsItem());
                        }
                        break;
                    case "Eldeto.Server.SSM.SystemInfo.OS":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_OSItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_OSItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.osCaption = emo[OMCF.SysInfo_OSClass, "osCaption"].Value.ToString();
                            item.osVersion = emo[OMCF.SysInfo_OSClass, "osVersion"].Value.ToString();
                            item.osManufacturer = emo[OMCF.SysInfo_OSClass, "osManufacturer"].Value.ToString();
                            item.osCSDVersion = emo[OMCF.SysInfo_OSClass, "osCSDVersion"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_OSItem());
                        }
                        break;
                    case "Eldeto.Server.SSM.SystemInfo.Processors":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_ProcessorsItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_ProcessorsItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.cpuName = emo[OMCF.SysInfo_ProcessorsClass, "cpuName"].Value.ToString();
                            item.cpuDescription = emo[OMCF.SysInfo_ProcessorsClass, "cpuDescription"].Value.ToString();
                            item.cpuSocketDesignation = emo[OMCF.SysInfo_ProcessorsClass, "cpuSocketDesignation"].Value.ToString();
                            item.cpuManufacturer = emo[OMCF.SysInfo_ProcessorsClass, "cpuManufacturer"].Value.ToString();
                            item.cpuCurrentSpeed = emo[OMCF.SysInfo_ProcessorsClass, "cpuCurrentSpeed"].Value.ToString();
                            item.cpuCoreCount = emo[OMCF.SysInfo_ProcessorsClass, "cpuCoreCount"].Value.ToString();
                            item.cpuCoreEnabled = emo[OMCF.SysInfo_ProcessorsClass, "cpuCoreEnabled"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_ProcessorsItem());
                        }
                        break;
                    case "Eldeto.Server.SSM.SystemInfo.Memory":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_MemoryItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_MemoryItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.memTag = emo[OMCF.SysInfo_MemoryClass, "memTag"].Value.ToString();
                            item.memDeviceLocator = emo[OMCF.SysInfo_MemoryClass, "memDeviceLocator"].Value.ToString();
                            item.memManufacturer = emo[OMCF.SysInfo_MemoryClass, "memManufacturer"].Value.ToString();
                            item.memManufacturingDate = emo[OMCF.SysInfo_MemoryClass, "memManufacturingDate"].Value.ToString();
                            item.memPartNumber = emo[OMCF.SysInfo_MemoryClass, "memPartNumber"].Value.ToString();
                            item.memSerialNumber = emo[OMCF.SysInfo_MemoryClass, "memSerialNumber"].Value.ToString();
                            item.memCapacity = emo[OMCF.SysInfo_MemoryClass, "memCapacity"].Value.ToString();
                            item.memSpeed = emo[OMCF.SysInfo_MemoryClass, "memSpeed"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_MemoryItem());
                        }
                        break;
                    // diskSize is copied as text, so any unit or scaling is whatever the stored
                    // property holds.
                    case "Eldeto.Server.SSM.SystemInfo.DiskDrives":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_DiskDrivesItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_DiskDrivesItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.diskName = emo[OMCF.SysInfo_DiskDrivesClass, "diskName"].Value.ToString();
                            item.diskInterfaceType = emo[OMCF.SysInfo_DiskDrivesClass, "diskInterfaceType"].Value.ToString();
                            item.diskSize = emo[OMCF.SysInfo_DiskDrivesClass, "diskSize"].Value.ToString();
                            item.diskModel = emo[OMCF.SysInfo_DiskDrivesClass, "diskModel"].Value.ToString();
                            item.diskSerialNumber = emo[OMCF.SysInfo_DiskDrivesClass, "diskSerialNumber"].Value.ToString();
                            item.diskControllerName = emo[OMCF.SysInfo_DiskDrivesClass, "diskControllerName"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_DiskDrivesItem());
                        }
                        break;
                    // All four MAC address properties are read, so an object with any of them null
                    // makes the whole conversion fail.
                    case "Eldeto.Server.SSM.SystemInfo.Networks":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_NetworksItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_NetworksItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.netIPv4Address = emo[OMCF.SysInfo_NetworksClass, "netIPv4Address"].Value.ToString();
                            item.netIPv6Address = emo[OMCF.SysInfo_NetworksClass, "netIPv6Address"].Value.ToString();
                            item.netMACAddress = emo[OMCF.SysInfo_NetworksClass, "netMACAddress"].Value.ToString();
                            item.netMACAddress2 = emo[OMCF.SysInfo_NetworksClass, "netMACAddress2"].Value.ToString();
                            item.netMACAddress3 = emo[OMCF.SysInfo_NetworksClass, "netMACAddress3"].Value.ToString();
                            item.netMACAddress4 = emo[OMCF.SysInfo_NetworksClass, "netMACAddress4"].Value.ToString();
                            item.netSubnetMask = emo[OMCF.SysInfo_NetworksClass, "netSubnetMask"].Value.ToString();
                            item.netDescription = emo[OMCF.SysInfo_NetworksClass, "netDescription"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_NetworksItem());
                        }
                        break;
                    case "Eldeto.Server.SSM.SystemInfo.BIOS":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_BIOSItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_BIOSItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.biosManufacturer = emo[OMCF.SysInfo_BIOSClass, "biosManufacturer"].Value.ToString();
                            item.biosVersion = emo[OMCF.SysInfo_BIOSClass, "biosVersion"].Value.ToString();
                            item.biosReleaseDate = emo[OMCF.SysInfo_BIOSClass, "biosReleaseDate"].Value.ToString();
                            item.biosSMBIOSMajorVersion = emo[OMCF.SysInfo_BIOSClass, "biosSMBIOSMajorVersion"].Value.ToString();
                            item.biosSMBIOSMinorVersion = emo[OMCF.SysInfo_BIOSClass, "biosSMBIOSMinorVersion"].Value.ToString();
                            item.biosSMBIOSPresent = emo[OMCF.SysInfo_BIOSClass, "biosSMBIOSPresent"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_BIOSItem());
                        }
                       break;
                    // This branch reads through SysInfo_IPMIClass, not the device-level IPMIClass.
                    case "Eldeto.Server.SSM.SystemInfo.IPMI":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_IPMIItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_IPMIItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.bmcIPAddress = emo[OMCF.SysInfo_IPMIClass, "bmcIPAddress"].Value.ToString();
                            item.bmcMACAddress = emo[OMCF.SysInfo_IPMIClass, "bmcMACAddress"].Value.ToString();
                            item.bmcIPMIRevision = emo[OMCF.SysInfo_IPMIClass, "bmcIPMIRevision"].Value.ToString();
                            item.bmcType = emo[OMCF.SysInfo_IPMIClass, "bmcType"].Value.ToString();
                            item.bmcFWRevision = emo[OMCF.SysInfo_IPMIClass, "bmcFWRevision"].Value.ToString();
                            item.bmcNMRevision = emo[OMCF.SysInfo_IPMIClass, "bmcNMRevision"].Value.ToString();
                            item.bmcMEFWVersion = emo[OMCF.SysInfo_IPMIClass, "bmcMEFWVersion"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_IPMIItem());
                        }
                        break;
                    case "Eldeto.Server.SSM.SystemInfo.Baseboards":
                        if (emo != null)
                        {
                            com.eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem item = new com.eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem();
                            item.Id = emo.Id;
                            item.HealthState = emo.HealthState.ToString();
                            item.LastModified = emo.LastModified.ToUniversalTime().ToString();
                            item.boardProduct = emo[OMCF.SysInfo_BaseboardsClass, "boardProduct"].Value.ToString();
                            item.boardManufacturer = emo[OMCF.SysInfo_BaseboardsClass, "boardManufacturer"].Value.ToString();
                            item.boardSerialNumber = emo[OMCF.SysInfo_BaseboardsClass, "boardSerialNumber"].Value.ToString();
                            item.boardAssetTag = emo[OMCF.SysInfo_BaseboardsClass, "boardAssetTag"].Value.ToString();
                            item.boardVersion = emo[OMCF.SysInfo_BaseboardsClass, "boardVersion"].Value.ToString();
                            str = Serializer.Serialize(item);
                        }
                        else
                        {
                            str = Serializer.Serialize(new com.eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem());
                        }
                        break;
                }

                // A ClassString that matches no case reaches this point without running any branch
                // and returns the initial empty string, with no Error entry in the log.
                return str;
            }
            catch (Exception ex)
            {
                // Two Error entries are written: first the stack trace and message, then the class
                // name, plus the object id when emo is not null.
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                if (emo != null)
                    MyLog.writeLog("smcomapi", "ManagementObjectData2Json exception: " + ClassString + " " + emo.Id + " " + ex.Message, MyLog.LogLevel.Error);
                else
                    MyLog.writeLog("smcomapi", "ManagementObjectData2Json exception: " + ClassString + " " + ex.Message, MyLog.LogLevel.Error);
                // Failure returns the same value as an unknown class, so callers cannot tell the
                // two apart from the result.
                return "";
            }
            finally
            {
                // finally runs on every path, including after the return in the catch, so the
                // Debug entry always records exactly the string handed back.
                MyLog.writeLog("smcomapi", str, MyLog.LogLevel.Debug);
            }
        }
        #endregion

        #region SCOM Function
        /// <summary>
        /// Host Information
        /// </summary>
        /// <param name="TargetGUID">Host Object Guid</param>
        /// <returns>Host Object</returns>
        public static com.eldeto.scom.SOLNETORClass.HostItem GetHost(string TargetGUID)
        {
            // Scans every host-class object and compares the text of each Guid with TargetGUID.
            // The first match is copied into a HostItem, no match gives an empty HostItem, and an
            // exception gives null. Guid.ToString produces lowercase hex with hyphens, so an id
            // passed in upper case or inside braces never matches and returns the empty item.
            try
            {
                    
                // Reads the whole class rather than fetching by id, so the time this takes grows
                // with the number of host objects.
                IObjectReader<EnterpriseManagementObject> emo_collection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<EnterpriseManagementObject>(OMCF.HostClass, ObjectQueryOptions.Default);
                foreach (EnterpriseManagementObject emo in emo_collection)
                {
                    // The comparison is an exact, ordinal string comparison, so a null TargetGUID
                    // simply matches nothing.
                    if (emo.Id.ToString().Equals(TargetGUID))
                    {
                        // Unlike the Host branch of ManagementObjectData2Json, this copy sets
                        // neither HealthState nor LastModified.
                        return new com.eldeto.scom.SOLNETORClass.HostItem()
                        {
                            Id = emo.Id,
                            Name = emo.Name.ToString(),
                            SSMAddress = emo[OMCF.HostClass, "SSMAddress"].Value.ToString(),
                            HostOID = emo[OMCF.HostClass, "HostOID"].Value.ToString(),
                            HostName = emo[OMCF.HostClass, "HostName"].Value.ToString(),
                            Address = emo[OMCF.HostClass, "Address"].Value.ToString(),
                            LastCheck = emo[OMCF.HostClass, "LastCheck"].Value.ToString(),
                            Status = emo[OMCF.HostClass, "Status"].Value.ToString(),
                            StateType = emo[OMCF.HostClass, "StateType"].Value.ToString(),
                            StatusInformation = emo[OMCF.HostClass, "StatusInformation"].Value.ToString(),
                            Type = emo[OMCF.HostClass, "Type"].Value.ToString()
                        };
                    }
                }
                // An empty item signals not found. Null is returned only from the catch on
                // failure.
                return new com.eldeto.scom.SOLNETORClass.HostItem();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                // Any exception while enumerating or copying, such as a null property value on the
                // matching host, is logged and gives null.
                return null;
            }
        }

        /// <summary>
        /// Host Object List
        /// </summary>
        /// <param name="SSMAddress">SSM Server IP</param>
        /// <returns>Host Object List</returns>
        public static List<com.eldeto.scom.SOLNETORClass.HostItem> GetHostObjects(string SSMAddress = "")
        {
            // Returns every host object, or only those whose SSMAddress property matches the
            // argument when one is given; the default empty string turns the filter off. On any
            // exception, for example a host with a null property value, the partly built list is
            // discarded and null is returned.
            try
            {
                List<com.eldeto.scom.SOLNETORClass.HostItem> ret = new List<com.eldeto.scom.SOLNETORClass.HostItem>();
                // Like GetHost, this enumerates every instance of HostClass and filters in memory
                // rather than in the query.
                IObjectReader<EnterpriseManagementObject> emo_collection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<EnterpriseManagementObject>(OMCF.HostClass, ObjectQueryOptions.Default);
                foreach (EnterpriseManagementObject emo in emo_collection)
                {
                    // The first branch does nothing on purpose. Objects that pass the filter are
                    // copied in the else branch.
                    if ((SSMAddress.NotEquals("") && emo[OMCF.HostClass, "SSMAddress"].Value.ToString().NotEquals(SSMAddress)))
                    {
                        // pass
                    }
                    else
                    {
                        // The copy leaves HealthState and LastModified unset, the same as GetHost.
                        com.eldeto.scom.SOLNETORClass.HostItem item = new com.eldeto.scom.SOLNETORClass.HostItem();
                        item.Id = emo.Id;
                        item.Name = emo.Name.ToString();
                        item.SSMAddress = emo[OMCF.HostClass, "SSMAddress"].Value.ToString();
                        item.HostOID = emo[OMCF.HostClass, "HostOID"].Value.ToString();
                        item.HostName = emo[OMCF.HostClass, "HostName"].Value.ToString();
                        item.Address = emo[OMCF.HostClass, "Address"].Value.ToString();
                        item.LastCheck = emo[OMCF.HostClass, "LastCheck"].Value.ToString();
                        item.Status = emo[OMCF.HostClass, "Status"].Value.ToString();
                        item.StateType = emo[OMCF.HostClass, "StateType"].Value.ToString();
                        item.StatusInformation = emo[OMCF.HostClass, "StatusInformation"].Value.ToString();
                        item.Type = emo[OMCF.HostClass, "Type"].Value.ToString();
                        ret.Add(item);
                    }
                }
                
                // An empty list means no host matched. Null is kept for failures, so callers can
                // tell the two cases apart.
                return ret;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Service Information
        /// </summary>
        /// <param name="TargetGUID">Service Object GUID</param>
        /// <returns>Service Object</returns>
        public static com.eldeto.scom.SOLNETORClass.ServiceItem GetService(string TargetGUID)
        {
            // Same pattern as GetHost: it enumerates all service objects, compares the Guid text
            // exactly, returns the first match, gives an empty item when nothing matches and gives
            // null on an exception.
            try
            {
                IObjectReader<EnterpriseManagementObject> emo_collection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<EnterpriseManagementObject>(OMCF.ServiceClass, ObjectQueryOptions.Default);
                foreach (EnterpriseManagementObject emo in emo_collection)
                {
                    // The same text comparison as in GetHost, so the id must be in the lowercase,
                    // hyphenated form that Guid.ToString produces.
                    if (emo.Id.ToString().Equals(TargetGUID))
                    {
                        com.eldeto.scom.SOLNETORClass.ServiceItem item = new com.eldeto.scom.SOLNETORClass.ServiceItem();
                        item.Id = emo.Id;
                        item.Name = emo.Name.ToString();
                        item.SSMAddress = emo[OMCF.ServiceClass, "SSMAddress"].Value.ToString();
                        item.HostOID = emo[OMCF.ServiceClass, "HostOID"].Value.ToString();
                        item.ServiceOID = emo[OMCF.ServiceClass, "ServiceOID"].Value.ToString();
                        item.HostName = emo[OMCF.ServiceClass, "HostName"].Value.ToString();
                        item.HostAddress = emo[OMCF.ServiceClass, "HostAddress"].Value.ToString();
                        item.ServiceName = emo[OMCF.ServiceClass, "ServiceName"].Value.ToString();
                        item.LastCheck = emo[OMCF.ServiceClass, "LastCheck"].Value.ToString();
                        item.Status = emo[OMCF.ServiceClass, "Status"].Value.ToString();
                        item.StatusInformation = emo[OMCF.ServiceClass, "StatusInformation"].Value.ToString();
                        item.StateType = emo[OMCF.ServiceClass, "StateType"].Value.ToString();
                        return item;
                    }
                }

                // An empty ServiceItem means no service had that id.
                return new com.eldeto.scom.SOLNETORClass.ServiceItem();
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                // Null means the enumeration or a property read threw. The exception has been
                // logged by this point.
                return null;
            }
        }

        /// <summary>
        /// Service Object List
        /// </summary>
        /// <param name="SSMAddress">SSM Server IP</param>
        /// <param name="HostOID">Host OID</param>
        /// <returns>Service Object List</returns>
        public static List<com.eldeto.scom.SOLNETORClass.ServiceItem> GetServiceObjects(string SSMAddress = "", string HostOID = "")
        {
            // Two independent optional filters, and both must hold for a service to be included.
            // An empty value turns its filter off. For example, SSMAddress "X" with an empty
            // HostOID returns every service under X, and giving both returns only that host's
            // services on that server.
            try
            {
                List<com.eldeto.scom.SOLNETORClass.ServiceItem> ret = new List<com.eldeto.scom.SOLNETORClass.ServiceItem>();
                IObjectReader<EnterpriseManagementObject> emo_collection = OMCF.connector.ManagementGroup.EntityObjects.GetObjectReader<EnterpriseManagementObject>(OMCF.ServiceClass, ObjectQueryOptions.Default);
                foreach (EnterpriseManagementObject emo in emo_collection)
                {
                    // The comparisons use exact, case-sensitive String.Equals, so address or OID
                    // text that differs in letter case or spacing does not match.
                    if ((SSMAddress.Equals("") || emo[OMCF.ServiceClass, "SSMAddress"].Value.ToString().Equals(SSMAddress)) &&
                        (HostOID.Equals("") || emo[OMCF.ServiceClass, "HostOID"].Value.ToString().Equals(HostOID)))
                    {
                        com.eldeto.scom.SOLNETORClass.ServiceItem item = new com.eldeto.scom.SOLNETORClass.ServiceItem();
                        item.Id = emo.Id;
                        item.Name = emo.Name.ToString();
                        item.SSMAddress = emo[OMCF.ServiceClass, "SSMAddress"].Value.ToString();
                        item.HostOID = emo[OMCF.ServiceClass, "HostOID"].Value.ToString();
                        item.ServiceOID = emo[OMCF.ServiceClass, "ServiceOID"].Value.ToString();
                        item.HostName = emo[OMCF.ServiceClass, "HostName"].Value.ToString();
                        item.HostAddress = emo[OMCF.ServiceClass, "HostAddress"].Value.ToString();
                        item.ServiceName = emo[OMCF.ServiceClass, "ServiceName"].Value.ToString();
                        item.LastCheck = emo[OMCF.ServiceClass, "LastCheck"].Value.ToString();
                        item.Status = emo[OMCF.ServiceClass, "Status"].Value.ToString();
                        item.StatusInformation = emo[OMCF.ServiceClass, "StatusInformation"].Value.ToString();
                        item.StateType = emo[OMCF.ServiceClass, "StateType"].Value.ToString();
                        ret.Add(item);
                    }
                }

                // An empty list means nothing matched the filters. Null means the scan failed.
                return ret;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("smcomapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error);
                return null;
            }
        }
        #endregion

        #region Utility
        /// <summary>
        /// Remove ManagementPack from MGroup
        /// </summary>
        /// <param name="mpName">ManagementPack Name</param>
        /// <returns>Remove Result</returns>
        public static bool RemoveMP(string mpName)
        {
            // Looks up management packs by exact name and uninstalls the first one found. It
            // returns false when the name matches nothing, because indexing the empty list throws
            // inside the try, or when the uninstall throws; otherwise it returns true. The lookup
            // itself sits outside the try, so a failing query throws to the caller instead of
            // returning false.
            ManagementPackCriteria criteria_removeMP = new ManagementPackCriteria("Name = '" + mpName + "'");

            // This also runs the connector getter, so registering or initializing the connector
            // can happen here before the lookup.
            IList<ManagementPack> mCollection = connector.ManagementGroup.ManagementPacks.GetManagementPacks(criteria_removeMP);
            try
            {
                // The cached class fields in this class are not cleared here, so classes resolved
                // earlier from the removed pack keep their old values.
                connector.ManagementGroup.ManagementPacks.UninstallManagementPack(mCollection[0]);
            }
            catch
            {
                // The exception is dropped without any log entry, unlike the other failure paths
                // in this class.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Builds an in-memory object of the class, bound to the connector's group. Nothing is
        /// stored in the group until the caller adds it to discovery data and commits it.
        /// </summary>
        public CreatableEnterpriseManagementObject CreateManagementObject(ManagementPackClass _class)
        {
            return new CreatableEnterpriseManagementObject(connector.ManagementGroup, _class);
        }

        /// <summary>
        /// Set State
        /// </summary>
        /// <param name="monitoringObject">Monitoring Object</param>
        /// <param name="healthState">State Type</param>
        public static void SetState(MonitoringObject monitoringObject, HealthState healthState)
        {
            // Turns a health state into a custom monitoring event on the object: Error gives id 1,
            // Warning gives 2 and Success gives 3. Any other state, for example Uninitialized,
            // returns without inserting anything.
            int eventID;
            switch(healthState)
            {
                case HealthState.Error:
                    eventID = 1;
                    break;
                case HealthState.Warning:
                    eventID = 2;
                    break;
                case HealthState.Success:
                    eventID = 3;
                    break;
                // Returning here instead of picking a default id means an unsupported state leaves
                // the object's events unchanged.
                default:
                    return;
            }
            // OMCF is passed as the event's publisher name, and the id chosen above is what tells
            // the three states apart.
            CustomMonitoringEvent mon_event = new CustomMonitoringEvent("OMCF", eventID);
            // The event is inserted right away against the object, and exceptions from the insert
            // are not caught here.
            monitoringObject.InsertCustomMonitoringEvent(mon_event);
        }
        #endregion
    }
}
