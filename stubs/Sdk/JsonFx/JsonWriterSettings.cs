// Stand-in for JsonFx.Json.JsonWriterSettings: the writer options the framework sets.
using System;

namespace JsonFx.Json
{
	public class JsonWriterSettings
	{
		/// <summary>
		/// When set, each object of a class or struct is written with this member holding its type name.
		/// </summary>
		public string TypeHintName { get; set; }

		public bool PrettyPrint { get; set; }

		public Action<JsonWriter, DateTime> DateTimeSerializer;
	}
}
