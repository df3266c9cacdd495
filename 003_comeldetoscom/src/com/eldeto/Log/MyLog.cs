/*
 * Provides registry-driven logging and configuration lookup for the plug-in. Settings come from
 * values under one HKLM key, read through ReadReg: the install directory, cached once non-empty,
 * and the module filter and level threshold, which are read again on every log call. writeLog uses
 * those two settings to decide whether a message reaches a per-module file in the install
 * directory's logs folder. If that fails, it hands the message to writeErrorLog, which writes a
 * timestamped line to a dated file. Both writers share one lock, and SSCSIni wraps the Win32
 * private-profile functions behind a single lazily created reader used by ReadIni.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace com.Eldeto.Log
{
    class MyLog
    {
        private static string _InstallPath = "";
        public static string InstallPath
        {
            get
            {
                // An empty string marks "not yet read", so an empty or missing registry value is
                // read again on every access.
                if (_InstallPath.Equals(""))
                {
                    // The ?? keeps the field non-null, so the Equals test above can't throw; a
                    // null from ReadReg (key or value missing) becomes "" and causes another
                    // registry read on the next access.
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
                try
                {                    
                    // Read from the registry on every access rather than cached; "core" when the
                    // value is missing.
                    _debugModule = ReadReg("DebugModule") ?? "core";
                }
                catch
                {
                    // Any failure while reading falls back to the same "core" default that a
                    // missing value gets.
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
                // TryParse fails on null or non-numeric text, and the level then becomes
                // Information (3). Example: errLevel "2" gives Warning, so writeLog keeps Error
                // and Warning messages and drops Information, Debug and Timer.
                if (!int.TryParse(ReadReg("errLevel"), out _DebugLevel))
                {
                    return (_DebugLevel = (int)LogLevel.Information);
                }

                return _DebugLevel;
            }
        }

        /// <summary>
        /// Ordered by verbosity: a message is written when its value is at most DebugLevel, so None
        /// (0) passes any threshold of zero or more and Timer (5) needs the highest.
        /// </summary>
        public enum LogLevel
        {
            None = 0,
            Error,
            Warning,
            Information,
            Debug,
            Timer
        }

        public static string LogFile(string postfix)
        {
            // With InstallPath "C:\App" and postfix "core" this gives C:\App\logs\Log_core.Txt;
            // with an empty InstallPath the path is relative to the process's current directory.
            return Path.Combine(InstallPath, "logs\\Log_" + postfix + ".Txt");
        }


        public static string ErrorLogFile(string postfix)
        {
            // Parsing the short date string back drops the time of day, so the name changes once
            // per day: postfix "core" gives logs\Log_core-yyyyMMdd.Txt with today's date filled
            // in.
            DateTime today = System.DateTime.Parse(DateTime.Now.ToShortDateString());

            return Path.Combine(InstallPath, "logs\\Log_" + postfix + "-" + today.ToString("yyyyMMdd") + ".Txt");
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

        private static SSCSIni _SSCSIni;
        public static string ReadIni(string Section, string Name)
        {
            // The first call fixes the INI path from InstallPath as it is at that moment; later
            // calls reuse the same reader.
            if (_SSCSIni == null)
            {
                _SSCSIni = new SSCSIni(iniFile);                
            }
            // Gives an empty string for a missing section or key, since this overload of
            // getKeyValue passes "" as the default.
            return _SSCSIni.getKeyValue(Section, Name);
        }


        /// <summary>
        /// Reads a value under the plug-in's HKLM key, or under the child key named by subKey, and
        /// returns null when the key can't be opened or the value is absent; GetValueKind throws
        /// for a missing value and the catch turns that into null.
        /// </summary>
        public static string ReadReg(string KeyName, string subKey = "")
        {
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\Eldeto\SCOM_Management_Plugin\"+ subKey);

            if (rk == null) return null;

            try
            {
                RegistryValueKind type = rk.GetValueKind(KeyName);
                // Strings are returned as stored; every other kind, QWord included, is converted
                // with ToString.
                switch (type)
                {
                    case RegistryValueKind.String:
                        return (string)rk.GetValue(KeyName);
                    case RegistryValueKind.QWord:
                        return rk.GetValue(KeyName).ToString();
                    default:
                        return rk.GetValue(KeyName).ToString();
                }
            }
            catch
            {
                return null;
            }
            finally
            {
                // Runs on every path after the key was opened, including the returns inside the
                // switch.
                rk.Close();
            }
        }

        /// <summary>
        /// CreateSubKey creates the key path when it doesn't exist; any exception, such as lacking
        /// write access to HKLM, yields false instead of propagating.
        /// </summary>
        public static bool WriteReg(string KeyName, object Value, string subKey)
        {
            try
            {
                using (RegistryKey rk = Registry.LocalMachine.CreateSubKey(@"Software\Eldeto\SCOM_Management_Plugin\" + subKey))
                {
                    rk.SetValue(KeyName, Value);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shared by writeLog and writeErrorLog; a C# lock is re-entrant, so the fallback call from
        /// writeLog's catch takes it again on the same thread without blocking.
        /// </summary>
        private static readonly object thisLock = new Object();
        public static  void writeLog(string module,  string result, LogLevel lv = LogLevel.Information,  bool append = true)
        {
            lock (thisLock)
            {
                try
                {
                    // DebugModule is matched case-insensitively as a substring: "all" anywhere in
                    // it enables every module, subject only to the level check.
                    if (DebugModule.ToLower().Contains("all"))
                    {
                        if (lv <= (LogLevel)DebugLevel)
                        {                            
                            using (StreamWriter sw = new StreamWriter(LogFile(module), append))
                            {
                                sw.Write(result + Environment.NewLine);
                                sw.Close();
                                sw.Dispose();
                            }
                        }
                    }
                    else if (DebugModule.ToLower().Contains(module.ToLower()) || lv <= LogLevel.Error)
                    {
                        if (lv <= (LogLevel)DebugLevel)
                        {
                            using (StreamWriter sw = new StreamWriter(LogFile(module), append))
                            {
                                sw.Write(result + Environment.NewLine);
                                sw.Close();
                                sw.Dispose();
                            }
                        }
                    }
                }
                catch
                {
                    // Any failure here, from reading settings to opening the file, is retried as a
                    // timestamped line in the dated error file at the same level.
                    writeErrorLog(module, result, lv, append);
                }
            }
        }

        /// <summary>
        /// Applies only the level threshold, not the module filter, and prefixes each line with the
        /// local short date and time; exceptions are swallowed so this method does not throw to its
        /// caller.
        /// </summary>
        public static  void writeErrorLog(string module, string error, LogLevel lv = LogLevel.Error, bool append = true)
        {
            lock (thisLock)
            {
                try
                {
                    if (lv <= (LogLevel)DebugLevel)
                    {
                        using (StreamWriter sw = new StreamWriter(ErrorLogFile(module), append))
                        {
                            sw.Write("[" + DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + @"] " + error + Environment.NewLine);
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


    /// <summary>
    /// Holds only a file path: each read or write calls the Win32 profile functions directly, so
    /// nothing stays open between calls and Dispose just records that it ran.
    /// </summary>
    public class SSCSIni : IDisposable
    {
        private bool bDisposed = false;

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString", CallingConvention = CallingConvention.StdCall)]
        static extern Int64 WritePrivateProfileString(string section,
            string key, string val, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString", CallingConvention = CallingConvention.StdCall)]
        static extern int GetPrivateProfileString(string section, string key,
            string def, StringBuilder retVal, int size, string filePath);

        public string FilePath
        {
            get
            {
                // A null path is reported as empty, so the getter returns a string rather than
                // null.
                if (_FilePath == null)
                {
                    return string.Empty;
                }
                return _FilePath;
            }
            set
            {
                if (_FilePath != value)
                {
                    _FilePath = value;
                }
            }
        }
        private string _FilePath = string.Empty;

        public SSCSIni(string path)
        {
            _FilePath = path;
        }

        ~SSCSIni()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool IsDisposing)
        {
            if (bDisposed == true)
            {
                return;
            }

            bDisposed = true;
        }


        /// <summary>
        /// Inserts a key value into INI file
        /// </summary>
        /// 
        /// <param name="IN_Section">The Section Name of INI File</param>
        /// <param name="IN_Key">The Key of the Section</param>
        /// <param name="IN_Value">Value of the Key</param>
        public void setKeyValue(string IN_Section, string IN_Key, string IN_Value)
        {
            WritePrivateProfileString(IN_Section, IN_Key, IN_Value, _FilePath);
        }


        /// <summary>
        /// Get a Value From INI File
        /// </summary>
        /// 
        /// <param name="IN_Section">The Section Name of INI File</param>
        /// <param name="IN_Key">The Key of the Section</param>
        /// <returns>String</returns>
        public string getKeyValue(string IN_Section, string IN_Key)
        {
            // The buffer holds 255 characters; a longer value comes back cut to 254 characters
            // plus the terminating null.
            StringBuilder OUT_Value = new StringBuilder(255);
            GetPrivateProfileString(IN_Section, IN_Key, "", OUT_Value, 255, _FilePath);
            return OUT_Value.ToString();
        }


        /// <summary>
        /// Get a Value From INI File
        /// </summary>
        /// 
        /// <param name="Section">The Section Name of INI File</param>
        /// <param name="Key">The Key of the Section</param>
        /// <param name="DefaultValue">Default Value of the Key</param>
        /// <returns>String</returns>
        public string getKeyValue(string Section, string Key, string DefaultValue)
        {
            StringBuilder OUT_Value = null;

            try
            {
                OUT_Value = new StringBuilder(255);
                GetPrivateProfileString(Section, Key, "", OUT_Value, 255, _FilePath);
                // An empty result, from a missing key or a key with no value, is replaced by
                // DefaultValue; an exception from the call gives an empty string, not the default.
                return OUT_Value.Length > 0 ? OUT_Value.ToString() : DefaultValue;
            }
            catch
            {
                return string.Empty;
            }
        }
    }
}
