/*
 * Fetches one host's baseboard details from a remote web API in two HTTP steps and stores them in
 * a shared in-memory list. The first step POSTs client credentials to the server's OAuth token
 * endpoint and reads "access_token" from the JSON reply. The second step sends that token as a
 * Bearer header in a GET to the host's SystemInfo/Baseboards resource. It copies five fields from
 * the reply's "data" object into a new item and appends it to the static lvBaseboardsBuffer. The
 * method returns 0 on success and -1 on any failure, and it logs every exception except a 404 or a
 * web error with no response.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;
using System.Web.Script.Serialization;

namespace com.Eldeto.TELBERIAApi
{
    public partial class TELBERIAApi
    {
        /// <summary>
        /// These static lists belong to the whole partial class and live as long as the process;
        /// the method below only appends to lvBaseboardsBuffer and never clears it.
        /// </summary>
        public static List<eldeto.scom.SOLNETORClass.SSMItem> lvSSMBuffer = new List<eldeto.scom.SOLNETORClass.SSMItem>();

        public static List<eldeto.scom.SOLNETORClass.HostItem> lvHostBuffer = new List<eldeto.scom.SOLNETORClass.HostItem>();
        public static List<eldeto.scom.SOLNETORClass.ServiceItem> lvServiceBuffer = new List<eldeto.scom.SOLNETORClass.ServiceItem>();
        public static List<eldeto.scom.SOLNETORClass.EventItem> lvEventBuffer = new List<eldeto.scom.SOLNETORClass.EventItem>();
        public static List<eldeto.scom.SOLNETORClass.NodePKItem> lvNodePKBuffer = new List<eldeto.scom.SOLNETORClass.NodePKItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_ComputerSystemsItem> lvComputerSystemsBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_ComputerSystemsItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_OSItem> lvOSBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_OSItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_ProcessorsItem> lvProcessorsBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_ProcessorsItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_MemoryItem> lvMemoryBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_MemoryItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_DiskDrivesItem> lvDiskDrivesBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_DiskDrivesItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_NetworksItem> lvNetworksBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_NetworksItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_BIOSItem> lvBIOSBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_BIOSItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_IPMIItem> lvIPMIBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_IPMIItem>();
        public static List<eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem> lvBaseboardsBuffer = new List<eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem>();
        /// <summary>
        /// The timeout is in milliseconds and applies to each of the two requests on its own, so a
        /// full call can take up to about 10 seconds before failing.
        /// </summary>
        public static int _timeout = 5000;
        public static String access_token = "";

        /// <summary>
        /// HostOID goes into the URL path without escaping, so it must already be a valid path
        /// segment.
        /// </summary>
        public static int Get_SystemInfo_Baseboards(eldeto.scom.SOLNETORClass.SSMItem item, String HostOID)
        {
            String ip = item.IP;
            String username = item._Username;
            // The form body sends this value as stored, while the Basic header below first passes
            // it through AEScrypto.Decrypt.
            String password = item._Encrypted;

            #region Get access token

            String sresult = "";
            String token;

            // username and password are URL encoded, so characters such as '&', '=' or '+' in them
            // reach the server as they are.
            String body = "grant_type=client_credentials&username=" + Uri.EscapeDataString(username) + "&password=" + Uri.EscapeDataString(password);
            // After EscapeDataString the body is plain ASCII, so ContentLength taken from
            // data.Length equals the number of bytes written.
            byte[] data = new System.Text.ASCIIEncoding().GetBytes(body);

            //Set the URL
            String strPOSTURL = "https://" + ip + ":8443/SSMWeb/api/oauth/token";

            //Create the connection object
            WebRequest objWebRequest = WebRequest.Create(strPOSTURL);
            objWebRequest.Method = "POST";
            // The header holds base64 of "username:password" encoded with Encoding.Default; for
            // example, "ab:cd" becomes "Basic YWI6Y2Q=".
            objWebRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(username + ":" + com.Eldeto.Utilities.AEScrypto.Decrypt(password)));
            objWebRequest.ContentType = "application/x-www-form-urlencoded";
            objWebRequest.ContentLength = data.Length;
            objWebRequest.Timeout = _timeout;

            //Set the POST data in a buffer

            try
            {
                // The body has to be written and the stream closed before GetResponse is called,
                // and the bytes written must match the ContentLength set above.
                using (Stream stream = objWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                // GetResponse throws WebException for error statuses, so the else branch only sees
                // other success codes such as 204.
                using (HttpWebResponse objWebResponse = objWebRequest.GetResponse() as HttpWebResponse)
                {
                    if (objWebResponse.StatusCode == HttpStatusCode.OK)
                    {
                        sresult = new StreamReader(objWebResponse.GetResponseStream()).ReadToEnd();

                        var jss = new JavaScriptSerializer();
                        var dict = jss.Deserialize<Dictionary<string, dynamic>>(sresult);

                        // If "access_token" is missing, the dictionary lookup throws
                        // KeyNotFoundException; the general catch logs it and the method returns
                        // -1.
                        token = (string)dict["access_token"];
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (WebException ex)
            {
                // A 404 fails without being logged. So does a timeout or connection failure,
                // because ex.Response is null then. Any other HTTP error status is logged.
                if(ex.Response!=null)
                    if ((ex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                        com.Eldeto.Log.MyLog.writeLog("ssmapi","Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return -1;
            }
            catch (Exception ex)
            {
                com.Eldeto.Log.MyLog.writeLog("ssmapi","Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return -1;
            }

            #endregion

            #region Execute Request

            // The server name and port 8443 are the same as in the token request, so both calls
            // reach the same server.
            String ssmURL = "https://" + ip + ":8443/SSMWeb/api/Hosts/" + HostOID + "/SystemInfo/Baseboards";

            WebRequest request = WebRequest.Create(ssmURL);

            request.Method = "GET";
            // The token is defined on every path that gets here, because each failure in the token
            // step has already returned.
            request.Headers["Authorization"] = "Bearer " + token;

            request.Timeout = _timeout;

            try
            {
                using (HttpWebResponse hr = request.GetResponse() as HttpWebResponse)
                {
                    if (hr.StatusCode == HttpStatusCode.OK)
                    {
                        sresult = new StreamReader(hr.GetResponseStream()).ReadToEnd();

                        var ojss = new JavaScriptSerializer();
                        var odict = ojss.Deserialize<Dictionary<string, dynamic>>(sresult);

                        String hostname = Dns.GetHostEntry("LocalHost").HostName;

                        eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem baseboard = new eldeto.scom.SOLNETORClass.SysInfo_BaseboardsItem();

                        // odict["data"] must contain all five keys. A missing key or a null value
                        // throws, which leads through the general catch to -1, and in that case
                        // nothing is added to the buffer.
                        baseboard.boardProduct = odict["data"]["Product"].ToString();
                        baseboard.boardManufacturer = odict["data"]["Manufacturer"].ToString();
                        baseboard.boardSerialNumber = odict["data"]["SerialNumber"].ToString();
                        baseboard.boardAssetTag = odict["data"]["AssetTag"].ToString();
                        baseboard.boardVersion = odict["data"]["Version"].ToString();

                        // Nothing checks for duplicates, so calling this twice for the same host
                        // adds two items.
                        lvBaseboardsBuffer.Add(baseboard);

                        return 0;
                    }
                    else
                        return -1;
                }
            }
            catch (WebException ex)
            {
                // These error rules are the same as in the token step: 404s and errors without a
                // response are not logged, but the method still returns -1.
                if (ex.Response != null)
                    if ((ex.Response as HttpWebResponse).StatusCode != HttpStatusCode.NotFound)
                        com.Eldeto.Log.MyLog.writeLog("ssmapi","Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return -1;
            }
            catch (Exception ex)
            {
                com.Eldeto.Log.MyLog.writeLog("ssmapi","Exception " + Environment.NewLine + ex.StackTrace + " " + Environment.NewLine + "[" + ex.Message + "]", com.Eldeto.Log.MyLog.LogLevel.Error, true);
                return -1;
            }
            #endregion
        }
    }
}
