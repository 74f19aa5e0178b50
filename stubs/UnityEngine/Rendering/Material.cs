// Stand-in for UnityEngine.Material: a shader; vector properties set on it draw nothing here.
namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_Shader;

		// For blank assets and renderers' own copies (Unity has no public one).
		internal Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public void SetVector(string name, Vector4 value)
		{
		}
	}
}
