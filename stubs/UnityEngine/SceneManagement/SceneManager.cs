// Stand-in for UnityEngine.SceneManagement.SceneManager: loads the scenes the host registered, at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static Scene GetActiveScene()
		{
			return new Scene(Engine.activeScene);
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			// An unregistered scene name is ignored silently here; Unity logs an error for it.
			if (Engine.HasScene(sceneName))
				Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive, null);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!Engine.HasScene(sceneName))
				return null;
			AsyncOperation operation = new AsyncOperation();
			Engine.QueueLoad(sceneName, mode == LoadSceneMode.Additive, operation);
			return operation;
		}
	}
}
