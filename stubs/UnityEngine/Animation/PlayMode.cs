// Stand-in for UnityEngine.PlayMode: how Animation.Play treats the clips already playing.
namespace UnityEngine
{
	public enum PlayMode
	{
		StopAll = 4
	}
}
