using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Objects to and from XML text with System.Xml's serializer.
/// </summary>
public class XML
{
	public static string SerializeObject(object data)
	{
		XmlSerializer serializer = new XmlSerializer(data.GetType());
		using (StringWriter writer = new StringWriter())
		{
			serializer.Serialize(writer, data);
			return writer.ToString();
		}
	}

	/// <summary>
	/// default(T) when the text is empty or is not XML of T.
	/// </summary>
	public static T DeserializeObject<T>(string xml)
	{
		if (string.IsNullOrEmpty(xml))
		{
			return default(T);
		}

		XmlSerializer serializer = new XmlSerializer(typeof(T));
		try
		{
			using (StringReader reader = new StringReader(xml))
			{
				return (T)serializer.Deserialize(reader);
			}
		}
		catch (InvalidOperationException e)
		{
			Debug.LogWarning("[XML] Can't read " + typeof(T).Name + ": " + e.Message);
			return default(T);
		}
	}
}
