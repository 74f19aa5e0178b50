// Stand-in for UnityEngine.SceneManagement.LoadSceneMode: replace the loaded scenes, or add to them.
namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single,
		Additive
	}
}
