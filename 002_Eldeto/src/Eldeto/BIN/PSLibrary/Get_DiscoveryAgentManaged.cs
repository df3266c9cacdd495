/*
 * Uploads a set of discovery settings as a multipart/form-data POST to the server's
 * Hosts/Discovery/AgentManaged endpoint, then checks on the task that the server reports back.
 * ProcessRecord runs in a fixed order: it resets the inherited result, gets a bearer token with
 * oauth2_gettoken, streams the form fields, reads data.location from a 202 reply and passes that
 * location to API2CheckState. The inherited IP, Token, _timeout and result fields are the state it
 * shares with RestClient. Every exit path writes exactly one object to the pipeline. For a non-202
 * reply that object is the string "NG" rather than the result object.
 */
using System;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Management.Automation;
using System.Web.Script.Serialization;
using System.Threading;

using com.Eldeto.Log;


namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// This Cmdlet Discovery Agent Managed
    /// Eldeto.BIN.PSLibrary.Get_DiscoveryAgentManaged
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "DiscoveryAgentManaged")]
    public class Get_DiscoveryAgentManaged : RestClient
    {
        /// <summary>
        /// Parameters 1 to 7 are mandatory. Each one that is not an empty string becomes a form
        /// field of the same name, sent in the order they are declared here.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        public string sd5port;
        [Parameter(Position = 2, Mandatory = true)]
        public string detect_ipmi;
        [Parameter(Position = 3, Mandatory = true)]
        public string ipmi_id;
        [Parameter(Position = 4, Mandatory = true)]
        public string ipmi_password;
        [Parameter(Position = 5, Mandatory = true)]
        public string detect_nm;
        [Parameter(Position = 6, Mandatory = true)]
        public string clear_policy;
        [Parameter(Position = 7, Mandatory = true)]
        public string search_range;
        /// <summary>
        /// This is the only optional parameter, so it stays null when it is not bound. That is why
        /// its check below uses IsNullOrEmpty rather than a comparison with "".
        /// </summary>
        [Parameter(Position = 8, Mandatory = false)]
        public string ovride;


        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            // The object is replaced on every record, so text from an earlier record cannot carry
            // over into this one.
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            // An empty token counts as a failure, and the command stops before any request is
            // built.
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                base.WriteObject(result, true);
                return;
            }

            string location = "";
            string API2 = "https://" + IP + ":8443/SSMWeb/api/Hosts/Discovery/AgentManaged";
            
            string response;
            // The separator is 27 dashes followed by the current tick count in hex. For example, a
            // tick count of 255 would give the suffix "ff". The separator must not appear inside
            // any field value.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // Every part starts with CRLF, "--", the boundary and CRLF. The leading CRLF before
            // the first part falls into the multipart preamble.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            //HttpWebRequest
            System.Net.WebRequest request = WebRequest.Create(API2);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.Headers["Authorization"] = "Bearer " + Token;
            // For HttpWebRequest this limit covers both GetRequestStream and GetResponse.
            request.Timeout = _timeout;
            try
            {
                // Despite its name, this is the request stream itself, so bytes go straight to the
                // connection instead of being buffered first.
                Stream memStream = request.GetRequestStream();
                // Each part has only a Content-Disposition header, a blank line and then the
                // value. For example, detect_nm = "1" becomes Content-Disposition: form-data;
                // name="detect_nm", a blank line, and 1.
                string formItemFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                
                // An empty value leaves the field out of the body altogether; it is never sent as
                // an empty field.
                if (sd5port != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formItem = string.Format(formItemFormat, "sd5port", sd5port);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                if (detect_ipmi != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formItem = string.Format(formItemFormat, "detect_ipmi", detect_ipmi);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                if (ipmi_id != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formItem = string.Format(formItemFormat, "ipmi_id", ipmi_id);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                if (ipmi_password != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formItem = string.Format(formItemFormat, "ipmi_password", ipmi_password);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                if (detect_nm != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formItem = string.Format(formItemFormat, "detect_nm", detect_nm);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                if (clear_policy != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    string formItem = string.Format(formItemFormat, "clear_policy", clear_policy);
                    byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                // search_range is written unconditionally, even when it is empty.
                memStream.Write(boundarybytes, 0, boundarybytes.Length);
                string formItem1 = string.Format(formItemFormat, "search_range", search_range);
                byte[] formItemBytes1 = System.Text.Encoding.UTF8.GetBytes(formItem1);
                memStream.Write(formItemBytes1, 0, formItemBytes1.Length);

                if (!string.IsNullOrEmpty(ovride))
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem1 = string.Format(formItemFormat, "ovride", ovride);
                    formItemBytes1 = System.Text.Encoding.UTF8.GetBytes(formItem1);
                    memStream.Write(formItemBytes1, 0, formItemBytes1.Length);
                }


                // The closing delimiter ends in "--". The stream has to be closed before
                // GetResponse, or the body is not complete.
                byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                memStream.Close();
                memStream = null;

                // HttpWebRequest throws WebException for 4xx and 5xx statuses, so the branch below
                // only ever sees other success or redirect codes.
                HttpWebResponse resp = request.GetResponse() as HttpWebResponse;
                // The task path is read from data.location in the 202 body; any other status
                // writes "NG" and ends the command.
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
                string err = "API2PostForm exception: " + webEx.Message;
                // The target URL is logged at Debug level, and then the exception message is
                // logged at Error level.
                MyLog.writeLog("http", API2, com.Eldeto.Log.MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", err, MyLog.LogLevel.Error, true);

                result.status = "NG";
                result.response = err;
                base.WriteObject(result, true);
                return;
            }

            // The text that API2CheckState gives back becomes result.response whether the check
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
