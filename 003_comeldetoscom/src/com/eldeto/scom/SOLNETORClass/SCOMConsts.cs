/*
 * Holds the fixed string names the connector code works with: class names for monitored objects,
 * relationship names that link them, two service names and the property names read from instances.
 * Every member is a const string in an internal static class, so each use is compiled in as a
 * literal inside this assembly, and nothing here holds state or needs setup. Class names are
 * dotted paths whose prefixes mirror nesting, such as Host.Agentless under Host.
 */
using System;

namespace com.eldeto.scom.SOLNETORClass
{
    /// <summary>
    /// System Class
    /// </summary>
    internal static class SCOMClassConsts
    {
            /// <summary>
            /// These two names are the only class names here outside the Eldeto naming tree.
            /// </summary>
            public const string HealthServiceShouldManageEntity = "Microsoft.SystemCenter.HealthServiceShouldManageEntity";
            public const string WinComputer = "Microsoft.Windows.Computer";
            /// <summary>
            /// These four sit directly under Eldeto.Server, beside the SSM tree rather than inside
            /// it.
            /// </summary>
            public const string TELRAVOService = "Eldeto.Server.TELRAVOServiceSoftware";
            public const string SSMConnector = "Eldeto.Server.SSMConnector";
            public const string IPMIConnector = "Eldeto.Server.IPMIConnector";
            public const string SSMGroup = "Eldeto.Server.SSMGroup";

            //host
            public const string SSMClass = "Eldeto.Server.SSM";
            /// <summary>
            /// Agentless_HostClass, IPMI_HostClass and Agent_HostClass each add one segment to this
            /// value, so all three begin with it.
            /// </summary>
            public const string HostClass = "Eldeto.Server.SSM.Host";
            public const string Agentless_HostClass = "Eldeto.Server.SSM.Host.Agentless";
            public const string IPMI_HostClass = "Eldeto.Server.SSM.Host.IPMI";
            public const string Agent_HostClass = "Eldeto.Server.SSM.Host.AgentManaged";
            public const string ServiceClass = "Eldeto.Server.SSM.Service";
            /// <summary>
            /// NodePKClass and EventClass sit directly under Eldeto.Server, not under SSM, although
            /// HostHostingNodePK and HostHostingEvent pair them with hosts.
            /// </summary>
            public const string NodePKClass = "Eldeto.Server.NodePK";
            public const string EventClass = "Eldeto.Server.Event";

            //SystemInfo
            public const string SysInfo_ComputerSystemsClass = "Eldeto.Server.SSM.SystemInfo.ComputerSystems";
            /// <summary>
            /// With ComputerSystems above, all nine SystemInfo names share the SSM.SystemInfo
            /// prefix and differ only in their last segment.
            /// </summary>
            public const string SysInfo_OSClass = "Eldeto.Server.SSM.SystemInfo.OS";
            public const string SysInfo_ProcessorsClass = "Eldeto.Server.SSM.SystemInfo.Processors";
            public const string SysInfo_MemoryClass = "Eldeto.Server.SSM.SystemInfo.Memory";
            public const string SysInfo_DiskDrivesClass = "Eldeto.Server.SSM.SystemInfo.DiskDrives";
            public const string SysInfo_NetworksClass = "Eldeto.Server.SSM.SystemInfo.Networks";
            public const string SysInfo_BIOSClass = "Eldeto.Server.SSM.SystemInfo.BIOS";
            /// <summary>
            /// This belongs to the SSM SystemInfo tree, not to the Eldeto.Server.IPMI names further
            /// down.
            /// </summary>
            public const string SysInfo_IPMIClass = "Eldeto.Server.SSM.SystemInfo.IPMI";
            public const string SysInfo_BaseboardsClass = "Eldeto.Server.SSM.SystemInfo.Baseboards";

            //Relationship
            public const string SSMGroupContainsSSM = "EldetoSSMGroupContainsSSM";
            /// <summary>
            /// Relationship values are dot-free tokens starting with Eldeto, so none can equal a
            /// dotted class name above.
            /// </summary>
            public const string EldetoDMSHostingSSM = "EldetoDMSHostingSSM";
            public const string SSMHostingHosts = "EldetoSSMHostingHosts";
            public const string HostHostingService = "EldetoHostHostingService";
            public const string HostHostingNodePK = "EldetoHostHostingNodePK";
            public const string HostHostingEvent = "EldetoHostHostingEvent";

            /// <summary>
            /// IPMI Class
            /// </summary>
            public const string IPMIGroup = "Eldeto.Server.IPMIGroup";
            /// <summary>
            /// The IPMI names reuse the Eldeto.Server prefix of the SSM names, so only the full
            /// string separates the two groups.
            /// </summary>
            public const string SensorGroup = "Eldeto.Server.IPMISensorGroup";

            /// <summary>
            /// IPMIFan differs from IPMISensorFan only by the Sensor segment, so the two name
            /// different classes.
            /// </summary>
            public const string IPMIDevice = "Eldeto.Server.IPMI.Device";
            public const string IPMIFan = "Eldeto.Server.IPMI.Fan";
            public const string IPMILanCfg = "Eldeto.Server.IPMI.LanCfg";
            public const string IPMIFRU = "Eldeto.Server.IPMI.FRU";
            /// <summary>
            /// TELRAVOSensor sits outside the IPMI.Sensor naming tree, while the four sensor kinds
            /// after it sit inside it.
            /// </summary>
            public const string TELRAVOSensor = "Eldeto.Server.TELRAVOSensor";
            public const string IPMISensorGeneral = "Eldeto.Server.IPMI.Sensor.General";
            public const string IPMISensorTemp = "Eldeto.Server.IPMI.Sensor.Temperature";
            public const string IPMISensorVolt = "Eldeto.Server.IPMI.Sensor.Voltage";
            public const string IPMISensorFan = "Eldeto.Server.IPMI.Sensor.Fan";
            public const string IPMISensorPS = "Eldeto.Server.IPMI.Sensor.PowerSupply";

            /// <summary>
            /// The last segment is spelled Nodekey, the same spelling as in
            /// EldetoIPMIHostingNodekey.
            /// </summary>
            public const string IPMINodeKey = "Eldeto.Server.IPMI.Nodekey";

            //Relationship
            public const string IPMIGroupContainsDevices = "EldetoIPMIGroupContainsDevices";
            /// <summary>
            /// These follow the same dot-free Eldeto form as the SSM relationship names.
            /// </summary>
            public const string EldetoDMSHostingBMC = "EldetoDMSHostingBMC";
            public const string EldetoIPMIHostingLanCfg = "EldetoIPMIHostingLanCfg";
            public const string EldetoIPMIHostingFRU = "EldetoIPMIHostingFRU";
            public const string EldetoIPMIHostingSensor = "EldetoIPMIHostingSensor";
            public const string EldetoIPMIHostingNodekey = "EldetoIPMIHostingNodekey";
    }

    /// <summary>
    /// Main Constants
    /// </summary>
    internal static class SCOMConsts
    {
            /// <summary>
            /// These drop the Server segment, so they differ from SSMConnector and IPMIConnector in
            /// SCOMClassConsts.
            /// </summary>
            public const string SSMServiceName = "Eldeto.SSM.Connector";
            public const string IPMIServiceName = "Eldeto.IPMI.Connector";
    }

    /// <summary>
    /// Property Name
    /// </summary>
    internal static class SCOMPropertyConsts
    {
        /// <summary>
        /// Each property value equals its identifier exactly.
        /// </summary>
        public const string PrincipalName = "PrincipalName";
        public const string ServerName = "ServerName";
        public const string IP = "IP";
        public const string HostOID = "HostOID";
        public const string ServiceOID = "ServiceOID";
        public const string KeyName = "KeyName";
        public const string EventOID = "EventOID";
        public const string Sensor = "Sensor";
    }
}
