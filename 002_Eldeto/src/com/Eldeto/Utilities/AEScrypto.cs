/*
 * Encrypts and decrypts with AES-256 in CBC mode for two uses: whole files and Base64 strings.
 * Both uses hash a built-in secret with SHA-256 and pass the result to the private
 * AES_Encrypt/AES_Decrypt pair. That pair stretches it with PBKDF2 (fixed salt, 1000 iterations)
 * into key and IV, so each encrypt method only round-trips with its matching load or decrypt
 * method. The file methods store raw ciphertext of UTF-8 text and treat a missing or empty file as
 * empty content. The string methods add six random bytes before encrypting, strip them after
 * decrypting, and read their key through zeroed unmanaged memory.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;

namespace com.Eldeto.Utilities
{
    class AEScrypto
    {
        /// <summary>
        /// RijndaelManaged pads with PKCS7 by default, so output is the input rounded up to the
        /// next multiple of 16, always adding at least one byte: 8 bytes become 16, and 16 become
        /// 32.
        /// </summary>
        private static byte[] AES_Encrypt(byte[] bytesToBeEncrypted, byte[] passwordBytes)
        {
            byte[] encryptedBytes = null;
            byte[] saltBytes = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;

                    // One derive-bytes stream yields both values: the first 32 bytes become the
                    // key and the next 16 the IV, so AES_Decrypt must repeat the same calls in the
                    // same order.
                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    AES.Key = key.GetBytes(AES.KeySize / 8);
                    AES.IV = key.GetBytes(AES.BlockSize / 8);

                    AES.Mode = CipherMode.CBC;

                    using (var cs = new CryptoStream(ms, AES.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeEncrypted, 0, bytesToBeEncrypted.Length);
                        // Closing flushes the final padded block into ms; reading ms earlier would
                        // miss it. ToArray still works once the MemoryStream is closed.
                        cs.Close();
                    }

                    encryptedBytes = ms.ToArray();
                }
            }

            return encryptedBytes;
        }

        /// <summary>
        /// Mirrors AES_Encrypt with the same key and IV derivation; padding is checked and removed
        /// on Close, so input made with other password bytes normally fails there.
        /// </summary>
        private static byte[] AES_Decrypt(byte[] bytesToBeDecrypted, byte[] passwordBytes)
        {
            byte[] decryptedBytes = null;
            byte[] saltBytes = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");


            using (MemoryStream ms = new MemoryStream())
            {
                using (RijndaelManaged AES = new RijndaelManaged())
                {
                    AES.KeySize = 256;
                    AES.BlockSize = 128;

                    var key = new Rfc2898DeriveBytes(passwordBytes, saltBytes, 1000);
                    AES.Key = key.GetBytes(AES.KeySize / 8);
                    AES.IV = key.GetBytes(AES.BlockSize / 8);

                    AES.Mode = CipherMode.CBC;

                    using (var cs = new CryptoStream(ms, AES.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(bytesToBeDecrypted, 0, bytesToBeDecrypted.Length);
                        cs.Close();
                    }
                    decryptedBytes = ms.ToArray();
                }
            }

            return decryptedBytes;
        }

        /// <summary>
        /// Overwrites file with the ciphertext of content as UTF-8. Unlike Encrypt, no random
        /// prefix is added, so LoadFileAndDecrypt reads the plaintext back directly.
        /// </summary>
        public static void EncryptThenSaveToFile(string file, string content)
        {
            string pw = "PASSWORD_PLACEHOLDER";
            byte[] bytesToBeEncrypted = Encoding.UTF8.GetBytes(content);
            byte[] passwordBytes = Encoding.UTF8.GetBytes(pw);
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            byte[] bytesEncrypted = AES_Encrypt(bytesToBeEncrypted, passwordBytes);

            File.WriteAllBytes(file, bytesEncrypted);
        }

        public static void LoadFileAndDecrypt(string file, out string content)
        {
            string pw = "PASSWORD_PLACEHOLDER";
            // A missing or zero-length file yields empty content without running the cipher, so
            // reading before any save gives an empty string.
            if (!File.Exists(file))
            {
                content = "";
                return;
            }
            byte[] bytesToBeDecrypted = File.ReadAllBytes(file);
            if (bytesToBeDecrypted.Length == 0)
            {
                content = "";
                return;
            }
            byte[] passwordBytes = Encoding.UTF8.GetBytes(pw);
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            byte[] bytesDecrypted = AES_Decrypt(bytesToBeDecrypted, passwordBytes);

            // Decodes as UTF-8, the encoding EncryptThenSaveToFile wrote.
            content = Encoding.UTF8.GetString(bytesDecrypted);

        }

        /// <summary>
        /// Same steps as the string overload, but returns the plaintext bytes as a stream at
        /// position zero. The stream wraps the array, so it cannot grow.
        /// </summary>
        public static void LoadFileAndDecrypt(string file, out MemoryStream content)
        {
            string pw = "PASSWORD_PLACEHOLDER";
            if (!File.Exists(file))
            {
                content = new MemoryStream(Encoding.UTF8.GetBytes(""));
                return;
            }
            byte[] bytesToBeDecrypted = File.ReadAllBytes(file);
            if (bytesToBeDecrypted.Length == 0)
            {
                content = new MemoryStream(Encoding.UTF8.GetBytes(""));
                return;
            }
            byte[] passwordBytes = Encoding.UTF8.GetBytes(pw);
            passwordBytes = SHA256.Create().ComputeHash(passwordBytes);

            byte[] bytesDecrypted = AES_Decrypt(bytesToBeDecrypted, passwordBytes);

            content = new MemoryStream(bytesDecrypted);
        }

        /// <summary>
        /// Encrypt uses these as a prefix and Decrypt drops exactly 6 bytes, so changing the length
        /// here requires changing off there.
        /// </summary>
        public static byte[] GetRandomBytes()
        {
            byte[] data = new byte[6];

            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(data);

            return data;
        }

        /// <summary>
        /// Example: "hi" gives 6 + 2 = 8 bytes, padded to 16, which is 24 Base64 characters. The
        /// random prefix normally makes each call's output differ for the same text.
        /// </summary>
        public static string Encrypt(string text)
        {
            // Not Stack or PageableMemory
            // This is pinned memory that is not movable by the .Net garbage collector
            SecureString sec_str = new SecureString();
            foreach (char c in "KEY_PLACEHOLDER")
            {
                sec_str.AppendChar(c);
            }
            byte[] data = Encoding.UTF8.GetBytes(text);
            byte[] key = null;

            // Copies the characters into unmanaged memory as a zero-terminated ANSI string for the
            // pointer code below.
            IntPtr sec_str_bstr = Marshal.SecureStringToGlobalAllocAnsi(sec_str);
            try
            {
                // Requires unsafe code to be enabled. The loop stops one past the terminator,
                // hence the -1: for a key "abc", tmp_ptr ends at offset 4 and key_size is 3.
                unsafe
                {
                    byte* key_ptr = (byte*)sec_str_bstr.ToPointer();
                    byte* tmp_ptr = key_ptr;
                    while (*(tmp_ptr++) != 0);
                    int key_size = (int)(tmp_ptr - key_ptr - 1);
                    key = new byte[key_size];
                    for (int i = 0; i < key_size; i++)
                    {
                        key[i] = key_ptr[i];
                    }
                }
            } finally
            {
                // Zeroes and frees the unmanaged copy even if the copy loop throws.
                Marshal.ZeroFreeGlobalAllocAnsi(sec_str_bstr);
            }
            // Gives 32 bytes whatever the key length; AES_Encrypt then stretches them again with
            // PBKDF2.
            key = SHA256.Create().ComputeHash(key);
            var random = GetRandomBytes();
            // Layout is six random bytes followed by the text bytes; Decrypt relies on the prefix
            // coming first.
            byte[] randomEncryptData = new byte[random.Length + data.Length];
            for (int i = 0; i < random.Length; i++)
            {
                randomEncryptData[i] = random[i];
            }
            for (int i = 0; i < data.Length; i++)
            {
                randomEncryptData[i + random.Length] = data[i];
            }
            return Convert.ToBase64String(AES_Encrypt(randomEncryptData, key));
        }
        /// <summary>
        /// Reverses Encrypt: Base64 decode, the same key extraction and hashing, AES decryption,
        /// then dropping the prefix. Invalid Base64 throws FormatException before any key handling.
        /// </summary>
        public static string Decrypt(string encryptedText)
        {
            SecureString sec_str = new SecureString();
            foreach (char c in "KEY_PLACEHOLDER")
            {
                sec_str.AppendChar(c);
            }

            byte[] data = Convert.FromBase64String(encryptedText);
            byte[] key = null;

            IntPtr sec_str_bstr = Marshal.SecureStringToGlobalAllocAnsi(sec_str);
            try
            {
                unsafe
                {
                    byte* key_ptr = (byte*)sec_str_bstr.ToPointer();
                    byte* tmp_ptr = key_ptr;
                    
                    while (*(tmp_ptr++) != 0);

                    int key_size = (int)(tmp_ptr - key_ptr - 1);
                    key = new byte[key_size];
                    for (int i = 0; i < key_size; i++)
                    {
                        key[i] = key_ptr[i];
                    }
                }
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocAnsi(sec_str_bstr);
            }
            key = SHA256.Create().ComputeHash(key);
            var bytes = AES_Decrypt(data, key);

            // Must equal the length from GetRandomBytes. Plaintext shorter than 6 bytes gives a
            // negative array size and throws; Encrypt output always has at least 6.
            int off = 6;
            byte[] decrypted = new byte[bytes.Length - off];
            for (int i = off; i < bytes.Length; i++)
            {
                decrypted[i - off] = bytes[i];
            }

            return Encoding.UTF8.GetString(decrypted);
        }
    }
}
