// Stand-in for UnityEngine.Animation (legacy): the clip last played; with no clip content it plays for the frame it starts in.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> states = new List<AnimationState>();
		private string playing;
		private bool stopped = true;
		private float playedAt;

		public bool isPlaying
		{
			get { return !stopped && Time.time <= playedAt; }
		}

		public bool IsPlaying(string name)
		{
			return isPlaying && playing == name;
		}

		// Plays the default (first) clip.
		public bool Play()
		{
			return Start(states.Count > 0 ? states[0].clip.name : null);
		}

		public bool Play(string animation)
		{
			return Start(animation);
		}

		public bool Play(string animation, PlayMode mode)
		{
			return Start(animation);
		}

		public void Stop()
		{
			stopped = true;
		}

		public int GetClipCount()
		{
			return states.Count;
		}

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}

		// A clip named for the first time joins the states, as if it had been on the component.
		bool Start(string name)
		{
			if (name != null && states.Find(s => s.clip.name == name) == null)
			{
				AnimationClip clip = new AnimationClip();
				clip.name = name;
				states.Add(new AnimationState(clip));
			}
			playing = name;
			stopped = false;
			playedAt = Time.time;
			return true;
		}
	}
}
