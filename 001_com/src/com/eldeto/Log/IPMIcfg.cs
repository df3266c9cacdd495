/*
 * Holds per-address login entries read from a decrypted, semicolon-separated configuration file
 * and answers lookups by address. Items loads the file once per instance, on first access. User
 * and Encrypted scan that list and compare trimmed addresses. When nothing matches, both fall back
 * to the literal "ADMIN", and Encrypted returns it in encrypted form.
 */
using System.Collections.Generic;
using System.IO;
using com.eldeto.scom.SOLNETORClass;
using com.Eldeto.Utilities;
namespace com.Eldeto.Log
{
    class IPMIcfg
    {
        /// <summary>
        /// The first entry whose trimmed address equals the trimmed argument wins; an empty list or
        /// no match gives "ADMIN".
        /// </summary>
        public string User(string ip)
        {
            foreach (IPMIItem item in Items)
            {
                if (item.IP.Trim().Equals(ip.Trim()))
                {
                    return item._Username;
                }
            }
            return "ADMIN";
        }

        public string Encrypted(string ip)
        {
            foreach (IPMIItem item in Items)
            {
                if (item.IP.Trim().Equals(ip.Trim()))
                {
                    return item._Encrypted;
                }
            }
            // The default is encrypted here, so callers decrypt it the same way as a stored value.
            return AEScrypto.Encrypt("ADMIN");
        }

        private List<IPMIItem> _items = null;
        public List<IPMIItem> Items
        {
            get
            {
                // Loading runs only once per instance; a missing file leaves an empty list that is
                // kept, so the file is not checked again.
                if (_items == null)
                {
                    _items = new List<IPMIItem>();
                    if (File.Exists(MyLog.IPMICfgFile))
                    {
                        MemoryStream cfg;
                        AEScrypto.LoadFileAndDecrypt(MyLog.IPMICfgFile, out cfg);
                        StreamReader reader = new StreamReader(cfg);
                        try
                        {
                            //读取buffer数据  
                            _items.Clear();
                            while (reader.Peek() >= 0)
                            {
                                // Each line needs at least four ';'-separated fields: address,
                                // version, user name and encrypted value.
                                string[] fields = reader.ReadLine().Split(';');
                                IPMIItem item = new IPMIItem();
                                item.Name = fields[0];
                                item.IP = fields[0];
                                item.Version = fields[1];
                                item._Username = fields[2];
                                item._Encrypted = fields[3];

                                _items.Add(item);
                            }
                        }
                        finally
                        {
                            // Closing the reader also closes the decrypted stream beneath it.
                            reader.Close();
                        }
                    };
                }
                return _items;
            }
        }
    }
}
