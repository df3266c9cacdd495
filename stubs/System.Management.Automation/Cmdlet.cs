// Stand-in for PowerShell (System.Management.Automation), which has no build for Mono: the cmdlet
// base classes and attributes that the product's cmdlets use.
using System;
using System.Collections.Generic;

namespace System.Management.Automation
{
    /// <summary>
    /// Base of every cmdlet. The pipeline calls BeginProcessing, ProcessRecord and EndProcessing in
    /// turn; objects written with WriteObject become the command's output.
    /// </summary>
    public abstract class Cmdlet
    {
        internal List<object> Output = new List<object>();
        internal List<object> Input = new List<object>();
        internal List<object> Errors = new List<object>();

        internal void Run()
        {
            BeginProcessing();
            ProcessRecord();
            EndProcessing();
        }

        protected virtual void BeginProcessing()
        {
        }

        protected virtual void ProcessRecord()
        {
        }

        protected virtual void EndProcessing()
        {
        }

        public void WriteObject(object sendToPipeline)
        {
            Output.Add(sendToPipeline);
        }

        /// <summary>
        /// Reports a non-terminating error: the command goes on, and the pipeline's Error reader
        /// and HadErrors show it.
        /// </summary>
        public void WriteError(ErrorRecord errorRecord)
        {
            Errors.Add(errorRecord);
        }

        /// <summary>
        /// With enumerateCollection a collection is written one element at a time; a string or a
        /// dictionary is never enumerated.
        /// </summary>
        public void WriteObject(object sendToPipeline, bool enumerateCollection)
        {
            System.Collections.IEnumerable items = sendToPipeline as System.Collections.IEnumerable;
            if (enumerateCollection && items != null && !(sendToPipeline is string) && !(sendToPipeline is System.Collections.IDictionary))
            {
                foreach (object item in items)
                {
                    Output.Add(item);
                }
            }
            else
            {
                Output.Add(sendToPipeline);
            }
        }
    }

    public abstract class PSCmdlet : Cmdlet
    {
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CmdletAttribute : Attribute
    {
        public CmdletAttribute(string verbName, string nounName)
        {
            VerbName = verbName;
            NounName = nounName;
        }

        public string VerbName { get; private set; }
        public string NounName { get; private set; }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class ParameterAttribute : Attribute
    {
        public int Position { get; set; } = int.MinValue;
        public bool Mandatory { get; set; }
    }

    public static class VerbsCommon
    {
        public const string Get = "Get";
    }
}
