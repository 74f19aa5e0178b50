// Stand-in for UnityEngine.AnimatorStateInfo: the state an Animator layer is in.
namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		private string m_Name;
		private float m_NormalizedTime;

		internal AnimatorStateInfo(string name, float normalizedTime)
		{
			m_Name = name;
			m_NormalizedTime = normalizedTime;
		}

		// clips have no content: a state is finished (1) from the frame after it started
		public float normalizedTime
		{
			get { return m_NormalizedTime; }
		}

		public bool IsName(string name)
		{
			return m_Name != null && m_Name == name;
		}
	}
}
