/*
 * Checks, against the management group the packs are imported into, how objects are written and
 * found through criteria strings, which class each name maps to, and what removing a pack does.
 * Each test first calls ImportPacks so the classes exist, and the install collection runs the
 * tests one at a time on one shared layout.
 */
using com.eldeto.scom.SMCOMAPI;
using com.eldeto.scom.SOLNETORClass;
using Microsoft.EnterpriseManagement.Common;
using Xunit;

[Collection("install")]
public class ScomTests
{
    [Fact]
    public void ObjectsAreFoundByHostingClassCriteriaAndUpdatedNotDuplicated()
    {
        TestInstall.ImportPacks();
        Assert.Equal("Eldeto.Server.SSM.Host.Agentless", OMCF.GetManagementPackClass("Eldeto.Server.SSM.Host.Agentless").Name);

        // The HostOID holds an apostrophe, so the criteria below must double it as O''7 to match.
        HostItem host = new HostItem { HostOID = "O'7", HostName = "h7", Type = "Agentless", Status = "UP" };
        EnterpriseManagementObject created = SCOMHost.CreateObject("dms-7", "198.51.100.7", host);
        Assert.True(created.IsNew);
        created.Commit();

        string criteria = "[Microsoft.Windows.Computer].[PrincipalName]='dms-7' And [Eldeto.Server.SSM].[IP]='198.51.100.7' And [Eldeto.Server.SSM.Host].[HostOID]='O''7'";
        // Same computer name, IP and HostOID with only Status changed: CreateObject must hand back
        // the committed object rather than a new one.
        host.Status = "DOWN";
        EnterpriseManagementObject again = SCOMHost.CreateObject("dms-7", "198.51.100.7", host);
        Assert.False(again.IsNew);
        Assert.Equal(created.Id, again.Id);

        IObjectReader<EnterpriseManagementObject> found = OMCF.GetManagementObjects(OMCF.HostClass, criteria);
        // A count of one shows the second call updated in place instead of adding a duplicate.
        Assert.Equal(1, found.Count);
        // The test expects DOWN to be stored although again is never committed here.
        Assert.Equal("DOWN", found.GetData(0)[OMCF.HostClass, "Status"].Value);
        Assert.Equal("h7", OMCF.GetHost(created.Id.ToString()).HostName);
    }

    [Fact]
    public void HostAndSensorClassesFollowTheirNameRules()
    {
        TestInstall.ImportPacks();
        // IPMI Agentless maps to Agentless although it contains IPMI, lowercase ipmi still maps to
        // IPMI, and an empty type falls to AgentManaged.
        Assert.Equal("Eldeto.Server.SSM.Host.Agentless", OMCF.GetHostClass("IPMI Agentless").Name);
        Assert.Equal("Eldeto.Server.SSM.Host.IPMI", OMCF.GetHostClass("ipmi").Name);
        Assert.Equal("Eldeto.Server.SSM.Host.AgentManaged", OMCF.GetHostClass("").Name);
        // PS1 Temp maps to Temperature, not PowerSupply, while PS2 Status maps to PowerSupply and
        // an unmatched name like Chassis Intru falls to General.
        Assert.Equal("Eldeto.Server.IPMI.Sensor.Temperature", OMCF.GetSensorClass("PS1 Temp").Name);
        Assert.Equal("Eldeto.Server.IPMI.Sensor.Voltage", OMCF.GetSensorClass("3.3VCC").Name);
        Assert.Equal("Eldeto.Server.IPMI.Sensor.PowerSupply", OMCF.GetSensorClass("PS2 Status").Name);
        Assert.Equal("Eldeto.Server.IPMI.Sensor.General", OMCF.GetSensorClass("Chassis Intru").Name);
    }

    [Fact]
    public void RemoveMPTakesThePackAndItsObjectsOut()
    {
        TestInstall.ImportPacks();
        FanItem fan = new FanItem { CurrentMode = "Full Speed" };
        SCOMIPMIFan.CreateObject("dms-8", "192.0.2.99", fan).Commit();
        Assert.Equal(1, OMCF.GetManagementObjects(OMCF.IPMIFanClass, "[Eldeto.Server.IPMI.Device].[IP]='192.0.2.99'").Count);

        Assert.True(OMCF.RemoveMP("Eldeto.IPMI"));
        // The second removal returns false because the pack is already gone.
        Assert.False(OMCF.RemoveMP("Eldeto.IPMI"));
        TestInstall.ImportPacks();
        // After reimporting, the fan created earlier is absent, so its object left with the pack.
        Assert.Equal(0, OMCF.GetManagementObjects(OMCF.IPMIFanClass, "[Eldeto.Server.IPMI.Device].[IP]='192.0.2.99'").Count);
    }
}
