using System.Collections.Generic;
using com.eldeto.scom.SOLNETORClass;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding one entry per product key of the host to lvNodePKBuffer, or -1
        /// on any failure, with nothing added.
        /// </summary>
        public static int Get_NodePK(SSMItem item, string HostOID)
        {
            return Read_SSM(item, getData =>
            {
                // Collected first, so a bad entry leaves the buffer unchanged.
                List<NodePKItem> items = new List<NodePKItem>();
                foreach (var entry in getData("Hosts/" + HostOID + "/ProductKeys"))
                {
                    items.Add(new NodePKItem
                    {
                        KeyName = entry["KeyName"].ToString(),
                        LicenseId = entry["LicenseId"].ToString(),
                        SwVersion = entry["SwVersion"].ToString(),
                        InvoiceNum = entry["InvoiceNum"].ToString(),
                        CreationDate = entry["CreationDate"].ToString(),
                        ExpirationDate = entry["ExpirationDate"].ToString(),
                        LastCheck = entry["LastCheck"].ToString(),
                    });
                }
                lvNodePKBuffer.AddRange(items);
            });
        }
    }
}
