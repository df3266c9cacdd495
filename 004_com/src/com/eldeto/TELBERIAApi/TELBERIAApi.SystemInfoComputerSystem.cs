/*
 * Fetches one host's computer-system details from a remote SSMWeb API in two HTTPS calls on port
 * 8443: it first posts the item's credentials to the OAuth token endpoint, then sends the returned
 * access token as a Bearer header on a GET for the host's ComputerSystems resource. Host address
 * and credentials come from the SSMItem, and the timeout comes from the shared _timeout field. On
 * success the parsed record is appended to the shared lvComputerSystemsBuffer and 0 is returned.
 * Every failure path returns -1 and adds nothing to the buffer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web.Script.Serialization;
using com.Eldeto.Log;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Utilities;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 after adding exactly one record to lvComputerSystemsBuffer, or -1 if the token
        /// call or the data call fails; repeated calls append repeated records.
        /// </summary>
        public static int Get_SystemInfo_ComputerSystem(SSMItem item, string HostOID)
        {

            string IP = item.IP;
            string _Username = item._Username;
            string _Encrypted = item._Encrypted;

            // Both values are escaped, so reserved characters survive the form encoding; for
            // example, a username "a b" is sent as "a%20b".
            string content = "grant_type=client_credentials&username=" + Uri.EscapeDataString(_Username) + "&password=" + Uri.EscapeDataString(_Encrypted);
         
            // ASCII is enough here because Uri.EscapeDataString leaves only ASCII characters in
            // the body.
            byte[] contentBytes = new ASCIIEncoding().GetBytes(content);

            string url = "https://" + IP + ":8443/SSMWeb/api/oauth/token";
            // Only the OK branch below assigns this, and every other branch returns, so it is
            // always set before the second request uses it.
            string access_token;
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = WebRequestMethods.Http.Post;
            // The body carries _Encrypted as stored, while this header carries the value after
            // AEScrypto.Decrypt, joined to the username as "user:secret" in Base64.
            httpWebRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(_Username + ":" + AEScrypto.Decrypt(_Encrypted)));
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.ContentLength = contentBytes.Length;
            httpWebRequest.Timeout = _timeout;
              try
                {
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(contentBytes, 0, contentBytes.Length);
                }
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        string json = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        var res = jss.Deserialize<Dictionary<string, dynamic>>(json);
                        // If the reply has no "access_token" key, the lookup throws and the
                        // general catch returns -1.
                        access_token = res["access_token"];
                       
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (WebException wex)
            {
                // Errors are logged only when the server sent a response whose status is not 404;
                // a 404, or a failure with no response at all such as a timeout, returns -1
                // silently.
                if ((wex.Response != null && (wex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound))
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

           
            // HostOID is placed into the path without escaping, so it must already be a valid path
            // segment.
            url = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/SystemInfo/ComputerSystems";

            httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = WebRequestMethods.Http.Get;
            // Reuses the token just obtained, so each call of this method requests a fresh token.
            httpWebRequest.Headers["Authorization"] = "Bearer " + access_token;
            httpWebRequest.Timeout = _timeout;

            try
                {
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    if (httpWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        string json = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();
                        JavaScriptSerializer jss = new JavaScriptSerializer();
                        var res = jss.Deserialize<Dictionary<string, dynamic>>(json);
                        string _localName = Dns.GetHostEntry("LocalHost").HostName;
                        // The reply must hold a "data" object with these five keys; a missing key
                        // throws, and the catch below returns -1 before anything is added to the
                        // buffer.
                        SysInfo_ComputerSystemsItem computerSystem = new SysInfo_ComputerSystemsItem
                        {
                            csName = res["data"]["Name"].ToString(),
                            csManufacturer = res["data"]["Manufacturer"].ToString(),
                            csModel = res["data"]["Model"].ToString(),
                            csNumOfProcessors = res["data"]["NumOfProcessors"].ToString(),
                            csTotalMemory = res["data"]["TotalMemory"].ToString(),
                        };
                        lvComputerSystemsBuffer.Add(computerSystem);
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
                // Uses the same logging rule as the token request: a 404 or an error with no
                // response is not logged.
                if ((wex.Response != null && (wex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound))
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
