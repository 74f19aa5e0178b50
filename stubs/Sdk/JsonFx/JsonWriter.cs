// Stand-in for JsonFx.Json.JsonWriter: writes JSON in JsonFx's manner, handing the work on to Newtonsoft.Json.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
	public class JsonWriter
	{
		private JsonTextWriter output;
		private JsonSerializer serializer;

		public JsonWriter(StringBuilder output, JsonWriterSettings settings)
		{
			this.output = new JsonTextWriter(new StringWriter(output, CultureInfo.InvariantCulture));
			this.output.Formatting = settings.PrettyPrint ? Formatting.Indented : Formatting.None;

			serializer = new JsonSerializer();
			// JsonFx writes enums by name.
			serializer.Converters.Add(new StringEnumConverter());
			if (settings.DateTimeSerializer != null)
			{
				serializer.Converters.Add(new DateTimeHandOff(this, settings.DateTimeSerializer));
			}
			serializer.Converters.Add(new ObjectMembersWriter(settings.TypeHintName, serializer.ContractResolver));
		}

		public static string Serialize(object value)
		{
			StringBuilder output = new StringBuilder();
			JsonWriter writer = new JsonWriter(output, new JsonWriterSettings());
			writer.Write(value);
			return output.ToString();
		}

		/// <summary>
		/// Writes a value at the writer's place; a custom DateTime serializer calls this from inside a write.
		/// </summary>
		public void Write(object value)
		{
			serializer.Serialize(output, value);
			output.Flush();
		}

		private class DateTimeHandOff : JsonConverter
		{
			private JsonWriter owner;
			private Action<JsonWriter, DateTime> write;

			public DateTimeHandOff(JsonWriter owner, Action<JsonWriter, DateTime> write)
			{
				this.owner = owner;
				this.write = write;
			}

			public override bool CanRead { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return objectType == typeof(DateTime);
			}

			public override void WriteJson(NJ.JsonWriter writer, object value, JsonSerializer serializer)
			{
				write(owner, (DateTime)value);
			}

			public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// Writes a class or struct as JsonFx does: the type hint if one is set, then only the members
		/// that can be both read and written back (so Vector3.normalized and the like are left out).
		/// </summary>
		private class ObjectMembersWriter : JsonConverter
		{
			private string typeHintName;
			private IContractResolver resolver;

			public ObjectMembersWriter(string typeHintName, IContractResolver resolver)
			{
				this.typeHintName = typeHintName;
				this.resolver = resolver;
			}

			public override bool CanRead { get { return false; } }

			public override bool CanConvert(Type objectType)
			{
				return resolver.ResolveContract(objectType) is JsonObjectContract;
			}

			public override void WriteJson(NJ.JsonWriter writer, object value, JsonSerializer serializer)
			{
				Type type = value.GetType();
				JsonObjectContract contract = (JsonObjectContract)resolver.ResolveContract(type);
				writer.WriteStartObject();
				if (!string.IsNullOrEmpty(typeHintName))
				{
					writer.WritePropertyName(typeHintName);
					writer.WriteValue(type.FullName + ", " + type.Assembly.GetName().Name);
				}
				foreach (JsonProperty property in contract.Properties)
				{
					if (property.Ignored || !property.Readable || !property.Writable)
					{
						continue;
					}
					writer.WritePropertyName(property.PropertyName);
					serializer.Serialize(writer, property.ValueProvider.GetValue(value));
				}
				writer.WriteEndObject();
			}

			public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
			{
				throw new NotSupportedException();
			}
		}
	}
}
