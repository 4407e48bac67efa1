/*
 * Converts an object graph to bytes and back: the binary pair uses BinaryFormatter, and the XML
 * pair uses an XmlSerializer built for T. Each call works on its own MemoryStream, so nothing is
 * shared between calls. Data written by Serialize only reads back through Deserialize, and XML
 * data only through DeserializeXML. Deserialize casts the result to T, so a stored root object of
 * another type throws InvalidCastException.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;

namespace DataManagement
{
    /// <summary>
    /// Turns objects into bytes and back, in binary or XML form.
    /// </summary>
    public static class Serializer
    {
        public static byte[] Serialize(object toSerialize)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, toSerialize);
                return stream.ToArray();
            }
        }

        public static T Deserialize<T>(byte[] serializedData)
        {
            using (MemoryStream stream = new MemoryStream(serializedData))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }

        public static byte[] SerializeXML<T>(T toSerialize)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new XmlSerializer(typeof(T)).Serialize(stream, toSerialize);
                return stream.ToArray();
            }
        }

        public static T DeserializeXML<T>(byte[] serializedData)
        {
            using (MemoryStream stream = new MemoryStream(serializedData))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
