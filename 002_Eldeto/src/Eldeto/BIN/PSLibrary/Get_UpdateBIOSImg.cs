/*
 * Uploads a BIOS image file for one host by calling the inherited API2Post with the
 * Hosts/{HostOID}/BiosImage URL and the given Filename. If API2Post succeeds, the location it
 * returns is passed to API2CheckState. A failure at the token, upload or state step writes "NG"
 * together with the text from that step, and then the command returns.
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
    /// This Cmdlet Update Bios Image
    /// Eldeto.BIN.PSLibrary.Get_UpdateBIOSImg
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "UpdateBIOSImg")]
    public class Get_UpdateBIOSImg : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        /// <summary>
        /// The file name is passed to API2Post unchanged.
        /// </summary>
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
            string url = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/BiosImage";
            string res = "";
            // On success, location holds the task location used to poll; on failure, res carries
            // the error text returned as the response.
            if (!API2Post(url, out res, Filename, out location))
            {
                result.status = "NG";
                result.response = res;
                base.WriteObject(result, true);
                return;
            }

            // res is overwritten here, so the final response is the state-check text and not the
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
