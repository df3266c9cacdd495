using System.Collections.Generic;
using com.eldeto.scom.SOLNETORClass;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding one entry per disk (name) to lvDiskDrivesBuffer, or -1 on any
        /// failure, with nothing added.
        /// </summary>
        public static int Get_SystemInfo_DiskDrives(SSMItem item, string HostOID)
        {
            return Read_SSM(item, getData =>
            {
                // Collected first, so a bad entry leaves the buffer unchanged.
                List<SysInfo_DiskDrivesItem> items = new List<SysInfo_DiskDrivesItem>();
                foreach (var entry in getData("Hosts/" + HostOID + "/SystemInfo/DiskDrives"))
                {
                    items.Add(new SysInfo_DiskDrivesItem
                    {
                        diskName = entry["Name"].ToString(),
                        diskInterfaceType = entry["InterfaceType"].ToString(),
                        diskSize = entry["Size"].ToString(),
                        diskModel = entry["Model"].ToString(),
                        diskSerialNumber = entry["SerialNumber"].ToString(),
                        diskControllerName = entry["ControllerName"].ToString(),
                    });
                }
                lvDiskDrivesBuffer.AddRange(items);
            });
        }
    }
}
