/*
 * Converts objects to and from JSON text with DataContractJsonSerializer. Every exception is
 * swallowed, and the caller gets an empty string or default(T) instead.
 */
using System.IO;
using System.Runtime.Serialization.Json;
using Microsoft.EnterpriseManagement.Common;
using Microsoft.EnterpriseManagement.Monitoring;

namespace com.eldeto.scom.SELLEZOSerialization
{
    class Serializer
    {
        public static string Serialize(object o)
        {
            string sv = "";
            try
            {
                MemoryStream mem = new MemoryStream();
                // Uses the runtime type rather than object, so a derived instance keeps its own
                // members. A null o throws here, and the caller gets the empty string.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(o.GetType());
                serializer.WriteObject(mem, o);
                mem.Position = 0;
                var sr = new StreamReader(mem);
                sv = sr.ReadToEnd();
                return sv;
            }
            catch
            {
                return sv;
            }
        }
        public static T Deserialize<T>(string s)
        {
            try
            {
                MemoryStream mem = new MemoryStream();
                StreamWriter sw = new StreamWriter(mem);
                sw.Write(s);
                // Flush pushes the buffered text into mem before it is rewound. Without it,
                // ReadObject could find an empty or partial stream.
                sw.Flush();
                mem.Position = 0;
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(mem);
            }
            catch
            {
                // For a class T this is null, so a caller must check the result before using it.
                return default(T);
            }
        }
    }
}
