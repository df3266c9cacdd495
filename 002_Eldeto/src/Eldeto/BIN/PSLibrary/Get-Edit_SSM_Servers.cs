/*
 * PowerShell cmdlets that drive a server-management web service over HTTPS. A few of them open
 * Windows Forms dialogs, one lists the configured managers from an encrypted file, and the rest
 * call REST endpoints under /SSMWeb/api/Hosts on port 8443 (Get_Hosts uses the inherited Port
 * instead). Most REST cmdlets run the base ProcessRecord and then get a bearer token with
 * oauth2_gettoken before any request, stopping with NG if that token is empty. The export and
 * change cmdlets follow a job pattern: a request returns a state location, API2CheckState polls
 * it, and the export cmdlets then download the result into a file. Most cmdlets report through a
 * ResultData whose status is OK or NG and whose response holds the text from the last step, while
 * the delete-style cmdlets write bare strings or a dictionary instead.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Text;
using System.Management.Automation;
using System.IO;
using System.Windows.Forms;

using com.Eldeto.Log;
using com.Eldeto.Utilities;

#endregion

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// Opens the server-finding dialog modally, so ProcessRecord blocks until the user closes it;
    /// nothing is written to the pipeline and the dialog result is ignored.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "Edit_SSM_Servers")]
    public class Get_Edit_SSM_Servers : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            dlgFindSSM f = new dlgFindSSM();
            f.ShowDialog();
        }
    }

    /// <summary>
    /// Same modal pattern as Get_Edit_SSM_Servers, using the IPMI device dialog; it writes no
    /// output.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "Find_IPMI_Devices")]
    public class Get_Find_IPMI_Devices : PSCmdlet
    {
        protected override void ProcessRecord()
        {
            dlgFindIPMI f = new dlgFindIPMI();
            f.ShowDialog();
        }
    }

    /// <summary>
    /// Lists the manager addresses kept in the encrypted configuration file, one SSM_Device per
    /// line. It also leaves the inherited connection fields (IP, Port, Usr, Pwd) set from the last
    /// line read.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "SSMs")]
    public class Get_SSMs : RestClient
    {
        /// <summary>
        /// Rebuilt at the start of every ProcessRecord call, so devices from an earlier pipeline
        /// record never carry over.
        /// </summary>
        List<SSM_Device> SSMs;

        protected override void ProcessRecord()
        {
            SSMs = new List<SSM_Device>();

            // A missing file is not an error: the list stays empty and WriteObject emits no
            // objects.
            if (File.Exists(MyLog.SSMCfgFile))
            {
                MemoryStream mstream;
                // The whole file is decrypted into a memory stream first, and the reader then
                // walks the decrypted text line by line.
                AEScrypto.LoadFileAndDecrypt(MyLog.SSMCfgFile, out mstream);
                StreamReader SR = new StreamReader(mstream);
                try
                {
                    // Peek returns -1 at the end of the decrypted stream, which ends the loop.
                    while (SR.Peek() >= 0)
                    {
                        // Each line is IP;user;encrypted password. For a line a;b;c, IP becomes a,
                        // Usr becomes b and Pwd is the decryption of c. A line with fewer than
                        // three fields makes the indexing throw, and the finally block still
                        // closes the reader.
                        string[] items = SR.ReadLine().Split(';');
                        IP = items[0];
                        // The port is fixed here rather than read from the file.
                        Port = "8443";
                        Usr = items[1];
                        Pwd = AEScrypto.Decrypt(items[2]);
                        // Only the address is copied into the device object. The credentials stay
                        // on the cmdlet's inherited fields, and each later line overwrites them.
                        SSM_Device d = new SSM_Device();
                        d.IP = items[0];
                        SSMs.Add(d);
                    }
                }
                finally
                {
                    SR.Close();
                }
            }
            // Passing true enumerates the list, so each SSM_Device reaches the pipeline as its own
            // object.
            WriteObject(SSMs, true);
        }
    }

    /// <summary>
    /// Fetches the host list as one JSON document and returns it parsed into ResultData.dict.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "Hosts")]
    public class Get_Hosts : RestClient
    {
        protected override void ProcessRecord()
        {
            // The base ProcessRecord runs before the token request and the URL building, which
            // read the inherited IP, Port and Token members.
            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            // An empty token is the failure signal checked here. No request is sent, and the
            // result carries NG with a fixed message.
            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }
            // Asks only for the HostOID and Status fields, and size=2000 requests up to 2000
            // entries in one call. No further pages are requested.
            string URL = "https://" + IP + ":" + Port + "/SSMWeb/api/Hosts?fields=HostOID,Status&size=2000";
            string retdata1;
            // API reports success only through its return value. On false, retdata1 holds the text
            // that is passed back as the NG response.
            if (API(URL, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            // The body must be JSON text for an object. Malformed text makes Deserialize throw,
            // and that exception is not caught here. On success, response stays empty and the data
            // is in dict.
            result.dict = js.Deserialize<Dictionary<string, object>>(retdata1);
            WriteObject(result, true);
        }
    }

    /// <summary>
    /// Same flow as Get_Hosts, for one host's services. The port is fixed at 8443 and HostOID is
    /// put into the path as given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "Services")]
    public class Get_Services : RestClient
    {
        /// <summary>
        /// Mandatory positional parameter, so PowerShell prompts for it when the caller leaves it
        /// out.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/Services?fields=ServiceOID,Status&size=2000";
            string retdata1;
            if (API(URL, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.dict = js.Deserialize<Dictionary<string, object>>(retdata1);
            WriteObject(result, true);
        }
    }

    /// <summary>
    /// Exports a host's asset information through the three-step job pattern (request, poll,
    /// download) into a file under the exports folder.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "AssetInfo")]
    public class Get_AssetInfo : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string resultURL = "";

            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/AssetInfo";
            string retdata1;
            // Step 1 starts the job. location is the state location that gets polled, and resultURL
            // is the location of the result.
            if (API2Request(URL, out retdata1, out location, out resultURL)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            // Step 2 polls the state location. Its output replaces retdata1, so an NG here reports
            // the polling text rather than the step 1 text.
            if(API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            // The file name is fixed per host. HostOID 42 gives exports\AssetInfo_42.txt, combined
            // with MyLog.InstallPath, so a later run for the same host targets the same path.
            string rpath = string.Format("exports\\AssetInfo_{0}.txt", HostOID);
            string retfile = Path.Combine(MyLog.InstallPath, rpath);
            // Step 3 downloads from resultURL into retfile. On success, the retdata1 from this
            // step becomes the OK response.
            if (API2Result(resultURL, retfile, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Same three steps as Get_AssetInfo against the SysUtil endpoint, with the download saved to
    /// exports\SysUtil_{HostOID}.txt under the install path.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "SysUtil")]
    public class Get_SysUtil : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string resultURL = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/SysUtil";
            string retdata1;
            if (API2Request(URL, out retdata1, out location, out resultURL)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            string rpath = string.Format("exports\\SysUtil_{0}.txt", HostOID);
            string retfile = Path.Combine(MyLog.InstallPath, rpath);
            if (API2Result(resultURL, retfile, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Exports the BMC configuration, but asks the user for the target file first. Nothing is sent
    /// until the dialog returns OK.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "BmcCfg")]
    public class Get_BmcCfg : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgExportBmcCfg f = new dlgExportBmcCfg();
            // The default target is InstallPath\exports\BmcCfg_{HostOID}.txt. path keeps its
            // trailing separator, and the dialog receives it as the folder; for HostOID 7 the
            // combined name ends in exports\BmcCfg_7.txt.
            string iname = string.Format("BmcCfg_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            // retfile takes whatever Filename holds once the dialog closes with OK, so the user's
            // choice replaces the default.
            if (f.ShowDialog() == DialogResult.OK)
            {
                retfile = f.Filename;
            }
            else
            {
                // Cancel writes only to the console, not to the pipeline, so the caller receives
                // no result object at all.
                Console.WriteLine("User Canceled ");
                return;
            }

            // Base processing and the token request come only after the dialog, so a cancelled run
            // never reaches them.
            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string resultURL = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BmcCfg";
            string retdata1;
            if (API2Request(URL, out retdata1, out location, out resultURL)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            // The download goes to the file chosen in the dialog rather than to a fixed export
            // name.
            if (API2Result(resultURL, retfile, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Same dialog-then-job flow as Get_BmcCfg, for DMI information, with the default name
    /// exports\DmiInfo_{HostOID}.txt.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DmiInfo")]
    public class Get_DmiInfo : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgExportDmiInfo f = new dlgExportDmiInfo();
            string iname = string.Format("DmiInfo_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            if (f.ShowDialog() == DialogResult.OK)
            {
                retfile = f.Filename;
            }
            else
            {
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string resultURL = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/DmiInfo";
            string retdata1;
            if (API2Request(URL, out retdata1, out location, out resultURL)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            if (API2Result(resultURL, retfile, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Same dialog-then-job flow for the BMC log, with the default name
    /// exports\BmcLog_{HostOID}.txt. This one reads the log; Get_ClearBmcLog sends a
    /// DELETE-override request to the same endpoint.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "BmcLog")]
    public class Get_BmcLog : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgExportBmcLog f = new dlgExportBmcLog();
            string iname = string.Format("BmcLog_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            if (f.ShowDialog() == DialogResult.OK)
            {
                retfile = f.Filename;
            }
            else
            {
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string resultURL = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BmcLog";
            string retdata1;
            if (API2Request(URL, out retdata1, out location, out resultURL)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            if (API2Result(resultURL, retfile, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Same dialog-then-job flow for the BIOS configuration; only the download step differs.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "BiosCfg")]
    public class Get_BiosCfg : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgExportBiosCfg f = new dlgExportBiosCfg();
            string iname = string.Format("BiosCfg_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            if (f.ShowDialog() == DialogResult.OK)
            {
                retfile = f.Filename;
            }
            else
            {
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string resultURL = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BiosCfg";
            string retdata1;
            if (API2Request(URL, out retdata1, out location, out resultURL)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            // The download uses API2ISOResult rather than API2Result. This is the only export here
            // that does so.
            if (API2ISOResult(resultURL, retfile, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Uploads a BMC configuration file to a host. The dialog picks the file to send, and it
    /// defaults to the same path Get_BmcCfg writes, InstallPath\exports\BmcCfg_{HostOID}.txt.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "ChangeBmcCfg")]
    public class Get_ChangeBmcCfg : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgChangeBmcCfg f = new dlgChangeBmcCfg();
            string iname = string.Format("BmcCfg_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            if (f.ShowDialog() == DialogResult.OK)
            {
                // Here retfile is the input file to upload, not a download target.
                retfile = f.Filename;
            }
            else
            {
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BmcCfg";
            string retdata1;
            // The chosen file is sent with POST. The server returns only a state location
            // (location), which is then polled. There is no result download step.
            if (API2Post(URL, out retdata1, retfile, out location)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            // On success, the retdata1 returned by polling becomes the OK response.
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Uploads DMI information like Get_ChangeBmcCfg, but sends the file with API2Put instead of
    /// API2Post. The default file is the one Get_DmiInfo writes.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "ChangeDmiInfo")]
    public class Get_ChangeDmiInfo : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgChangeDmiInfo f = new dlgChangeDmiInfo();
            string iname = string.Format("DmiInfo_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            if (f.ShowDialog() == DialogResult.OK)
            {
                retfile = f.Filename;
            }
            else
            {
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/DmiInfo";
            string retdata1;
            // Like the POST variants, the PUT yields only a state location through its out
            // parameter, and that location is polled next.
            if (API2Put(URL, out retdata1, retfile, out location)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Uploads a BIOS configuration with API2Post, in the same steps as Get_ChangeBmcCfg. The
    /// default file is the one Get_BiosCfg writes.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "ChangeBiosCfg")]
    public class Get_ChangeBiosCfg : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            string retfile = "";
            dlgChangeBiosCfg f = new dlgChangeBiosCfg();
            string iname = string.Format("BiosCfg_{0}.txt", HostOID);
            string path = Path.Combine(MyLog.InstallPath, "exports\\");
            iname = Path.Combine(path, iname);
            f.Filename = iname;
            f.Path = path;
            if (f.ShowDialog() == DialogResult.OK)
            {
                retfile = f.Filename;
            }
            else
            {
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            string location = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BiosCfg";
            string retdata1;
            if (API2Post(URL, out retdata1, retfile, out location)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }
            if (API2CheckState(location, out retdata1)) { ; }
            else
            {
                result.status = "NG";
                result.response = retdata1;
                WriteObject(result, true);
                return;
            }

            System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();

            result.status = "OK";
            result.response = retdata1;
            WriteObject(result, true);
        }
    }
    /// <summary>
    /// Reads a host's power consumption through a static helper on dlgFindSSM instead of the REST
    /// helpers. No token is requested here.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "PowerConsumption")]
    public class Get_PowerConsumption : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();

            try
            {
                // The value and any exception message are both written as strings, so callers get
                // text either way. For example, 123.5 becomes "123.5" (formatted with the current
                // culture), and a failure becomes the exception's message.
                double retdata = dlgFindSSM.PowerConsumption(IP, HostOID);
                WriteObject(retdata.ToString(), true);
            }
            catch (Exception e)
            {
                WriteObject(e.Message, true);
            }
        }
    }

    /// <summary>
    /// Deletes a host in two steps: first dlgFindSSM.DeleteHostObjects, then a DELETE-override
    /// request for the host. It writes bare strings or a dictionary, not a ResultData.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DeleteHost")]
    public class Get_DeleteHost : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            string retdata;

            try
            {
                // If this step throws, its message is written and the server is never contacted.
                // The remote delete only follows a successful local call.
                dlgFindSSM.DeleteHostObjects(HostOID);
            }
            catch (Exception e)
            {
                WriteObject(e.Message, true);
                return;
            }

            // A token failure here writes the plain string NG, not a ResultData.
            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                retdata = "NG";
                WriteObject(retdata, true);
                return;
            }
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID;
            string postData = "";
            // The body is empty, so ContentLength is 0 and the stream write below sends no bytes.
            byte[] data1 = new ASCIIEncoding().GetBytes(postData);
            string postBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + postBoundary + "\r\n");

            System.Net.WebRequest request = System.Net.WebRequest.Create(URL);

            // The verb on the wire is POST. DELETE is named only in the override header.
            request.Headers["X-HTTP-Method-Override"] = "DELETE";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data1.Length;
            request.Method = "POST";
            request.Headers["Authorization"] = "Bearer " + Token;
            request.Timeout = _timeout;
            try
            {
                // GetResponse throws WebException for 4xx and 5xx statuses, so the else branch
                // below sees only other non-200 codes. Those codes and any WebException both
                // produce NG.
                request.GetRequestStream().Write(data1, 0, data1.Length);
                System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    retdata = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // On 200 the JSON body is echoed to the console and written to the pipeline as
                    // a dictionary. A body that is not a JSON object makes Deserialize throw, and
                    // the WebException handler does not catch that.
                    Dictionary<string, object> dict = js.Deserialize<Dictionary<string, object>>(retdata);
                    Console.WriteLine(retdata);
                    WriteObject(dict, true);
                }
                else
                {
                    retdata = "NG";
                    WriteObject(retdata, true);
                }
                response.Close();

            }
            catch (System.Net.WebException ex)
            {
                System.Net.WebResponse errResp = ex.Response;
                retdata = "NG";
                WriteObject(retdata, true);
                return;
            }
        }
    }
    /// <summary>
    /// Runs only the local DeleteHostObjects step of Get_DeleteHost, with no REST call, and then
    /// writes Done. An exception from that call is not caught here.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "Test")]
    public class Get_Test : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();

            dlgFindSSM.DeleteHostObjects(HostOID);
            WriteObject("Done", true);
        }
    }

    /// <summary>
    /// Clears a host's BMC log. It sends a DELETE-override POST to the BmcLog endpoint, reads the
    /// job location from the 202 reply, then polls that location like the other job cmdlets.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "ClearBmcLog")]
    public class Get_ClearBmcLog : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                WriteObject(result, true);
                return;
            }

            // location keeps its empty value unless the server answers 202 Accepted.
            string location = "";
            string ret1 = "";
            string URL = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BmcLog";
            string postData = "";
            // The body is empty, as in Get_DeleteHost. Here the request stream is closed
            // explicitly before GetResponse.
            byte[] data1 = new ASCIIEncoding().GetBytes(postData);
            string postBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + postBoundary + "\r\n");

            System.Net.WebRequest request = System.Net.WebRequest.Create(URL);

            request.Headers["X-HTTP-Method-Override"] = "DELETE";
            request.ContentType = "application/x-www-form-urlencoded";
            request.ContentLength = data1.Length;
            request.Method = "POST";
            request.Headers["Authorization"] = "Bearer " + Token;
            request.Timeout = _timeout;
            try
            {
                Stream requestStream = request.GetRequestStream();
                requestStream.Write(data1, 0, data1.Length);
                requestStream.Close();
                System.Net.HttpWebResponse response = request.GetResponse() as System.Net.HttpWebResponse;
                // Only 202 Accepted counts as success, because the returned location still has to
                // be polled. 200 and any other non-error status are reported as NG.
                if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
                {
                    result.response = new StreamReader(response.GetResponseStream()).ReadToEnd();
                    System.Web.Script.Serialization.JavaScriptSerializer js = new System.Web.Script.Serialization.JavaScriptSerializer();
                    // Deserialize<dynamic> yields nested dictionaries, so the body must look like
                    // {"data":{"location":"..."}}. A missing key throws, and since that exception
                    // is not a WebException, it is not caught here.
                    dynamic dict = js.Deserialize<dynamic>(result.response);
                    location = dict["data"]["location"];
                    response.Close();
                }
                else
                {
                    response.Close();
                    // This path and the WebException path write the bare string NG, not the
                    // ResultData used for token and polling failures.
                    result.response = "NG";
                    WriteObject(result.response, true);
                    return;
                }

            }
            catch (System.Net.WebException ex)
            {
                System.Net.WebResponse errResp = ex.Response;
                result.response = "NG";
                WriteObject(result.response, true);
                return;
            }

            // The polling text becomes the final response, whether it reports success or failure.
            if (API2CheckState(location, out ret1)) { ; }
            else
            {
                result.status = "NG";
                result.response = ret1;
                WriteObject(result, true);
                return;
            }

            result.status = "OK";
            result.response = ret1;
            WriteObject(result, true);
        }

    }
}
