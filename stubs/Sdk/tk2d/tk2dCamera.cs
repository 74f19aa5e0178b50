// Stand-in for 2D Toolkit's tk2dCamera: only the forced-resolution switch the game turns off.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public bool forceResolutionInEditor = false;
}
