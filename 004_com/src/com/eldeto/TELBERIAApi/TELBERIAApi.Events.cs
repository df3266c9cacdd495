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
                List<EventItem> items = new List<EventItem>();
                foreach (var entry in getData("Hosts/" + HostOID + "/Events"))
                {
                    items.Add(new EventItem
                    {
                        EventOID = entry["EventOID"].ToString(),
                        TargetOID = entry["TargetOID"].ToString(),
                        Type = entry["Type"].ToString(),
                        Severity = entry["Severity"].ToString(),
                        Message = entry["Message"].ToString(),
                        Time = entry["Time"].ToString(),
                    });
                }
                lvEventBuffer.AddRange(items);
            });
        }
    }
}
