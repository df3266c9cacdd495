/*
 * Provides logging and configuration lookup for the plugin. MyLog reads the install directory and
 * settings from values under the HKLM Software\Eldeto\SCOM_Management_Plugin registry key and
 * builds the log, ini and config file paths beneath that directory. It appends log lines under one
 * shared lock. IPMIcfg decrypts ipmi_cfgfile.txt through AEScrypto.LoadFileAndDecrypt and looks up
 * per-address credentials, with a default account as the fallback. DebugModule and DebugLevel are
 * read from the registry again on every log call, so a change there applies to the next line
 * written.
 */
namespace com.Eldeto.Log
{
    using com.Eldeto.Utilities;
    using com.eldeto.scom.SOLNETORClass;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Holds the parsed IPMI entries for one instance; each new IPMIcfg reads the file again the
    /// first time Items is used.
    /// </summary>
    internal class IPMIcfg
    {
        private List<IPMIItem> _items;

        /// <summary>
        /// Returns the user name of the first entry whose address equals ip, with both sides
        /// trimmed, or "ADMIN" when none matches, including when the config file does not exist.
        /// </summary>
        public string User(string ip)
        {
            foreach (IPMIItem item in this.Items)
            {
                if (item.IP.Trim().Equals(ip.Trim()))
                {
                    return item._Username;
                }
            }
            return "ADMIN";
        }

        /// <summary>
        /// Uses the same lookup as User but returns the stored encrypted password. The fallback is
        /// the default name passed through AEScrypto.Encrypt, so callers can hand the result to
        /// AEScrypto.Decrypt whether or not an entry matched.
        /// </summary>
        public string Encrypted(string ip)
        {
            foreach (IPMIItem item in this.Items)
            {
                if (item.IP.Trim().Equals(ip.Trim()))
                {
                    return item._Encrypted;
                }
            }
            return AEScrypto.Encrypt("ADMIN");
        }

        public List<IPMIItem> Items
        {
            get
            {
                // The list is assigned before the file is read, so a missing file leaves an empty
                // cached list and later calls do not read the file again.
                if (this._items == null)
                {
                    this._items = new List<IPMIItem>();
                    if (File.Exists(MyLog.IPMICfgFile))
                    {
                        MemoryStream stream;
                        AEScrypto.LoadFileAndDecrypt(MyLog.IPMICfgFile, out stream);
                        StreamReader reader = new StreamReader(stream);
                        try
                        {
                            this._items.Clear();
                            while (reader.Peek() >= 0L)
                            {
                                // Each line is ';'-separated as address, version, user name and
                                // encrypted password, and field 0 fills both Name and IP. A line
                                // with fewer than four fields throws IndexOutOfRangeException out
                                // of the getter, and the entries read before it stay cached.
                                string[] strArray2 = reader.ReadLine().Split(new char[] { ';' });
                                IPMIItem item = new IPMIItem();
                                item.Name = strArray2[0];
                                item.IP = strArray2[0];
                                item.Version = strArray2[1];
                                item._Username = strArray2[2];
                                item._Encrypted = strArray2[3];
                                this._items.Add(item);
                            }
                        }
                        finally
                        {
                            // Closing the reader also closes the decrypted memory stream under it.
                            reader.Close();
                        }
                    }
                }
                return this._items;
            }
        }
    }

    internal class MyLog
    {
        /// <summary>
        /// Empty means not yet resolved; InstallPath fills it from the registry.
        /// </summary>
        private static string _InstallPath = "";
        private static SSCSIni _SSCSIni;
        /// <summary>
        /// Holds the value last parsed by DebugLevel, which overwrites it on every read.
        /// </summary>
        private static int _DebugLevel = -1;
        /// <summary>
        /// One lock is shared by writeLog and writeErrorLog so that concurrent threads, such as
        /// those started by BMCDevices, do not interleave writes. writeErrorLog is called while
        /// writeLog already holds the lock, which works because C# locks are re-entrant on the same
        /// thread.
        /// </summary>
        private static object thisLock = new object();
        private static string _debugModule = "";

        public static void writeLog(string module, string result, LogLevel lv = LogLevel.Information, bool append = true)
        {
            lock (thisLock)
            {
                try
                {
                    // When DebugModule contains "all", every module is logged and only the level
                    // filters lines. For example, errLevel "2" (Warning) writes Error and Warning
                    // lines and drops Information.
                    if (DebugModule.ToLower().Contains("all"))
                    {
                        if (lv <= ((LogLevel)DebugLevel))
                        {
                            // The file is opened and closed for each line, so no handle stays open
                            // between calls; passing append=false truncates the file to this one
                            // line.
                            using (StreamWriter writer = new StreamWriter(LogFile(module), append))
                            {
                                writer.Write(result + System.Environment.NewLine);
                                writer.Close();
                                writer.Dispose();
                            }
                        }
                    }
                    else if (DebugModule.ToLower().Contains(module.ToLower()) || (lv <= LogLevel.Error))
                    {
                        // In this branch a module is logged only when its name is a substring of
                        // DebugModule or the entry is Error or None. The level filter still
                        // applies afterwards.
                        if (lv <= ((LogLevel)DebugLevel))
                        {
                            using (StreamWriter writer2 = new StreamWriter(LogFile(module), append))
                            {
                                writer2.Write(result + System.Environment.NewLine);
                                writer2.Close();
                                writer2.Dispose();
                            }
                        }
                    }
                }
                catch
                {
                    // If the module log cannot be written, for example because the logs folder is
                    // missing or the file is locked, the message goes to the dated error log
                    // instead, still filtered by level.
                    writeErrorLog(module, result, lv, append);
                }
            }
        }

        public static void writeErrorLog(string module, string error, LogLevel lv = LogLevel.Error, bool append = true)
        {
            lock (thisLock)
            {
                try
                {
                    if (lv <= ((LogLevel)DebugLevel))
                    {
                        using (StreamWriter writer = new StreamWriter(ErrorLogFile(module), append))
                        {
                            // Each line is prefixed with the local short date and time. Every
                            // exception is swallowed, so this method never throws to its caller.
                            writer.Write(string.Concat(new object[] { "[", System.DateTime.Now.ToShortDateString(), " ", System.DateTime.Now.ToShortTimeString(), "] ", error, System.Environment.NewLine }));
                            writer.Close();
                            writer.Dispose();
                        }
                    }
                }
                catch
                {
                }
            }
        }

        public static string InstallPath
        {
            get
            {
                // A registry miss yields "", so the lookup repeats on each access until
                // Install_Dir exists, and every path built from it is relative to the current
                // directory meanwhile. Once a value is found, it is cached for the process.
                if (_InstallPath.Equals(""))
                {
                    _InstallPath = ReadReg("Install_Dir", "") ?? "";
                }
                return _InstallPath;
            }
        }

        /// <summary>
        /// "core" when the value is missing or cannot be read.
        /// </summary>
        public static string DebugModule
        {
            get
            {
                try
                {
                    // Read again on every access; an empty string stored in the registry stays
                    // empty and is not replaced by "core".
                    _debugModule = ReadReg("DebugModule", "") ?? "core";
                }
                catch
                {
                    _debugModule = "core";
                }
                return _debugModule;
            }
        }

        public static int DebugLevel
        {
            get
            {
                // A null or non-numeric value fails TryParse and falls back to Information (3).
                // Any integer parses, so a value above Timer (5) lets every level through.
                if (!System.Int32.TryParse(ReadReg("errLevel", ""), out _DebugLevel))
                {
                    _DebugLevel = (int)LogLevel.Information;
                    return _DebugLevel;
                }
                return _DebugLevel;
            }
        }

        public static string LogFile(string postfix)
        {
            return System.IO.Path.Combine(InstallPath, "logs\\Log_" + postfix + ".Txt");
        }

        public static string ErrorLogFile(string postfix)
        {
            // Round-tripping through the short date string drops the time of day, which gives one
            // file per module per day, named Log_<module>-yyyyMMdd.Txt.
            System.DateTime time = System.DateTime.Parse(System.DateTime.Now.ToShortDateString());
            return System.IO.Path.Combine(InstallPath, "logs\\Log_" + postfix + "-" + time.ToString("yyyyMMdd") + ".Txt");
        }

        public static string iniFile
        {
            get
            {
                return System.IO.Path.Combine(InstallPath, "SSCS.ini");
            }
        }

        public static string SSMCfgFile
        {
            get
            {
                return System.IO.Path.Combine(InstallPath, "ssm_cfgfile.txt");
            }
        }

        public static string IPMICfgFile
        {
            get
            {
                return System.IO.Path.Combine(InstallPath, "ipmi_cfgfile.txt");
            }
        }

        public static string ReadIni(string Section, string Name)
        {
            // Created once, on first use, from whatever iniFile resolved to at that moment; later
            // calls reuse that instance.
            if (_SSCSIni == null)
            {
                _SSCSIni = new SSCSIni(iniFile);
            }
            return _SSCSIni.getKeyValue(Section, Name);
        }

        public static string ReadReg(string KeyName, string subKey = "")
        {
            // subKey is appended to the base path, so the default "" reads values directly under
            // the plugin key. The method returns null when the key is absent.
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"Software\Eldeto\SCOM_Management_Plugin\" + subKey);
            if (key == null)
            {
                return null;
            }
            try
            {
                // GetValueKind throws when the value does not exist, and the catch turns that into
                // null. Strings are returned as stored, while QWord and every other kind go
                // through ToString.
                switch (key.GetValueKind(KeyName))
                {
                    case RegistryValueKind.String:
                        {
                            return (string)key.GetValue(KeyName);
                        }
                    case RegistryValueKind.QWord:
                        {
                            return key.GetValue(KeyName).ToString();
                        }
                }
                return key.GetValue(KeyName).ToString();
            }
            catch
            {
                return null;
            }
            finally
            {
                // Runs after the return value has been computed, so the key is closed on every
                // path that gets past the null check.
                key.Close();
            }
        }

        public static bool WriteReg(string KeyName, object Value, string subKey)
        {
            try
            {
                // CreateSubKey opens the key or creates it. Writing under HKLM normally needs
                // administrative rights, and any failure returns false instead of throwing.
                using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"Software\Eldeto\SCOM_Management_Plugin\" + subKey))
                {
                    key.SetValue(KeyName, Value);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Ordered by verbosity: a message is written when its value is at or below DebugLevel, so
        /// None (0) passes at any non-negative setting and Timer (5) needs the highest one.
        /// </summary>
        public enum LogLevel
        {
            None,
            Error,
            Warning,
            Information,
            Debug,
            Timer
        }
    }
}
