/*
 * Fetches operating-system details for one host from a remote HTTPS service in two dependent
 * requests. A form-encoded POST first obtains an OAuth access token from the credentials stored on
 * the item. A GET then uses that token as a bearer credential to read the host's OS record. The
 * fields under the JSON "data" object are copied into a SysInfo_OSItem, which is added to the
 * class-level lvOSBuffer. Both requests share the class-level _timeout. The method returns 0 when
 * the item is added and -1 on any failed step, logging only some failures.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.EnterpriseManagement.ConnectorFramework;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;

using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.IO;
using System.Security.Cryptography;
using com.Eldeto.Utilities;
using System.Web.Script.Serialization;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Log;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        public static int Get_SystemInfo_OS(SSMItem item, string HostOID)
        {
            string ip = item.IP;
            string username = item._Username;
            string password = item._Encrypted;  

            // Get Token
            string parameters = "grant_type=client_credentials" + "&username=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password);
            // Each value is percent-escaped before joining, so a username such as "a&b" is sent as
            // "a%26b" and cannot split into an extra form field.
            byte[] postBytes = Encoding.ASCII.GetBytes(parameters);

            // The service is always reached on port 8443 of the item's IP, with the same base path
            // used later for the OS query.
            var uri = "https://" + ip + ":8443/SSMWeb/api/oauth/token";

            string access_token;
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Method = "POST";

            //convert to base64 encode
            var selfGeneratedApiKey = username + ":" + AEScrypto.Decrypt(password);
            //set up header
            request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(selfGeneratedApiKey));
            request.ContentType = "application/x-www-form-urlencoded";
            // ContentLength must match the bytes written below and is set before GetRequestStream
            // opens the body.
            request.ContentLength = postBytes.Length;
            request.Timeout = _timeout;
            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(postBytes, 0, postBytes.Length);
                }
                using (var httpResponse = request.GetResponse() as HttpWebResponse)
                {
                    // GetResponse throws a WebException for error statuses, so this else branch
                    // only handles success codes other than 200.
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        var responseText = new StreamReader(httpResponse.GetResponseStream()).ReadToEnd();
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        var sr1 = serializer.Deserialize<Dictionary<string, dynamic>>(responseText);
                        // A response without "access_token" throws KeyNotFoundException, which the
                        // general catch turns into -1.
                        access_token = sr1["access_token"];
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (WebException wex)
            {
                // Only failures that carry an HTTP response other than 404 are logged. Timeouts
                // and connection errors have no response, and like 404s they return -1 silently.
                if (wex.Response != null && (wex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                {
                    MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + wex.StackTrace + " " + Environment.NewLine + "[" + wex.Message + "]", MyLog.LogLevel.Error, true);
                }
                return -1;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }

            // Query OS
            var uri2 = "https://" + ip + ":8443/SSMWeb/api/Hosts/" + HostOID + "/SystemInfo/OS";

            request = (HttpWebRequest)WebRequest.Create(uri2);
            request.Method = "GET";
            // The token from the first request authorises this call. No token refresh is
            // attempted.
            request.Headers["Authorization"] = "Bearer " + access_token;
            request.Timeout = _timeout;
            try
            {
                using (var httpResponse = request.GetResponse() as HttpWebResponse)
                {
                    if (httpResponse.StatusCode == HttpStatusCode.OK)
                    {
                        var responseText = new StreamReader(httpResponse.GetResponseStream()).ReadToEnd();
                        JavaScriptSerializer serializer = new JavaScriptSerializer();
                        var obj = serializer.Deserialize<Dictionary<string, dynamic>>(responseText);
                        var strHostname = System.Net.Dns.GetHostEntry("LocalHost").HostName;

                        // Each property is read from the "data" object. A missing key or null
                        // value throws before anything is added, so the method returns -1 and the
                        // buffer is left unchanged.
                        SysInfo_OSItem os = new SysInfo_OSItem
                        {
                            osCaption = obj["data"]["Caption"].ToString(),
                            osVersion = obj["data"]["Version"].ToString(),
                            osManufacturer = obj["data"]["Manufacturer"].ToString(),
                            osCSDVersion = obj["data"]["CSDVersion"].ToString(),
                        };

                        // Results are added to the shared buffer instead of being returned, so
                        // repeated calls for different HostOIDs accumulate entries.
                        lvOSBuffer.Add(os);

                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (WebException wex)
            {
                // Logging follows the same rule as the token request: non-404 responses are
                // logged, and all failures return -1.
                if (wex.Response != null && (wex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                {
                    MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + wex.StackTrace + " " + Environment.NewLine + "[" + wex.Message + "]", MyLog.LogLevel.Error, true);
                }
                return -1;
            }
            catch (Exception ex)
            {
                MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }
        }

    }
}
