// Stand-in for UnityEngine.Material: a shader and the vector properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Shader m_Shader;
		private Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

		// For blank assets and renderers' own copies (Unity has no public one).
		internal Material()
		{
		}

		public Material(Material source)
		{
			name = source.name;
			m_Shader = source.m_Shader;
			vectors = new Dictionary<string, Vector4>(source.vectors);
		}

		public Shader shader
		{
			get { return m_Shader; }
			set { m_Shader = value; }
		}

		public void SetVector(string name, Vector4 value)
		{
			vectors[name] = value;
		}
	}
}
