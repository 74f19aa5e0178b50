// Stand-in for UnityEngine.Space: the frame a transform is turned in.
namespace UnityEngine
{
	public enum Space
	{
		Self = 1
	}
}
