// Stand-in for UnityEngine.Vector4: a value handed to a material property (nothing reads it back here).
namespace UnityEngine
{
	public struct Vector4
	{
		public Vector4(float x, float y)
		{
		}
	}
}
