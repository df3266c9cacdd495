/*
 * Tests the IPMI side. The finder dialog locates simulated BMCs and saves them into the
 * configuration. Collection passes of the connector service, run through the ipmi alias, record
 * devices, sensors and fans. Results are checked in SCOM objects, DataProvider JSON, the events
 * log and the MeldaTro tool's log. Device answers come from MeldaTro/devices.txt under the install
 * folder. Tests that rewrite it, or SSCS.ini, restore the original in finally so later tests in
 * the collection see it unchanged.
 */
extern alias ipmi;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Diagnostics.Eventing;
using System.Threading.Tasks;
using com.Eldeto.Log;
using com.Eldeto.MeldaTro;
using com.Eldeto.Utilities;
using com.eldeto.scom.SMCOMAPI;
using Eldeto.BIN.PSLibrary;
using Xunit;
using IpmiService = ipmi::SSM_SCOM_Connector_Service.SMCSSCS;

[Collection("install")]
public class IpmiTests
{
    /// <summary>
    /// Finds the three simulated BMCs with the finder dialog, the way a user does, and saves them.
    /// </summary>
    static int FindAndSave()
    {
        using (dlgFindIPMI f = new dlgFindIPMI())
        {
            int found = 0;
            // Both logins probe the same range, .1 to .20, and their counts are summed. Save runs
            // once, after both searches.
            foreach (string[] login in new[] { new[] { "ADMIN", "ADMIN" }, new[] { "operator", "Op3rator!" } })
            {
                f.txtStartIP.Text = "192.0.2.1";
                f.txtEndIP.Text = "192.0.2.20";
                f.txtUser.Text = login[0];
                f.txtPassword.Text = login[1];
                found += f.Find();
            }
            f.Save();
            return found;
        }
    }

    /// <summary>
    /// One collection pass, with the event provider the service creates in OnStart.
    /// </summary>
    static void Pass()
    {
        // The two sync calls are made without OnStart, so the static field is set by reflection
        // before they run.
        typeof(IpmiService).GetField("eventProvider", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, new EventProvider(new Guid("{E58F0EBC-0309-4DAF-BEA9-7487A149FD5A}")));
        IpmiService.SyncConnector();
        IpmiService.SyncIPMI();
    }

    static string Device(string ip)
    {
        // Single requires exactly one device object with that IP.
        return new Eldeto.Core.Controls.Data.DataProvider().GetDataObjects("Eldeto.Server.IPMI.Device", "[Eldeto.Server.IPMI.Device].[IP]='" + ip + "'").Single();
    }

    static int Beneath(string ip)
    {
        // Sensors and fans recorded under the device are summed.
        return OMCF.GetManagementObjects("Eldeto.Server.TELRAVOSensor", "[Eldeto.Server.IPMI.Device].[IP]='" + ip + "'").Count
            + OMCF.GetManagementObjects("Eldeto.Server.IPMI.Fan", "[Eldeto.Server.IPMI.Device].[IP]='" + ip + "'").Count;
    }

    [Fact]
    public void FinderSavesTheDevicesItFindsInTheConfigurationLayout()
    {
        Assert.Equal(3, FindAndSave());
        IPMIcfg cfg = new IPMIcfg();
        // Sorting makes the check independent of the order in which the finder saved devices.
        Assert.Equal(new[] { "192.0.2.11", "192.0.2.12", "192.0.2.13" }, cfg.Items.Select(i => i.IP).OrderBy(i => i));
        Assert.Equal("operator", cfg.User("192.0.2.13"));
        // The configuration holds the password encrypted, and decrypting it gives back what was
        // typed.
        Assert.Equal("Op3rator!", com.Eldeto.Utilities.AEScrypto.Decrypt(cfg.Encrypted("192.0.2.13")));
    }

    [Fact]
    public void PassRecordsEachDeviceAndWhatIsBeneathTheActiveOnes()
    {
        TestInstall.ImportPacks();
        FindAndSave();
        string devices = Path.Combine(TestInstall.Dir, "MeldaTro", "devices.txt");
        string all = File.ReadAllText(devices);
        int beneathVanished = Beneath("192.0.2.13");
        try
        {
            File.WriteAllText(devices, all.Substring(0, all.IndexOf("[192.0.2.13]")).Replace("|CPU1 Temp|45 degrees C", "|CPU1 Temp|47 degrees C"));
            Pass();
            Pass();
        }
        finally
        {
            File.WriteAllText(devices, all);
        }
        Assert.Contains("\"FWVer\":\"01.71.11\"", Device("192.0.2.11"));
        Assert.Contains("\"FWVer\":\"\"", Device("192.0.2.13"));
        // The count taken before the device vanished must be unchanged, so a failed device keeps
        // the sensors and fans already recorded under it.
        Assert.Equal(beneathVanished, Beneath("192.0.2.13"));
        Assert.Equal(13, Beneath("192.0.2.11"));
        Assert.Contains("\"Reading\":\"47 degrees C\"", new Eldeto.Core.Controls.Data.DataProvider().GetDataObjects("Eldeto.Server.TELRAVOSensor", "[Eldeto.Server.IPMI.Device].[IP]='192.0.2.11' And [Eldeto.Server.TELRAVOSensor].[Sensor]='CPU1 Temp'").Single());
        string events = File.ReadAllText(Path.Combine(TestInstall.Dir, "logs", "events.log"));
        // The event line ending in the Fail state for .13 must carry these three tab-separated
        // fields.
        Assert.Contains("\t5002\t18\t1\t", events.Split('\n').First(l => l.EndsWith("\tIPMIDevice\t192.0.2.13\tFail")));
        Assert.Contains("\tIPMIDevice\t192.0.2.11\tOK", events);
    }

    [Fact]
    public void PassRestartsTheTimerWhenTheIntervalEntryIsBad()
    {
        TestInstall.ImportPacks();
        IpmiService service = new IpmiService();
        System.Timers.Timer timer = (System.Timers.Timer)typeof(IpmiService).GetField("mIPMIMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
        string ini = Path.Combine(TestInstall.Dir, "SSCS.ini");
        string all = File.ReadAllText(ini);
        try
        {
            // The bad value "120s" is written to the ini; restoring happens in finally.
            File.WriteAllText(ini, all.Replace("IPMIInterval=120", "IPMIInterval=120s"));
            Pass();
            typeof(IpmiService).GetMethod("OnCollectData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, EventArgs.Empty });
            Assert.True(timer.Enabled);
            // The interval is in milliseconds, so 120 seconds gives 120 × 1000 = 120000, the value
            // the original entry holds.
            Assert.Equal(120000, timer.Interval);
        }
        finally
        {
            // The timer is stopped so it cannot fire during later tests.
            timer.Stop();
            File.WriteAllText(ini, all);
        }
    }

    [Fact]
    public void PowerControlChangesThePowerStateTheNextPassRecords()
    {
        TestInstall.ImportPacks();
        FindAndSave();
        TestInstall.PowerShell("Get-PowerControl -ip 192.0.2.12 -action on");
        Pass();
        // Replace turns each "\/" into "/", so the check works whether or not the JSON text
        // escapes slashes.
        Assert.Contains("S0/G0 Working", Device("192.0.2.12").Replace("\\/", "/"));
        Assert.Contains("Power off done", TestInstall.PowerShell("Get-PowerControl -ip 192.0.2.12 -action off").Single().ToString());
        Pass();
        Assert.Contains("S5/G2 Soft-Off", Device("192.0.2.12").Replace("\\/", "/"));
        // The address binds by position.
        Assert.Contains("BMC cold reset done", TestInstall.PowerShell("Get-BMC_Reset 192.0.2.12").Single().ToString());
    }

    [Fact]
    public void ToolRunsFromAFolderWithASpaceWhileJavaWritesLongErrorOutput()
    {
        string folder = Path.Combine(TestInstall.Dir, "Program Files", "MeldaTro");
        Directory.CreateDirectory(folder);
        foreach (string file in new[] { "MeldaTro.jar", "devices.txt" })
        {
            File.Copy(Path.Combine(TestInstall.Dir, "MeldaTro", file), Path.Combine(folder, file), true);
        }
        // The copy sits in a folder whose path holds a space, and the tool is pointed at the jar
        // there.
        MeldaTro tool = new MeldaTro() { JarPath = Path.Combine(folder, "MeldaTro.jar") };
        // This JVM option makes Java log class loading to stderr, producing long error output
        // while the tool runs.
        Environment.SetEnvironmentVariable("JAVA_TOOL_OPTIONS", "-Xlog:class*=info:stderr");
        try
        {
            // Running in a task with a 60-second wait makes a hung tool fail the test instead of
            // blocking it.
            Task<System.Collections.Generic.List<string>> run = Task.Run(() => tool.runTELRAVOCommand("192.0.2.11", "ADMIN", AEScrypto.Encrypt("ADMIN"), "ipmi ver"));
            Assert.True(run.Wait(60000), "the tool did not end");
            Assert.Contains("Firmware Revision = 01.71.11", run.Result);
        }
        finally
        {
            Environment.SetEnvironmentVariable("JAVA_TOOL_OPTIONS", null);
        }
        // A Java path that does not exist still gets the call logged. The expected log text shows
        // the user in quotes and the password as ****.
        new MeldaTro() { JavaPath = Path.Combine(folder, "no-java") }.runTELRAVOCommand("192.0.2.11", "Site Admin", AEScrypto.Encrypt("Pass word"), "ipmi ver");
        Assert.Contains("[192.0.2.11 \"Site Admin\" **** ipmi ver]", File.ReadAllText(Path.Combine(TestInstall.Dir, "logs", "Log_meldatro.Txt")));
    }

    /// <summary>
    /// A BMC that reports no version text gives "find" a line with only its address, and a node
    /// key without a status gives a one-word line. Its password holds a space.
    /// </summary>
    [Fact]
    public void FinderAndProbesTakeLinesWithASingleWord()
    {
        string devices = Path.Combine(TestInstall.Dir, "MeldaTro", "devices.txt");
        string all = File.ReadAllText(devices);
        BMCDevices bmcs = new BMCDevices();
        try
        {
            File.WriteAllText(devices, all + "\n[192.0.2.14]\nuser=ADMIN\npassword=AD MIN\nnodekey=SFT-DCMS-SINGLE\n");
            using (dlgFindIPMI f = new dlgFindIPMI())
            {
                f.txtStartIP.Text = "192.0.2.11";
                f.txtEndIP.Text = "192.0.2.14";
                f.txtUser.Text = "ADMIN";
                f.txtPassword.Text = "AD MIN";
                // Of the range .11 to .14, this login is expected to find one device, and its
                // version column must be empty.
                Assert.Equal(1, f.Find());
                Assert.Equal("", f.lvList.Items.Cast<System.Windows.Forms.ListViewItem>().Single(i => i.Text == "192.0.2.14").SubItems[1].Text);
            }
            bmcs.BMCs.Add(new BMCDevice("192.0.2.14", "ADMIN", AEScrypto.Encrypt("AD MIN")));
            bmcs.init();
            // The fetch runs while the extra section is still in the file. The checks after
            // finally read only what it stored.
            bmcs.FetchData("nodekey", true);
        }
        finally
        {
            File.WriteAllText(devices, all);
        }
        Assert.True(bmcs.item("192.0.2.14").Active());
        Assert.Equal("SFT-DCMS-SINGLE", bmcs.item("192.0.2.14").NODEKEYs().Single().KeyName);
    }
}
