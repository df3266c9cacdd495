using System;
using System.Globalization;
using System.Windows.Forms;
using System.Web.Script.Serialization;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Configuration;
using Microsoft.EnterpriseManagement.ConnectorFramework;

using com.Eldeto.Log;
using com.Eldeto.Utilities;
using com.eldeto.scom.SMCOMAPI;

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// The SSM server editor: lists the servers of ssm_cfgfile.txt, adds (address, user, password)
    /// and removes entries, and saves them as "address;user;encrypted" lines, the layout
    /// TELBERIAApi.InitSSMData, RestClient and Get-SSMs read. Also holds the two SSM helpers the
    /// cmdlets call.
    /// </summary>
    public class dlgFindSSM : dlgCfgList
    {
        public TextBox txtAddress = new TextBox();
        public TextBox txtUser = new TextBox();
        public TextBox txtPassword = new TextBox() { UseSystemPasswordChar = true };

        public dlgFindSSM() : base("SSM Servers", MyLog.SSMCfgFile, "ssmapi", new string[] { "Address", "User", "Password (encrypted)" })
        {
            AddField("Address:", txtAddress, 10, 220);
            AddField("User:", txtUser, 270, 220);
            AddField("Password:", txtPassword, 10, 250);
            AddButton("Add", 220, delegate
            {
                if (!Add())
                {
                    MessageBox.Show(this, "Please enter an address; ';' is not allowed in address or user.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
            });
        }

        /// <summary>
        /// Adds the entry in the text boxes, its password encrypted; an entry with the same address
        /// is replaced. Returns false, adding nothing, when the address is empty or address or user
        /// holds ';'.
        /// </summary>
        public bool Add()
        {
            string ip = txtAddress.Text.Trim();
            string user = txtUser.Text.Trim();
            if (ip.Equals("") || (ip + user).Contains(";"))
            {
                return false;
            }
            lvList.Items.Add(new ListViewItem(new string[] { ip, user, AEScrypto.Encrypt(txtPassword.Text) }));
            DropReplaced(lvList.Items.Count - 1);
            return true;
        }

        /// <summary>
        /// The host's power reading from SSM server ip, with the user and password stored for ip in
        /// ssm_cfgfile.txt. Throws an Exception with the reason when the server is not configured,
        /// no token is given, the request fails or the answer holds no reading.
        /// </summary>
        public static double PowerConsumption(string ip, string hostOID)
        {
            RestClient rc = new RestClient();
            foreach (string[] l in ReadCfg(MyLog.SSMCfgFile, 3, "ssmapi"))
            {
                if (l[0].Equals(ip))
                {
                    rc.IP = l[0];
                    rc.Usr = l[1];
                    rc.Pwd = AEScrypto.Decrypt(l[2]);
                }
            }
            if (rc.IP.Equals(""))
            {
                throw new Exception("SSM server [" + ip + "] is not in " + MyLog.SSMCfgFile);
            }
            rc.Token = rc.oauth2_gettoken();
            if (rc.Token.Equals(""))
            {
                throw new Exception("http get token failed");
            }
            string retdata;
            if (!rc.API("https://" + ip + ":8443/SSMWeb/api/Hosts/" + hostOID + "/PowerConsumption", out retdata))
            {
                throw new Exception(retdata);
            }
            try
            {
                dynamic dict = new JavaScriptSerializer().Deserialize<dynamic>(retdata);
                return Convert.ToDouble(dict["data"]["PowerConsumption"], CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                throw new Exception("No power reading in the answer: " + retdata);
            }
        }

        /// <summary>
        /// Removes from SCOM the host with this HostOID and what it hosts: its services, product
        /// keys, events and the nine system-information objects. Failures are logged and thrown on.
        /// </summary>
        public static void DeleteHostObjects(string hostOID)
        {
            try
            {
                string criteria = "[Eldeto.Server.SSM.Host].[HostOID]='" + hostOID.Replace("'", "''") + "'";
                ManagementPackClass[] classes = { OMCF.HostClass, OMCF.ServiceClass, OMCF.NodePKClass, OMCF.EventClass,
                    OMCF.SysInfo_ComputerSystemsClass, OMCF.SysInfo_OSClass, OMCF.SysInfo_ProcessorsClass, OMCF.SysInfo_MemoryClass,
                    OMCF.SysInfo_DiskDrivesClass, OMCF.SysInfo_NetworksClass, OMCF.SysInfo_BIOSClass, OMCF.SysInfo_IPMIClass, OMCF.SysInfo_BaseboardsClass };
                IncrementalDiscoveryData data = new IncrementalDiscoveryData();
                foreach (ManagementPackClass c in classes)
                {
                    IObjectReader<EnterpriseManagementObject> objs = OMCF.GetManagementObjects(c, criteria);
                    if (objs == null)
                    {
                        throw new Exception("Cannot read the SCOM objects of host " + hostOID + (c == null ? "" : " (" + c.Name + ")"));
                    }
                    foreach (EnterpriseManagementObject emo in objs)
                    {
                        data.Remove(emo);
                    }
                }
                data.Commit(OMCF.connector);
            }
            catch (Exception ex)
            {
                LogException("ssmapi", ex);
                throw;
            }
        }
    }
}
