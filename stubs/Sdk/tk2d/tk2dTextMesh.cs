// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text and colour; Commit has no mesh to build.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	[SerializeField] string _text = "";
	[SerializeField] Color _color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

	public string text
	{
		get { return _text; }
		set { _text = value; }
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	// The text is read as set; there is no mesh to rebuild.
	public void Commit()
	{
	}
}
