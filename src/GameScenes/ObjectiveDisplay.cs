using System.Collections.Generic;
using UnityEngine;

namespace GameScenes
{
	/// <summary>
	/// The level's objectives in play: one slot per target ("Objective1" ... up to MAX_SLOTS),
	/// each with its counter ("Text"), its check-mark animator ("Anim") and its picture ("Sprite").
	/// </summary>
	public class ObjectiveDisplay : MonoBehaviour
	{
		public const int MAX_SLOTS = 4;

		public List<TextCtrl> TextCounterList = new List<TextCtrl>();
		public List<Animator> ObjAnimatorList = new List<Animator>();
		public List<SwitchSprite> ObjSpriteList = new List<SwitchSprite>();

		public void Init()
		{
			TextCounterList.Clear();
			ObjAnimatorList.Clear();
			ObjSpriteList.Clear();
			for (int i = 1; i <= MAX_SLOTS; i++)
			{
				Transform slot = transform.FindChild("Objective" + i);
				if (slot == null)
				{
					break;
				}
				TextCounterList.Add(Part<TextCtrl>(slot, "Text"));
				ObjAnimatorList.Add(Part<Animator>(slot, "Anim"));
				ObjSpriteList.Add(Part<SwitchSprite>(slot, "Sprite"));
			}
		}

		private static T Part<T>(Transform slot, string path) where T : Component
		{
			Transform part = slot.FindChild(path);
			return part != null ? part.GetComponent<T>() : null;
		}
	}
}
