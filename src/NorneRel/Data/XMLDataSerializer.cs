/*
 * Converts objects to and from XML text with XmlSerializer, passing both directions through
 * in-memory UTF-8 buffers. The typed and Type-based Deserialize overloads catch every exception
 * and return default(T) or null, so callers see a failed parse as an empty result. The overload
 * without a type always returns null.
 */
using System;
using System.Xml.Serialization;
using System.IO;
using System.Text;

namespace NorneRel.Data
{
    public class XMLDataSerializer : IDataSerializer
    {
        public string Serialize(object data)
        {
            string result = null;
    
            XmlSerializer xmlserializer = new XmlSerializer(data.GetType());

			MemoryStream bufferStream = new MemoryStream();
			StreamWriter streamWriter = new StreamWriter(bufferStream, Encoding.UTF8);
			xmlserializer.Serialize(streamWriter, data);
			
			// The buffer bytes are decoded back into a string with UTF-8, the same encoding the
			// writer used.
			result = UTF8ByteArrayToString(bufferStream.ToArray());
            return result;
        }
        
        public object Deserialize(string dataString)
        {
            return null;
        }

        public object Deserialize(string dataString, Type type)
        {
            XmlSerializer serializer = new XmlSerializer(type);

            MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(dataString));
            try
            {
                return serializer.Deserialize(ms);
            }
            catch
            {
                // Any exception, such as malformed XML or a root element that does not match the
                // type, gives null.
                return null;
            }
        }

        public T Deserialize<T>(string dataString)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(T));

			MemoryStream ms = new MemoryStream(StringToUTF8ByteArray(dataString));
			try
			{
				return (T)serializer.Deserialize(ms);
			}
			catch
			{
			    return default(T);
			}
		}
        
		static string UTF8ByteArrayToString(byte[] characters) 
		{
			UTF8Encoding encoding = new UTF8Encoding();
			string constructedString = encoding.GetString(characters, 0, characters.Length);
			return constructedString;
		}
		
		static byte[] StringToUTF8ByteArray(string xmlString)
		{
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] byteArray = encoding.GetBytes(xmlString);
			return byteArray;
		}
    }
}
