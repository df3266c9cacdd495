using System.Collections.Generic;
using com.eldeto.scom.SOLNETORClass;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding one entry per memory module (tag) to lvMemoryBuffer, or -1 on
        /// any failure, with nothing added.
        /// </summary>
        public static int Get_SystemInfo_Memory(SSMItem item, string HostOID)
        {
            return Read_SSM(item, getData =>
            {
                // Collected first, so a bad entry leaves the buffer unchanged.
                List<SysInfo_MemoryItem> items = new List<SysInfo_MemoryItem>();
                foreach (var entry in getData("Hosts/" + HostOID + "/SystemInfo/Memory"))
                {
                    items.Add(new SysInfo_MemoryItem
                    {
                        memTag = entry["Tag"].ToString(),
                        memDeviceLocator = entry["DeviceLocator"].ToString(),
                        memManufacturer = entry["Manufacturer"].ToString(),
                        memManufacturingDate = entry["ManufacturingDate"].ToString(),
                        memPartNumber = entry["PartNumber"].ToString(),
                        memSerialNumber = entry["SerialNumber"].ToString(),
                        memCapacity = entry["Capacity"].ToString(),
                        memSpeed = entry["Speed"].ToString(),
                    });
                }
                lvMemoryBuffer.AddRange(items);
            });
        }
    }
}
