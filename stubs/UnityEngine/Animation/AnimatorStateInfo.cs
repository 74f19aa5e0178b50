// Stand-in for UnityEngine.AnimatorStateInfo: the state an Animator layer is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private string m_Name;

		internal AnimatorStateInfo(string name)
		{
			m_Name = name;
		}

		public bool IsName(string name)
		{
			return m_Name != null && m_Name == name;
		}
	}
}
