// Stand-in for UnityEngine.SceneManagement.Scene: a loaded scene, known by its name.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		readonly string m_name;

		internal Scene(string name)
		{
			m_name = name;
		}

		public string name
		{
			get { return m_name; }
		}
	}
}
