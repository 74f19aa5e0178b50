/*
 * One key-value change, readable as key and value or as JSON.
 */
namespace NorneRel.Data
{
	public interface IOperationRequest
	{
		string GetKey();
		string GetValue();
		JSONObject ToJSONObject();
	}
}
