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
                List<SysInfo_NetworksItem> zItems = new List<SysInfo_NetworksItem>();
                foreach (var zData in getData("Hosts/" + HostOID + "/SystemInfo/Networks"))
                {
                    zItems.Add(new SysInfo_NetworksItem
                    {
                        netIPv4Address = zData["IPv4Address"].ToString(),
                        netIPv6Address = zData["IPv6Address"].ToString(),
                        netMACAddress = zData["MACAddress"].ToString(),
                        netMACAddress2 = zData["MACAddress2"].ToString(),
                        netMACAddress3 = zData["MACAddress3"].ToString(),
                        netMACAddress4 = zData["MACAddress4"].ToString(),
                        netSubnetMask = zData["SubnetMask"].ToString(),
                        netDescription = zData["Description"].ToString(),
                    });
                }
                lvNetworksBuffer.AddRange(zItems);
            });
        }
    }
}
