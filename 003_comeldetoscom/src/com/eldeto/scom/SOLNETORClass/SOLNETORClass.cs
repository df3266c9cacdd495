/*
 * Defines the data shapes used for the UI: one inheritance chain rooted at GenericObject, where
 * each subclass adds only its own properties. Every string property starts as an empty string
 * rather than null, and Id stays Guid.Empty until set, so a new object already has a value in each
 * field. The empty intermediate classes only extend the chain, which gives the item types further
 * down Id, Name, HealthState, LastModified and DisplayName. Counts, speeds, readings and dates are
 * all held as text, so any arithmetic or comparison on them needs parsing first.
 */
using System;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Monitoring;

namespace com.eldeto.scom.SOLNETORClass
{
    /// <summary>
    /// Root of the chain. Every other class here derives from it, so these four properties appear
    /// on each of them.
    /// </summary>
    public class GenericObject
    {
        public Guid Id { get; set; }
        /// <summary>
        /// The initializer keeps Name from being null. When written with
        /// DataContractJsonSerializer, as in Serializer, an unset Name comes out as an empty string
        /// instead of null.
        /// </summary>
        public string Name { get; set; } = "";
        public string HealthState { get; set; } = "";
        public string LastModified { get; set; } = "";
    }
    /// <summary>
    /// Adds DisplayName. Every class below derives from this one, so DisplayName is present on all
    /// of them.
    /// </summary>
    public class SystemEntity : GenericObject
    {
        public string DisplayName { get; set; } = "";
    }
    /// <summary>
    /// Has no members. Like the other empty classes here, it only places its subclasses in the
    /// chain.
    /// </summary>
    public class SystemConfigItem : SystemEntity
    {
    }
    public class SystemLogicalEntity : SystemConfigItem
    {
    }
    public class SystemDevice : SystemLogicalEntity
    {
    }
    public class SystemLocalApplication : SystemLogicalEntity
    {
    }
    public class SystemLogicalHardware : SystemLogicalEntity
    {
    }
    public class TELRAVOManagementSoftware : SystemLocalApplication
    {
    }
    /// <summary>
    /// ServiceName first appears here. Both connector items below inherit it, while DMSItem and
    /// SSMItem derive from SystemLocalApplication directly and lack it.
    /// </summary>
    public class TELRAVOService : TELRAVOManagementSoftware
    {
        public string ServiceName { get; set; } = "";
    }

    #region  Class for UI
    /// <summary>
    /// Sits eight levels deep. It inherits Id, Name, HealthState, LastModified, DisplayName and
    /// ServiceName, and adds its own Interval, for seven properties in all.
    /// </summary>
    public class SSMConnectorItem : TELRAVOService
    {
        /// <summary>
        /// Held as text, so a caller must parse it before using it as a number.
        /// </summary>
        public string Interval { get; set; } = "";
    }
    /// <summary>
    /// Has the same members as SSMConnectorItem but is a separate type. Neither can stand in for
    /// the other where a specific type is expected.
    /// </summary>
    public class IPMIConnectorItem : TELRAVOService
    {
        public string Interval { get; set; } = "";
    }
    /// <summary>
    /// Has no ServiceName because it skips TELRAVOService in the chain.
    /// </summary>
    public class DMSItem : SystemLocalApplication
    {
        public string ServerName { get; set; } = "";
        public string PrincipalName { get; set; } = "";
    }
    /// <summary>
    /// One SSM server. _Username and _Encrypted hold the login from the configuration file, the
    /// password still encrypted.
    /// </summary>
    public class SSMItem : SystemLocalApplication
    {
        public string IP { get; set; } = "";
        public string Version { get; set; } = "";
        /// <summary>
        /// HostCount and ServiceCount are text, for example "12". They need parsing before they can
        /// be summed or compared.
        /// </summary>
        public string HostCount { get; set; } = "";
        public string ServiceCount { get; set; } = "";
        public string LastCheck { get; set; } = "";
        public string _Username { get; set; } = "";
        public string _Encrypted { get; set; } = "";
    }
    /// <summary>
    /// One board-management controller, with the login from the configuration file and the
    /// versions and power state the tool reports.
    /// </summary>
    public class IPMIItem : SystemDevice
    {
        public string IP { get; set; } = "";
        public string Version { get; set; } = "";
        public string FWVer { get; set; } = "";
        public string IPMIVer { get; set; } = "";
        public string ACPIPowerState { get; set; } = "";
        public string _Username { get; set; } = "";
        public string _Encrypted { get; set; } = "";
    }
    /// <summary>
    /// Has fourteen properties in all: the five inherited through SystemDevice plus nine of its
    /// own.
    /// </summary>
    public class HostItem : SystemDevice
    {
        /// <summary>
        /// SSMAddress, HostOID and HostName also appear on ServiceItem, so items of the two types
        /// can be matched on these values.
        /// </summary>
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
    /// Repeats host values such as HostName and HostAddress instead of holding a HostItem. Each
    /// service therefore carries its own copy, which is not updated when a HostItem changes.
    /// </summary>
    public class ServiceItem : SystemDevice
    {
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
    /// Each SysInfo_ class adds one group of prefixed fields to SystemLogicalEntity. The prefixed
    /// names do not collide with the inherited Name and DisplayName.
    /// </summary>
    public class SysInfo_ComputerSystemsItem : SystemLogicalEntity
    {
        public string csName { get; set; } = "";
        public string csManufacturer { get; set; } = "";
        public string csModel { get; set; } = "";
        public string csNumOfProcessors { get; set; } = "";
        /// <summary>
        /// Memory size is held as text, so its unit is whatever the filler writes; this type
        /// neither checks nor converts it.
        /// </summary>
        public string csTotalMemory { get; set; } = "";
    }
    public class SysInfo_OSItem : SystemLogicalEntity
    {
        public string osCaption { get; set; } = "";
        public string osVersion { get; set; } = "";
        public string osManufacturer { get; set; } = "";
        public string osCSDVersion { get; set; } = "";
    }
    public class SysInfo_ProcessorsItem : SystemLogicalEntity
    {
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
        public string diskName { get; set; } = "";
        public string diskInterfaceType { get; set; } = "";
        public string diskSize { get; set; } = "";
        public string diskModel { get; set; } = "";
        public string diskSerialNumber { get; set; } = "";
        public string diskControllerName { get; set; } = "";
    }
    public class SysInfo_NetworksItem : SystemLogicalEntity
    {
        /// <summary>
        /// Holds up to four MAC addresses, one property each. A fifth address has no slot on this
        /// type.
        /// </summary>
        public string netIPv4Address { get; set; } = "";
        public string netIPv6Address { get; set; } = "";
        public string netMACAddress { get; set; } = "";
        public string netMACAddress2 { get; set; } = "";
        public string netMACAddress3 { get; set; } = "";
        public string netMACAddress4 { get; set; } = "";
        public string netSubnetMask { get; set; } = "";
        public string netDescription { get; set; } = "";
    }
    public class SysInfo_BIOSItem : SystemLogicalEntity
    {
        public string biosManufacturer { get; set; } = "";
        public string biosVersion { get; set; } = "";
        public string biosReleaseDate { get; set; } = "";
        public string biosSMBIOSMajorVersion { get; set; } = "";
        public string biosSMBIOSMinorVersion { get; set; } = "";
        public string biosSMBIOSPresent { get; set; } = "";
    }
    public class SysInfo_IPMIItem : SystemLogicalEntity
    {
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
        public string boardProduct { get; set; } = "";
        public string boardManufacturer { get; set; } = "";
        public string boardSerialNumber { get; set; } = "";
        public string boardAssetTag { get; set; } = "";
        public string boardVersion { get; set; } = "";
    }
    /// <summary>
    /// Each Support property is a string rather than a bool, so the value keeps whatever wording it
    /// was filled with.
    /// </summary>
    public class FanItem : SystemLogicalEntity
    {
        public string CurrentMode { get; set; } = "";
        public string SupportStandard { get; set; } = "";
        public string SupportFull { get; set; } = "";
        public string SupportOptimal { get; set; } = "";
        public string SupportPUE2 { get; set; } = "";
        public string SupportHeavyIO { get; set; } = "";
        public string SupportPUE3 { get; set; } = "";
    }
    public class LanCfgItem : SystemLogicalEntity
    {
        public string LanIP { get; set; } = "";
        public string LanMAC { get; set; } = "";
        public string LanGateway { get; set; } = "";
        public string LanNetmask { get; set; } = "";
    }
    public class FRUItem : SystemLogicalEntity
    {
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
    /// The only class deriving from SystemLogicalHardware. Reading and the four limits are text, so
    /// comparing them needs parsing first. For example, as strings "45" sorts after "100" even
    /// though 45 is the smaller number.
    /// </summary>
    public class SensorItem:SystemLogicalHardware
    {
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
    /// Shares KeyName with NodePKItem but is a separate type that carries only a status alongside
    /// it.
    /// </summary>
    public class NodekeyItem:SystemLogicalEntity
    {
        public string KeyName { get; set; } = "";
        public string NodekeyStatus { get; set; } = "";
    }
    /// <summary>
    /// One event of a host. Severity and Type keep the codes the SSM server sends.
    /// </summary>
    public class EventItem : SystemLogicalEntity
    {
        public string EventOID { get; set; } = "";
        public string TargetOID { get; set; } = "";
        public string Type { get; set; } = "";
        public string Severity { get; set; } = "";
        public string Message { get; set; } = "";
        /// <summary>
        /// Time is text, so ordering events by it is only correct if the format sorts the same way
        /// the times do.
        /// </summary>
        public string Time { get; set; } = "";
    }
    /// <summary>
    /// One product key of a host; the dates keep the text the SSM server sends.
    /// </summary>
    public class NodePKItem : SystemLogicalEntity
    {
        public string KeyName { get; set; } = "";
        public string LicenseId { get; set; } = "";
        public string SwVersion { get; set; } = "";
        public string InvoiceNum { get; set; } = "";
        public string CreationDate { get; set; } = "";
        public string ExpirationDate { get; set; } = "";
        public string LastCheck { get; set; } = "";
    }
    #endregion
}
