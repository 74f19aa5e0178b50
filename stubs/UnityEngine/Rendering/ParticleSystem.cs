// Stand-in for UnityEngine.ParticleSystem: emits nothing; a system played is alive for the frame it starts in.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		private bool played;
		private float playedAt;

		public bool isStopped
		{
			get { return !played || Time.time > playedAt; }
		}

		public void Play()
		{
			played = true;
			playedAt = Time.time;
		}
	}
}
