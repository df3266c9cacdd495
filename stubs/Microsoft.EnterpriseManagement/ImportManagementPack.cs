// Stand-in for the Operations Manager PowerShell module's Import-SCOMManagementPack cmdlet and for
// the console's data-access attributes (Microsoft.EnterpriseManagement.Presentation.DataAccess).
using System;
using System.Management.Automation;
using Microsoft.EnterpriseManagement.Configuration;

namespace Microsoft.EnterpriseManagement
{
    /// <summary>
    /// Imports a management pack file into the local management group; a pack with the same ID is
    /// replaced. A file that cannot be read or is no pack is a non-terminating error.
    /// </summary>
    [Cmdlet("Import", "SCOMManagementPack")]
    public class ImportSCOMManagementPackCommand : PSCmdlet
    {
        [Parameter(Position = 0, Mandatory = true)]
        public string Fullname;

        protected override void ProcessRecord()
        {
            ManagementPack mp;
            try
            {
                mp = new ManagementPack(Fullname);
            }
            catch (Exception e)
            {
                WriteError(new ErrorRecord(e, "ImportManagementPack", ErrorCategory.InvalidData, Fullname));
                return;
            }
            ManagementGroup mg = new ManagementGroup("localhost");
            mg.ManagementPacks.ImportManagementPack(mp);
        }
    }
}

namespace Microsoft.EnterpriseManagement.Presentation.DataAccess
{
    /// <summary>
    /// Marks a class whose [DataCommand] methods the console calls by name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DataProviderAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class DataCommandAttribute : Attribute
    {
    }
}
