// Stand-in for UnityEngine.AudioSource: the clip playing and its settings; a clip has no samples, so a non-looping one ends in the frame it starts.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		private AudioClip m_Clip;
		private bool m_Loop;
		private float m_Volume = 1f;
		private float m_MaxDistance = 500f;
		private float m_SpatialBlend;
		private bool playing;
		private bool paused;
		private float playAt;

		public AudioClip clip
		{
			get { return m_Clip; }
			set { m_Clip = value; }
		}

		public bool loop
		{
			get { return m_Loop; }
			set { m_Loop = value; }
		}

		public float volume
		{
			get { return m_Volume; }
			set { m_Volume = Mathf.Clamp01(value); }
		}

		public float maxDistance
		{
			get { return m_MaxDistance; }
			set { m_MaxDistance = value; }
		}

		public float spatialBlend
		{
			get { return m_SpatialBlend; }
			set { m_SpatialBlend = Mathf.Clamp01(value); }
		}

		public bool isPlaying
		{
			get { return playing && !paused && m_Clip != null && (m_Loop || Time.time <= playAt); }
		}

		public void Play()
		{
			PlayDelayed(0f);
		}

		public void PlayDelayed(float delay)
		{
			playing = true;
			paused = false;
			// With a delay, isPlaying stays true until the delay has passed and then turns false.
			// Unity would go on to play the clip for its length.
			playAt = Time.time + delay;
		}

		public void Stop()
		{
			playing = false;
			paused = false;
		}

		public void Pause()
		{
			paused = true;
		}

		public void UnPause()
		{
			paused = false;
		}
	}
}
