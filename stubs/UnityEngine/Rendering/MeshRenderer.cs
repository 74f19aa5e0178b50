// Stand-in for UnityEngine.MeshRenderer: the renderer of a mesh (a TextMesh's, here).
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
	}
}
