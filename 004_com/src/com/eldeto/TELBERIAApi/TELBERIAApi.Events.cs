using System.Collections.Generic;
using com.eldeto.scom.SOLNETORClass;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding one entry per event of the host to lvEventBuffer, or -1 on any
        /// failure, with nothing added.
        /// </summary>
        public static int Get_Events(SSMItem item, string HostOID)
        {
            return Read_SSM(item, getData =>
            {
                // Collected first, so a bad entry leaves the buffer unchanged.
                List<EventItem> zItems = new List<EventItem>();
                foreach (var zData in getData("Hosts/" + HostOID + "/Events"))
                {
                    zItems.Add(new EventItem
                    {
                        EventOID = zData["EventOID"].ToString(),
                        TargetOID = zData["TargetOID"].ToString(),
                        Type = zData["Type"].ToString(),
                        Severity = zData["Severity"].ToString(),
                        Message = zData["Message"].ToString(),
                        Time = zData["Time"].ToString(),
                    });
                }
                lvEventBuffer.AddRange(zItems);
            });
        }
    }
}
