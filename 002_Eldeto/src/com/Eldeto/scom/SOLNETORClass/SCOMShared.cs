/*
 * Collects the string identifiers shared across the code for management pack types, grouped into
 * static classes of class names, relationship names, connector service names and property names.
 * The dotted class names carry a hierarchy in their text, for example Eldeto.Server.SSM, then
 * SSM.Host, then SSM.Host.Agentless. The classes have no access modifier and so are internal,
 * visible only inside this assembly. Because the values are const, the compiler copies them into
 * each place that uses them.
 */
using System;

namespace com.eldeto.scom.SOLNETORClass
{
    // system Class
    static class SCOMClassConsts
    {
        /// <summary>
        /// These two come from the Microsoft.SystemCenter and Microsoft.Windows namespaces, not the
        /// Eldeto.Server namespace used by the names that follow.
        /// </summary>
        public const string HealthServiceShouldManageEntity = "Microsoft.SystemCenter.HealthServiceShouldManageEntity";
        public const string WinComputer = "Microsoft.Windows.Computer";
        public const string TELRAVOService = "Eldeto.Server.TELRAVOServiceSoftware";
        public const string SSMConnector = "Eldeto.Server.SSMConnector";
        public const string IPMIConnector = "Eldeto.Server.IPMIConnector";
        public const string SSMGroup = "Eldeto.Server.SSMGroup";
        public const string SSMClass = "Eldeto.Server.SSM";
        public const string HostClass = "Eldeto.Server.SSM.Host";
        public const string Agentless_HostClass = "Eldeto.Server.SSM.Host.Agentless";
        public const string IPMI_HostClass = "Eldeto.Server.SSM.Host.IPMI";
        public const string Agent_HostClass = "Eldeto.Server.SSM.Host.AgentManaged";
        public const string ServiceClass = "Eldeto.Server.SSM.Service";
        public const string NodePKClass = "Eldeto.Server.NodePK";
        public const string EventClass = "Eldeto.Server.Event";
        public const string SysInfo_ComputerSystemsClass = "Eldeto.Server.SSM.SystemInfo.ComputerSystems";
        public const string SysInfo_OSClass = "Eldeto.Server.SSM.SystemInfo.OS";
        public const string SysInfo_ProcessorsClass = "Eldeto.Server.SSM.SystemInfo.Processors";
        public const string SysInfo_MemoryClass = "Eldeto.Server.SSM.SystemInfo.Memory";
        public const string SysInfo_DiskDrivesClass = "Eldeto.Server.SSM.SystemInfo.DiskDrives";
        public const string SysInfo_NetworksClass = "Eldeto.Server.SSM.SystemInfo.Networks";
        public const string SysInfo_BIOSClass = "Eldeto.Server.SSM.SystemInfo.BIOS";
        public const string SysInfo_IPMIClass = "Eldeto.Server.SSM.SystemInfo.IPMI";
        public const string SysInfo_BaseboardsClass = "Eldeto.Server.SSM.SystemInfo.Baseboards";

        /// <summary>
        /// Relationship names use a flat form without dots, joining two names with a word such as
        /// Contains or Hosting, unlike the dotted class names.
        /// </summary>
        public const string SSMGroupContainsSSM = "EldetoSSMGroupContainsSSM";

        public const string EldetoDMSHostingSSM = "EldetoDMSHostingSSM";

        public const string SSMHostingHosts = "EldetoSSMHostingHosts";
        public const string HostHostingService = "EldetoHostHostingService";
        public const string HostHostingNodePK = "EldetoHostHostingNodePK";
        public const string HostHostingEvent = "EldetoHostHostingEvent";

        // IPMI
        public const string IPMIGroup = "Eldeto.Server.IPMIGroup";
        public const string SensorGroup = "Eldeto.Server.IPMISensorGroup";

        public const string IPMIDevice = "Eldeto.Server.IPMI.Device";
        public const string IPMIFan = "Eldeto.Server.IPMI.Fan";
        public const string IPMILanCfg = "Eldeto.Server.IPMI.LanCfg";
        public const string IPMIFRU = "Eldeto.Server.IPMI.FRU";

        public const string TELRAVOSensor = "Eldeto.Server.TELRAVOSensor";
        public const string IPMISensorGeneral = "Eldeto.Server.IPMI.Sensor.General";
        public const string IPMISensorTemp = "Eldeto.Server.IPMI.Sensor.Temperature";
        public const string IPMISensorVolt = "Eldeto.Server.IPMI.Sensor.Voltage";
        public const string IPMISensorFan = "Eldeto.Server.IPMI.Sensor.Fan";
        public const string IPMISensorPS = "Eldeto.Server.IPMI.Sensor.PowerSupply";

        /// <summary>
        /// Key class for IPMI nodes, hosted through EldetoIPMIHostingNodekey.
        /// </summary>
        public const string IPMINodeKey = "Eldeto.Server.IPMI.Nodekey";

        /// <summary>
        /// The IPMI relationship names follow the same flat pattern as the SSM ones above.
        /// </summary>
        public const string IPMIGroupContainsDevices = "EldetoIPMIGroupContainsDevices";
        public const string EldetoDMSHostingBMC = "EldetoDMSHostingBMC";

        public const string EldetoIPMIHostingLanCfg = "EldetoIPMIHostingLanCfg";
        public const string EldetoIPMIHostingFRU = "EldetoIPMIHostingFRU";
        public const string EldetoIPMIHostingSensor = "EldetoIPMIHostingSensor";
        public const string EldetoIPMIHostingNodekey = "EldetoIPMIHostingNodekey";
    }

    static class SCOMConsts
    {
        /// <summary>
        /// Service names have no Server segment, so they differ from the SSMConnector and
        /// IPMIConnector class names and the two sets cannot be used in place of each other.
        /// </summary>
        public const string SSMServiceName = "Eldeto.SSM.Connector";
        public const string IPMIServiceName = "Eldeto.IPMI.Connector";

    }

    static class SCOMPropertyConsts
    {
        /// <summary>
        /// Property names are bare words with no namespace prefix, unlike the class names.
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
