// Stand-in for the Operations Manager SDK (Microsoft.EnterpriseManagement.Monitoring): objects with
// their health state, criteria on them, and custom monitoring events.
using System;
using System.Xml.Linq;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

namespace Microsoft.EnterpriseManagement.Monitoring
{
    /// <summary>
    /// An object read from the management group, with its health state.
    /// </summary>
    public class MonitoringObject : EnterpriseManagementObject
    {
        internal MonitoringObject(Store store, ObjectRecord record, ManagementPackClass cls) : base(store, record, cls)
        {
        }

        public HealthState HealthState
        {
            get { return Record.Health; }
        }

        /// <summary>
        /// Stores the event with the object; rules in a pack would match it by publisher and
        /// number.
        /// </summary>
        public void InsertCustomMonitoringEvent(CustomMonitoringEvent customMonitoringEvent)
        {
            Record.Events.Add(new XElement("Event",
                new XAttribute("PublisherName", customMonitoringEvent.PublisherName),
                new XAttribute("EventNumber", customMonitoringEvent.EventNumber),
                new XAttribute("TimeGenerated", customMonitoringEvent.TimeGenerated.Ticks)));
            Store.WriteObject(Record);
        }
    }

    public class MonitoringObjectCriteria : EnterpriseManagementObjectCriteria
    {
        public MonitoringObjectCriteria(string criteria, ManagementPackClass managementPackClass) : base(criteria, managementPackClass)
        {
        }
    }

    public class CustomMonitoringEvent
    {
        public CustomMonitoringEvent(string publisherName, int eventNumber)
        {
            PublisherName = publisherName;
            EventNumber = eventNumber;
            TimeGenerated = DateTime.UtcNow;
        }

        public string PublisherName { get; private set; }
        public int EventNumber { get; private set; }
        public DateTime TimeGenerated { get; private set; }
    }
}
