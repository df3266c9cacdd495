using System;
using System.Diagnostics;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One install layout for the whole test run, made by scripts/install.sh in a temporary folder,
/// with the registry, the management group and the event log of the stand-ins kept there too.
/// </summary>
public static class TestInstall
{
    public static readonly string Repo;
    public static readonly string Dir;

    static TestInstall()
    {
        Repo = AppDomain.CurrentDomain.BaseDirectory;
        while (!File.Exists(Path.Combine(Repo, "Eldeto.SCOM.slnx")))
        {
            Repo = Path.GetDirectoryName(Repo);
        }
        Dir = Path.Combine(Path.GetTempPath(), "eldeto-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Dir, "registry"));
        Environment.SetEnvironmentVariable("SCOM_STANDIN_DIR", Path.Combine(Dir, "scom"));
        Environment.SetEnvironmentVariable("EVENTLOG_STANDIN_FILE", Path.Combine(Dir, "logs", "events.log"));
        Run("bash", Path.Combine(Repo, "scripts", "install.sh") + " " + Dir);
    }

    public static string Run(string file, string args)
    {
        ProcessStartInfo psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (Process p = Process.Start(psi))
        {
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, file + " " + args + ": " + output);
            return output;
        }
    }

    /// <summary>
    /// Runs the product's installer, so the three packs are in the management group.
    /// </summary>
    public static void ImportPacks()
    {
        System.Reflection.Assembly.Load("MPInstaller").EntryPoint.Invoke(null, new object[] { new[] { "install" } });
    }
}
