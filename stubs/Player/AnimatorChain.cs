// Stand-in for an animator controller's own transitions (scene content): once its animator has played state from, it goes on to state to; an empty from is the controller's entry.
using UnityEngine;

namespace Player
{
	public class AnimatorChain : MonoBehaviour
	{
		public string from;
		public string to;

		void Start()
		{
			if (string.IsNullOrEmpty(from))
				GetComponent<Animator>().Play(to);
		}

		void Update()
		{
			Animator animator = GetComponent<Animator>();
			AnimatorStateInfo state = animator.GetCurrentAnimatorStateInfo(0);
			if (!string.IsNullOrEmpty(from) && state.IsName(from) && state.normalizedTime >= 1f)
				animator.Play(to);
		}

		// Chains the animator at path under a prefab (found or grown there).
		public static void Add(Transform prefab, string path, string from, string to)
		{
			AnimatorChain chain = prefab.Find(path).gameObject.AddComponent<AnimatorChain>();
			chain.from = from;
			chain.to = to;
		}
	}
}
