// Stand-in for PowerShell (System.Management.Automation): runs script lines of the form
// `Verb-Noun -Name 'value' value ...`, finding each command by its [Cmdlet] attribute.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace System.Management.Automation
{
    internal static class Engine
    {
        private static bool besideLoaded;

        /// <summary>
        /// Runs the statements (split by ';' or a new line, their commands by '|') in order and
        /// returns the output of them all. In quotes '' or "" stands for one quote character. The
        /// errors the commands write are added to errors.
        /// </summary>
        internal static List<object> RunScript(string script, List<object> errors)
        {
            List<object> output = new List<object>();
            List<string> words = new List<string>();
            List<bool> quoted = new List<bool>();
            List<object> piped = new List<object>();
            bool afterPipe = false;
            int i = 0;
            while (i <= script.Length)
            {
                char c = i < script.Length ? script[i] : '\n';
                if (c == ';' || c == '\n' || c == '|')
                {
                    if (words.Count > 0)
                    {
                        piped = RunCommand(words, quoted, piped, errors);
                        words = new List<string>();
                        quoted = new List<bool>();
                    }
                    else if (afterPipe || (c == '|'))
                    {
                        // A line break right after '|' also lands here; PowerShell carries the
                        // pipeline on to the next line.
                        throw new RuntimeException("An empty pipe element is not allowed.");
                    }
                    afterPipe = c == '|';
                    if (!afterPipe)
                    {
                        output.AddRange(piped);
                        piped = new List<object>();
                    }
                    i++;
                }
                else if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else
                {
                    StringBuilder word = new StringBuilder();
                    bool isQuoted = false;
                    while (i < script.Length && !char.IsWhiteSpace(script[i]) && script[i] != ';' && script[i] != '|')
                    {
                        char q = script[i++];
                        if (q != '\'' && q != '"')
                        {
                            word.Append(q);
                            continue;
                        }
                        // Single and double quotes act alike here; PowerShell expands $variables
                        // and backtick escapes inside double quotes.
                        isQuoted = true;
                        while (i >= script.Length || script[i] != q || (i + 1 < script.Length && script[i + 1] == q))
                        {
                            if (i >= script.Length)
                            {
                                throw new RuntimeException("The string is missing the terminator: " + q + ".");
                            }
                            word.Append(script[i]);
                            i += script[i] == q ? 2 : 1;
                        }
                        i++;
                    }
                    words.Add(word.ToString());
                    quoted.Add(isQuoted);
                }
            }
            return output;
        }

        /// <summary>
        /// Runs one command: words[0] is its name, the rest its arguments; input is what the
        /// command before it in the pipe wrote; the errors it writes are added to errors.
        /// </summary>
        internal static List<object> RunCommand(List<string> words, List<bool> quoted, List<object> input, List<object> errors)
        {
            Type type = Find(words[0]);
            if (type == null)
            {
                throw new CommandNotFoundException("The term '" + words[0] + "' is not recognized as the name of a cmdlet, function, script file, or operable program. Check the spelling of the name, or if a path was included, verify that the path is correct and try again.");
            }
            Cmdlet cmdlet = (Cmdlet)Activator.CreateInstance(type);
            Bind(cmdlet, words, quoted);
            cmdlet.Input = input;
            cmdlet.Run();
            errors.AddRange(cmdlet.Errors);
            return cmdlet.Output;
        }

        /// <summary>
        /// Sets the [Parameter] fields and properties: "-Name value" by name (a bool by its name
        /// alone), the other arguments by Position in ascending order.
        /// </summary>
        private static void Bind(Cmdlet cmdlet, List<string> words, List<bool> quoted)
        {
            List<MemberInfo> members = new List<MemberInfo>();
            foreach (MemberInfo m in cmdlet.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance))
            {
                if ((m is FieldInfo || m is PropertyInfo) && m.IsDefined(typeof(ParameterAttribute), true))
                {
                    members.Add(m);
                }
            }
            List<MemberInfo> bound = new List<MemberInfo>();
            List<string> positional = new List<string>();
            for (int i = 1; i < words.Count; i++)
            {
                // An unquoted -5 is taken as a parameter name here; PowerShell passes it as a
                // negative number.
                if (quoted[i] || words[i].Length < 2 || words[i][0] != '-')
                {
                    positional.Add(words[i]);
                    continue;
                }
                string name = words[i].Substring(1);
                // The full name is needed here; PowerShell also accepts any unambiguous prefix of
                // a parameter name.
                MemberInfo member = members.Find(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
                if (member == null)
                {
                    throw new ParameterBindingException("A parameter cannot be found that matches parameter name '" + name + "'.");
                }
                if (bound.Contains(member))
                {
                    throw new ParameterBindingException("Cannot bind parameter because parameter '" + member.Name + "' is specified more than once.");
                }
                // A bool is set by its name alone here; PowerShell allows that only for a
                // SwitchParameter and wants a value after a bool.
                if (TypeOf(member) == typeof(bool))
                {
                    Set(cmdlet, member, "true");
                }
                else if (i + 1 < words.Count)
                {
                    Set(cmdlet, member, words[++i]);
                }
                else
                {
                    throw new ParameterBindingException("Missing an argument for parameter '" + member.Name + "'. Specify a parameter of type '" + TypeOf(member) + "' and try again.");
                }
                bound.Add(member);
            }
            List<MemberInfo> byPosition = members.FindAll(m => Attr(m).Position != int.MinValue && !bound.Contains(m));
            byPosition.Sort((a, b) => Attr(a).Position.CompareTo(Attr(b).Position));
            for (int p = 0; p < positional.Count; p++)
            {
                if (p >= byPosition.Count)
                {
                    throw new ParameterBindingException("A positional parameter cannot be found that accepts argument '" + positional[p] + "'.");
                }
                Set(cmdlet, byPosition[p], positional[p]);
                bound.Add(byPosition[p]);
            }
            List<string> missing = members.FindAll(m => Attr(m).Mandatory && !bound.Contains(m)).ConvertAll(m => m.Name);
            if (missing.Count > 0)
            {
                throw new ParameterBindingException("Cannot process command because of one or more missing mandatory parameters: " + string.Join(" ", missing) + ".");
            }
        }

        private static ParameterAttribute Attr(MemberInfo member)
        {
            return (ParameterAttribute)Attribute.GetCustomAttribute(member, typeof(ParameterAttribute), true);
        }

        private static Type TypeOf(MemberInfo member)
        {
            return member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
        }

        private static void Set(Cmdlet cmdlet, MemberInfo member, string text)
        {
            Type type = TypeOf(member);
            object value;
            try
            {
                value = type.IsEnum ? Enum.Parse(type, text, true)
                    : Convert.ChangeType(type == typeof(bool) ? text.TrimStart('$') : text, type, System.Globalization.CultureInfo.InvariantCulture);
            }
            catch (Exception e)
            {
                throw new ParameterBindingException("Cannot bind parameter '" + member.Name + "'. Cannot convert value \"" + text + "\" to type \"" + type + "\". Error: \"" + e.Message + "\"");
            }
            if (member is FieldInfo)
            {
                ((FieldInfo)member).SetValue(cmdlet, value);
            }
            else
            {
                ((PropertyInfo)member).SetValue(cmdlet, value, null);
            }
        }

        /// <summary>
        /// Looks in the loaded assemblies (Import-Module loads into them too); failing that, loads
        /// the assemblies beside this one once, as PowerShell auto-loads a module, and looks again.
        /// </summary>
        private static Type Find(string name)
        {
            Type found = FindLoaded(name);
            if (found == null && !besideLoaded)
            {
                besideLoaded = true;
                List<string> loaded = new List<string>();
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    loaded.Add(a.GetName().Name);
                }
                foreach (string file in Directory.GetFiles(Path.GetDirectoryName(typeof(Cmdlet).Assembly.Location), "*.dll"))
                {
                    try
                    {
                        if (!loaded.Contains(AssemblyName.GetAssemblyName(file).Name))
                        {
                            Assembly.LoadFrom(file);
                        }
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
                found = FindLoaded(name);
            }
            return found;
        }

        private static Type FindLoaded(string name)
        {
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (a.IsDynamic || (a != typeof(Cmdlet).Assembly && !Array.Exists(a.GetReferencedAssemblies(), r => r.Name == "System.Management.Automation")))
                {
                    continue;
                }
                Type[] types;
                try
                {
                    types = a.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || t.IsAbstract || !typeof(Cmdlet).IsAssignableFrom(t))
                    {
                        continue;
                    }
                    CmdletAttribute c = (CmdletAttribute)Attribute.GetCustomAttribute(t, typeof(CmdletAttribute));
                    if (c != null && string.Equals(c.VerbName + "-" + c.NounName, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return t;
                    }
                }
            }
            return null;
        }
    }
}
