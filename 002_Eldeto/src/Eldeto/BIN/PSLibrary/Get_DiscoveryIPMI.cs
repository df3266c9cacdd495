/*
 * Get-DiscoveryIPMI is a PowerShell cmdlet that starts an IPMI host discovery job on the service
 * at IP, port 8443, and reports how the job ended. After getting a bearer token through the
 * inherited oauth2_gettoken, it posts a multipart form. The form holds the IPMI credentials, the
 * detect_nm and clear_policy settings, search_range and an optional ovride. A 202 reply gives a
 * job location in data.location, which the inherited API2CheckState checks, and the result is
 * written as a ResultData with status "OK" or "NG". A non-202 success reply instead writes the
 * bare string "NG (Command not accepted.)".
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
    [Cmdlet(VerbsCommon.Get, "DiscoveryIPMI")]
    public class Get_DiscoveryIPMI : RestClient
    {
        [Parameter(Position = 1, Mandatory = true)]
        public String ipmi_id;
        [Parameter(Position = 2, Mandatory = true)]
        public String ipmi_password;
        [Parameter(Position = 3, Mandatory = true)]
        public String detect_nm;
        [Parameter(Position = 4, Mandatory = true)]
        public String clear_policy;
        [Parameter(Position = 5, Mandatory = true)]
        public String search_range;
        [Parameter(Position = 6, Mandatory = false)]
        public String ovride;
        
        protected override void ProcessRecord()
        {
            base.ProcessRecord();
            base.result = new ResultData();
            base.result.status = "";
            base.result.response = "";
            
            base.Token = this.oauth2_gettoken();
            // An empty token means the token request failed, so no form is posted.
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
            String API = @"https://" + IP + ":8443/SSMWeb/api/Hosts/Discovery/IPMI";

            // The boundary is a run of dashes plus the current tick count in lowercase hex, so
            // each call uses a different one.
            string newBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // The CRLF before each delimiter ends the previous value, so values carry no line
            // break of their own.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + newBoundary + "\r\n");
            WebRequest httpWebRequest = System.Net.WebRequest.Create(API);
            httpWebRequest.ContentType = "multipart/form-data; boundary=" + newBoundary;
            httpWebRequest.Method = "POST";
            httpWebRequest.Headers["Authorization"] = "Bearer " + base.Token;
            httpWebRequest.Timeout = RestClient._timeout;
            try
            {
                Stream stream = httpWebRequest.GetRequestStream();
                // A part is one Content-Disposition header naming the field, a blank line, then
                // the value.
                string formItemFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                string formItem;
                byte[] bytes;
                
                // Each of the four fields below is left out only when it is exactly the empty
                // string. In that case the service receives no part for it at all.
                if (ipmi_id != "")
                {
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "ipmi_id", ipmi_id);
                    bytes = Encoding.UTF8.GetBytes(formItem);
                    stream.Write(bytes, 0, bytes.Length);
                }
                if (ipmi_password != "")
                {
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "ipmi_password", ipmi_password);
                    bytes = Encoding.UTF8.GetBytes(formItem);
                    stream.Write(bytes, 0, bytes.Length);
                }
                if (detect_nm != "")
                {
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "detect_nm", detect_nm);
                    bytes = Encoding.UTF8.GetBytes(formItem);
                    stream.Write(bytes, 0, bytes.Length);
                }
                if (clear_policy != "")
                {
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "clear_policy", clear_policy);
                    bytes = Encoding.UTF8.GetBytes(formItem);
                    stream.Write(bytes, 0, bytes.Length);
                }
                
                
                // search_range is written unconditionally, even when it is empty.
                stream.Write(boundarybytes, 0, boundarybytes.Length);
                formItem = string.Format(formItemFormat, "search_range", search_range);
                bytes = Encoding.UTF8.GetBytes(formItem);
                stream.Write(bytes, 0, bytes.Length);

                // ovride is added only when it is neither null nor empty.
                if (!string.IsNullOrEmpty(ovride))
                {
                    stream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "ovride", ovride);
                    bytes = Encoding.UTF8.GetBytes(formItem);
                    stream.Write(bytes, 0, bytes.Length);
                }
                
                byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + newBoundary + "--\r\n");
                stream.Write(trailer, 0, trailer.Length);
                // The body has to be finished before GetResponse sends the request.
                stream.Close();
                stream = null;
                // GetResponse throws a WebException for error statuses, so the else branch below
                // handles only non-error codes other than 202, such as 200.
                HttpWebResponse response = httpWebRequest.GetResponse() as HttpWebResponse;
                if (response.StatusCode == System.Net.HttpStatusCode.Accepted)
                {
                    StreamReader sr = new StreamReader(response.GetResponseStream());
                    sResponse = sr.ReadToEnd();
                    JavaScriptSerializer json_serializer = new JavaScriptSerializer();
                    dynamic json = json_serializer.Deserialize<dynamic>(sResponse);
                    // data.location in the JSON reply names the job, and API2CheckState is given
                    // exactly this value.
                    jobid = json["data"]["location"];
                    response.Close();
                }
                else
                {
                    response.Close();
                    sResponse = "NG (Command not accepted.)";
                    WriteObject(sResponse, true);
                    return;
                }
            }
            catch (WebException ex)
            {
                Output = "API2PostForm exception: " + ex.Message;
                // The URL goes to the log at Debug level, and the exception message at Error
                // level.
                MyLog.writeLog("http", API, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", Output, MyLog.LogLevel.Error, true);
                
                base.result.status = "NG";
                base.result.response = Output;
                base.WriteObject(base.result, true);
                return;
            }
            // Reached only when the service returned 202 with the job location.
            if (!this.API2CheckState(jobid, out Output))
            {
                base.result.status = "NG";
                base.result.response = Output;
                base.WriteObject(base.result, true);
                return;
            }
            
            // The success response is whatever text API2CheckState returned through Output.
            base.result.status = "OK";
            base.result.response = Output;
            base.WriteObject(base.result, true);
        }
    }
}
