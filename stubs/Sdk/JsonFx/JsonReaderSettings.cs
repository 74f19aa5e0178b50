// Stand-in for JsonFx.Json.JsonReaderSettings: the reader options the framework sets.
namespace JsonFx.Json
{
	public class JsonReaderSettings
	{
		/// <summary>
		/// When set, an object read without a target type that holds this member becomes the type it names.
		/// </summary>
		public string TypeHintName { get; set; }
	}
}
