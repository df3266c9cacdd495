/*
 * Fetches BIOS details for one host from a web service over HTTPS on port 8443, in two requests.
 * First it posts client-credentials form data to the OAuth token endpoint and reads access_token
 * from the JSON reply. Then it sends a GET with that bearer token to the host's SystemInfo/BIOS
 * endpoint. The six fields under "data" are copied as strings into a new SysInfo_BIOSItem, which
 * is appended to lvBIOSBuffer, a member shared across the partial class. The result is 0 on
 * success and -1 on any non-OK status or caught exception; a failed token step ends the call
 * before the BIOS request is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Web.Script.Serialization;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Utilities;

using com.Eldeto.Log;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// item supplies the host address and credentials, and HostOID is placed unescaped into the
        /// BIOS URL path. Nothing is appended to lvBIOSBuffer unless the result is 0.
        /// </summary>
        public static int Get_SystemInfo_BIOS(SSMItem item, string HostOID)
        {
            #region get Token
            string _URI = "";
            string _IP = item.IP;
            string _UserName = item._Username;
            string _Encrypted = item._Encrypted;

            string responseData = "";
            string token;

            // Uri.EscapeDataString keeps characters such as & or = from splitting the form fields;
            // for example "a&b" becomes "a%26b". After escaping, ASCII encoding gives one byte per
            // character.
            string _BodyParameter = @"grant_type=client_credentials&username=" + Uri.EscapeDataString(_UserName) + "&password=" + Uri.EscapeDataString(_Encrypted);
            byte[] dataStream = new ASCIIEncoding().GetBytes(_BodyParameter);
            _URI = @"https://" + _IP + ":8443/SSMWeb/api/oauth/token";

            HttpWebRequest _Request = (HttpWebRequest)HttpWebRequest.Create(_URI);
            _Request.Method = @"POST";
            // The Basic header carries the username and the decrypted password joined by a colon
            // and base64-encoded. The form body carries the stored value as it is.
            _Request.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(_UserName + ':' + AEScrypto.Decrypt(_Encrypted)));
            _Request.ContentType = @"application/x-www-form-urlencoded";
            // ContentLength must be set before GetRequestStream is called and must equal the
            // number of bytes written, or the request fails.
            _Request.ContentLength = dataStream.Length;
            _Request.Timeout = _timeout;

            try
            {
                // The body is written and the stream is closed before GetResponse, so the request
                // is complete when it is sent.
                using (var stream = _Request.GetRequestStream())
                {
                    stream.Write(dataStream, 0, dataStream.Length);
                }
                using (var response = _Request.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var sr = new StreamReader(response.GetResponseStream());
                        responseData = sr.ReadToEnd();

                        var JSONObj = new JavaScriptSerializer();
                        var dict = JSONObj.Deserialize<Dictionary<string, dynamic>>(responseData);
                        // token is assigned only on the OK path, and every other path returns.
                        // This is why it is definitely assigned when the second request uses it.
                        token = dict["access_token"];
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (WebException e)
            {
                // A 404 and a failure with no response at all, such as a timeout, both return -1
                // without logging. Other HTTP error statuses are logged first.
                if (e.Response != null && (e.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                    MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }
            catch (Exception e)
            {
                MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }


            #endregion get Token

            #region Get_SystemInfo_BIOS
            _URI = "https://" + _IP + ":8443/SSMWeb/api/Hosts/" + HostOID + @"/SystemInfo/BIOS";
            HttpWebRequest _Request1 = null;
            // create requerst
            _Request1 = (HttpWebRequest)HttpWebRequest.Create(_URI);
            _Request1.Method = @"GET";
            // This is the bearer token obtained in the first step. _timeout bounds this request
            // the same way it bounds the token request.
            _Request1.Headers["Authorization"] = "Bearer " + token;
            _Request1.Timeout = _timeout;


            try
            {
                using (var response = _Request1.GetResponse() as HttpWebResponse)
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string strHostName = Dns.GetHostEntry("LocalHost").HostName;

                        var sr = new StreamReader(response.GetResponseStream());
                        responseData = sr.ReadToEnd();

                        var JSONObj = new JavaScriptSerializer();
                        var dict = JSONObj.Deserialize<Dictionary<string, dynamic>>(responseData);

                        SysInfo_BIOSItem temp = new SysInfo_BIOSItem();
                        // JavaScriptSerializer returns "data" as a nested dictionary. A missing
                        // key throws and is caught below, returning -1. A numeric value such as 2
                        // is stored as the text "2".
                        temp.biosManufacturer = dict["data"]["Manufacturer"].ToString();
                        temp.biosVersion = dict["data"]["Version"].ToString();
                        temp.biosReleaseDate = dict["data"]["ReleaseDate"].ToString();
                        temp.biosSMBIOSMajorVersion = dict["data"]["SMBIOSMajorVersion"].ToString();
                        temp.biosSMBIOSMinorVersion = dict["data"]["SMBIOSMinorVersion"].ToString();
                        temp.biosSMBIOSPresent = dict["data"]["SMBIOSPresent"].ToString();

                        // The item is added only after all six fields have been read, so a partly
                        // filled item never reaches the buffer.
                        lvBIOSBuffer.Add(temp);
                        return 0;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (WebException e)
            {
                // Same error rule as the token step: 404 responses and errors with no response are
                // not logged.
                if (e.Response != null && (e.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                    MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }
            catch (Exception e)
            {
                MyLog.writeLog("ssmapi", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                return -1;
            }
            #endregion
        }
    }
}
