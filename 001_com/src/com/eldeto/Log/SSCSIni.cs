using System;
using System.CodeDom.Compiler;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;

namespace com.Eldeto.Log
{
    /// <summary>
    /// SSCSIni class implementation.
    /// </summary>
    public class SSCSIni : IDisposable
    {
        #region DLL Function Declare
        /// <summary>
        /// Declare WritePrivateProfileString function.
        /// </summary>
        [DllImport("kernel32")]
        #region Function Define
        private static extern long WritePrivateProfileString(
            string section,
            string key,
            string val,
            string filePath
        );
        #endregion

        /// <summary>
        /// Declare GetPrivateProfileString function.
        /// </summary>
        [DllImport("kernel32")]
        #region Function Define
        private static extern int GetPrivateProfileString(
            string section,
            string key,
            string def,
            StringBuilder retVal,
            int size,
            string filePath
        );
        #endregion
        #endregion

        #region Property
        /// <summary>
        /// Only a path is held and no file stays open, which is why Dispose has nothing to release
        /// beyond setting bDisposed.
        /// </summary>
        private string _FilePath = String.Empty;
        /// <summary>
        /// File path.
        /// </summary>
        /// <remarks>
        ///	Includes an absolute path, path relative to the current
        /// directory, name of a file in the Windows directory. 
        /// </remarks>
        public string FilePath
        {
            get
            {
                // _FilePath can only become null through the setter; readers then get "" instead.
                if (_FilePath == null)
                {
                    return String.Empty;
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
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="path">The file path.</param>
        public SSCSIni(string path)
        {
            _FilePath = path;
        }
        #endregion

        #region Functions
        /// <summary>
        /// Destructor
        /// </summary>
        ~SSCSIni()
        {
            // Nothing unmanaged is held, so the finalizer only marks the object disposed.
            Dispose(false);
        }

        /// <summary>
        /// Release all resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Release all resources.
        /// </summary>
        /// <param name="IsDisposing">
        /// True:releasing managed resources and release free resources.
        /// False:releasing free resources.
        /// </param>
        protected virtual void Dispose(bool IsDisposing)
        {
            //Check
            if (bDisposed)
            {
                return;
            }
            bDisposed = true;
        }

        /// <summary>
        /// Set .ini setting.
        /// </summary>
        /// <param name="IN_Section">The section.</param>
        /// <param name="IN_Key">The key.</param>
        /// <param name="IN_Value">The value.</param>
        public void setKeyValue(string IN_Section, string IN_Key, string IN_Value) 
        {
            // Each call writes straight to the file through the Win32 profile API, creating the
            // file, section or key as needed. A null value removes the key.
            WritePrivateProfileString(IN_Section, IN_Key, IN_Value, _FilePath);
        } 

        /// <summary>
        /// Get .ini setting.
        /// </summary>
        /// <param name="IN_Section">The section.</param>
        /// <param name="IN_Key">The Key.</param>
        /// <returns></returns>
        public string getKeyValue(string IN_Section, string IN_Key)
        {
            // The buffer holds 255 characters including the terminator, so longer values come back
            // cut short. A missing key or file gives "".
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(IN_Section, IN_Key, "", temp, 255, _FilePath);
            return temp.ToString();
        }

        /// <summary>
        /// Get .ini setting.
        /// </summary>
        /// <param name="Section">The section.</param>
        /// <param name="Key">The key.</param>
        /// <param name="DefaultValue">The default value.</param>
        /// <returns></returns>
        public string getKeyValue(string Section, string Key, string DefaultValue)
        {
            try
            {
                StringBuilder Temp = new StringBuilder(255);
                GetPrivateProfileString(Section, Key, "", Temp, 255, _FilePath);
                // "" is passed as the native default, so an empty value and a missing key both
                // return DefaultValue.
                return Temp.Length > 0 ? Temp.ToString() : DefaultValue;
            }
            catch
            {
                // On an exception the result is "", not DefaultValue.
                return String.Empty;
            }
        } 
        #endregion

        #region Private Member
        /// <summary>
        /// Set on the first Dispose so later calls return at once.
        /// </summary>
        bool bDisposed;
        #endregion
    }
}
