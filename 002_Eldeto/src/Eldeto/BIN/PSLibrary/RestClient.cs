/*
 * Wraps an HTTPS REST service with bearer-token authentication as a PowerShell cmdlet.
 * ProcessRecord looks up the bound ip in a configuration file to fill IP, Usr and Pwd, and
 * oauth2_gettoken uses those to request an access token. The caller stores that token in Token,
 * which every other request sends as a Bearer header. The API2 methods cover a multipart file
 * upload that yields a location, polling a status URI until it reaches FINISHED or FAILED, and
 * downloading a result into a local file. Each method reports success as a bool and returns either
 * the body or an error text through its out parameters.
 */
using System;
using System.IO;
using System.Text;
using System.Web;
using System.Net;
using System.Collections.Generic;
using System.Management.Automation;
using com.Eldeto.Utilities;
using com.Eldeto.Log;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Web.Script.Serialization;

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// Inherits PSCmdlet so PowerShell can bind the ip parameter and call ProcessRecord. The
    /// request methods are ordinary public methods that share the IP, Port, Usr, Pwd and Token
    /// state on the instance.
    /// </summary>
    public class RestClient : PSCmdlet
    {
        /// <summary>
        /// The timeout in milliseconds for the short GET calls. It is static, so changing it
        /// affects every instance at once.
        /// </summary>
        public static int _timeout = 5000;
        public string EndPoint { get; set; }
        public string BaseURI { get; set; }
        public HttpVerb Method { get; set; }
        public string ContentType { get; set; }
        public string PostData { get; set; }


        /// <summary>
        /// Stays empty unless ProcessRecord finds a matching configuration line, and
        /// oauth2_gettoken refuses to run while it is empty.
        /// </summary>
        public string IP { get; set; } = "";
        public string Port { get; set; } = "8443";
        public string Usr { get; set; } = "ADMIN";
        public string Pwd { get; set; } = "ADMIN";
        /// <summary>
        /// Must be assigned by the caller, normally from oauth2_gettoken, before any API method
        /// runs. Otherwise the header is just "Bearer " with nothing after it.
        /// </summary>
        public string Token { get; set; } = "";

        public ResultData result;
        /// <summary>
        /// Bound by PowerShell from the first positional argument. ProcessRecord compares it with
        /// the first field of each configuration line.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true)]
        public string ip;

        /// <summary>
        /// Fills the connection fields from the configuration file for the requested ip. If the
        /// file is missing or no line matches, IP keeps its default of "" and the second log line
        /// records that.
        /// </summary>
        protected override void ProcessRecord()
        {
            MyLog.writeLog("http", "ip " + ip, MyLog.LogLevel.Debug, true);
            if (File.Exists(MyLog.SSMCfgFile))
            {
                MemoryStream mStream;
                // The stream produced here is read as UTF-8 text, one record per line with ';'
                // between the fields.
                AEScrypto.LoadFileAndDecrypt(MyLog.SSMCfgFile, out mStream);
                StreamReader _StreamReader = new StreamReader(mStream, Encoding.UTF8);
                try
                {
                    // Scans every line rather than stopping at the first match, so when the same
                    // ip appears more than once the last matching line wins.
                    while (_StreamReader.Peek() >= 0)
                    {
                        string[] items = _StreamReader.ReadLine().Split(';');
                        // A matching line needs at least three fields. Field 0 is the ip, field 1
                        // the user name and field 2 the encoded password.
                        if (ip.Equals(items[0]))
                        {
                            IP = items[0];
                            // The port is reset to 8443 for every match, so the configuration file
                            // cannot override it.
                            this.Port = "8443";
                            this.Usr = items[1];
                            this.Pwd = AEScrypto.Decrypt(items[2]);
                        }
                    }
                }
                finally
                {
                    _StreamReader.Close();
                }
            }            
            MyLog.writeLog("http", "IP " + IP, MyLog.LogLevel.Debug, true);
        }

        /// <summary>
        /// Sends a GET with the bearer token and returns the body only on 200. A 4xx or 5xx status
        /// makes GetResponse throw a WebException, so the else branch only sees other successful or
        /// redirect codes. Exceptions other than WebException are not caught here.
        /// </summary>
        public bool API(string uri, out string response)
        {
            WebRequest _webRequest = WebRequest.Create(uri);
            _webRequest.Method = "GET";
            _webRequest.Headers["Authorization"] = "Bearer " + Token;
            _webRequest.Timeout = _timeout;
            try
            {
                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                if (_webResponse.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream());
                    response = _StreamReader.ReadToEnd();
                    _webResponse.Close();
                    return true;
                }
                else
                {
                    response = "http request failed(" + _webResponse.StatusCode.ToString() + ")";
                    _webResponse.Close();
                    return false;
                }
            }
            catch (WebException ex) {
                var errResp = ex.Response;
                response = "API exception: " + ex.Message;
                MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                return false;
            }
        }


        /// <summary>
        /// Uploads one file as a multipart/form-data POST and expects 202 Accepted. On success
        /// response holds the raw JSON and location holds data.location from it. location stays ""
        /// on every failure path.
        /// </summary>
        public bool API2Post(string uri, out string response, string Filename, out string location)
        {
            location = "";
            // The boundary is 27 dashes followed by the current tick count in hex. For example,
            // 255 ticks gives "...--ff". This makes it unlikely to occur inside the file content.
            string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // The delimiter starts with CRLF, so the body opens with an empty line before the
            // first "--boundary". Multipart parsers treat that line as preamble.
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");

            HttpWebRequest _webRequest = (HttpWebRequest)WebRequest.Create(uri);
            _webRequest.ContentType = "multipart/form-data; boundary=" + formDataBoundary;
            _webRequest.Method = "POST";
            _webRequest.Headers["Authorization"] = "Bearer " + Token;
            // Both timeouts are 1,800,000 ms (30 minutes) so that large uploads are not cut off by
            // the 5-second _timeout used for GET calls.
            _webRequest.Timeout = 1800000;
            _webRequest.ReadWriteTimeout = 1800000;

            try
            {
                Stream formDataStream = _webRequest.GetRequestStream();
                formDataStream.Write(boundaryBytes, 0, boundaryBytes.Length);

                // The part is named "file" and its filename is the full path exactly as passed.
                // The part is declared as text/plain whatever the file contains.
                string header = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", "file", Filename, "text/plain");
                byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
                formDataStream.Write(headerBytes, 0, headerBytes.Length);

                // The file is streamed in 4096-byte chunks, so it is never held in memory as a
                // whole. A missing file throws FileNotFoundException, which the WebException
                // handler does not catch.
                FileStream _filestream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[4096];
                int bytesRead = 0;
                while ((bytesRead = _filestream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    formDataStream.Write(buffer, 0, bytesRead);
                }
                _filestream.Close();

                // The closing delimiter ends with "--", which marks the last part. Closing the
                // request stream must happen before GetResponse, or the body would be incomplete.
                byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");
                formDataStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                formDataStream.Close();
                formDataStream = null;

                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                // Only 202 counts as success. A 200 reply is treated as a failure here, even
                // though it carries a valid body.
                if (_webResponse.StatusCode == HttpStatusCode.Accepted)
                {
                    StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream());
                    response = _StreamReader.ReadToEnd();

                    var serializer = new JavaScriptSerializer();
                    dynamic getdata = serializer.Deserialize<object>(response);
                    // Throws if the JSON lacks a data object or a location key. Those exceptions
                    // are not WebException and so escape the method.
                    location = getdata["data"]["location"];
                }
                else
                {
                    response = "http post failed(" + _webResponse.StatusCode.ToString() + ")";
                    return false;
                }

            }
            catch (WebException ex) {
                var errResp = ex.Response;
                response = "API2Post exception: " + ex.Message;
                MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the same multipart body as API2Post but sends it with PUT. Success and the
        /// location output follow the same rules as in API2Post.
        /// </summary>
        public bool API2Put(string uri, out string response, string Filename, out string location)
        {
            location = "";
            string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");

            HttpWebRequest _webRequest = (HttpWebRequest)WebRequest.Create(uri);
            _webRequest.ContentType = "multipart/form-data; boundary=" + formDataBoundary;
            _webRequest.Method = "PUT";
            _webRequest.Headers["Authorization"] = "Bearer " + Token;
            _webRequest.Timeout = 1800000;
            _webRequest.ReadWriteTimeout = 1800000;

            try
            {
                Stream formDataStream = _webRequest.GetRequestStream();
                formDataStream.Write(boundaryBytes, 0, boundaryBytes.Length);

                string header = string.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: {2}\r\n\r\n", "file", Filename, "text/plain");
                byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
                formDataStream.Write(headerBytes, 0, headerBytes.Length);

                //write file
                FileStream _filestream = new FileStream(Filename, FileMode.Open, FileAccess.Read);
                byte[] buffer = new byte[4096];
                int bytesRead = 0;
                while ((bytesRead = _filestream.Read(buffer, 0, buffer.Length)) != 0)
                {
                    formDataStream.Write(buffer, 0, bytesRead);
                }
                _filestream.Close();

                byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");
                formDataStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                formDataStream.Close();
                formDataStream = null;

                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                // As in API2Post, only 202 Accepted is treated as success.
                if (_webResponse.StatusCode == HttpStatusCode.Accepted)
                {
                    StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream());
                    response = _StreamReader.ReadToEnd();

                    var serializer = new JavaScriptSerializer();
                    dynamic getdata = serializer.Deserialize<object>(response);
                    location = getdata["data"]["location"];
                }
                else
                {
                    response = "http post failed(" + _webResponse.StatusCode.ToString() + ")";
                    return false;
                }
            }
            catch (WebException ex) {
                var errResp = ex.Response;
                response = "API2Post exception: " + ex.Message;
                MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sends a GET that must answer 202. It returns data.location and the first entry of the
        /// data.resultURL array, and response is left as "" on success. An empty resultURL array
        /// throws an exception that is not caught here.
        /// </summary>
        public bool API2Request(string uri, out string response, out string location, out string resultURL)
        {
            string jsontext = "";

            WebRequest _webRequest = WebRequest.Create(uri);
            _webRequest.Method = "GET";
            _webRequest.Headers["Authorization"] = "Bearer " + Token;
            _webRequest.Timeout = _timeout;

            response = "";
            resultURL = "";
            location = "";
            try
            {
                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                if (_webResponse.StatusCode == HttpStatusCode.Accepted)
                {
                    // The body is decoded explicitly as UTF-8, not by detection from the response
                    // headers.
                    var encoding = Encoding.GetEncoding("UTF-8");
                    StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream(), encoding);
                    jsontext = _StreamReader.ReadToEnd();

                    var serializer = new JavaScriptSerializer();
                    dynamic getdata = serializer.Deserialize<object>(jsontext);
                    location = getdata["data"]["location"];
                    resultURL = getdata["data"]["resultURL"][0];
                }
                else
                {
                    response = "http request failed(" + _webResponse.StatusCode.ToString() + ")";
                    return false;
                }
            }
            catch (WebException ex) {
                var errResp = ex.Response;
                response = "API2Request exception: " + ex.Message;
                MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Polls uriLocation every two seconds until data.status is exactly "FINISHED" or "FAILED".
        /// A 202 or any other non-200 reply, or a WebException, ends the polling at once with
        /// false. There is no limit on the number of polls, so a status that never changes keeps
        /// the caller blocked.
        /// </summary>
        public bool API2CheckState(string uriLocation, out string response)
        {
            string jsontext = "";
            response = "";
            string status = "";
            string produce_state = "";
            // The comparison is case-sensitive, so "finished" would keep the loop running. Only an
            // exact match leaves the loop, which is why the later ToUpper/Trim check sees one of
            // the two exact values.
            while (status != "FINISHED" && status!="FAILED")
            {
                string uri = uriLocation;
                WebRequest _webRequest = WebRequest.Create(uri);
                _webRequest.Method = "GET";
                _webRequest.Headers["Authorization"] = "Bearer " + Token;
                _webRequest.Timeout = _timeout;

                try
                {
                    HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                    if (_webResponse.StatusCode == HttpStatusCode.OK)
                    {
                        var encoding = Encoding.GetEncoding("UTF-8");
                        StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream(), encoding);
                        jsontext = _StreamReader.ReadToEnd();
                        _webResponse.Close();

                        var serializer = new JavaScriptSerializer();
                        dynamic getdata = serializer.Deserialize<object>(jsontext);
                        status = getdata["data"]["status"];
                        // The last message is kept in response. On FINISHED it is returned as is,
                        // and on FAILED it is copied back from produce_state.
                        response = getdata["data"]["message"];
                        produce_state = response;
                    }
                    else
                    {
                        response = "http check status failed(" + _webResponse.StatusCode.ToString() + ")";
                        _webResponse.Close();
                        return false;
                    }
                }
                catch (WebException ex) {
                    var errResp = ex.Response;
                    response = "API2CheckState exception: " + ex.Message;
                    MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                    MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                    return false;
                }

                // The sleep also runs after the final status is read, so even an immediate
                // FINISHED takes at least 2 seconds to return.
                System.Threading.Thread.Sleep(2000);
            }
            if (status.ToUpper().Trim().Equals("FAILED"))
            {
                response = produce_state;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Downloads a result body and writes it to Filename, also returning it in response. The
        /// body is decoded and written with the system default ANSI code page, so the bytes written
        /// match the bytes received only when the server uses that same code page.
        /// </summary>
        public bool API2Result(string uriResult, string Filename, out string response)
        {
            string uri = uriResult;

            WebRequest _webRequest = WebRequest.Create(uri);
            _webRequest.Method = "GET";
            _webRequest.Headers["Authorization"] = "Bearer " + Token;
            _webRequest.Timeout = _timeout;
            try
            {
                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                if (_webResponse.StatusCode == HttpStatusCode.OK)
                {
                    StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream(), System.Text.Encoding.Default);
                    response = _StreamReader.ReadToEnd();

                    // Overwrites any existing file at Filename.
                    File.WriteAllText(Filename, response, System.Text.Encoding.Default);
                    return true;
                }
                else
                {
                    response = "http getresult failed(" + _webResponse.StatusCode.ToString() + ")";
                    return false;
                }
            }
            catch (WebException ex) {
                var errResp = ex.Response;
                response = "API2Result exception: " + ex.Message;
                MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                return false;
            }
        }

        /// <summary>
        /// Downloads a result that is sent as UTF-8 and stores it as ISO-8859-1 (Latin-1). Failure
        /// handling is the same as in API2Result, including the "API2Result exception" prefix.
        /// </summary>
        public bool API2ISOResult(string uriResult, string Filename, out string response)
        {
            string uri = uriResult;

            WebRequest _webRequest = WebRequest.Create(uri);
            _webRequest.Method = "GET";
            _webRequest.Headers["Authorization"] = "Bearer " + Token;
            _webRequest.Timeout = _timeout;
            try
            {
                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                if (_webResponse.StatusCode == HttpStatusCode.OK)
                {

                    var encoding = Encoding.GetEncoding("UTF-8");
                    StreamReader _StreamReader = new StreamReader(_webResponse.GetResponseStream(), encoding);
                    response = _StreamReader.ReadToEnd();

                    Encoding encoding_iso8859 = System.Text.Encoding.GetEncoding("iso-8859-1");
                    Encoding encoding_utf8 = System.Text.Encoding.UTF8; 
                    // Convert the string into a byte[]
                    byte[] utf8Bytes = encoding_utf8.GetBytes(response);
                    // Converting the bytes keeps each character Latin-1 can hold as a single byte.
                    // For example, "é" (UTF-8 C3 A9) becomes the single byte E9. A character such
                    // as "€" has no Latin-1 form and is replaced by "?".
                    byte[] latin1Bytes = Encoding.Convert(System.Text.Encoding.UTF8, encoding_iso8859, utf8Bytes);

                    // response now holds the text as it will read back from the Latin-1 file, with
                    // the replacement marks included.
                    response = encoding_iso8859.GetString(latin1Bytes);


                    File.WriteAllText(Filename, response, System.Text.Encoding.GetEncoding("iso-8859-1"));

                    return true;
                }
                else
                {
                    response = "http getresult failed(" + _webResponse.StatusCode.ToString() + ")";
                    return false;
                }
            }
            catch (WebException ex) {
                var errResp = ex.Response;
                response = "API2Result exception: " + ex.Message;
                MyLog.writeLog("http", uri, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", response, MyLog.LogLevel.Error, true);
                return false;
            }
        }

        /// <summary>
        /// Requests an OAuth2 client_credentials token from /SSMWeb/api/oauth/token on IP:Port. It
        /// returns the access_token string, or "" when IP is unset, the status is not 200, or
        /// anything at all throws. Callers must therefore treat "" as failure.
        /// </summary>
        public string oauth2_gettoken() {
            if (IP == "")
            {
                MyLog.writeLog("http", "http get token failed(No IP)", MyLog.LogLevel.Debug, true);
                return "";
            }
            ASCIIEncoding encoding = new ASCIIEncoding();
            // The credentials are escaped so that reserved characters cannot split the form
            // fields. For example, a password "p&w" is sent as "p%26w".
            string postData = "grant_type=client_credentials&username=" + Uri.EscapeDataString(this.Usr) + "&password=" + Uri.EscapeDataString(this.Pwd);
            byte[] data = encoding.GetBytes(postData);
            string url = "https://" + IP + ":" + Port + "/SSMWeb/api/oauth/token";

            WebRequest _webRequest = WebRequest.Create(url);
            _webRequest.Method = "POST";
            // The same credentials are also sent as HTTP Basic, base64 of "user:password". For
            // example, Usr "a" and Pwd "b" give "YTpi". The bytes use the default ANSI code page,
            // so non-ASCII credentials depend on the machine.
            _webRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(Usr + ":" + Pwd));
            _webRequest.ContentType = "application/x-www-form-urlencoded";
            _webRequest.ContentLength = data.Length;
            // This is a 3-second limit, shorter than the 5-second _timeout used for GET calls.
            _webRequest.Timeout = 3000;
            string jsontext = "";
            try
            {
                _webRequest.GetRequestStream().Write(data, 0, data.Length);
                HttpWebResponse _webResponse = _webRequest.GetResponse() as HttpWebResponse;
                if (_webResponse.StatusCode == HttpStatusCode.OK)
                {
                    jsontext = new System.IO.StreamReader(_webResponse.GetResponseStream()).ReadToEnd();

                    var serializer = new JavaScriptSerializer();
                    var data1 = serializer.Deserialize<Dictionary<string, dynamic>>(jsontext);

                    // The JSON must contain an access_token key, or the lookup throws and the
                    // catch-all returns "".
                    return data1["access_token"];
                }
                else
                {
                    MyLog.writeLog("http", "http get token failed " + _webResponse.StatusCode.ToString(), MyLog.LogLevel.Debug, true);
                    return "";
                }

            }
            catch
            {
                // jsontext is still "" when the failure happened before the body was read, for
                // example on a connection error. In that case the Error entry is empty.
                MyLog.writeLog("http", url, MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", jsontext, MyLog.LogLevel.Error, true);
                return "";
            }
        }
    }
}
