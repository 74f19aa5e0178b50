// Stand-in for JsonFx.Json.JsonReader: reads JSON in JsonFx's manner, handing the work on to Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonReader
	{
		private string input;
		private JsonReaderSettings settings;

		public JsonReader(string input) : this(input, new JsonReaderSettings())
		{
		}

		public JsonReader(string input, JsonReaderSettings settings)
		{
			this.input = input;
			this.settings = settings;
		}

		public static T Deserialize<T>(string value)
		{
			return new JsonReader(value).Deserialize<T>();
		}

		public static object Deserialize(string value)
		{
			return new JsonReader(value).Deserialize();
		}

		/// <summary>
		/// Objects come back as Dictionary&lt;string, object&gt;, arrays as arrays (typed when every item
		/// has one type), whole numbers as int (long when too big), other numbers as double.
		/// </summary>
		public object Deserialize()
		{
			return Deserialize((Type)null);
		}

		public T Deserialize<T>()
		{
			object value = Deserialize(typeof(T));
			return value == null ? default(T) : (T)value;
		}

		public object Deserialize(Type type)
		{
			if (string.IsNullOrEmpty(input) || input.Trim().Length == 0)
			{
				return null;
			}

			JsonSerializer serializer = new JsonSerializer();
			// A null in the text leaves a value-type member at its default, as JsonFx does.
			serializer.NullValueHandling = NullValueHandling.Ignore;
			serializer.DateParseHandling = DateParseHandling.None;
			serializer.Converters.Add(new PlainObjectReader(this));

			using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
			{
				reader.DateParseHandling = DateParseHandling.None;
				if (type == null || type == typeof(object))
				{
					return ToPlain(JToken.ReadFrom(reader), serializer);
				}
				return serializer.Deserialize(reader, type);
			}
		}

		private object ToPlain(JToken token, JsonSerializer serializer)
		{
			switch (token.Type)
			{
				case JTokenType.Object:
				{
					JObject json = (JObject)token;
					if (!string.IsNullOrEmpty(settings.TypeHintName))
					{
						JToken hint = json[settings.TypeHintName];
						Type hinted = (hint != null && hint.Type == JTokenType.String) ? Type.GetType((string)hint) : null;
						if (hinted != null)
						{
							return json.ToObject(hinted, serializer);
						}
					}
					Dictionary<string, object> result = new Dictionary<string, object>();
					foreach (JProperty property in json.Properties())
					{
						result[property.Name] = ToPlain(property.Value, serializer);
					}
					return result;
				}
				case JTokenType.Array:
				{
					JArray json = (JArray)token;
					object[] items = new object[json.Count];
					Type itemType = null;
					bool oneType = true;
					for (int i = 0; i < items.Length; i++)
					{
						items[i] = ToPlain(json[i], serializer);
						Type current = items[i] == null ? null : items[i].GetType();
						if (i == 0)
						{
							itemType = current;
						}
						else if (current != itemType)
						{
							oneType = false;
						}
					}
					if (!oneType || itemType == null)
					{
						return items;
					}
					Array typed = Array.CreateInstance(itemType, items.Length);
					Array.Copy(items, typed, items.Length);
					return typed;
				}
				case JTokenType.Integer:
				{
					object value = ((JValue)token).Value;
					if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
					{
						return (int)(long)value;
					}
					return value;
				}
				case JTokenType.Float:
					return Convert.ToDouble(((JValue)token).Value);
				case JTokenType.Null:
				case JTokenType.Undefined:
					return null;
				default:
					return ((JValue)token).Value;
			}
		}

		// Members typed object get the same plain values as an untyped read.
		private class PlainObjectReader : JsonConverter
		{
			private JsonReader owner;

			public PlainObjectReader(JsonReader owner)
			{
				this.owner = owner;
			}

			public override bool CanWrite { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(object);
			}

			public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				return owner.ToPlain(JToken.ReadFrom(reader), serializer);
			}

			public override void WriteJson(NJ.JsonWriter writer, object value, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
