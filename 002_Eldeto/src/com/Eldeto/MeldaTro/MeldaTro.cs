/*
 * Runs a bundled Java command-line tool as a child process and returns its output as a list of
 * lines. Callers build one argument string in the order target IP, quoted user, quoted password,
 * command. The core runner starts java -jar with that string and retries when the first line
 * reports "Can't". The Java and jar paths resolve lazily from the install folder unless set, and
 * find uses the tool to scan an IP range into a ListView.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;
using System.Text.RegularExpressions;
using com.Eldeto.Log;
using com.Eldeto.Utilities;

namespace com.Eldeto.MeldaTro
{
    public class MeldaTro
    {
        /// <summary>
        /// Both path fields use an empty string to mean unresolved, and the getter then fills it
        /// from MyLog.InstallPath. Setting a field to null makes Equals throw, so the catch puts in
        /// the fixed fallback path.
        /// </summary>
        private string _JavaPath = "";
        private string _JarPath = "";

        public string JavaPath
        {
            get
            {
                try
                {
                    if (_JavaPath.Equals(""))
                    {
                        _JavaPath = Path.Combine(MyLog.InstallPath, "MeldaTro\\jre\\bin\\java.exe");
                    }
                }
                catch
                {
                    _JavaPath = "D:\\PortableDocuments\\App\\MeldaTro_2.16.0_build.160816_bundleJRE_Windows\\jre\\bin\\java.exe";
                }
                return _JavaPath;
            }
            set
            {
                _JavaPath = value;
            }
        }

        public string JarPath
        {
            get
            {
                try
                {
                    if (_JarPath.Equals(""))
                    {
                        _JarPath = Path.Combine(MyLog.InstallPath, "MeldaTro", "MeldaTro.jar");
                    }
                }
                catch
                {
                    _JarPath = "D:\\PortableDocuments\\App\\MeldaTro_2.16.0_build.160816_bundleJRE_Windows\\MeldaTro.jar";
                }

                return _JarPath;
            }
            set
            {
                _JarPath = value;
            }
        }

        /// <summary>
        /// Serializes every runTELRAVOCommand call on this instance, so only one tool process runs
        /// at a time.
        /// </summary>
        private object thisLock = new object();

        /// <summary>
        /// Makes up to retry attempts, and a retry of zero or less returns an empty list. An
        /// attempt ends the loop unless it throws or its first line contains "Can't". Only the last
        /// attempt's lines are returned, so after every attempt fails the list may hold that
        /// failure text, partial output or nothing.
        /// </summary>
        public List<string> runTELRAVOCommand(string args, int retry = 3)
        {
            lock (thisLock)
            {
                List<string> results = new List<string>();
                for (int i = 0; i < retry; i++)
                {
                    try
                    {
                        string strOutput = "";
                        string line = "";
                        Process p = new Process();
                        p.StartInfo.FileName = JavaPath;
                        p.StartInfo.WorkingDirectory = Path.GetDirectoryName(JavaPath);
                        p.StartInfo.UseShellExecute = false;
                        p.StartInfo.RedirectStandardOutput = true;
                        p.StartInfo.CreateNoWindow = true;
                        p.StartInfo.RedirectStandardInput = true;
                        p.StartInfo.RedirectStandardError = true;
                        // Only the jar path is quoted here and args is appended as given, so
                        // callers must quote any part that can hold spaces or quotes, as the
                        // overloads do with QuoteArgument.
                        p.StartInfo.Arguments = " -jar " + QuoteArgument(JarPath) + " " + args;

                        p.Start();
                        p.BeginErrorReadLine();

                        results.Clear();

                        // Reading stdout to the end waits until the tool closes its output. Stderr
                        // is read and dropped in the background, so a full error pipe cannot block
                        // the tool.
                        using (StreamReader sr = p.StandardOutput)
                        {
                            while ((line = sr.ReadLine()) != null)
                            {
                                strOutput += line;
                                results.Add(line);
                            }
                            sr.Close();
                        }

                        p.Close();

                        if (results.Count >= 1 && results[0].Contains("Can't"))
                        {
                            continue;
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        MyLog.writeLog("meldatro", "Exception " + Environment.NewLine + e.StackTrace + " " + Environment.NewLine + "[" + e.Message + "]", MyLog.LogLevel.Error, true);
                        // The password is the third argument in args (index 2), so it is masked
                        // before logging.
                        MyLog.writeLog("meldatro", "[" + MaskPassword(args) + "]", MyLog.LogLevel.Error, true);
                        foreach (string line in results)
                        {
                            MyLog.writeLog("meldatro", line, MyLog.LogLevel.Error, true);
                        }
                    }
                }
                return results;
            }
        }

        /// <summary>
        /// Looks up the user and encrypted password stored for ip, decrypts the password and quotes
        /// both. cmdstring is appended unquoted, so it may carry several tool arguments.
        /// </summary>
        public List<string> runTELRAVOCommand(string ip, string cmdstring)
        {
            IPMIcfg cfg = new IPMIcfg();

            string user = cfg.User(ip);
            string epass = cfg.Encrypted(ip);
            string args = ip + " " + QuoteArgument(user) + " " + QuoteArgument(AEScrypto.Decrypt(epass)) + " " + cmdstring;
            return runTELRAVOCommand(args);
        }

        public List<string> runTELRAVOCommand(string ip, string user, string encrypted, string cmdstring)
        {
            IPMIcfg cfg = new IPMIcfg();
            string args = ip + " " + QuoteArgument(user) + " " + QuoteArgument(AEScrypto.Decrypt(encrypted)) + " " + cmdstring;
            return runTELRAVOCommand(args);
        }

        public void find(ListView lv, string start_ip, string end_ip, string User, string Password)
        {
            string encrypted_password;
            string args;

            // The ListView keeps the password in encrypted form, the form the four-argument
            // overload decrypts, while the tool receives it as plain text.
            encrypted_password = AEScrypto.Encrypt(Password);
            args = "127.0.0.1 " + QuoteArgument(User) + " " + QuoteArgument(Password) + " find " + start_ip + " " + end_ip + " 255.255.255.0";
            List<string> results = runTELRAVOCommand(args);

            // The first and last output lines are skipped, and each line between them is read as
            // an IP, a space, then a MAC. A line with only an IP gets an empty MAC; blank lines and
            // the tool's "Can't" failure lines are skipped.
            for (int i = 1; i < results.Count - 1; i++)
            {
                string line = results[i].Trim() + " ";
                if (line.Trim().Equals("") || line.Contains("Can't"))
                {
                    continue;
                }
                string ip = line.Substring(0, line.IndexOf(" ")).Trim();
                string mac = line.Substring(line.IndexOf(" "), line.Length - line.IndexOf(" ")).Trim();
                ListViewItem lvitem = new ListViewItem(ip);
                lvitem.SubItems.Add(mac);
                lvitem.SubItems.Add(User);
                lvitem.SubItems.Add(encrypted_password);
                lv.Items.Add(lvitem);
            }
        }

        /// <summary>
        /// Quotes value so the Windows command-line parser reads it back as one argument. A run of
        /// n backslashes becomes 2n+1 before a quote, which makes the quote literal; it stays n
        /// elsewhere and doubles before the closing quote. For example, a"b gives "a\"b" and C:\x\
        /// gives "C:\x\\". Null gives an empty quoted argument.
        /// </summary>
        internal static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value ?? "")
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Replaces the third argument, the password, with ****. An argument is a quoted string
        /// as QuoteArgument writes it, or a run of characters without spaces.
        /// </summary>
        private static string MaskPassword(string args)
        {
            if (args == null)
            {
                return null;
            }
            string[] parts = Regex.Matches(args, "\"(\\\\.|[^\"\\\\])*\"|\\S+").Cast<Match>().Select(m => m.Value).ToArray();
            if (parts.Length > 2)
            {
                parts[2] = "****";
            }
            return string.Join(" ", parts);
        }

    }
}
