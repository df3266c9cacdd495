using System.Collections.Generic;
using com.eldeto.scom.SOLNETORClass;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding one entry per processor socket to lvProcessorsBuffer, or -1 on
        /// any failure, with nothing added.
        /// </summary>
        public static int Get_SystemInfo_Processors(SSMItem item, string HostOID)
        {
            return Read_SSM(item, getData =>
            {
                // Collected first, so a bad entry leaves the buffer unchanged.
                List<SysInfo_ProcessorsItem> items = new List<SysInfo_ProcessorsItem>();
                foreach (var entry in getData("Hosts/" + HostOID + "/SystemInfo/Processors"))
                {
                    items.Add(new SysInfo_ProcessorsItem
                    {
                        cpuName = entry["Name"].ToString(),
                        cpuDescription = entry["Description"].ToString(),
                        cpuSocketDesignation = entry["SocketDesignation"].ToString(),
                        cpuManufacturer = entry["Manufacturer"].ToString(),
                        cpuCurrentSpeed = entry["CurrentSpeed"].ToString(),
                        cpuCoreCount = entry["CoreCount"].ToString(),
                        cpuCoreEnabled = entry["CoreEnabled"].ToString(),
                    });
                }
                lvProcessorsBuffer.AddRange(items);
            });
        }
    }
}
