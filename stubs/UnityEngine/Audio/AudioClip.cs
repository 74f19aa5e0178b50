// Stand-in for UnityEngine.AudioClip: a sound asset known by name only (no samples).
namespace UnityEngine
{
	public class AudioClip : Object
	{
	}
}
