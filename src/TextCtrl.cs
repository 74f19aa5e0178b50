using UnityEngine;

/// <summary>
/// A label: its TextMesh and a drop shadow behind it show the same text, each in its own colour.
/// </summary>
public class TextCtrl : MonoBehaviour
{
	public TextMesh textMesh;
	public TextMesh dropShadow;

	private string text = string.Empty;

	void Awake()
	{
		if (textMesh == null)
		{
			textMesh = GetComponent<TextMesh>();
		}
		if (textMesh != null && textMesh.text != null)
		{
			text = textMesh.text;
		}
	}

	public string Text
	{
		get { return text; }
		set
		{
			text = value == null ? string.Empty : value;
			if (textMesh != null)
			{
				textMesh.text = text;
			}
			if (dropShadow != null)
			{
				dropShadow.text = text;
			}
		}
	}

	public void SetColor(Color color)
	{
		if (textMesh != null)
		{
			textMesh.color = color;
		}
	}

	public void SetDropShadowColor(Color color)
	{
		if (dropShadow != null)
		{
			dropShadow.color = color;
		}
	}
}
