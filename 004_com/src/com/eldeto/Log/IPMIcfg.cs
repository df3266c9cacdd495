/*
 * Looks up IPMI login details per device address in an encrypted, semicolon-separated config file.
 * The file is decrypted into memory and parsed once per instance, on the first read of Items. User
 * and Encrypted scan that list for a matching address and fall back to a fixed default account
 * when nothing matches.
 */
using com.eldeto.scom.SOLNETORClass;
using System;
using System.Collections.Generic;
using System.IO;
using com.Eldeto.Utilities;

namespace com.Eldeto.Log
{
    class IPMIcfg
    {
        /// <summary>
        /// Stays null until Items is first read; later reads reuse the parsed list, so this
        /// instance does not see changes made to the file after that.
        /// </summary>
        private List<IPMIItem> _items;
        public string User(string ip)
        {
            foreach (IPMIItem i in Items)
            {
                // Both sides are trimmed, so stray spaces around an address in the file or the
                // argument still match; the first matching entry wins.
                if (i.IP.Trim().Equals(ip.Trim()))
                {
                    return i._Username;
                }
            }
            return "ADMIN";
        }
        public string Encrypted(string ip)
        {
            foreach (IPMIItem i in Items)
            {
                if (i.IP.Trim().Equals(ip.Trim()))
                {
                    return i._Encrypted;
                }
            }
            // The default password is returned encrypted, in the same form as stored entries,
            // because callers decrypt whatever this returns.
            return AEScrypto.Encrypt("ADMIN");
        }
        public List<IPMIItem> Items
        {
            get
            {
                if (_items == null)
                {
                    _items = new List<IPMIItem>();
                    if (File.Exists(MyLog.IPMICfgFile))
                    {
                        MemoryStream ms;
                        AEScrypto.LoadFileAndDecrypt(MyLog.IPMICfgFile, out ms);
                        StreamReader reader = new StreamReader(ms);
                        try
                        {
                            _items.Clear();
                            while (reader.Peek() >= 0)
                            {
                                // Each line reads address;version;user;encrypted password, e.g.
                                // "A;v;u;e" gives Name and IP A, Version v, user u and encrypted
                                // e.
                                string[] l = reader.ReadLine().Split(';');
                                IPMIItem item = new IPMIItem();
                                item.Name = l[0];
                                item.IP = l[0];
                                item.Version = l[1];
                                item._Username = l[2];
                                item._Encrypted = l[3];
                                _items.Add(item);
                            }
                        }
                        finally
                        {
                            reader.Close();
                        }
                    }
                }
                return _items;
            }
        }
    }
}
