// Stand-in for PowerShell (System.Management.Automation): the built-in commands the product's
// scripts use, Set-ExecutionPolicy, Import-Module and Out-String.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace System.Management.Automation
{
    internal enum ExecutionPolicy
    {
        Unrestricted, RemoteSigned, AllSigned, Restricted, Default, Bypass, Undefined
    }

    /// <summary>
    /// Accepts a policy name and writes nothing; scripts here are never blocked.
    /// </summary>
    [Cmdlet("Set", "ExecutionPolicy")]
    internal class SetExecutionPolicyCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public ExecutionPolicy ExecutionPolicy;
    }

    /// <summary>
    /// Loads a cmdlet assembly so that its commands can be found.
    /// </summary>
    [Cmdlet("Import", "Module")]
    internal class ImportModuleCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string Name;

        protected override void ProcessRecord()
        {
            if (!File.Exists(Name))
            {
                throw new RuntimeException("The specified module '" + Name + "' was not loaded because no valid module file was found in any module directory.");
            }
            Assembly.LoadFrom(Path.GetFullPath(Name));
        }
    }

    /// <summary>
    /// Writes all its input as one string: a string or number as it is, a dictionary as
    /// "Key : Value" lines, any other object as one "Name : Value" line per public field and
    /// property.
    /// </summary>
    [Cmdlet("Out", "String")]
    internal class OutStringCommand : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            StringBuilder text = new StringBuilder();
            foreach (object obj in Input)
            {
                if (obj == null || obj is string || obj is decimal || obj.GetType().IsPrimitive || obj.GetType().IsEnum)
                {
                    text.AppendLine(Convert.ToString(obj));
                    continue;
                }
                List<KeyValuePair<string, object>> lines = new List<KeyValuePair<string, object>>();
                if (obj is IDictionary)
                {
                    foreach (DictionaryEntry entry in (IDictionary)obj)
                    {
                        lines.Add(new KeyValuePair<string, object>(Convert.ToString(entry.Key), entry.Value));
                    }
                }
                else
                {
                    foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    {
                        lines.Add(new KeyValuePair<string, object>(f.Name, f.GetValue(obj)));
                    }
                    foreach (PropertyInfo p in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                    {
                        if (p.CanRead && p.GetIndexParameters().Length == 0)
                        {
                            lines.Add(new KeyValuePair<string, object>(p.Name, p.GetValue(obj, null)));
                        }
                    }
                }
                int width = 0;
                foreach (KeyValuePair<string, object> line in lines)
                {
                    width = Math.Max(width, line.Key.Length);
                }
                if (!text.ToString().EndsWith(Environment.NewLine + Environment.NewLine))
                {
                    text.AppendLine();
                }
                foreach (KeyValuePair<string, object> line in lines)
                {
                    text.AppendLine(line.Key.PadRight(width) + " : " + Text(line.Value));
                }
                text.AppendLine();
            }
            WriteObject(text.ToString());
        }

        /// <summary>
        /// A collection inside an object shows as {item, item, ...}.
        /// </summary>
        private static string Text(object value)
        {
            if (!(value is IEnumerable) || value is string)
            {
                return Convert.ToString(value);
            }
            List<string> items = new List<string>();
            foreach (object item in (IEnumerable)value)
            {
                items.Add(Convert.ToString(item));
            }
            return "{" + string.Join(", ", items) + "}";
        }
    }
}
