/*
 * Runs the connector end to end: the editor dialog enters two servers, InitSSMData fills
 * lvSSMBuffer and lvHostBuffer from them, and SyncSSM writes management objects and event log
 * lines from those buffers. FirstPass fixes the needed order of packs, servers, event provider,
 * SyncConnector, InitSSMData and SyncSSM; the tests repeat the last two for further passes. Tests
 * that alter the served JSON data or SSCS.ini restore them in finally blocks, since every test
 * shares one install folder.
 */
extern alias ssm;
using System;
using System.IO;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Web.Script.Serialization;
using System.Diagnostics.Eventing;
using com.Eldeto.TELBERIAApi;
using com.eldeto.scom.SMCOMAPI;
using Eldeto.BIN.PSLibrary;
using Xunit;
using SsmService = ssm::SSM_SCOM_Connector_Service.SMCSSCS;

[Collection("install")]
public class SsmTests
{
    static int Count(string classString, string hostOID)
    {
        return OMCF.GetManagementObjects(classString, "[Eldeto.Server.SSM].[IP]='127.0.0.1' And [Eldeto.Server.SSM.Host].[HostOID]='" + hostOID + "'").Count;
    }

    [Fact]
    public void EditorSavesServersThatInitSSMDataReadsBack()
    {
        TestInstall.EnterSsmServers();
        TELBERIAApi.InitSSMData();
        // The server with the wrong password still appears, but its HostCount reads NA.
        Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, TELBERIAApi.lvSSMBuffer.Select(s => s.IP));
        Assert.Equal("5.2.1", TELBERIAApi.lvSSMBuffer[0].Version);
        Assert.Equal("2", TELBERIAApi.lvSSMBuffer[0].HostCount);
        Assert.Equal("NA", TELBERIAApi.lvSSMBuffer[1].HostCount);
        Assert.Equal(new[] { "1001", "1002" }, TELBERIAApi.lvHostBuffer.Select(h => h.HostOID));
    }

    /// <summary>
    /// Packs imported, the two servers entered, the connector registered and a first pass run.
    /// </summary>
    static void FirstPass()
    {
        TestInstall.ImportPacks();
        TestInstall.EnterSsmServers();
        // Nothing here starts the service, so its private static eventProvider is filled by
        // reflection before SyncConnector and SyncSSM run.
        typeof(SsmService).GetField("eventProvider", BindingFlags.NonPublic | BindingFlags.Static)
            .SetValue(null, new EventProvider(new Guid("E58F0EBC-0309-4DAF-BEA9-7487A149FD5A")));
        SsmService.SyncConnector();
        // SyncSSM works from the buffers, so they are refilled right before each pass.
        TELBERIAApi.InitSSMData();
        SsmService.SyncSSM();
    }

    [Fact]
    public void PassRecordsServersHostsAndWhatIsBeneathThemAndMarksVanishedHosts()
    {
        // A second pass runs on top of the first; counts of one BIOS and two Memory objects then
        // show passes update rather than duplicate.
        FirstPass();
        TELBERIAApi.InitSSMData();
        SsmService.SyncSSM();

        Assert.Equal(1, OMCF.GetManagementObjects("Eldeto.Server.SSM.Host.IPMI", "[Eldeto.Server.SSM.Host].[HostOID]='1002'").Count);
        Assert.Equal(1, Count("Eldeto.Server.SSM.SystemInfo.BIOS", "1001"));
        Assert.Equal(2, Count("Eldeto.Server.SSM.SystemInfo.Memory", "1001"));
        Assert.True(Count("Eldeto.Server.SSM.Service", "1001") > 0 && Count("Eldeto.Server.Event", "1001") > 0 && Count("Eldeto.Server.NodePK", "1001") > 0);
        Assert.Equal(0, OMCF.GetManagementObjects("Eldeto.Server.SSM.Host", "[Eldeto.Server.SSM].[IP]='127.0.0.2'").Count);
        string events = File.ReadAllText(Path.Combine(TestInstall.Dir, "logs", "events.log"));
        // Tabs on both sides keep a field like 10001 from matching inside a longer value.
        Assert.Contains("\t10001\t17\t1\t127.0.0.2\t", events);
        Assert.Contains("\t10002\t17\t4\t127.0.0.1\t1001\t", events);

        string data = TestInstall.StartSsm();
        string all = File.ReadAllText(data);
        JavaScriptSerializer json = new JavaScriptSerializer();
        Dictionary<string, object> state = json.Deserialize<Dictionary<string, object>>(all);
        ArrayList hosts = (ArrayList)((Dictionary<string, object>)state["127.0.0.1"])["Hosts"];
        hosts.Remove(hosts.Cast<Dictionary<string, object>>().Single(h => h["HostOID"].Equals("1002")));
        try
        {
            File.WriteAllText(data, json.Serialize(state));
            TELBERIAApi.InitSSMData();
            SsmService.SyncSSM();
        }
        finally
        {
            // The original text is written back even if the pass throws, so later tests see host
            // 1002 again.
            File.WriteAllText(data, all);
        }
        // A vanished host is kept and marked UNREACHABLE, and so are its services.
        Assert.Equal("UNREACHABLE", OMCF.GetHostObjects("127.0.0.1").Single(h => h.HostOID == "1002").Status);
        Assert.All(OMCF.GetServiceObjects("127.0.0.1", "1002"), s => Assert.Equal("UNREACHABLE", s.Status));
    }

    [Fact]
    public void ServerDroppedFromTheConfigurationIsReportedUnreachable()
    {
        FirstPass();
        using (dlgFindSSM f = new dlgFindSSM())
        {
            f.lvList.Items.Cast<System.Windows.Forms.ListViewItem>().Single(i => i.Text == "127.0.0.2").Selected = true;
            f.Remove();
            f.Save();
        }
        string log = Path.Combine(TestInstall.Dir, "logs", "events.log");
        // Only log text written after this point is examined, via Substring(seen).
        int seen = File.ReadAllText(log).Length;
        TELBERIAApi.InitSSMData();
        SsmService.SyncSSM();
        string[] events = File.ReadAllText(log).Substring(seen).Split('\n').Where(l => l.Contains("\t10001\t")).ToArray();
        Assert.Single(events, l => l.Contains("\t127.0.0.2\t") && l.EndsWith("\tUNREACHABLE"));
        Assert.Single(events, l => l.Contains("\t127.0.0.1\t") && l.EndsWith("\tUP"));
        // Exactly two 10001 lines: the dropped server ends UNREACHABLE and the kept one UP.
        Assert.Equal(2, events.Length);
    }

    [Fact]
    public void PassRestartsTheTimerWhenTheIntervalEntryIsBad()
    {
        FirstPass();
        SsmService service = new SsmService();
        // mSSMMonitor is private, so the timer is read by reflection from this instance.
        System.Timers.Timer timer = (System.Timers.Timer)typeof(SsmService).GetField("mSSMMonitor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(service);
        string ini = Path.Combine(TestInstall.Dir, "SSCS.ini");
        string all = File.ReadAllText(ini);
        try
        {
            // A blank interval entry; OnCollectData is then invoked directly with a null sender.
            File.WriteAllText(ini, all.Replace("SSMInterval=120", "SSMInterval="));
            typeof(SsmService).GetMethod("OnCollectData", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, EventArgs.Empty });
            Assert.True(timer.Enabled);
            // The timer must run again at 120000 ms, the 120 seconds the entry held before.
            Assert.Equal(120000, timer.Interval);
        }
        finally
        {
            // Stopping the timer keeps it from firing during later tests.
            timer.Stop();
            File.WriteAllText(ini, all);
        }
    }

    [Fact]
    public void DeleteHostObjectsRemovesTheHostAndEverythingBeneathIt()
    {
        TestInstall.ImportPacks();
        com.eldeto.scom.SOLNETORClass.HostItem host = new com.eldeto.scom.SOLNETORClass.HostItem { HostOID = "9009", Type = "IPMI" };
        SCOMHost.CreateObject("dms", "127.0.0.1", host).Commit();
        SCOMEvent.CreateObject("dms", "127.0.0.1", "9009", new com.eldeto.scom.SOLNETORClass.EventItem { EventOID = "1" }).Commit();
        SCOMSysInfo_OS.CreateObject("dms", "127.0.0.1", "9009", new com.eldeto.scom.SOLNETORClass.SysInfo_OSItem()).Commit();
        // Querying System.Entity counts the host, event and OS objects together: three for HostOID
        // 9009.
        Assert.Equal(3, OMCF.GetManagementObjects("System.Entity", "[Eldeto.Server.SSM.Host].[HostOID]='9009'").Count);
        dlgFindSSM.DeleteHostObjects("9009");
        Assert.Equal(0, OMCF.GetManagementObjects("System.Entity", "[Eldeto.Server.SSM.Host].[HostOID]='9009'").Count);
    }
}
