// Stand-in for the Operations console's side of a dashboard data command: it finds the
// [DataProvider] class and its [DataCommand] method named by a command string such as
// "Eldeto.Core.Controls.Data!DataProvider/GetDataObjects", calls it with the parameters given as
// Name=Value, and prints each string it returns, one per line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.EnterpriseManagement.Presentation.DataAccess;

static class Program
{
    static int Main(string[] args)
    {
        if (args.Length < 1 || !args[0].Contains("!") || !args[0].Contains("/"))
        {
            Console.Error.WriteLine("usage: OperationsConsole <Namespace>!<Class>/<Command> [Parameter=Value ...]");
            return 1;
        }
        string typeName = args[0].Substring(0, args[0].IndexOf('/')).Replace('!', '.');
        string command = args[0].Substring(args[0].IndexOf('/') + 1);
        Dictionary<string, string> parameters = args.Skip(1).ToDictionary(a => a.Substring(0, a.IndexOf('=')), a => a.Substring(a.IndexOf('=') + 1), StringComparer.OrdinalIgnoreCase);

        string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
        Type provider = Directory.GetFiles(folder, "*.dll").Select(Assembly.LoadFrom)
            .Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null && t.IsDefined(typeof(DataProviderAttribute), false));
        MethodInfo method = provider == null ? null : provider.GetMethods().FirstOrDefault(m => m.Name == command && m.IsDefined(typeof(DataCommandAttribute), false));
        if (method == null)
        {
            Console.Error.WriteLine("No data command " + args[0]);
            return 1;
        }
        object[] values = method.GetParameters().Select(p => parameters.ContainsKey(p.Name) ? parameters[p.Name] : null).ToArray();
        foreach (string s in (IEnumerable<string>)method.Invoke(Activator.CreateInstance(provider, true), values))
        {
            Console.WriteLine(s);
        }
        return 0;
    }
}
