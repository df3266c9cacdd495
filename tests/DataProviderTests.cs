/*
 * Commits an SSM server and one of its node keys through the SCOM object classes, then reads both
 * back through DataProvider as JSON text. It looks them up by object id and by criteria on the
 * parent's IP and HostOID, and an unknown class name gives a single empty string.
 */
using System.Linq;
using com.eldeto.scom.SMCOMAPI;
using com.eldeto.scom.SOLNETORClass;
using Eldeto.Core.Controls.Data;
using Xunit;

[Collection("install")]
public class DataProviderTests
{
    [Fact]
    public void CommandsAnswerTheCommittedValuesAsJson()
    {
        TestInstall.ImportPacks();
        Microsoft.EnterpriseManagement.Common.EnterpriseManagementObject ssm = SCOMSSM.CreateObject("dms", new SSMItem { IP = "198.51.100.9", Version = "7.0", HostCount = "1", ServiceCount = "0" });
        ssm.Commit();
        SCOMNodePK.CreateObject("dms", "198.51.100.9", "77", new NodePKItem { KeyName = "SFT-DCMS", LicenseId = "L-1" }).Commit();

        DataProvider provider = new DataProvider();
        Assert.Contains("\"Version\":\"7.0\"", provider.GetDataObject("Eldeto.Server.SSM", ssm.Id.ToString()).Single());
        string key = provider.GetDataObjects("Eldeto.Server.NodePK", "[Eldeto.Server.SSM].[IP]='198.51.100.9' And [Eldeto.Server.SSM.Host].[HostOID]='77'").Single();
        Assert.Contains("\"LicenseId\":\"L-1\"", key);
        Assert.Equal("", provider.GetDataObject("Eldeto.Server.Unknown", ssm.Id.ToString()).Single());
    }
}
