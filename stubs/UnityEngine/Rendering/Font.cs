// Stand-in for UnityEngine.Font: a font asset known by name only.
namespace UnityEngine
{
	public class Font : Object
	{
	}
}
