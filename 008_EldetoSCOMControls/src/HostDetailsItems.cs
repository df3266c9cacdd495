/*
 * Three plain data classes with string properties only. HostDetailsControl builds lists of
 * HostStatusItem, and none of the classes has behavior beyond automatic getters and setters.
 */
using System;

namespace Eldeto.SCOM.Controls
{
    public class HostStatusItem
    {
        public String Name { get; set; }
        public String Value { get; set; }
    }

    public class HostEventItem
    {
        public string Severity { get; set; }
        public string EventType { get; set; }
        public string Message { get; set; }
        public string Date { get; set; }
        public string Target { get; set; }
    }

    public class HostPropertyItem
    {
        public String Name { get; set; }
        public String Value { get; set; }
    }
}
