// Stand-in for UnityEngine.AnimationState: a legacy Animation's entry for one clip.
namespace UnityEngine
{
	public class AnimationState
	{
		private AnimationClip m_Clip;

		internal AnimationState(AnimationClip clip)
		{
			m_Clip = clip;
		}

		public AnimationClip clip
		{
			get { return m_Clip; }
		}
	}
}
