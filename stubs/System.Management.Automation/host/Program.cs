// Stand-in for PowerShell (System.Management.Automation): a tiny console host, run as
// `mono PSHost.exe -Command "Import-Module <dll>; Get-..."`. Output as Out-String gives it; an
// error, or an error a command wrote, goes to stderr with exit code 1.
using System;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace PSHost
{
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2 || !args[0].Equals("-Command", StringComparison.OrdinalIgnoreCase))
            {
                Console.Error.WriteLine("Usage: PSHost.exe -Command \"<script>\"");
                return 1;
            }
            try
            {
                Runspace runspace = RunspaceFactory.CreateRunspace();
                runspace.Open();
                Pipeline pipeline = runspace.CreatePipeline();
                pipeline.Commands.AddScript(string.Join(" ", args, 1, args.Length - 1));
                pipeline.Commands.Add("Out-String");
                foreach (PSObject obj in pipeline.Invoke())
                {
                    Console.Write(obj);
                }
                runspace.Close();
                foreach (object error in pipeline.Error.ReadToEnd())
                {
                    Console.Error.WriteLine(error);
                }
                return pipeline.HadErrors ? 1 : 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
