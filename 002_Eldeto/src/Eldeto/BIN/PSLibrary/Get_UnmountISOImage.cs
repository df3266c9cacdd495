/*
 * Asks the server to remove the mounted ISO image by sending DELETE to Hosts/{HostOID}/IsoImage
 * with a bearer token. It reads data.location from a 202 reply and passes it to API2CheckState.
 * Unlike the mount command, it shows no dialog and sends no form fields. The body is a multipart
 * message with no parts, only the closing delimiter. A failure at the token step, the HTTP step or
 * the state-check step writes "NG" and ends the record.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Text;
using System.Net;
using System.Web.Script.Serialization;
using System.Web;
using System.Dynamic;

using com.Eldeto.Log;

using System.Windows;
using System.Windows.Forms;

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// This Cmdlet Unmount ISO Image
    /// Eldeto.BIN.PSLibrary.Get_UnmountISOImage
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "UnmountISOImage")]
    public class Get_UnmountISOImage : RestClient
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
                base.WriteObject(result, true);
                return;
            }

            string response;
            string location = "";
            string API2 = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/IsoImage";
            // A boundary is still generated because the Content-Type header declares one and the
            // body contains its closing delimiter.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            //HttpWebRequest
            System.Net.WebRequest request = WebRequest.Create(API2);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "DELETE";
            request.Headers["Authorization"] = "Bearer " + Token;
            request.Timeout = _timeout;
            try
            {
                Stream memStream = request.GetRequestStream();
                
                // With no parts to write, the whole body is this single closing delimiter.
                byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                // Closing the stream completes the body; this has to happen before GetResponse is
                // called.
                memStream.Close();

                HttpWebResponse resp = request.GetResponse() as HttpWebResponse;
                // The location in the 202 reply is stored in location and used as the task path
                // for the state check.
                if ( resp.StatusCode == HttpStatusCode.Accepted)
                {
                    response = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                    JavaScriptSerializer js1 = new JavaScriptSerializer();
                    dynamic data = js1.Deserialize<object>(response);
                    location = data["data"]["location"];
                    resp.Close();
                }
                else
                {
                    resp.Close();
                    response = "NG";
                    base.WriteObject(response, true);
                    return;
                }
            }
            catch (WebException webEx)
            {
                HttpWebResponse response1 = webEx.Response as HttpWebResponse;
                // The "API2Delete" prefix tells these log entries apart from the POST-based
                // commands, which use "API2PostForm".
                string err = "API2Delete exception: " + webEx.Message;
                MyLog.writeLog("http", API2, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", err, MyLog.LogLevel.Error, true);

                result.status = "NG";
                result.response = err;
                base.WriteObject(result, true);
                return;
            }

            // The state-check output overwrites response, and it is reported whether the check
            // passes or fails.
            if (!API2CheckState(location, out response))
            {
                result.status = "NG";
                result.response = response;
                base.WriteObject(result, true);
                return;
            }   

            result.status = "OK";
            result.response = response;
            base.WriteObject(result, true);
        }


    }
}
