/*
 * Converts objects to and from JSON text with DataContractJsonSerializer, passing the data through
 * an in-memory stream. Serialize returns an empty string on any exception, including a null
 * argument. Deserialize returns default(T) on any exception.
 */
using System.IO;
using System.Runtime.Serialization.Json;

namespace com.eldeto.scom.SELLEZOSerialization
{
    class Serializer
    {
        public static string Serialize(object o)
        {
            string str = "";
            
            try
            {
                MemoryStream mStream = new MemoryStream();
                // The serializer is built from the object's runtime type, so a null o throws here
                // and the caller gets an empty string.
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(o.GetType());
                serializer.WriteObject(mStream, o);
                // Writing leaves the position at the end, so without this rewind ReadToEnd would
                // return nothing.
                mStream.Position = 0;
                str = new StreamReader(mStream).ReadToEnd();
                return str;
            }
            catch 
            {
                return str;
            }
        }
        public static T Deserialize<T>(string s)
        {
            try
            {
                MemoryStream mStream = new MemoryStream();
                StreamWriter writer = new StreamWriter(mStream);
                writer.Write(s);
                // Flush moves the writer's buffered text into the stream; otherwise the rewound
                // stream could still be empty when read.
                writer.Flush();
                mStream.Position = 0;

                DataContractJsonSerializer ds = new DataContractJsonSerializer(typeof(T));

                return (T)ds.ReadObject(mStream);


            }
            catch
            {
                return default(T);
            }
        }
    }
}
