// Stand-in for UnityEngine.AnimationClip: a clip known by name only (no content).
namespace UnityEngine
{
	public class AnimationClip : Object
	{
	}
}
