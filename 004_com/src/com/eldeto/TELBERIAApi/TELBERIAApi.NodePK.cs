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
                List<NodePKItem> zItems = new List<NodePKItem>();
                foreach (var zData in getData("Hosts/" + HostOID + "/ProductKeys"))
                {
                    zItems.Add(new NodePKItem
                    {
                        KeyName = zData["KeyName"].ToString(),
                        LicenseId = zData["LicenseId"].ToString(),
                        SwVersion = zData["SwVersion"].ToString(),
                        InvoiceNum = zData["InvoiceNum"].ToString(),
                        CreationDate = zData["CreationDate"].ToString(),
                        ExpirationDate = zData["ExpirationDate"].ToString(),
                        LastCheck = zData["LastCheck"].ToString(),
                    });
                }
                lvNodePKBuffer.AddRange(zItems);
            });
        }
    }
}
