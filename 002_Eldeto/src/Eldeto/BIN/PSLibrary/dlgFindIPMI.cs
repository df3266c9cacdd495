using System;
using System.Windows.Forms;

using com.Eldeto.Log;
using com.Eldeto.MeldaTro;

namespace Eldeto.BIN.PSLibrary
{
    /// <summary>
    /// The IPMI device finder: shows the devices of ipmi_cfgfile.txt, finds the BMCs of an address
    /// range that accept a user and password through the MeldaTro tool, removes rows, and saves
    /// them as "ip;version;user;encrypted" lines, the layout IPMIcfg reads.
    /// </summary>
    public class dlgFindIPMI : dlgCfgList
    {
        public TextBox txtStartIP = new TextBox();
        public TextBox txtEndIP = new TextBox();
        public TextBox txtUser = new TextBox();
        public TextBox txtPassword = new TextBox() { UseSystemPasswordChar = true };
        private Label lblStatus = new Label() { Location = new System.Drawing.Point(10, 285), AutoSize = true };

        public dlgFindIPMI() : base("IPMI Devices", MyLog.IPMICfgFile, "meldatro", new string[] { "IP", "Version", "User", "Password (encrypted)" })
        {
            AddField("Start IP:", txtStartIP, 10, 220);
            AddField("End IP:", txtEndIP, 270, 220);
            AddField("User:", txtUser, 10, 250);
            AddField("Password:", txtPassword, 270, 250);
            Controls.Add(lblStatus);
            AddButton("Find", 220, delegate
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    lblStatus.Text = Find() + " device(s) found";
                }
                catch (Exception ex)
                {
                    LogException("meldatro", ex);
                    MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    Cursor = Cursors.Default;
                }
            });
        }

        /// <summary>
        /// Appends the devices from start to end IP that accept the user and password; a row with
        /// the same IP is replaced. Returns how many were found.
        /// </summary>
        public int Find()
        {
            int first = lvList.Items.Count;
            new MeldaTro().find(lvList, txtStartIP.Text.Trim(), txtEndIP.Text.Trim(), txtUser.Text.Trim(), txtPassword.Text);
            int found = lvList.Items.Count - first;
            DropReplaced(first);
            return found;
        }
    }
}
