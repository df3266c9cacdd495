/*
 * Asks the user for an ISO image URL and optional credentials, then POSTs them as multipart form
 * data to Hosts/{HostOID}/IsoImage on the server. It then passes the task location from the 202
 * reply to API2CheckState. The dialog comes first, before base.ProcessRecord and before the token
 * request, so cancelling sends nothing to the server and writes nothing to the pipeline. After
 * that, the flow and the failure handling follow the same order as the other RestClient commands:
 * token, form body, 202 check, then state check.
 */
using System;
using System.IO;
using System.Management.Automation;
using System.Text;
using System.Net;
using System.Web.Script.Serialization;
using System.Web;
using System.Dynamic;

using com.Eldeto.Log;

using System.Windows;
using System.Windows.Forms;

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// This Cmdlet Mount ISO Image
    /// Eldeto.BIN.PSLibrary.Get_MountISOImage
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "MountISOImage")]
    public class Get_MountISOImage : RestClient
    {
        /// <summary>
        /// The value is inserted into the URL path exactly as given.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true)]
        public string HostOID;

        protected override void ProcessRecord()
        {
            JavaScriptSerializer js1 = new JavaScriptSerializer();
            string res = "";
            string imgurl = "";
            string username = "";
            string passwd = "";

            // The dialog is modal. Its ImageURL, id and pw values are read only when it closes
            // with OK.
            dlgMountISOImage dlg1 = new dlgMountISOImage();
            if (dlg1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                imgurl = dlg1.ImageURL;
                username = dlg1.id;
                passwd = dlg1.pw;
            }
            else
            {
                // A cancel only prints to the console; no result object goes to the pipeline.
                Console.WriteLine("User Canceled ");
                return;
            }

            base.ProcessRecord();
            result = new ResultData();
            result.status = "";
            result.response = "";

            Token = oauth2_gettoken();
            if (Token.Equals(""))
            {
                result.status = "NG";
                result.response = "http get token failed";
                base.WriteObject(result, true);
                return;
            }


            string location = "";
            // This is the same endpoint that the unmount command sends DELETE to; here the method
            // is POST.
            string API2 = "https://" + IP + ":8443/SSMWeb/api/Hosts/" + HostOID + "/IsoImage";
            string response;
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");

            //HttpWebRequest
            System.Net.WebRequest request = WebRequest.Create(API2);
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            request.Method = "POST";
            request.Headers["Authorization"] = "Bearer " + Token;
            request.Timeout = _timeout;

            try
            {
                Stream memStream = request.GetRequestStream();
                string formItemFormat = "Content-Disposition: form-data; name=\"{0}\"\r\n\r\n{1}";
                

                // image_url is always the first part, and it is sent even when the dialog returned
                // an empty URL.
                memStream.Write(boundarybytes, 0, boundarybytes.Length);
                //Image-URL
                string formItem = string.Format(formItemFormat, "image_url", imgurl);
                byte[] formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                memStream.Write(formItemBytes, 0, formItemBytes.Length);

                // id and pw are sent together only when both are non-empty. If only one of them is
                // filled in, neither is sent.
                if (username != "" && passwd != "")
                {
                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "id", username);
                    formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);

                    memStream.Write(boundarybytes, 0, boundarybytes.Length);
                    formItem = string.Format(formItemFormat, "pw", passwd);
                    formItemBytes = System.Text.Encoding.UTF8.GetBytes(formItem);
                    memStream.Write(formItemBytes, 0, formItemBytes.Length);
                }

                byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                memStream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                memStream.Close();
                memStream = null;

                HttpWebResponse resp = request.GetResponse() as HttpWebResponse;
                // Only 202 Accepted carries data.location, the task path to poll. Any other
                // success code writes the bare string "NG" and ends the command.
                if ( resp.StatusCode == HttpStatusCode.Accepted)
                {
                    response = new StreamReader(resp.GetResponseStream()).ReadToEnd();
                    // The serializer created at the top of the method is reused here.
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
                MyLog.writeLog("http", API2, com.Eldeto.Log.MyLog.LogLevel.Debug, true);
                MyLog.writeLog("http", err, MyLog.LogLevel.Error, true);

                result.status = "NG";
                result.response = err;
                base.WriteObject(result, true);
                return;
            }

            // res, not response, receives the state-check text that ends up in result.response.
            if (!API2CheckState(location, out res))
            {
                result.status = "NG";
                result.response = res;
                base.WriteObject(result, true);
                return;
            }   

            result.status = "OK";
            result.response = res;
            base.WriteObject(result, true);
        }


    }
}
