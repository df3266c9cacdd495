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
                List<SysInfo_ProcessorsItem> zItems = new List<SysInfo_ProcessorsItem>();
                foreach (var zData in getData("Hosts/" + HostOID + "/SystemInfo/Processors"))
                {
                    zItems.Add(new SysInfo_ProcessorsItem
                    {
                        cpuName = zData["Name"].ToString(),
                        cpuDescription = zData["Description"].ToString(),
                        cpuSocketDesignation = zData["SocketDesignation"].ToString(),
                        cpuManufacturer = zData["Manufacturer"].ToString(),
                        cpuCurrentSpeed = zData["CurrentSpeed"].ToString(),
                        cpuCoreCount = zData["CoreCount"].ToString(),
                        cpuCoreEnabled = zData["CoreEnabled"].ToString(),
                    });
                }
                lvProcessorsBuffer.AddRange(zItems);
            });
        }
    }
}
