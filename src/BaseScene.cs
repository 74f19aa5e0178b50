using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/**
 * Base for all unique scene's class
 */


public class BaseScene : MessageHandler
{
	/// <summary>
	/// Gets the main state of the GUI.
	/// </summary>
	/// <value>The state of the main.</value>
	public GUIMainState MainState { get; private set; }
	/// <summary>
	/// Gets the state of the sub.
	/// </summary>
	/// <value>The state of the sub.</value>
	public GUISubState SubState { get; private set; }
	/// <summary>
	/// Gets the state of the independent.
	/// </summary>
	/// <value>The state of the independent.</value>
	public IndependentGUIState IndependentState { get; private set; }
	/// <summary>
	/// Gets the object animator.
	/// </summary>
	/// <value>The object animator.</value>
	public Animator ObjectAnimator { get; private set; }
	
	private List<MessageData> messageDatalist;
	
	public bool isDone;
	
	// Use this for initialization
	public virtual void Start() {
		messageDatalist = new List<MessageData>();
		
		MainState = GUIMainState.ActiveIdle;
		SubState = GUISubState.None;
		if(transform.FindChild("Anim") != null) {
			ObjectAnimator = transform.FindChild("Anim").GetComponentInChildren<Animator>();
		}
		
		isDone = true;
	}
	
	// Update is called once per frame
	public virtual void Update() {
		
	}
	
	/// <summary>
	/// Initializes the scene.
	/// </summary>
	public virtual void Init() {
		
	}
	
	/// <summary>
	/// Destroys the scene.
	/// </summary>
	public virtual void Destroy() {
		
	}
	
	/// <summary>
	/// Processes the input and returns if there is an input.
	/// </summary>
	public bool ProcessInput() {
		// No input is handled while the scene is fading.
		if (SceneManager.inst != null && SceneManager.inst.IsFading() == true) {
			return false;
		}
		
		if (Application.isEditor || Application.isWebPlayer) {
			if (ProcessInput(Input.GetMouseButtonDown(0), Input.GetMouseButton(0), Input.GetMouseButtonUp(0), Input.mousePosition, 0) == true) {
				return true;
			}
		} else {
			// Each touch is handled in turn and the first one that is consumed ends the loop.
			foreach (Touch touch in Input.touches) {
				if (ProcessInput(touch.phase == TouchPhase.Began,
				                 touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary,
				                 touch.phase == TouchPhase.Ended, 
				                 touch.position, touch.fingerId) == true) {
					return true;
				}
			}
			return false;
		}
		
		return false;
	}
	/// <summary>
	/// Processes the input with the specified pressed, hold, released, inputPosition and fingerId.
	/// </summary>
	/// <param name="pressed">If set to <c>true</c>  is pressed.</param>
	/// <param name="hold">If set to <c>true</c> is hold.</param>
	/// <param name="released">If set to <c>true</c> is released.</param>
	/// <param name="inputPosition">Input position.</param>
	/// <param name="fingerId">Finger identifier.</param>
	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Vector2 inputPosition, int fingerId) {
		return true;
	}
	/// <summary>
	/// Gets the ray.
	/// </summary>
	/// <returns>The ray.</returns>
	/// <param name="inputPosition">Input position.</param>
	public Ray GetRay(Vector2 inputPosition) {
		if(SceneManager.inst.currentScene != null) {
			return SceneManager.inst.currentScene.GetComponent<Camera>().ScreenPointToRay(new Vector3(inputPosition.x, inputPosition.y, 0));
		}
		return new Ray();
	}
	
	/// <summary>
	/// Sets the state of the GUI main. Return true if the animator is exist.
	/// </summary>
	/// <returns><c>true</c>, if GUI main state was set,
	/// <c>false</c> otherwise.</returns>
	/// <param name="mainState">Main state.</param>
	public bool SetGuiMainState(GUIMainState mainState) {
		// The state is only changed if the animator reports a transition one frame later.
		if (ObjectAnimator != null) {
			StartCoroutine(CheckTransitionIsAvaliableForMainState(mainState));
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Sets the state of the GUI sub.
	/// </summary>
	/// <returns><c>true</c>, if GUI sub state was set, 
	/// <c>false</c> otherwise.</returns>
	/// <param name="subState">Sub state.</param>
	public bool SetGuiSubState(GUISubState subState) {
		// Returns true even when there is no animator, unlike SetGuiMainState.
		if (ObjectAnimator != null) {
			StartCoroutine(CheckTransitionIsAvaliableForSubState(subState));
		}
		return true;
	}

	// Sets the state only when it is not in transition
	// Update The State after 1 Update Loop
	/// <summary>
	/// Checks the transition is avaliable for main state.
	/// </summary>
	/// <returns>The transition is avaliable for main state.</returns>
	/// <param name="newState">New state.</param>
	private IEnumerator CheckTransitionIsAvaliableForMainState(GUIMainState newState) {
		if (ObjectAnimator != null) {
			ObjectAnimator.SetInteger("MainState", (int)newState);
			// Waits one frame so the animator has picked up the new parameter before it is
			// checked.
			yield return 0;
			
			if (ObjectAnimator.IsInTransition(0) == true) {
				MainState = newState;
				SubState = GUISubState.None;
			}
		}
	}

	/// <summary>
	/// Checks the transition is avaliable for sub state.
	/// </summary>
	/// <returns>The transition is avaliable for sub state.</returns>
	/// <param name="newSubState">New sub state.</param>
	private IEnumerator CheckTransitionIsAvaliableForSubState(GUISubState newSubState) {
		if (ObjectAnimator != null) {
			ObjectAnimator.SetInteger("SubState", (int)newSubState); 
			ObjectAnimator.SetTrigger("StarSubState");
			yield return 0;
			
			if (ObjectAnimator.IsInTransition(0) == true) {
				SubState = newSubState;
			} else {
				// If no transition started, the sub state falls back to None.
				SubState = GUISubState.None;
			}
		}
	}
}
