using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Every test class is in this collection: the install layout exists before any product code reads
/// the registry, and the SSM server stand-in is stopped when the tests end.
/// </summary>
[CollectionDefinition("install")]
public class InstallFixture : ICollectionFixture<InstallFixture>, IDisposable
{
    public InstallFixture()
    {
        Assert.True(Directory.Exists(TestInstall.Dir));
    }

    public void Dispose()
    {
        TestInstall.StopSsm();
    }
}

/// <summary>
/// One install layout for the whole test run, made by scripts/install.sh in a temporary folder,
/// with the registry, the management group, the event log of the stand-ins and Mono's trust store
/// kept there too.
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
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Dir, "config"));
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
        Assembly.Load("MPInstaller").EntryPoint.Invoke(null, new object[] { new[] { "install" } });
    }

    private static Process ssm;

    /// <summary>
    /// Starts the SSM server stand-in once, on a copy of its sample data in the install folder, and
    /// trusts the certificate it makes there.
    /// </summary>
    public static string StartSsm()
    {
        string data = Path.Combine(Dir, "ssm-data.json");
        if (ssm == null)
        {
            File.Copy(Path.Combine(Repo, "stubs", "ssm", "data.json"), data);
            ProcessStartInfo psi = new ProcessStartInfo("python3", "-u " + Path.Combine(Repo, "stubs", "ssm", "ssm_standin.py")) { UseShellExecute = false, RedirectStandardOutput = true };
            psi.EnvironmentVariables["SSM_STANDIN_DATA"] = data;
            psi.EnvironmentVariables["SSM_STANDIN_TASK_POLLS"] = "0";
            ssm = Process.Start(psi);
            string line;
            while (!(line = ssm.StandardOutput.ReadLine() ?? "127.0.0.2 stopped").Contains("127.0.0.2"))
            {
            }
            Assert.False(ssm.HasExited, line);
            Run("cert-sync", "--user " + Path.Combine(Dir, "ssm_standin.pem"));
        }
        return data;
    }

    public static void StopSsm()
    {
        if (ssm != null && !ssm.HasExited)
        {
            ssm.Kill();
        }
    }

    /// <summary>
    /// Runs a script through the PowerShell stand-in's runspace with the cmdlet library loaded.
    /// </summary>
    public static Collection<PSObject> PowerShell(string script)
    {
        Runspace runspace = RunspaceFactory.CreateRunspace();
        runspace.Open();
        Pipeline pipeline = runspace.CreatePipeline();
        pipeline.Commands.AddScript("Import-Module '" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Eldeto.BIN.PSLibrary.dll") + "'; " + script);
        Collection<PSObject> results = pipeline.Invoke();
        runspace.Close();
        return results;
    }

    /// <summary>
    /// Answers the next modal dialog: fill sets its fields, then its OK button is pressed.
    /// </summary>
    public static void AcceptDialog<T>(Action<T> fill) where T : Form
    {
        Timer timer = new Timer() { Interval = 200 };
        timer.Tick += delegate
        {
            foreach (Form f in Application.OpenForms)
            {
                if (f is T && f.Visible)
                {
                    timer.Stop();
                    fill((T)f);
                    ((Button)f.AcceptButton).PerformClick();
                    return;
                }
            }
        };
        timer.Start();
    }

    /// <summary>
    /// Enters the two SSM servers with the editor, the way a user does: one good, one with a
    /// wrong password.
    /// </summary>
    public static void EnterSsmServers()
    {
        StartSsm();
        using (Eldeto.BIN.PSLibrary.dlgFindSSM f = new Eldeto.BIN.PSLibrary.dlgFindSSM())
        {
            foreach (string[] server in new[] { new[] { "127.0.0.1", "ADMIN", "ADMIN" }, new[] { "127.0.0.2", "ADMIN", "wrong" } })
            {
                f.txtAddress.Text = server[0];
                f.txtUser.Text = server[1];
                f.txtPassword.Text = server[2];
                Assert.True(f.Add());
            }
            f.Save();
        }
    }
}
