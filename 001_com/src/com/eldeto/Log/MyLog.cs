/*
 * Gives access to the install path, registry values, the INI file and text log files. Log and
 * config file paths are built from InstallPath, which is read from the registry. writeLog and
 * writeErrorLog share one lock. Each message is filtered by a level and a module filter, both read
 * from the registry on every call. When a normal write throws, the message goes to a dated error
 * log instead.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using System.IO;
using System.Threading;

namespace com.Eldeto.Log
{
    class MyLog
    {
        /// <summary>
        /// Cached only once it is non-empty; while the registry value is missing, the getter keeps
        /// returning "" and reads the registry again on each access.
        /// </summary>
        private static string _InstallPath = "";
        public static string InstallPath
        {
            get
            {
                if (_InstallPath.Equals(""))
                {
                    _InstallPath = ReadReg("Install_Dir") ?? "";
                }
                return _InstallPath;
            }
        }
        private static string _debugModule = "";
        public static string DebugModule
        {
            get
            {
                // Read from the registry on every access, so changes apply without a restart.
                // "core" is used when the value is missing or the read throws.
                try
                {
                    _debugModule = MyLog.ReadReg("DebugModule") ?? "core";
                }
                catch
                {
                    _debugModule = "core";
                }
                return _debugModule;
            }
        }
        private static int _DebugLevel = -1;
        public static int DebugLevel
        {
            get
            {

                // TryParse fails on null or non-numeric text, which gives Information (3); a
                // stored "4" enables Debug messages as well.
                if (!int.TryParse(ReadReg("errLevel"), out _DebugLevel))
                {
                    return _DebugLevel = (int)LogLevel.Information;
                }
                return _DebugLevel;
            }
        }

        public static string LogFile(string postfix)
        {
            // For postfix "meldatro" this is InstallPath\logs\Log_meldatro.Txt.
            return Path.Combine(InstallPath, "logs\\Log_" + postfix + ".Txt");
        }
        public static string ErrorLogFile(string postfix)
        {
            // Parsing the short date string drops the time of day, so each calendar day gets its
            // own file, named in the form Log_meldatro-yyyyMMdd.Txt.
            DateTime dt = DateTime.Parse(DateTime.Now.ToShortDateString());
            return Path.Combine(InstallPath, "logs\\Log_" + postfix + "-" + dt.ToString("yyyyMMdd") + ".Txt");
        }

        public static string iniFile
        {
            get
            {
                return Path.Combine(InstallPath, "SSCS.ini");
            }
        }

        public static string SSMCfgFile
        {
            get
            {
                return Path.Combine(InstallPath, "ssm_cfgfile.txt");
            }
        }
        public static string IPMICfgFile
        {
            get
            {
                return Path.Combine(InstallPath, "ipmi_cfgfile.txt");
            }
        }
        /// <summary>
        /// Created on the first ReadIni call and reused afterwards; each read goes to the file
        /// again, and values are limited by the 255-character buffer in SSCSIni.
        /// </summary>
        static SSCSIni _SSCSIni;
        public static string ReadIni(String Section, String Name)
        {
            if (_SSCSIni == null)
            {
                _SSCSIni = new SSCSIni(MyLog.iniFile);
            }
            return _SSCSIni.getKeyValue(Section, Name);
        }

        /// <summary>
        /// Opens the plugin key under HKEY_LOCAL_MACHINE, or a subkey of it. Returns null if the
        /// key is missing or reading the value throws; otherwise returns the value as text. Strings
        /// are returned as stored, and QWord and every other kind go through ToString.
        /// </summary>
        public static string ReadReg(string KeyName, string subKey = "")
        {
            RegistryKey myKey = Registry.LocalMachine.OpenSubKey(@"Software\Eldeto\SCOM_Management_Plugin\" + subKey);
            if (myKey == null) return null;

            string ret = "";
            try
            {
                switch (myKey.GetValueKind(KeyName))
                {
                    case RegistryValueKind.String:
                        ret = (String)myKey.GetValue(KeyName);
                        break;
                    case RegistryValueKind.QWord:
                        ret = myKey.GetValue(KeyName).ToString();
                        break;
                    default:
                        ret = myKey.GetValue(KeyName).ToString();
                        break;
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                myKey.Close();
            }
            return ret;
        }

        public static bool WriteReg(string KeyName, object Value, string subKey)
        {
            try
            {
                // CreateSubKey opens the key or creates it; any exception while opening or writing
                // gives false.
                using (RegistryKey myKey = Registry.LocalMachine.CreateSubKey(@"Software\Eldeto\SCOM_Management_Plugin\" + subKey))
                {
                    myKey.SetValue(KeyName, Value);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Lower numbers are more severe, and a message is written only when its value is at most
        /// DebugLevel; with DebugLevel 3, Error, Warning and Information pass, while Debug and
        /// Timer are dropped.
        /// </summary>
        public enum LogLevel
        {
            None = 0,
            Error = 1,
            Warning = 2,
            Information = 3,
            Debug = 4,
            Timer = 5
        }
        /// <summary>
        /// Serializes all writes from both log methods; Monitor locks are re-entrant, so
        /// writeErrorLog can take this lock again from writeLog's catch on the same thread.
        /// </summary>
        private static Object thisLock = new Object();
        public static void writeLog(string module, string result, LogLevel lv = LogLevel.Information, bool append = true)
        {
            lock (thisLock)
            {
                try
                {
                    // With "all" anywhere in the filter, every module is written, subject only to
                    // the level check.
                    if (DebugModule.ToLower().Contains("all"))
                    {
                        if ((int)lv <= DebugLevel)
                        {
                            using (StreamWriter sw = new StreamWriter(LogFile(module), append))
                            {
                                sw.Write(result + System.Environment.NewLine);
                                sw.Close();
                                sw.Dispose();
                            };
                        }
                    }
                    else if (DebugModule.ToLower().Contains(module.ToLower()) || (int)lv <= (int)LogLevel.Error)
                    {
                        // This branch is reached when the module name occurs in the filter as a
                        // case-insensitive substring, or the message is Error or None. Example:
                        // with filter "core" and module "meldatro", an Information message is
                        // dropped, while an Error message is written if DebugLevel is at least 1.
                        if ((int)lv <= DebugLevel)
                        {
                            using (StreamWriter sw = new StreamWriter(LogFile(module), append))
                            {
                                sw.Write(result + System.Environment.NewLine);
                                sw.Close();
                                sw.Dispose();
                            };
                        }
                    };
                }
                catch
                {
                    // Any failure while writing sends the same text at the same level to the dated
                    // error log; that method swallows its own errors, so neither method throws to
                    // its callers.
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
                    // Only the level is checked here, not the module filter, and each line gets a
                    // short date and time prefix.
                    if ((int)lv <= DebugLevel)
                    {
                        using (StreamWriter sw = new StreamWriter(ErrorLogFile(module), append))
                        {
                            sw.Write("[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + "] " + error + System.Environment.NewLine);
                            sw.Close();
                            sw.Dispose();
                        }
                    }
                }
                catch
                {

                }
            }
        }

    }
}
