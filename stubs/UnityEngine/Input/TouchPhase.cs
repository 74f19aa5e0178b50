// Stand-in for UnityEngine.TouchPhase: where a touch is in its life.
namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3
	}
}
