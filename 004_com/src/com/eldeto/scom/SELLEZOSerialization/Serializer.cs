/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, using in-memory streams.
 * Serialize writes the object into a stream, rewinds it and reads it back as a string; any
 * failure, including a null argument, returns an empty string. Deserialize writes the string into
 * a stream, rewinds it and reads a T from it; any failure returns default(T).
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace com.eldeto.scom.SELLEZOSerialization
{
    class Serializer
    {
        public static string Serialize(object o)
        {
            string json = "";

            try
            {
                MemoryStream mems = new MemoryStream();
                DataContractJsonSerializer ds = new DataContractJsonSerializer(o.GetType());
                ds.WriteObject(mems, o);
                mems.Position = 0;

                json = new StreamReader(mems).ReadToEnd();
                return json;
            }
            catch
            {
                return json;
            }
        }
        public static T Deserialize<T>(string s)
        {
            try
            {
                MemoryStream msDe = new MemoryStream();
                StreamWriter swDe = new StreamWriter(msDe);
                swDe.Write(s);
                swDe.Flush();
                // Rewinding is needed because the serializer reads from the current position,
                // which is at the end after writing.
                msDe.Position = 0;

                DataContractJsonSerializer dsDe = new DataContractJsonSerializer(typeof(T));
                return (T)dsDe.ReadObject(msDe);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
