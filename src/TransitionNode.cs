using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public enum TRANS_TYPE
{
	POSITION,
	GLOBAL_POSITION,
	SCALE,
	NUMBER,
	NUMBER_TEXTCTRL
}

/// <summary>
/// One timed change run by a Transition: from the value its object has when the node starts to
/// target, over duration seconds from startTime, each axis through its own easing. A number node
/// counts the text of the object's tk2dTextMesh or TextCtrl (target.x), formatted by textFormat.
/// </summary>
public class TransitionNode
{
	public string tag;
	public TRANS_TYPE type = TRANS_TYPE.POSITION;
	public Vector3 target;
	public float startTime;
	public float duration;
	public string textFormat = "0";
	public MathUtils.EaseEquation EaseSRTX = MathUtils.Linear;
	public MathUtils.EaseEquation EaseSRTY = MathUtils.Linear;
	public MathUtils.EaseEquation EaseSRTZ = MathUtils.Linear;
	public bool finished;
	public bool active;
	public bool debug;

	private Transform subject;
	private Vector3 from;
	private bool started;

	public void Init(GameObject go, Transform owner, List<TransitionNode> nodes, string xmlFile)
	{
		subject = owner != null ? owner : go.transform;
		Begin();
	}

	public void Reset(GameObject go, float timer)
	{
		if (subject == null)
		{
			subject = go.transform;
		}
		startTime = timer;
		Begin();
	}

	// A stopped node waits (startTime < 0) until it is reset.
	public void Stop()
	{
		active = false;
		startTime = -1f;
	}

	/// <summary>
	/// Applies the node at the transition's time; false would have the transition drop it, and a
	/// finished node is kept so that its end can be asked after.
	/// </summary>
	public bool Update(GameObject go, float timer)
	{
		if (subject == null)
		{
			subject = go.transform;
		}
		if (!started)
		{
			Begin();
		}
		if (finished)
		{
			return true;
		}
		float t = duration > 0f ? (timer - startTime) / duration : 1f;
		if (t >= 1f)
		{
			t = 1f;
		}
		Vector3 value = new Vector3(EaseSRTX(from.x, target.x, t), EaseSRTY(from.y, target.y, t), EaseSRTZ(from.z, target.z, t));
		if (t >= 1f)
		{
			// The end is exact, whatever the easing gives at 1.
			value = target;
			finished = true;
			active = false;
		}
		Apply(value);
		return true;
	}

	private void Begin()
	{
		started = true;
		finished = false;
		active = true;
		from = Current();
	}

	private Vector3 Current()
	{
		switch (type)
		{
			case TRANS_TYPE.GLOBAL_POSITION:
				return subject.position;
			case TRANS_TYPE.SCALE:
				return subject.localScale;
			case TRANS_TYPE.NUMBER:
			case TRANS_TYPE.NUMBER_TEXTCTRL:
				return new Vector3(ParseNumber(ReadText()), 0f, 0f);
			default:
				return subject.localPosition;
		}
	}

	private void Apply(Vector3 value)
	{
		switch (type)
		{
			case TRANS_TYPE.GLOBAL_POSITION:
				subject.position = value;
				break;
			case TRANS_TYPE.SCALE:
				subject.localScale = value;
				break;
			case TRANS_TYPE.NUMBER:
				tk2dTextMesh mesh = subject.GetComponent<tk2dTextMesh>();
				if (mesh != null)
				{
					mesh.text = Mathf.RoundToInt(value.x).ToString(textFormat);
					mesh.Commit();
				}
				break;
			case TRANS_TYPE.NUMBER_TEXTCTRL:
				TextCtrl ctrl = subject.GetComponent<TextCtrl>();
				if (ctrl != null)
				{
					ctrl.Text = Mathf.RoundToInt(value.x).ToString(textFormat);
				}
				break;
			default:
				subject.localPosition = value;
				break;
		}
	}

	private string ReadText()
	{
		if (type == TRANS_TYPE.NUMBER)
		{
			tk2dTextMesh mesh = subject.GetComponent<tk2dTextMesh>();
			return mesh != null ? mesh.text : null;
		}
		TextCtrl ctrl = subject.GetComponent<TextCtrl>();
		return ctrl != null ? ctrl.Text : null;
	}

	// The shown number, thousands separators and all; 0 when the text is no number.
	private static float ParseNumber(string text)
	{
		float value;
		if (text != null && float.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0f;
	}

	public void Clone(TransitionNode other)
	{
		type = other.type;
		target = other.target;
		startTime = other.startTime;
		duration = other.duration;
		textFormat = other.textFormat;
		EaseSRTX = other.EaseSRTX;
		EaseSRTY = other.EaseSRTY;
		EaseSRTZ = other.EaseSRTZ;
	}

	/// <summary>
	/// One setting from a transition file: &lt;type&gt;, &lt;start&gt;, &lt;duration&gt;,
	/// &lt;target&gt;x,y,z&lt;/target&gt; or &lt;format&gt;.
	/// </summary>
	public void ParseXmlNode(XmlNode node, string xmlFile)
	{
		string text = node.InnerText.Trim();
		switch (node.Name)
		{
			case "type":
				type = (TRANS_TYPE)System.Enum.Parse(typeof(TRANS_TYPE), text, true);
				break;
			case "start":
				startTime = float.Parse(text, CultureInfo.InvariantCulture);
				break;
			case "duration":
				duration = float.Parse(text, CultureInfo.InvariantCulture);
				break;
			case "target":
				string[] parts = text.Split(',');
				target = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), float.Parse(parts[2], CultureInfo.InvariantCulture));
				break;
			case "format":
				textFormat = text;
				break;
			default:
				Debug.LogWarning("TransitionNode: unknown setting " + node.Name + " in " + xmlFile);
				break;
		}
	}
}
