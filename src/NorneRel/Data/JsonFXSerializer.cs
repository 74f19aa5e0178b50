/*
 * Wraps JsonFx reading and writing with one shared pair of settings, so every call uses the same
 * "__type" type-hint property and compact output.
 */
using System;
using System.Text;
using JsonFx.Json;

namespace NorneRel.Data
{
	public class JsonFXSerializer : IDataSerializer
	{
		/// Not sure why public JsonWriterSettings writerSettings
		/// has this weird invokable instead of assigning directly to it
		internal class JsonSettings {
			// Think like a static class
			// This shit is not intended to be called
			public JsonSettings () {}
			/// <summary>
			/// Static readonly, so every writer built here shares this instance; the reader
			/// settings use the same hint name so hints written here can be read back.
			/// </summary>
			public static readonly JsonWriterSettings writerSettings = new JsonWriterSettings() {
				TypeHintName = "__type",
				PrettyPrint = false,
				DateTimeSerializer = DateTimeWriter
			};
			public static readonly JsonReaderSettings readerSettings = new JsonReaderSettings () {
				TypeHintName = "__type"
			};
			
            /// <summary>
            /// DateTime values are written as their default ToString text, which depends on the
            /// current culture's format.
            /// </summary>
            static void DateTimeWriter(JsonWriter writer, DateTime data) {
				writer.Write (data.ToString ());
			}
		}
		
		public JsonFXSerializer () {
			
		}
		
		/// <summary>
		/// Each call builds a new writer over a fresh StringBuilder, so calls share no buffer.
		/// </summary>
		public string Serialize (object data) {
			StringBuilder sb = new StringBuilder ();
			JsonWriterSettings settings = JsonSettings.writerSettings;
			JsonWriter writer = new JsonWriter (sb, settings);
			writer.Write (data);
			return sb.ToString ();
		}

		public object Deserialize (string dataString) {
			JsonReaderSettings settings = JsonSettings.readerSettings;
			JsonReader reader = new JsonReader (dataString, settings);
			return reader.Deserialize ();
		}

		public object Deserialize (string dataString, Type type) {
			JsonReaderSettings settings = JsonSettings.readerSettings;
			JsonReader reader = new JsonReader (dataString, settings);
			return reader.Deserialize (type);
		}
		
		public T Deserialize<T> (string dataString) {
			JsonReaderSettings settings = JsonSettings.readerSettings;
			JsonReader reader = new JsonReader (dataString, settings);
			return reader.Deserialize<T> ();
		}
	}
}
