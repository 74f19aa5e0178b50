using System.Collections.Generic;
using UnityEngine;

namespace GameScenes
{
	/// <summary>
	/// The level's objectives in play: one slot per target ("Objective1" ... up to MAX_SLOTS),
	/// each with its counter ("Text"), its check-mark animator ("Anim") and its picture ("Sprite",
	/// named "Obj_" and the target, as the intro flyer names them); the slots left are hidden.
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
			List<string> targets = targetSprites((TALRORALevelData)LevelDataManager.GetSelectedLevelData());
			for (int i = 1; i <= MAX_SLOTS; i++)
			{
				Transform slot = transform.FindChild("Objective" + i);
				if (slot == null)
				{
					break;
				}
				slot.gameObject.SetActive(i <= targets.Count);
				if (i > targets.Count)
				{
					continue;
				}
				TextCounterList.Add(Part<TextCtrl>(slot, "Text"));
				ObjAnimatorList.Add(Part<Animator>(slot, "Anim"));
				SwitchSprite sprite = Part<SwitchSprite>(slot, "Sprite");
				if (sprite != null)
				{
					sprite.ChangeSprite(targets[i - 1]);
				}
				ObjSpriteList.Add(sprite);
			}
		}

		// A score level has no target to show; a mud level shows the mud.
		private static List<string> targetSprites(TALRORALevelData level)
		{
			List<string> names = new List<string>();
			if (level == null || level.objective == TALRORALevelData.OBJECTIVE.ReachScore)
			{
				return names;
			}
			if (level.objective == TALRORALevelData.OBJECTIVE.DestroyGel)
			{
				names.Add("Obj_mud");
				return names;
			}
			for (int i = 0; i < level.targetType.Count && i < MAX_SLOTS; i++)
			{
				names.Add("Obj_" + level.targetType[i]);
			}
			return names;
		}

		private static T Part<T>(Transform slot, string path) where T : Component
		{
			Transform part = slot.FindChild(path);
			return part != null ? part.GetComponent<T>() : null;
		}
	}
}
