using System;
using UnityEngine;

namespace JungleCubes
{
	/// <summary>
	/// Drives the chapter gate's unlock sequence: tells its Animator which cube slot unlocks and
	/// calls back once when the sequence ends. Animations here end as soon as they are played, so
	/// the end comes on the next frame.
	/// </summary>
	public class AnimationHelperChapterGateParticle : MonoBehaviour
	{
		private Action onSequenceFinished;
		private bool waiting;

		void Update()
		{
			if (onSequenceFinished == null)
			{
				return;
			}
			if (waiting)
			{
				waiting = false;
				return;
			}
			OnSequenceFinished();
		}

		public void SetUnlockingSlotNo(int slotNo)
		{
			Animator animator = GetComponent<Animator>();
			if (animator != null)
			{
				animator.SetInteger("UnlockingSlot", slotNo);
			}
		}

		public void SetSeqFinishCallback(Action callback)
		{
			onSequenceFinished = callback;
			waiting = true;
		}

		public void OnSequenceFinished()
		{
			Action callback = onSequenceFinished;
			onSequenceFinished = null;
			if (callback != null)
			{
				callback();
			}
		}
	}
}
