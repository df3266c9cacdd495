/*
 * Converts objects to and from JSON text with DataContractJsonSerializer and swallows every
 * exception: on failure Serialize returns an empty string and Deserialize returns default(T).
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace com.eldeto.scom.SELLEZOSerialization
{
    class Serializer
    {
        public static string Serialize(object o)
        {
            string s = "";
            try
            {
                MemoryStream ms = new MemoryStream();
                // The runtime type of o drives the contract, so a null argument throws here and
                // yields an empty string.
                DataContractJsonSerializer st = new DataContractJsonSerializer(o.GetType());
                st.WriteObject(ms, o);
                ms.Position = 0;

                s = new StreamReader(ms).ReadToEnd();
                return s;
            }
            catch { return s; }
        }

        public static T Deserialize<T>(string s)
        {
            try
            {
                MemoryStream ms = new MemoryStream();
                StreamWriter sw = new StreamWriter(ms);
                sw.Write(s);
                // Flush pushes the buffered text into the stream before rewinding, and without it
                // the reader would see no bytes.
                sw.Flush();
                ms.Position = 0;

                DataContractJsonSerializer st = new DataContractJsonSerializer(typeof(T));
                return (T)st.ReadObject(ms);
            }
            catch { return default(T); }
        }
    }
}
