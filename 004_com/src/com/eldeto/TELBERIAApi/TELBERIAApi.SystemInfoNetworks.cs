using System.Collections.Generic;
using com.eldeto.scom.SOLNETORClass;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding one entry per network adapter (MAC address) to lvNetworksBuffer,
        /// or -1 on any failure, with nothing added.
        /// </summary>
        public static int Get_SystemInfo_Networks(SSMItem item, string HostOID)
        {
            return Read_SSM(item, getData =>
            {
                // Collected first, so a bad entry leaves the buffer unchanged.
                List<SysInfo_NetworksItem> items = new List<SysInfo_NetworksItem>();
                foreach (var entry in getData("Hosts/" + HostOID + "/SystemInfo/Networks"))
                {
                    items.Add(new SysInfo_NetworksItem
                    {
                        netIPv4Address = entry["IPv4Address"].ToString(),
                        netIPv6Address = entry["IPv6Address"].ToString(),
                        netMACAddress = entry["MACAddress"].ToString(),
                        netMACAddress2 = entry["MACAddress2"].ToString(),
                        netMACAddress3 = entry["MACAddress3"].ToString(),
                        netMACAddress4 = entry["MACAddress4"].ToString(),
                        netSubnetMask = entry["SubnetMask"].ToString(),
                        netDescription = entry["Description"].ToString(),
                    });
                }
                lvNetworksBuffer.AddRange(items);
            });
        }
    }
}
