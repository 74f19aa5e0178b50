/*
 * Shows a carousel of world slots. Init reads the current world and a direction from its
 * parameter, then creates one slot per world and spreads the slots under the Previous, Current and
 * Next groups. The left and right buttons move the selection with 0.15-second animations, and
 * further moves are refused until those animations finish. OK passes the chosen world number to
 * the callback and closes the popup. Slots beyond the last unlocked world are shown as disabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class WorldTransitionPopup : SnapCenterPopup {

	public Button2D ButtonOK;
	public Button2D ButtonClose;
	public Button2D ButtonLeft;
	public Button2D ButtonRight;

	public Transform ButtonSelectionGrp;
	public Transform WorldTransitionSlot;
	
	private List<Transform> MapSlotGrp;
	private Transform PreviousSlot;
	private Transform CurrentSlot;
	private Transform NextSlot;
	
	private bool checkPosCoroutine;
	private bool checkRotationCoroutine;
	private bool checkScaleCoroutine;
	
	private int totalMap = 10;
	private int selectedMap = 1;
	private int currentMap = 1;
	private int lastUnlockMap = 8;


	public override void Start () {
		base.Start();
	}
	
	
	/// <summary>
	/// param must hold at least two '|'-separated fields. "3|f" gives currentMap 3 and selectedMap
	/// 4; any other second field, such as "3|b", gives selectedMap 2.
	/// </summary>
	public override void Init(string param) {
		base.Init(param);
		
		string[] data = param.Split('|');
		selectedMap = currentMap = int.Parse(data[0]);
		if(data[1] == "f") {
			selectedMap++;
		} else {
			selectedMap--;
		}
		lastUnlockMap = LevelDataManager.GetLastWorldId();
		// When the last unlocked world equals the slot count, one extra slot is added, so 10
		// becomes 11.
		if(totalMap == lastUnlockMap) totalMap++;
		
		// All three flags true means no transition is running, which NextMap requires before it
		// will move.
		checkPosCoroutine = checkRotationCoroutine = checkScaleCoroutine = true;
		MapSlotGrp = new List<Transform>();
		PreviousSlot = ButtonSelectionGrp.FindChild("Previous");
		CurrentSlot = ButtonSelectionGrp.FindChild("Current");
		NextSlot = ButtonSelectionGrp.FindChild("Next");
		
		GenerateMapSlots();
		
		toShow = true;
	}

	public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray) {
		if (ButtonClose != null) {
			if (ButtonClose.ProcessInput(pressed, hold, released, ray) == true) {
				PopupInSceneManager.inst.DespawnPopup(this);
				return true;
			}
		}
		if (ButtonOK != null) {
			if (ButtonOK.ProcessInput(pressed, hold, released, ray) == true) {
				Main.IsFromLoaderScene = false;
				callback(selectedMap.ToString());
				PopupInSceneManager.inst.DespawnPopup(this);
				return true;
			}
		}
		if (ButtonLeft != null) {
			if(ButtonLeft.ProcessInput(pressed, hold, true, ray) == true) {
				NextMap(false);
				return true;
			}
		}
		if (ButtonRight != null) {
			if (ButtonRight.ProcessInput(pressed, hold, true, ray) == true) {
				// Right moves only while selectedMap is at most lastUnlockMap, so the selection
				// can go one world past the last unlocked one. The press is consumed even when no
				// move happens.
				if(selectedMap <= lastUnlockMap) {
					NextMap(true);
				}
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Slot i shows world i+1. The selected slot is placed first, then worlds 1 upward, then worlds
	/// from totalMap downward. Because depth depends on each group's child count, with totalMap 10
	/// world 1 gets z 0.9 in Previous and each later world 0.1 less, so the neighbours of the
	/// selection get the smallest z.
	/// </summary>
	private void GenerateMapSlots() {
		for(int i = 0; i < totalMap; i++) {
			Transform Slot = Instantiate(WorldTransitionSlot, Vector3.zero, Quaternion.identity) as Transform;
			Slot.GetComponent<WorldTransitionSlot>().SetupPrefab(i);
			MapSlotGrp.Add(Slot);
		}
		
		ProcessSelectionGrpDistribution(selectedMap-1);
		for(int i = 1; i != selectedMap; i++) {
			ProcessSelectionGrpDistribution(i-1);
		}
		for(int i = totalMap; i != selectedMap; i--) {
			ProcessSelectionGrpDistribution(i-1);
		}
	}
	
	/// <summary>
	/// i is a zero-based index and IDNo the world number. Out-of-range indices are ignored.
	/// Unselected slots get a random offset of -20..19 and a tilt of -15..14 degrees, since int
	/// Random.Range excludes its maximum.
	/// </summary>
	private void ProcessSelectionGrpDistribution(int i, bool doTransition = false) {
		int IDNo = i+1;
		
		if(IDNo < 1 || IDNo > totalMap) {
			return;
		}
		
		if(IDNo == selectedMap) {
			MapSlotGrp[i].parent = CurrentSlot;
			Vector3 pos = Vector3.zero;
			MoveToNextPoint(i, pos, Quaternion.identity, doTransition);
			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Selected(true);
		} else if(IDNo < selectedMap) {
			MapSlotGrp[i].parent = PreviousSlot;
			float Zindex = totalMap * 0.1f + (PreviousSlot.childCount * -0.1f);
			Vector3 pos = new Vector3(Random.Range(-20, 20), Random.Range(-20, 20), Zindex);
			Quaternion angles = Quaternion.Euler(new Vector3(0, 0, Random.Range(-15,15)));
			MoveToNextPoint(i, pos, angles, doTransition);
			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Selected(false);
		} else if (IDNo > selectedMap) {
			MapSlotGrp[i].parent = NextSlot;
			float Zindex = totalMap * 0.1f + (NextSlot.childCount * -0.1f);
			Vector3 pos = new Vector3(Random.Range(-20, 20), Random.Range(-20, 20), Zindex);
			Quaternion angles = Quaternion.Euler(new Vector3(0, 0, Random.Range(-15,15)));
			MoveToNextPoint(i, pos, angles, doTransition);
			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Selected(false);
		}
		
		// Locked worlds get the Disabled trigger every time they are placed.
		if(IDNo > lastUnlockMap) {
			MapSlotGrp[i].GetComponent<WorldTransitionSlot>().Disable();
		}
	}
	
	/// <summary>
	/// Animates through three coroutines when doTransition is set; otherwise snaps to the target at
	/// once.
	/// </summary>
	private void MoveToNextPoint(int i, Vector3 destPos, Quaternion destRotation, bool doTransition) {
		if(doTransition) {
			StartCoroutine(SmoothPositionCoroutine(MapSlotGrp[i], destPos));
			StartCoroutine(SmoothRotationCoroutine(MapSlotGrp[i], destRotation));
			StartCoroutine(SmoothScaleCoroutine(MapSlotGrp[i], Vector3.one));
		} else {
			MapSlotGrp[i].localPosition = destPos;
			MapSlotGrp[i].localEulerAngles = destRotation.eulerAngles;
			MapSlotGrp[i].localScale = Vector3.one;
		}
		
	}
	
	/// <summary>
	/// Only the two slots that change role are placed again. For example, going right from 3 to 4
	/// moves slot 3 (world 4) to Current and slot 2 (world 3) to Previous.
	/// </summary>
	private void NextMap(bool next = true) {
		
		if(checkPosCoroutine == false || checkRotationCoroutine == false || checkScaleCoroutine == false) {
			return;
		}
		
		if(selectedMap == 1 && next == false || selectedMap == totalMap && next == true) {
			return;
		}
		
		if(next == true) {
			selectedMap++;
			int i = selectedMap-1;
			ProcessSelectionGrpDistribution(i, true);
			ProcessSelectionGrpDistribution(i-1, true);
		} else {
			selectedMap--;
			int i = selectedMap-1;
			ProcessSelectionGrpDistribution(i, true);
			ProcessSelectionGrpDistribution(i+1, true);
		}
		
		// OK is enabled only for an unlocked world other than the one currently open.
		if(selectedMap == currentMap || selectedMap > lastUnlockMap) {
			ButtonOK.EnableButton(false);
		} else {
			ButtonOK.EnableButton(true);
		}
	}
	
	/// <summary>
	/// Its flag stays false while it runs. t grows from Time.time over 0.15 s, SmoothStep clamps
	/// it, and the final assignment lands exactly on the target.
	/// </summary>
	System.Collections.IEnumerator SmoothPositionCoroutine (Transform obj, Vector3 destPos) {
		checkPosCoroutine = false;
		
		float startTime = Time.time;
		float duration = 0.15f;
 		Vector3 source = obj.localPosition;

		float t=0.0f;

		while(t<1.0){
			t = (Time.time - startTime)/duration;

			obj.localPosition = new Vector3( 
			Mathf.SmoothStep(source.x, destPos.x, t), 
			Mathf.SmoothStep(source.y, destPos.y, t),
			Mathf.SmoothStep(source.z, destPos.z, t));
			
			yield return null;
		}
		obj.localPosition = destPos;
		checkPosCoroutine = true;
	}

	
	/// <summary>
	/// Same timing as the position coroutine, using Slerp between the start and target rotations.
	/// </summary>
	System.Collections.IEnumerator SmoothRotationCoroutine (Transform obj, Quaternion destRotation) {
		checkRotationCoroutine = false;
		
		float startTime = Time.time;
		float duration = 0.15f;
		float t=0.0f;
		Quaternion source = obj.localRotation;
					
		while(t<1.0){
			t = (Time.time - startTime)/duration;
			obj.localRotation = Quaternion.Slerp(source, destRotation, t);
			yield return null;
		}
		obj.localRotation = destRotation;
		checkRotationCoroutine = true;
	}

	/// <summary>
	/// Same timing as the position coroutine, applied to scale.
	/// </summary>
	System.Collections.IEnumerator SmoothScaleCoroutine (Transform obj, Vector3 destScale) {
		checkScaleCoroutine = false;
		
		float startTime = Time.time;
		float duration = 0.15f;
 		Vector3 source = obj.localScale;

		float t=0.0f;

		while(t<1.0){
			t = (Time.time - startTime)/duration;

			obj.localScale = new Vector3( 
				Mathf.SmoothStep(source.x, destScale.x, t), 
				Mathf.SmoothStep(source.y, destScale.y, t),
				Mathf.SmoothStep(source.z, destScale.z, t));
			
			yield return null;
		}
		obj.localScale = destScale;
		checkScaleCoroutine = true;
	}

}
