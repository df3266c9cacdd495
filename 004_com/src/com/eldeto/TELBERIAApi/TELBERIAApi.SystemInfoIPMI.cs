/*
 * Fetches a host's IPMI/BMC system information from a management web API in two HTTPS steps on
 * port 8443. First it POSTs credentials to the OAuth token endpoint to obtain an access token.
 * Then it GETs the host's SystemInfo/IPMI resource with that token as a Bearer header. The JSON
 * "data" fields are copied into a SysInfo_IPMIItem that is appended to the shared lvIPMIBuffer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Web.Script.Serialization;
using com.Eldeto.Log;
using System.Net.Security;
using com.Eldeto.Utilities;
using System.Text;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// Returns 0 only when both requests succeed and every field parses; any other outcome
        /// returns -1 and adds nothing to lvIPMIBuffer.
        /// </summary>
        public static int Get_SystemInfo_IPMI(com.eldeto.scom.SOLNETORClass.SSMItem item,String HostOID)
        {
            // Our destination
            String IPAddress = item.IP;
            String UserName = item._Username;
            // Holds the stored encrypted value; only the Basic header below decrypts it.
            String Password = item._Encrypted;

            String ResponseBody = "";
            String bearer = "";

            // The form body escapes the stored value as it stands, so a value such as "a+b" is
            // sent as "a%2Bb".
            String postdata = "grant_type=client_credentials&username=" + Uri.EscapeDataString(UserName) + "&password=" + Uri.EscapeDataString(Password);

            // Construct an instance of the ASCII encoder:
            ASCIIEncoding encoding = new ASCIIEncoding();

            // Convert the string into a byte array:
            byte[] b = encoding.GetBytes(postdata);

            //url
            var url = "https://" + IPAddress + ":8443/SSMWeb/api/oauth/token";
            WebRequest wrRQ = WebRequest.Create(url);
            wrRQ.Method = "POST";
            // The Basic credential is base64 of "user:decryptedPassword", encoded with the
            // platform default code page.
            wrRQ.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(UserName + ":" + AEScrypto.Decrypt(Password)));
            wrRQ.ContentType = "application/x-www-form-urlencoded";
            // This must equal the byte count written to the request stream below, or the request
            // fails.
            wrRQ.ContentLength = b.Length;
            wrRQ.Timeout = _timeout;

            try
            {
                using (Stream stream = wrRQ.GetRequestStream())
                    stream.Write(b, 0, b.Length);

                // HttpWebRequest throws WebException for error statuses, so the else branch only
                // sees non-OK success codes such as 204.
                using (HttpWebResponse resp = wrRQ.GetResponse() as HttpWebResponse)
                {
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        ResponseBody = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                        JavaScriptSerializer ser = new JavaScriptSerializer();
                        Dictionary<String, dynamic> dictRmessage = ser.Deserialize<Dictionary<String, dynamic>>(ResponseBody);
                        // If the JSON has no access_token, a KeyNotFoundException is raised and
                        // the general catch returns -1.
                        bearer = dictRmessage["access_token"];
                    }
                    else
                        return -1;
                }
            }
            catch (WebException we)
            {
                // A 404 is returned as -1 without logging. Failures with no response, such as
                // timeouts or connection errors, are not logged either.
                if (we.Response != null)
                {
                    if ((we.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                    {
                        MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + we.StackTrace + " " + Environment.NewLine + "[" + we.Message + "]", MyLog.LogLevel.Error, true);
                    }
                }
                return -1;
            }
            catch (Exception e)
            {
                MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }
            
            //url
            url = "https://" + IPAddress + ":8443/SSMWeb/api/Hosts/" + HostOID + "/SystemInfo/IPMI";
            
            // The token from the first step is valid for this call only; each invocation requests
            // a fresh one.
            wrRQ = WebRequest.Create(url);
            wrRQ.Method = "GET";
            wrRQ.Headers["Authorization"] = "Bearer " + bearer;
            wrRQ.Timeout = _timeout;

            try
            {
                using (HttpWebResponse resp = wrRQ.GetResponse() as HttpWebResponse)
                {
                    if (resp.StatusCode == HttpStatusCode.OK)
                    {
                        ResponseBody = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                        JavaScriptSerializer ser = new JavaScriptSerializer();
                        Dictionary<String, dynamic> dictRmessage = ser.Deserialize<Dictionary<String, dynamic>>(ResponseBody);

                        string hostname = System.Net.Dns.GetHostEntry("LocalHost").HostName;
                                        
                        com.eldeto.scom.SOLNETORClass.SysInfo_IPMIItem item_IPMI = new com.eldeto.scom.SOLNETORClass.SysInfo_IPMIItem();
                        #region add sys info                    
                        // Monitor IPAddress
                        item_IPMI.bmcIPAddress = dictRmessage["data"]["IPAddress"].ToString();

                        // Each field is read from the nested "data" object through dynamic
                        // indexing. A missing key or a null value throws, which lands in the
                        // general catch, so the item is never added.
                        item_IPMI.bmcMACAddress = dictRmessage["data"]["MACAddress"].ToString();
                    
                        item_IPMI.bmcIPMIRevision = dictRmessage["data"]["IPMIRevision"].ToString();

                        item_IPMI.bmcType = dictRmessage["data"]["Type"].ToString();

                        item_IPMI.bmcFWRevision = dictRmessage["data"]["FWRevision"].ToString();

                        item_IPMI.bmcNMRevision = dictRmessage["data"]["NMRevision"].ToString();

                        item_IPMI.bmcMEFWVersion = dictRmessage["data"]["MEFWVersion"].ToString();
                        #endregion

                        // This is reached only after all seven fields have been read, so the
                        // buffer never receives a partially filled item.
                        lvIPMIBuffer.Add(item_IPMI);
                        return 0;
                    }
                    else
                        return -1;
                }
            }
            catch (WebException we)
            {
                // Error handling mirrors the token step: non-404 HTTP errors are logged to
                // "ssmapi", and every failure returns -1.
                if (we.Response != null)
                {
                    if ((we.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                    {
                        MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + we.StackTrace + " " + Environment.NewLine + "[" + we.Message + "]", MyLog.LogLevel.Error, true);
                    }
                }
                return -1;
            }
            catch (Exception e)
            {
                MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }
        }
    }
}
