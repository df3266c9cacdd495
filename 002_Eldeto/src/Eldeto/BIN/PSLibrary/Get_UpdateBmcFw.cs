/*
 * Uploads a BMC firmware file for one host by calling the inherited API2Post with the
 * Hosts/{HostOID}/BmcFw URL and Filename. The location returned by API2Post is then passed to
 * API2CheckState. The token, upload and state-check steps each write "NG" with their text on
 * failure and then return.
 */
using System;
using System.Management.Automation;
using System.Web.Script.Serialization;
using System.Web;
using System.Dynamic;

using com.Eldeto.Log;

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// This Cmdlet Update BMC Firmware
    /// Eldeto.BIN.PSLibrary.Get_UpdateBmcFw
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "UpdateBmcFw")]
    public class Get_UpdateBmcFw : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        [Parameter(Position = 2, Mandatory = true)]
        public string Filename;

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
                base.WriteObject(result, true);
                return;
            }

            string location = "";
            string url = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BmcFw";
            string res = "";
            // When this call succeeds, it fills location with the task path to check. When it
            // fails, res holds the text that is reported as the response.
            if (!API2Post(url, out res, Filename, out location))
            {
                result.status = "NG";
                result.response = res;
                base.WriteObject(result, true);
                return;
            }

            // res is reused, so a successful run reports the state-check output rather than the
            // upload reply.
            if (!API2CheckState(location, out res))
            {
                result.status = "NG";
                result.response = res;
                base.WriteObject(result, true);
                return;
            }                

            JavaScriptSerializer js1 = new JavaScriptSerializer();

            result.status = "OK";
            result.response = res;
            base.WriteObject(result, true);
        }


    }
}
