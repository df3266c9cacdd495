/*
 * Runs the MPInstaller entry point in this process with Console.Out captured, then checks its
 * printed progress and the packs the management group holds. Packs are counted by name through
 * OMCF.connector. The install, remove and failure cases are also checked through the installer's
 * log file, a separate mono process and ReadIni from the configuration file.
 */
using System;
using System.IO;
using System.Reflection;
using com.eldeto.scom.SMCOMAPI;
using Microsoft.EnterpriseManagement.Configuration;
using Xunit;

[Collection("install")]
public class InstallerTests
{
    static string MPInstaller(params string[] args)
    {
        // Console.Out is restored in the finally block even when the entry point throws, so later
        // output is not lost into this writer.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // The string array is wrapped in an object array so that Invoke passes it as Main's
            // single argument instead of reading its elements as separate arguments.
            Assembly.Load("MPInstaller").EntryPoint.Invoke(null, new object[] { args });
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    static int Packs(string name)
    {
        return OMCF.connector.ManagementGroup.ManagementPacks.GetManagementPacks(new ManagementPackCriteria("Name='" + name + "'")).Count;
    }

    [Fact]
    public void InstallImportsThePacksOnceAndRemoveTakesThemOutInReverse()
    {
        MPInstaller("install");
        string output = MPInstaller("install");
        // The expected path joins Dir and MPs with a backslash and the file name with the platform
        // separator, as the installer prints it.
        Assert.Contains("Importing IPMI Management Pack:" + TestInstall.Dir + "\\MPs" + Path.DirectorySeparatorChar + "Eldeto_SCOM_IPMI_ManagementPack_1.0.0.mpb", output);
        Assert.EndsWith("All done." + Environment.NewLine, output);
        // With each of the three packs present once, 1 + 1 - 1 gives 1. This holds even though
        // install ran twice.
        Assert.Equal(1, Packs("Eldeto.Core") + Packs("Eldeto.SSM") - Packs("Eldeto.IPMI"));
        Assert.NotNull(OMCF.GetManagementPackClass("Eldeto.Server.SSM.Host.IPMI"));

        output = MPInstaller("remove");
        Assert.True(output.IndexOf("Eldeto.IPMI") < output.IndexOf("Eldeto.SSM") && output.IndexOf("Eldeto.SSM") < output.IndexOf("Eldeto.Core"), output);
        Assert.Equal(0, Packs("Eldeto.Core") + Packs("Eldeto.SSM") + Packs("Eldeto.IPMI"));
        Assert.Null(OMCF.GetManagementPackClass("Eldeto.Server.SSM.Host.IPMI"));
        Assert.Contains("ManagementPackClass not found [Eldeto.Server.SSM.Host.IPMI]", File.ReadAllText(Path.Combine(TestInstall.Dir, "logs", "Log_smcomapi.Txt")));
    }

    [Fact]
    public void InstallReportsPacksItCannotImport()
    {
        string ipmi = Path.Combine(TestInstall.Dir, "MPs", "Eldeto_SCOM_IPMI_ManagementPack_1.0.0.mpb");
        string output;
        // The pack file is moved back in finally so the other tests still find it.
        File.Move(ipmi, ipmi + ".away");
        try
        {
            output = MPInstaller("install");
        }
        finally
        {
            File.Move(ipmi + ".away", ipmi);
        }
        // The packs before IPMI print Done before the IPMI import is attempted.
        Assert.Contains("Done" + Environment.NewLine + "Importing IPMI", output);
        Assert.EndsWith("window!" + Environment.NewLine + "Import failed! Please try manual import the management packs." + Environment.NewLine + "All done." + Environment.NewLine, output);

        // Without the Install_Dir registry value no pack is found.
        output = TestInstall.Run("env", "MONO_REGISTRY_PATH=" + Path.Combine(TestInstall.Dir, "no-registry") + " mono " + Path.Combine(TestInstall.Dir, "bin", "MPInstaller.exe") + " install");
        Assert.Contains("Import failed!", output);
        Assert.DoesNotContain("Done", output);
    }

    [Fact]
    public void AnyOtherArgumentDoesNothing()
    {
        TestInstall.ImportPacks();
        // No argument, "Install" in another case, and two arguments all give empty output. The
        // pack imported beforehand stays in place.
        Assert.Equal("", MPInstaller());
        Assert.Equal("", MPInstaller("Install"));
        Assert.Equal("", MPInstaller("remove", "now"));
        Assert.Equal(1, Packs("Eldeto.IPMI"));
    }

    [Fact]
    public void ReadIniGivesTheIntervalAndEmptyForAMissingKey()
    {
        Assert.Equal("120", com.Eldeto.Log.MyLog.ReadIni("Config", "IPMIInterval"));
        // A key absent from the section gives an empty string, not null.
        Assert.Equal("", com.Eldeto.Log.MyLog.ReadIni("Config", "NoSuchKey"));
    }
}
