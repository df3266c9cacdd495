/*
 * Console tool that imports or removes three management packs, chosen by a single command-line
 * argument. For "install", importMP reads a version string through MyLog.ReadReg. It builds the
 * Core, SSM and IPMI .mpb file names from that version under MyLog.InstallPath plus "\MPs", and
 * imports each in turn through ImportMPIfNeed, which runs PowerShell commands via RunScript. For
 * "remove", removeMP passes three pack names to OMCF.RemoveMP in the reverse order: IPMI, SSM,
 * then Core. Progress and results go to the console.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using com.eldeto.scom.SMCOMAPI;


namespace Eldeto.BIN.MPInstaller
{
    class Program
    {
        /// <summary>
        /// Runs the script in a fresh runspace and returns its text output, or null when a command
        /// wrote an error. Piping through Out-String turns the results into display text rather
        /// than raw objects. The runspace is closed even if Invoke throws.
        /// </summary>
        static string RunScript(string scriptText)
        {
            // A new runspace per call means nothing set by one script, such as variables, is seen
            // by the next, so ImportMPIfNeed's two calls run in separate runspaces.
            Runspace runspace = RunspaceFactory.CreateRunspace();
            runspace.Open();
            Pipeline pipeline = runspace.CreatePipeline();

            pipeline.Commands.AddScript(scriptText);
            pipeline.Commands.Add("Out-String");

            Collection<PSObject> results;
            try
            {
                results = pipeline.Invoke();
            }
            finally
            {
                runspace.Close();
            }
            // A non-terminating error leaves results in place but still gives null here. A
            // terminating error makes Invoke throw instead, and that exception leaves RunScript
            // after the runspace is closed.
            if (pipeline.HadErrors)
            {
                return null;
            }

            StringBuilder stringBuilder = new StringBuilder();
            foreach (PSObject obj in results)
            {
                stringBuilder.AppendLine(obj.ToString());
            }
            return stringBuilder.ToString();
        }

        public static bool ImportMPIfNeed(string path)
        {
            // The output of this call is not checked, so the import runs whether or not it
            // succeeded.
            RunScript("Set-ExecutionPolicy Unrestricted");
            // Single quotes are doubled so that a path containing an apostrophe stays inside the
            // quoted PowerShell literal. A null path becomes an empty name. False when the import
            // wrote an error.
            return RunScript("Import-SCOMManagementPack -Fullname '" + (path ?? "").Replace("'", "''") + "'") != null;
        }

        /// <summary>
        /// Exceptions from OMCF.RemoveMP are not caught here. In removeMP a failure therefore skips
        /// the later removals and passes out of Main after the finally prints "Done".
        /// </summary>
        public static void RemoveMPIfNeed(string mpName)
        {
            OMCF.RemoveMP(mpName);
        }

        private static void importMP()
        {
            // The finally prints "All done." even when an exception escapes, for example from
            // ReadReg or a throwing RunScript, and that exception then ends the program from Main.
            try
            {
                string currentVersion = com.Eldeto.Log.MyLog.ReadReg("Version", "");
                // The version is appended as is: a version of "2.1" gives a name ending in
                // "_Core_ManagementPack_2.1.mpb", and an empty version string gives one ending in
                // "_ManagementPack_.mpb".
                string mpName = "Eldeto_SCOM_Core_ManagementPack_" + currentVersion + ".mpb";
                if (mpName != null)
                {
                    Console.WriteLine("Importing Core Management Pack:" + System.IO.Path.Combine(com.Eldeto.Log.MyLog.InstallPath + "\\MPs", mpName));
                    Console.WriteLine("Please wait! Do not close this window!");
                    // A failed import only prints a message, and the SSM and IPMI imports below
                    // still run.
                    Console.WriteLine(ImportMPIfNeed(System.IO.Path.Combine(com.Eldeto.Log.MyLog.InstallPath + "\\MPs", mpName)) ? "Done" : "Import failed! Please try manual import the management packs.");
                }
                else
                {
                    Console.WriteLine("Import failed! Please try manual import the management packs.");
                }

                mpName = "Eldeto_SCOM_SSM_ManagementPack_" + currentVersion + ".mpb";
                if (mpName != null)
                {
                    Console.WriteLine("Importing SSM Management Pack:" + System.IO.Path.Combine(com.Eldeto.Log.MyLog.InstallPath + "\\MPs", mpName));
                    Console.WriteLine("Please wait! Do not close this window!");
                    Console.WriteLine(ImportMPIfNeed(System.IO.Path.Combine(com.Eldeto.Log.MyLog.InstallPath + "\\MPs", mpName)) ? "Done" : "Import failed! Please try manual import the management packs.");
                }
                else
                {
                    Console.WriteLine("Import failed! Please try manual import the management packs.");
                }

                mpName = "Eldeto_SCOM_IPMI_ManagementPack_" + currentVersion + ".mpb";
                if (mpName != null)
                {
                    Console.WriteLine("Importing IPMI Management Pack:" + System.IO.Path.Combine(com.Eldeto.Log.MyLog.InstallPath + "\\MPs", mpName));
                    Console.WriteLine("Please wait! Do not close this window!");
                    Console.WriteLine(ImportMPIfNeed(System.IO.Path.Combine(com.Eldeto.Log.MyLog.InstallPath + "\\MPs", mpName)) ? "Done" : "Import failed! Please try manual import the management packs.");
                }
                else
                {
                    Console.WriteLine("Import failed! Please try manual import the management packs.");
                }
            }
            finally { Console.WriteLine("All done."); }
        }

        private static void removeMP()
        {
            try
            {
                Console.WriteLine("Removing Eldeto.IPMI Management Pack");
                Console.WriteLine("Please wait! Do not close this window!");
                RemoveMPIfNeed("Eldeto.IPMI");

                Console.WriteLine("Removing Eldeto.SSM Management Pack");
                Console.WriteLine("Please wait! Do not close this window!");
                RemoveMPIfNeed("Eldeto.SSM");

                Console.WriteLine("Removing Eldeto.Core Management Pack");
                Console.WriteLine("Please wait! Do not close this window!");
                RemoveMPIfNeed("Eldeto.Core");
            }
            finally
                { Console.WriteLine("Done"); }
        }

        static void Main(string[] args)
        {
            // Work happens only for exactly one argument that is "install" or "remove", matched by
            // case-sensitive ordinal Equals. Any other input, including no arguments, exits
            // silently with no usage message.
            if (args.Length == 1)
                if (args[0].Equals("install"))
                {
                    importMP();
                    return;
                }
                else if (args[0].Equals("remove"))
                {
                    removeMP();
                    return;
                }
        }
    }
}
