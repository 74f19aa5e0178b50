// Stand-in for JSONObject (the Unity JSON object library): a JSON value held as a Newtonsoft.Json token.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class JSONObject
{
	private JToken token;

	public JSONObject(string json)
	{
		token = string.IsNullOrEmpty(json) ? JValue.CreateNull() : JToken.Parse(json);
	}

	private JSONObject(JToken token)
	{
		this.token = token;
	}

	public static JSONObject Create()
	{
		return new JSONObject(new JObject());
	}

	public static JSONObject nullJO
	{
		get { return new JSONObject(JValue.CreateNull()); }
	}

	/// <summary>
	/// The text of a string value; null for any other kind of value.
	/// </summary>
	public string str
	{
		get { return token.Type == JTokenType.String ? (string)token : null; }
	}

	public void AddField(string name, string value)
	{
		AddField(name, new JValue(value));
	}

	public void AddField(string name, int value)
	{
		AddField(name, new JValue(value));
	}

	public void AddField(string name, bool value)
	{
		AddField(name, new JValue(value));
	}

	public void AddField(string name, float value)
	{
		AddField(name, new JValue(value));
	}

	public void AddField(string name, JSONObject value)
	{
		AddField(name, value == null ? JValue.CreateNull() : value.token.DeepClone());
	}

	private void AddField(string name, JToken value)
	{
		// As in the library, adding a field to a null value makes it an object.
		if (token.Type != JTokenType.Object)
		{
			token = new JObject();
		}
		((JObject)token)[name] = value;
	}

	/// <summary>
	/// The named field of an object, or null when there is none.
	/// </summary>
	public JSONObject GetField(string name)
	{
		JObject json = token as JObject;
		JToken field = json == null ? null : json[name];
		return field == null ? null : new JSONObject(field);
	}

	public string print(bool pretty)
	{
		return token.ToString(pretty ? Formatting.Indented : Formatting.None);
	}

	public override string ToString()
	{
		return print(false);
	}

	// Two objects are equal when they hold the same JSON.
	public override bool Equals(object obj)
	{
		JSONObject other = obj as JSONObject;
		return other != null && JToken.DeepEquals(token, other.token);
	}

	public override int GetHashCode()
	{
		return print(false).GetHashCode();
	}
}
