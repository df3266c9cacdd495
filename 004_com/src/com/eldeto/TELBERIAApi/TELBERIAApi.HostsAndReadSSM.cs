using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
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
        /// Adds the SSM's hosts to lvHostBuffer and their services to lvServiceBuffer, and sets the
        /// item's Version, HostCount and ServiceCount. Returns 0, or -1 on any failure, with the
        /// buffers and the item left as they were (counts stay "NA").
        /// </summary>
        public static int Get_Hosts(ref SSMItem item)
        {
            // A ref parameter cannot be used inside a lambda, so the item is reached through this
            // local instead.
            SSMItem ssm = item;
            return Read_SSM(item, getData =>
            {
                // Version is queried first, so if it fails no host query is made.
                string version = getData("Version")["Version"].ToString();
                List<HostItem> hosts = new List<HostItem>();
                List<ServiceItem> services = new List<ServiceItem>();
                // One reply of at most size=2000 hosts is read, and no further pages are
                // requested. Services cost one request per host. For example, 50 hosts make 53
                // requests in all: token, version, hosts and 50 service lists, each with its own
                // timeout.
                foreach (var hostEntry in getData("Hosts?size=2000"))
                {
                    HostItem host = new HostItem
                    {
                        SSMAddress = ssm.IP,
                        HostOID = hostEntry["HostOID"].ToString(),
                        HostName = hostEntry["HostName"].ToString(),
                        Address = hostEntry["Address"].ToString(),
                        LastCheck = hostEntry["LastCheck"].ToString(),
                        Status = hostEntry["Status"].ToString(),
                        StateType = hostEntry["StateType"].ToString(),
                        StatusInformation = hostEntry["StatusInformation"].ToString(),
                        Type = hostEntry["Type"].ToString(),
                    };
                    hosts.Add(host);
                    // Each host's services are likewise read from a single reply of at most 2000
                    // entries.
                    foreach (var serviceEntry in getData("Hosts/" + host.HostOID + "/Services?size=2000"))
                    {
                        services.Add(new ServiceItem
                        {
                            SSMAddress = ssm.IP,
                            HostOID = host.HostOID,
                            ServiceOID = serviceEntry["ServiceOID"].ToString(),
                            HostName = host.HostName,
                            HostAddress = host.Address,
                            ServiceName = serviceEntry["ServiceName"].ToString(),
                            LastCheck = serviceEntry["LastCheck"].ToString(),
                            Status = serviceEntry["Status"].ToString(),
                            StatusInformation = serviceEntry["StatusInformation"].ToString(),
                            StateType = serviceEntry["StateType"].ToString(),
                        });
                    }
                }
                // The buffers and the item are written only after every request and entry has
                // succeeded. A failure anywhere before this leaves them untouched.
                lvHostBuffer.AddRange(hosts);
                lvServiceBuffer.AddRange(services);
                ssm.Version = version;
                // Counts are stored as strings. For example, 3 hosts give "3".
                ssm.HostCount = hosts.Count.ToString();
                ssm.ServiceCount = services.Count.ToString();
            });
        }

        /// <summary>
        /// Asks the SSM for a token, then runs read with a function that gets the "data" of a query
        /// under SSMWeb/api with that token. Returns 0 when read ends, or -1 on any failure, which
        /// is logged as in the other queries.
        /// </summary>
        private static int Read_SSM(SSMItem item, Action<Func<string, dynamic>> read)
        {
            string IP = item.IP;
            string _Username = item._Username;
            string _Encrypted = item._Encrypted;

            string content = "grant_type=client_credentials&username=" + Uri.EscapeDataString(_Username) + "&password=" + Uri.EscapeDataString(_Encrypted);
            byte[] contentBytes = new ASCIIEncoding().GetBytes(content);

            string url = "https://" + IP + ":8443/SSMWeb/api/oauth/token";
            HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(url);
            httpWebRequest.Method = WebRequestMethods.Http.Post;
            httpWebRequest.Headers["Authorization"] = "Basic " + Convert.ToBase64String(Encoding.Default.GetBytes(_Username + ":" + AEScrypto.Decrypt(_Encrypted)));
            httpWebRequest.ContentType = "application/x-www-form-urlencoded";
            httpWebRequest.ContentLength = contentBytes.Length;
            httpWebRequest.Timeout = _timeout;
            // Anything thrown above while the request is built, including by Decrypt, reaches the
            // caller instead of returning -1.
            try
            {
                using (Stream requestStream = httpWebRequest.GetRequestStream())
                {
                    requestStream.Write(contentBytes, 0, contentBytes.Length);
                }
                string json;
                using (HttpWebResponse httpWebResponse = httpWebRequest.GetResponse() as HttpWebResponse)
                {
                    // Returns -1 without a log entry.
                    if (httpWebResponse.StatusCode != HttpStatusCode.OK)
                    {
                        return -1;
                    }
                    json = new StreamReader(httpWebResponse.GetResponseStream()).ReadToEnd();
                }
                // The dynamic value converts to string implicitly. A missing or non-string
                // access_token throws, and the general catch logs it.
                string access_token = new JavaScriptSerializer().Deserialize<Dictionary<string, dynamic>>(json)["access_token"];

                // The queries share the token. A reply other than 200 ends the call like a failed request.
                Func<string, dynamic> getData = (string path) =>
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create("https://" + IP + ":8443/SSMWeb/api/" + path);
                    request.Method = WebRequestMethods.Http.Get;
                    request.Headers["Authorization"] = "Bearer " + access_token;
                    request.Timeout = _timeout;
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode != HttpStatusCode.OK)
                        {
                            // This WebException has no Response, so the catch below returns -1
                            // without logging it.
                            throw new WebException(response.StatusCode.ToString());
                        }
                        string data = new StreamReader(response.GetResponseStream()).ReadToEnd();
                        // A reply without a "data" key throws KeyNotFoundException, which is
                        // logged.
                        return new JavaScriptSerializer().Deserialize<Dictionary<string, dynamic>>(data)["data"];
                    }
                };
                // Exceptions from read get the same handling as the requests, so a missing key in
                // any entry gives -1.
                read(getData);
                return 0;
            }
            catch (WebException wex)
            {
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
