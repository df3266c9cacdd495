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
                List<SysInfo_DiskDrivesItem> zItems = new List<SysInfo_DiskDrivesItem>();
                foreach (var zData in getData("Hosts/" + HostOID + "/SystemInfo/DiskDrives"))
                {
                    zItems.Add(new SysInfo_DiskDrivesItem
                    {
                        diskName = zData["Name"].ToString(),
                        diskInterfaceType = zData["InterfaceType"].ToString(),
                        diskSize = zData["Size"].ToString(),
                        diskModel = zData["Model"].ToString(),
                        diskSerialNumber = zData["SerialNumber"].ToString(),
                        diskControllerName = zData["ControllerName"].ToString(),
                    });
                }
                lvDiskDrivesBuffer.AddRange(zItems);
            });
        }
    }
}
