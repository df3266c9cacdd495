/*
 * Runs an external Java tool as a child process and returns its standard output as lines, retrying
 * when the tool reports a "Can't" failure. The Java and jar paths are resolved lazily under the
 * install path. Wrapper overloads build the argument string from an address, credentials and a
 * subcommand, and find turns a discovery scan into rows of a ListView.
 */
using com.Eldeto.Log;
using com.Eldeto.Utilities;
using com.eldeto.scom.SOLNETORClass;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace com.Eldeto.MeldaTro
{
	public class MeldaTro
	{
		/// <summary>
		/// The lock belongs to the instance, so it serializes only calls on the same MeldaTro
		/// object; every caller shown creates its own instance.
		/// </summary>
		private object thisLock = new object();

		private string _JavaPath = "";

		private string _JarPath = "";

		public string JavaPath
		{
			get
			{
				try
				{
					// An empty path is resolved under MyLog.InstallPath on first read, and if that
					// throws, a fixed absolute path is used instead; a value set from outside is
					// kept as it is.
					if (this._JavaPath.Equals(""))
					{
						this._JavaPath = Path.Combine(MyLog.InstallPath, "MeldaTro\\jre\\bin\\java.exe");
					}
				}
				catch
				{
					this._JavaPath = "D:\\PortableDocuments\\App\\MeldaTro_2.16.0_build.160816_bundleJRE_Windows\\jre\\bin\\java.exe";
				}
				return this._JavaPath;
			}
			set
			{
				this._JavaPath = value;
			}
		}

		public string JarPath
		{
			get
			{
				try
				{
					if (this._JarPath.Equals(""))
					{
						this._JarPath = Path.Combine(MyLog.InstallPath, "MeldaTro\\MeldaTro.jar");
					}
				}
				catch
				{
					this._JarPath = "D:\\PortableDocuments\\App\\MeldaTro_2.16.0_build.160816_bundleJRE_Windows\\MeldaTro.jar";
				}
				return this._JarPath;
			}
			set
			{
				this._JarPath = value;
			}
		}

		public MeldaTro()
		{
		}

		/// <summary>
		/// Starts the process up to retry times. An attempt ends the loop when the first line of
		/// its output lacks "Can't"; otherwise, or after an exception, the next attempt starts.
		/// Whatever the last attempt collected is returned, failure lines included, and a retry of
		/// 0 gives an empty list.
		/// </summary>
		public List<string> runTELRAVOCommand(string args, int retry = 3)
		{
			List<string> result;
			lock (this.thisLock)
			{
				List<string> lines = new List<string>();
				for (int i = 0; i < retry; i++)
				{
					try
					{
						string line = "";
						ProcessStartInfo processStartInfo = new ProcessStartInfo()
						{
							FileName = this.JavaPath,
							WorkingDirectory = Path.GetDirectoryName(this.JavaPath),
							UseShellExecute = false,
							RedirectStandardOutput = true,
							CreateNoWindow = true,
							RedirectStandardInput = true,
							RedirectStandardError = true,
							Arguments = string.Concat(" -jar \"", this.JarPath, "\" ", args)
						};
						Process process = new Process()
						{
							StartInfo = processStartInfo
						};
						process.Start();
						// Standard error is read and dropped in the background, so a full error
						// pipe cannot block the tool.
						process.BeginErrorReadLine();
						lines.Clear();
						// Output is read to its end, so the call blocks until the tool closes its
						// standard output.
						using (StreamReader standardOutput = process.StandardOutput)
						{
							while (true)
							{
								line = standardOutput.ReadLine();
								if (line == null)
								{
									break;
								}
								lines.Add(line);
							}
							standardOutput.Close();
						}
						process.Close();
						if (lines.Count >= 1 && lines[0].Contains("Can't"))
						{
							continue;
						}
						break;
					}
					catch (Exception exception)
					{
						MyLog.writeLog("meldatro", string.Concat("Exception ", Environment.NewLine, exception.StackTrace, " ", Environment.NewLine, "[", exception.Message, "]"), MyLog.LogLevel.Error, true);
						// In the usual argument order the third space-separated token is the
						// password, so it is masked before logging, e.g. "a u p ipmi fan" is
						// logged as "[a u ****** ipmi fan]".
						string[] parts = (args ?? "").Split(' ');
						if (parts.Length > 2)
						{
							parts[2] = "******";
						}
						MyLog.writeLog("meldatro", string.Concat("[", string.Join(" ", parts), "]"), MyLog.LogLevel.Error, true);
						foreach (string item in lines)
						{
							MyLog.writeLog("meldatro", item, MyLog.LogLevel.Error, true);
						}
					}
				}
				result = lines;
			}
			return result;
		}

		public List<string> runTELRAVOCommand(string ip, string cmdstring)
		{
			IPMIcfg cfg = new IPMIcfg();
			// Takes the credentials from the config file by address and passes the user unquoted,
			// unlike the BMCDevice calls.
			return this.runTELRAVOCommand(string.Concat(new string[] { ip, " ", cfg.User(ip), " ", AEScrypto.Decrypt(cfg.Encrypted(ip)), " ", cmdstring }), 3);
		}

		public List<string> runTELRAVOCommand(string ip, string user, string encrypted, string cmdstring)
		{
			new IPMIcfg();
			// The password is decrypted here, so encrypted must be the stored encrypted form.
			return this.runTELRAVOCommand(string.Concat(new string[] { ip, " ", user, " ", AEScrypto.Decrypt(encrypted), " ", cmdstring }), 3);
		}

		/// <summary>
		/// Discovery runs with the loopback address as the target. The tool receives the plain
		/// password, while the list view keeps only the encrypted copy in its fourth column. The
		/// first and last output lines are skipped, and so are blank lines and the tool's "Can't"
		/// failure lines; a line with only an address gets an empty version.
		/// </summary>
		public void find(ListView lv, string start_ip, string end_ip, string User, string Password)
		{
			string encrypted = AEScrypto.Encrypt(Password);
			string findArgs = string.Concat(new string[] { "127.0.0.1 ", User, " ", Password, " find ", start_ip, " ", end_ip, " 255.255.255.0" });
			List<string> lines = this.runTELRAVOCommand(findArgs, 3);
			// With fewer than three output lines, the loop adds no rows.
			int i = 1;
			while (i < lines.Count - 1)
			{
				// Appending a space makes sure IndexOf finds one, so a line holding only an
				// address splits into the address and an empty version.
				string line = lines[i].Trim() + " ";
				if (line.Trim().Equals("") || line.Contains("Can't"))
				{
					i++;
					continue;
				}
				string ipAddress = line.Substring(0, line.IndexOf(" ")).Trim();
				string version = line.Substring(line.IndexOf(" "), line.Length - line.IndexOf(" ")).Trim();
				ListViewItem listViewItem = new ListViewItem(ipAddress);
				listViewItem.SubItems.Add(version);
				listViewItem.SubItems.Add(User);
				listViewItem.SubItems.Add(encrypted);
				lv.Items.Add(listViewItem);
				i++;
			}
		}
	}
}
