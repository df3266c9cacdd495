/*
 * Get-DiscoveryAgentless is a PowerShell cmdlet that starts an agentless host discovery job on the
 * service at IP, port 8443, and reports how the job ended. It first gets a bearer token through
 * the inherited oauth2_gettoken. It then posts search_range, and ovride if given, as a multipart
 * form. It takes the job location from a 202 reply and hands it to the inherited API2CheckState.
 * The outcome is written as a ResultData with status "OK" or "NG", except after a non-202 success
 * reply, which writes the bare string "NG" instead.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using com.Eldeto.Log;
using System.Web.Script.Serialization;

namespace Eldeto.BIN.PSLibrary
{
    [Cmdlet(VerbsCommon.Get, "DiscoveryAgentless")]
    public class Get_DiscoveryAgentless : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public String search_range;
        [Parameter(Position = 2, Mandatory = false)]
        public String ovride;
        
        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            base.result = new ResultData();
            base.result.status = "";
            base.result.response = "";

            base.Token = this.oauth2_gettoken();
            // An empty token means the token request failed, so the discovery request is never
            // sent.
            if (base.Token.Equals(""))
            {
                base.result.status = "NG";
                base.result.response = "http get token failed";
                base.WriteObject(base.result, true);
                return;
            }
            String sResponse = null;
            String jobid = "";
            String Output;
            String API = @"https://" + IP + ":8443/SSMWeb/api/Hosts/Discovery/Agentless";

            // The boundary is a run of dashes followed by the current tick count in lowercase hex,
            // so it differs from one call to the next.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // The leading CRLF ends the previous part's value, so part values are written without
            // a trailing line break of their own.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            WebRequest httpWebRequest = System.Net.WebRequest.Create(API);
            httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;
            httpWebRequest.Method = "POST";
            httpWebRequest.Headers["Authorization"] = "Bearer " + base.Token;
            httpWebRequest.Timeout = RestClient._timeout;
            try
            {
                Stream stream = httpWebRequest.GetRequestStream();
                // Each part has only a Content-Disposition header naming the field, then a blank
                // line, then the value.
                string formItemFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                string formItem;
                byte[] bytes;

                stream.Write(boundarybytes, 0, boundarybytes.Length);
                formItem = string.Format(formItemFormat, "search_range", search_range);
                bytes = Encoding.UTF8.GetBytes(formItem);
                stream.Write(bytes, 0, bytes.Length);
                
                // search_range is always sent; ovride is added as a second part only when it is
                // neither null nor empty.
                if (!string.IsNullOrEmpty(ovride))
                {
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "ovride", ovride);
                    bytes = Encoding.UTF8.GetBytes(formItem);
                    stream.Write(bytes, 0, bytes.Length);
                }
                
                // The closing delimiter ends with "--", which marks the end of the last part.
                byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                stream.Write(trailer, 0, trailer.Length);
                // The request body must be complete before GetResponse sends the request.
                stream.Close();
                stream = null;
                // GetResponse throws a WebException for error statuses, which the catch below
                // handles. The else branch therefore sees only other non-error codes, such as 200.
                HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse;
                if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream());
                    sResponse = sr.ReadToEnd();
                    JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                    dynamic json = json_serializer.Deserialize<dynamic>(sResponse);
                    // The job is identified by data.location in the JSON reply, and that value is
                    // what API2CheckState receives.
                    jobid = json["data"]["location"];
                    response.Close();
                }
                else
                {
                    response.Close();
                    sResponse = "NG";
                    WriteObject(sResponse, true);
                    return;
                }
            }
            catch (WebException ex)
            {
                Output = "API2PostForm exception: " + ex.Message;
                // The request URL is logged at Debug level, and the exception message at Error
                // level.
                MyLog.writeLog("http", API, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", Output, MyLog.LogLevel.Error, true);
                
                base.result.status = "NG";
                base.result.response = Output;
                base.WriteObject(base.result, true);
                return;
            }
            // Reached only when the start request returned 202 with the job location.
            if (!this.API2CheckState(jobid, out Output))
            {
                base.result.status = "NG";
                base.result.response = Output;
                base.WriteObject(base.result, true);
                return;
            }
            
            // On success the response holds the text that API2CheckState returned through Output.
            base.result.status = "OK";
            base.result.response = Output;
            base.WriteObject(base.result, true);
        }
    }
}
