/*
 * Plain data classes whose inheritance chain mirrors a monitoring class hierarchy, each naming its
 * model class in a comment. Every type inherits Id, Name, HealthState and LastModified from
 * GenericObject, and every type below SystemEntity also gets DisplayName. Every value other than
 * Id is a string. The string properties start as "" when an object is created with new, so unset
 * values read as empty rather than null. DataContractJsonSerializer handles such classes without
 * contract attributes through their public read/write properties. It does not run constructors
 * when reading, so a member missing from the JSON stays null instead of "".
 */
using System;
using Microsoft.EnterpriseManagement.Configuration;
using EMGO = Microsoft.EnterpriseManagement.Common.EnterpriseManagementObject;

namespace com.eldeto.scom.SOLNETORClass
{
    /// <summary>
    /// Root of the chain: Id defaults to Guid.Empty, and LastModified is kept as text, so no date
    /// parsing happens in these types.
    /// </summary>
    public class GenericObject
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = "";
        public string HealthState { get; set; } = "";
        public string LastModified { get; set; } = "";
    }

    public class SystemEntity : GenericObject
    {
        // System.Entity
        public string DisplayName { get; set; } = "";
    }

    /// <summary>
    /// This and the next four empty classes add no members and only keep the chain intact.
    /// SystemDevice parents HostItem and ServiceItem, SystemLocalApplication parents the service
    /// branch and DMSItem, and SystemLogicalHardware parents only SensorItem.
    /// </summary>
    public class SystemConfigItem : SystemEntity
    {
        // System.ConfigurationItem
    }

    public class SystemLogicalEntity : SystemConfigItem
    {
        // System.LogicalEntity
    }

    public class SystemDevice : SystemLogicalEntity
    {
        // System.Device
    }

    public class SystemLocalApplication : SystemLogicalEntity
    {
        // System.LocalApplication
    }

    public class SystemLogicalHardware : SystemLogicalEntity
    {
        // System.LogicalHardware
    }

    public class TELRAVOManagementSoftware : SystemLocalApplication
    {
        // Eldeto.IPMI.CL : Eldeto.IPMI.ManagementSoftware
        // Eldeto.IPMI.ManagementSoftware : System.LocalApplication
    }

    /// <summary>
    /// The ServiceName declared here is inherited by both connector types below.
    /// </summary>
    public class TELRAVOService : TELRAVOManagementSoftware
    {
        // Eldeto.IPMI.Service
        public string ServiceName { get; set; } = "";
    }

    /// <summary>
    /// SSMConnectorItem and IPMIConnectorItem carry the same members and differ only by type.
    /// Interval is a string, so any unit or number format is left to whoever fills it.
    /// </summary>
    public class SSMConnectorItem : TELRAVOService
    {
        // Eldeto.IPMI.SSMConnector
        public string Interval { get; set; } = "";
    }

    public class IPMIConnectorItem : TELRAVOService
    {
        // Eldeto.IPMI.IPMIConnector
        public string Interval { get; set; } = "";
    }

    /// <summary>
    /// This type derives straight from SystemLocalApplication and does not carry the ServiceName
    /// field that the connector types get through TELRAVOService.
    /// </summary>
    public class DMSItem : SystemLocalApplication
    {
        // Eldeto.IPMI.Gateway
        public string ServerName { get; set; } = "";
        /// <summary>
        /// ServerName and PrincipalName are the only members this type adds beyond the inherited
        /// identity fields.
        /// </summary>
        public string PrincipalName { get; set; } = "";
    }

    /// <summary>
    /// HostName and Address are separate from the inherited Name and DisplayName, and nothing here
    /// keeps them in step.
    /// </summary>
    public class HostItem : SystemDevice
    {
        // Eldeto.IPMI.Host
        public string SSMAddress { get; set; } = "";
        public string HostOID { get; set; } = "";
        public string HostName { get; set; } = "";
        public string Address { get; set; } = "";
        public string LastCheck { get; set; } = "";
        public string Status { get; set; } = "";
        public string StateType { get; set; } = "";
        public string StatusInformation { get; set; } = "";
        public string Type { get; set; } = "";
    }

    /// <summary>
    /// This type does not derive from TELRAVOService, so its ServiceName is declared here on its
    /// own. Compared with HostItem it names the address HostAddress instead of Address, adds
    /// ServiceOID and ServiceName, and has no Type.
    /// </summary>
    public class ServiceItem : SystemDevice
    {
        // Eldeto.IPMI.HostService
        public string SSMAddress { get; set; } = "";
        public string HostOID { get; set; } = "";
        public string ServiceOID { get; set; } = "";
        public string HostName { get; set; } = "";
        public string HostAddress { get; set; } = "";
        public string ServiceName { get; set; } = "";
        public string LastCheck { get; set; } = "";
        public string Status { get; set; } = "";
        public string StatusInformation { get; set; } = "";
        public string StateType { get; set; } = "";
    }

    /// <summary>
    /// Each SysInfo class prefixes its properties (cs, os, cpu, mem, disk, net, bios, bmc, board),
    /// so none collides with the inherited members. Counts and sizes such as csNumOfProcessors and
    /// csTotalMemory are stored as text.
    /// </summary>
    public class SysInfo_ComputerSystemsItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.ComputerSystems
        public string csName { get; set; } = "";
        public string csManufacturer { get; set; } = "";
        public string csModel { get; set; } = "";
        public string csNumOfProcessors { get; set; } = "";
        public string csTotalMemory { get; set; } = "";
    }
    
    public class SysInfo_OSItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.OS
        public string osCaption { get; set; } = "";
        public string osVersion { get; set; } = "";
        public string osManufacturer { get; set; } = "";
        public string osCSDVersion { get; set; } = "";
    }

    public class SysInfo_ProcessorsItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.Processors
        public string cpuName { get; set; } = "";
        public string cpuDescription { get; set; } = "";
        public string cpuSocketDesignation { get; set; } = "";
        public string cpuManufacturer { get; set; } = "";
        public string cpuCurrentSpeed { get; set; } = "";
        public string cpuCoreCount { get; set; } = "";
        public string cpuCoreEnabled { get; set; } = "";
    }

    public class SysInfo_MemoryItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.Memory
        public string memTag { get; set; } = "";
        public string memDeviceLocator { get; set; } = "";
        public string memManufacturer { get; set; } = "";
        public string memManufacturingDate { get; set; } = "";
        public string memPartNumber { get; set; } = "";
        public string memSerialNumber { get; set; } = "";
        public string memCapacity { get; set; } = "";
        public string memSpeed { get; set; } = "";
    }

    public class SysInfo_DiskDrivesItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.DiskDrives
        public string diskName { get; set; } = "";
        public string diskInterfaceType { get; set; } = "";
        public string diskSize { get; set; } = "";
        public string diskModel { get; set; } = "";
        public string diskSerialNumber { get; set; } = "";
        public string diskControllerName { get; set; } = "";
    }

    public class SysInfo_NetworksItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.Networks
        public string netIPv4Address { get; set; } = "";
        public string netIPv6Address { get; set; } = "";
        public string netMACAddress { get; set; } = "";
        /// <summary>
        /// MAC addresses use four fixed slots rather than a list, and a slot with no value stays ""
        /// when the object was built with new.
        /// </summary>
        public string netMACAddress2 { get; set; } = "";
        public string netMACAddress3 { get; set; } = "";
        public string netMACAddress4 { get; set; } = "";
        public string netSubnetMask { get; set; } = "";
        public string netDescription { get; set; } = "";
    }

    public class SysInfo_BIOSItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.BIOS
        public string biosManufacturer { get; set; } = "";
        public string biosVersion { get; set; } = "";
        public string biosReleaseDate { get; set; } = "";
        /// <summary>
        /// SMBIOS major and minor versions are two separate strings and are not combined here.
        /// </summary>
        public string biosSMBIOSMajorVersion { get; set; } = "";
        public string biosSMBIOSMinorVersion { get; set; } = "";
        public string biosSMBIOSPresent { get; set; } = "";
    }

    public class SysInfo_IPMIItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.IPMI
        public string bmcIPAddress { get; set; } = "";
        public string bmcMACAddress { get; set; } = "";
        public string bmcIPMIRevision { get; set; } = "";
        public string bmcType { get; set; } = "";
        public string bmcFWRevision { get; set; } = "";
        public string bmcNMRevision { get; set; } = "";
        public string bmcMEFWVersion { get; set; } = "";
    }

    public class SysInfo_BaseboardsItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.Baseboards
        public string boardProduct { get; set; } = "";
        public string boardManufacturer { get; set; } = "";
        public string boardSerialNumber { get; set; } = "";
        public string boardAssetTag { get; set; } = "";
        public string boardVersion { get; set; } = "";
    }

    /// <summary>
    /// Each Support property is a separate string kept alongside CurrentMode, and no check ties
    /// CurrentMode to a supported value.
    /// </summary>
    public class FanItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.Fan
        public string CurrentMode { get; set; } = "";
        public string SupportStandard { get; set; } = "";
        public string SupportFull { get; set; } = "";
        public string SupportOptimal { get; set; } = "";
        public string SupportPUE2 { get; set; } = "";
        public string SupportHeavyIO { get; set; } = "";
        public string SupportPUE3 { get; set; } = "";
    }

    /// <summary>
    /// LanIP, LanMAC, LanGateway and LanNetmask are plain strings, and none is parsed or validated
    /// in this type.
    /// </summary>
    public class LanCfgItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.LanCfg
        public string LanIP { get; set; } = "";
        public string LanMAC { get; set; } = "";
        public string LanGateway { get; set; } = "";
        public string LanNetmask { get; set; } = "";
    }

    /// <summary>
    /// Chassis, board and product fields sit side by side. BoardMfgDatetime is text like
    /// LastModified, so no date parsing occurs.
    /// </summary>
    public class FRUItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.FRU
        public string ChassisType { get; set; } = "";
        public string ChassisPartNumber { get; set; } = "";
        public string ChassisSerialNumber { get; set; } = "";
        public string BoardMfgDatetime { get; set; } = "";
        public string BoardManufacturerName { get; set; } = "";
        public string BoardProductName { get; set; } = "";
        public string BoardSerialNumber { get; set; } = "";
        public string BoardPartNumber { get; set; } = "";
        public string ProductManufacturerName { get; set; } = "";
        public string ProductName { get; set; } = "";
        public string ProductPartModelNumber { get; set; } = "";
        public string ProductVersion { get; set; } = "";
        public string ProductSerialNumber { get; set; } = "";
        public string ProductAssetTag { get; set; } = "";
    }

    /// <summary>
    /// This is the only descendant of SystemLogicalHardware. Reading, LowNR, LowCT, HighCT and
    /// HighNR are all strings, so comparing a reading with those values needs conversion first, and
    /// "" marks an unset value.
    /// </summary>
    public class SensorItem : SystemLogicalHardware
    {
        // Eldeto.IPMI.Sensor
        public string SensorStatus { get; set; } = "";
        public string SensorID { get; set; } = "";
        public string SensorNum { get; set; } = "";
        public string Sensor { get; set; } = "";
        public string Reading { get; set; } = "";
        public string LowNR { get; set; } = "";
        public string LowCT { get; set; } = "";
        public string HighCT { get; set; } = "";
        public string HighNR { get; set; } = "";
    }

    /// <summary>
    /// KeyName and NodekeyStatus are plain strings, and NodekeyStatus sits beside the inherited
    /// HealthState with nothing linking the two.
    /// </summary>
    public class NodekeyItem : SystemLogicalEntity
    {
        // Eldeto.IPMI.NodeKey
        public string KeyName { get; set; } = "";
        public string NodekeyStatus { get; set; } = "";
    }
}
