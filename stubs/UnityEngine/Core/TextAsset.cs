// Stand-in for UnityEngine.TextAsset: the content of a file under Resources.
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_bytes = new byte[0];

		public TextAsset()
		{
		}

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			m_bytes = bytes;
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF'); }
		}
	}
}
