// Stand-in for the Windows event-tracing event descriptor (System.Diagnostics.Eventing
// .EventDescriptor), which Mono lacks: the fixed part of an event that EventProvider writes.
namespace System.Diagnostics.Eventing
{
    public struct EventDescriptor
    {
        private readonly int id;
        private readonly byte version;
        private readonly byte channel;
        private readonly byte level;
        private readonly byte opcode;
        private readonly int task;
        private readonly long keywords;

        /// <summary>
        /// Takes any id and task, unlike .NET Framework, which throws ArgumentOutOfRangeException
        /// for either below 0 or above 65535.
        /// </summary>
        public EventDescriptor(int id, byte version, byte channel, byte level, byte opcode, int task, long keywords)
        {
            this.id = id;
            this.version = version;
            this.channel = channel;
            this.level = level;
            this.opcode = opcode;
            this.task = task;
            this.keywords = keywords;
        }

        public int EventId { get { return id; } }
        public byte Version { get { return version; } }
        public byte Channel { get { return channel; } }
        public byte Level { get { return level; } }
        public byte Opcode { get { return opcode; } }
        public int Task { get { return task; } }
        public long Keywords { get { return keywords; } }
    }
}
