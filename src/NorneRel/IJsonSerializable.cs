/*
 * A type that writes itself out as a JSON string.
 */
namespace NorneRel
{
	public interface IJsonSerializable
	{
		string ToJson();
	}
}
