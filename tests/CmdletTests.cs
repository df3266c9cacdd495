/*
 * Runs cmdlets through script text and checks what they return, using the ResultData fields status
 * and response and the host list under dict["data"]. Some tests also check files the cmdlets write
 * or read: exported configuration files and the data file that StartSsm returns. Each test first
 * sets up its servers through TestInstall, and some also queue a dialog answer with AcceptDialog
 * before the cmdlet that uses it.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using com.eldeto.scom.SMCOMAPI;
using Eldeto.BIN.PSLibrary;
using Xunit;

/// <summary>
/// xUnit runs the tests of one collection one after another, so no test of a class marked "install"
/// overlaps another's setup or shared files.
/// </summary>
[Collection("install")]
public class CmdletTests
{
    /// <summary>
    /// Single throws unless the script wrote exactly one object, and the cast requires that object
    /// to be a ResultData.
    /// </summary>
    static ResultData Result(string script)
    {
        return (ResultData)TestInstall.PowerShell(script).Single().BaseObject;
    }

    static IEnumerable<string> Hosts()
    {
        // The data entry is an ArrayList of dictionaries, each holding a HostOID string. Cast
        // throws if any element is of another type.
        return ((ArrayList)Result("Get-Hosts -ip 127.0.0.1").dict["data"]).Cast<Dictionary<string, object>>().Select(h => (string)h["HostOID"]);
    }

    [Fact]
    public void ListsShowTheServersHostsAndServices()
    {
        TestInstall.EnterSsmServers();
        Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, TestInstall.PowerShell("Get-SSMs -ip 127.0.0.1").Select(o => ((SSM_Device)o.BaseObject).IP));
        Assert.Contains("1001", Hosts());
        // Both arguments bind by position, so the cmdlet's lowest-positioned parameters take the
        // address and 1001.
        Assert.Equal("OK", Result("Get-Services 127.0.0.1 1001").status);
        // This address lies in a range reserved for documentation. The cmdlet must report the
        // failed token request in its result rather than throw.
        ResultData refused = Result("Get-Hosts -ip 203.0.113.5");
        Assert.Equal("NG", refused.status);
        Assert.Equal("http get token failed", refused.response);
        // With 1001 left out, binding fails before the cmdlet runs, and the exception propagates
        // out of PowerShell rather than coming back as a ResultData.
        Assert.Throws<ParameterBindingException>(() => TestInstall.PowerShell("Get-Services -ip 127.0.0.1"));
    }

    [Fact]
    public void ChangeSentFromAFileComesBackInTheNextExport()
    {
        TestInstall.EnterSsmServers();
        string file = Path.Combine(TestInstall.Dir, "exports", "BmcCfg_1002.txt");
        TestInstall.AcceptDialog<dlgExportBmcCfg>(f => { });
        Assert.Equal("OK", Result("Get-BmcCfg -ip 127.0.0.1 -HostOID 1002").status);
        // Only the edited file carries DHCP=on. It is deleted once it has been sent back, so the
        // DHCP=on that the second export must contain can only come from the change that was sent.
        File.WriteAllText(file, File.ReadAllText(file).Replace("DHCP=off", "DHCP=on"));
        TestInstall.AcceptDialog<dlgChangeBmcCfg>(f => { });
        Assert.Equal("OK", Result("Get-ChangeBmcCfg -ip 127.0.0.1 -HostOID 1002").status);
        File.Delete(file);
        string other = Path.Combine(TestInstall.Dir, "exports", "cfg-again.txt");
        TestInstall.AcceptDialog<dlgExportBmcCfg>(f => f.Filename = other);
        Assert.Equal("OK", Result("Get-BmcCfg -ip 127.0.0.1 -HostOID 1002").status);
        Assert.Contains("DHCP=on", File.ReadAllText(other));
    }

    [Fact]
    public void DiscoveryAddsTheHostsOfTheRangeAndDeleteHostRemovesOneEverywhere()
    {
        TestInstall.ImportPacks();
        TestInstall.EnterSsmServers();
        Assert.Equal("1 host(s) discovered", Result("Get-DiscoveryAgentless -ip 127.0.0.1 -search_range 192.0.2.20-21").response);
        Assert.Contains("1003", Hosts());

        // Deletion is checked both in the host list and among SCOM objects, so an SCOM Host object
        // for 1003 is committed first.
        SCOMHost.CreateObject("dms", "127.0.0.1", new com.eldeto.scom.SOLNETORClass.HostItem { HostOID = "1003", Type = "Agentless" }).Commit();
        TestInstall.PowerShell("Get-DeleteHost -ip 127.0.0.1 -HostOID 1003");
        Assert.DoesNotContain("1003", Hosts());
        Assert.Equal(0, OMCF.GetManagementObjects("Eldeto.Server.SSM.Host", "[Eldeto.Server.SSM.Host].[HostOID]='1003'").Count);
    }

    [Fact]
    public void MountThenUnmountChangesTheVirtualMedia()
    {
        string data = TestInstall.StartSsm();
        TestInstall.EnterSsmServers();
        TestInstall.AcceptDialog<dlgMountISOImage>(f => f.ImageURL = "http://images.example/os.iso");
        Assert.Equal("OK", Result("Get-MountISOImage -ip 127.0.0.1 -HostOID 1001").status);
        // StartSsm returns the path of a file whose text must show the mounted image URL.
        Assert.Contains("http://images.example/os.iso", File.ReadAllText(data));
        Assert.Equal("OK", Result("Get-UnmountISOImage -ip 127.0.0.1 -HostOID 1001").status);
        // The second unmount of the same host must report NG.
        Assert.Equal("NG", Result("Get-UnmountISOImage -ip 127.0.0.1 -HostOID 1001").status);
    }
}
