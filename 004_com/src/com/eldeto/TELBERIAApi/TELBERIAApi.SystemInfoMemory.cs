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
                List<SysInfo_MemoryItem> zItems = new List<SysInfo_MemoryItem>();
                foreach (var zData in getData("Hosts/" + HostOID + "/SystemInfo/Memory"))
                {
                    zItems.Add(new SysInfo_MemoryItem
                    {
                        memTag = zData["Tag"].ToString(),
                        memDeviceLocator = zData["DeviceLocator"].ToString(),
                        memManufacturer = zData["Manufacturer"].ToString(),
                        memManufacturingDate = zData["ManufacturingDate"].ToString(),
                        memPartNumber = zData["PartNumber"].ToString(),
                        memSerialNumber = zData["SerialNumber"].ToString(),
                        memCapacity = zData["Capacity"].ToString(),
                        memSpeed = zData["Speed"].ToString(),
                    });
                }
                lvMemoryBuffer.AddRange(zItems);
            });
        }
    }
}
