/*
 * Applies the same fade and color logic as the tk2d version, but to a SpriteRenderer under
 * "Anim/Sprite", and uses Animator parameters instead of legacy clips. Start caches the Animator
 * below "Anim" and resets both state properties. SetGuiMainState and SetGuiSubState push an enum
 * into the Animator as an integer parameter. A coroutine then waits one frame and records the new
 * state only if layer 0 has begun a transition. MainState and SubState therefore track what the
 * Animator accepted, not what was requested.
 */
using UnityEngine;
using System.Collections;

public class AnimatedSprite2D : MonoBehaviour {

    /// <summary>
    /// These integer values are sent to the "MainState" parameter, so they must match the
    /// Animator's transition conditions; reordering them breaks transitions.
    /// </summary>
    public enum GUIMainState
    {
        ActiveIdle = 0,
        DisableIdle = 1,
        ActiveClick = 2,
        BeingDeny = 3,
    }

    /// <summary>
    /// These values go to the "SubState" parameter in the same way; None is also the fallback when
    /// a requested sub-state does not take.
    /// </summary>
    public enum GUISubState
    {
        None = 0,
        StartAppear = 1,
        StartDisappear = 2,
    }

    public GUIMainState MainState { get; private set; }
    public GUISubState SubState { get; private set; }

    public IndependentGUIState  IndependentState { get; private set; }

    public Animator             ObjectAnimator { get; private set; }

    public	SpriteRenderer	    sprite;
	protected bool	initialized = false;
	float	t = 1.0f;
	float	startAlpha;
	float	targetAlpha;
	float	timeScale;
	bool	destroyWhenReady;
	
	void Start() {
		Init();
        MainState = GUIMainState.ActiveIdle;
        SubState = GUISubState.None;
        if (transform.FindChild("Anim") != null)
        {
            // Stays null when there is no "Anim" child, and then neither state setter changes
            // anything.
            ObjectAnimator = transform.FindChild("Anim").GetComponentInChildren<Animator>();
        }
	}
	
	void OnSpawned() {
		Init();
	}
	
	public virtual void Init() {
		if(!initialized) {

			sprite = gameObject.transform.FindChild("Anim").FindChild ( "Sprite" ).GetComponent<SpriteRenderer>();
            if (sprite == null)
            {
                sprite = transform.FindChild("Anim").FindChild("Sprite").GetComponent<SpriteRenderer>();
                if (sprite == null)
                {
                    // initialized stays false, so OnSpawned retries the lookup.
                    return;
                }
            }
			
			startAlpha = targetAlpha = sprite.color.a;
			initialized = true;
		}
	}
	
	public virtual void Play(string clipName) {
        if (sprite != null)
        {

            if (clipName == "up")
			{
                // "up" sets "Current State" to 1 and "down" sets it to 2; "disable" and any other
                // name change nothing.
                transform.FindChild("Anim").GetComponent<Animator>().SetInteger("Current State", 1);
			}
            else if (clipName == "down")
			{
                transform.FindChild("Anim").GetComponent<Animator>().SetInteger("Current State", 2);
			}
			else if (clipName == "disable") 
			{
				
			}
        }
	}
	
	public virtual void Stop() {
		// Stops only when a legacy Animation component exists on the sprite's object.
		if(sprite != null && sprite.GetComponent<Animation>() != null)
		 sprite.GetComponent<Animation>().Stop();
	}
	
	public Color color {
		get { return sprite.color; }
		set { sprite.color = value; }
	}
	
	public Color colorRGB {
		set {
			sprite.color = new Color(value.r, value.g, value.b, sprite.color.a);
		}
	}

    public bool isVisible
    {
        get { return targetAlpha > 0.0f; }
    }

    public virtual void FadeIn(float duration = 1.0f) {
		Fade(1.0f, duration);
	}
	
	public virtual void FadeOut(float duration = 1.0f) {
		Fade(0.0f, duration);
	}
	
	public virtual void FadeOutAndDestroy(float duration = 1.0f) {
		Fade(0.0f, duration);
		destroyWhenReady = true;
	}
	
	public virtual void Fade(float alpha, float duration = 1.0f) {
		t = 0.0f;
		startAlpha = sprite.color.a;
		targetAlpha = alpha;
		// As in the tk2d version, a duration of 2 gives a timeScale of 0.5, so Update needs two
		// seconds of deltaTime to bring t to 1.
		timeScale = 1.0f / duration;
	}

	public virtual void Update() {
		if(t < 1.0f) {
			t += Time.deltaTime * timeScale;
			
			Color color = sprite.color;
			
			if(t < 1.0f) {
				color.a = Mathf.Lerp(startAlpha, targetAlpha, t);
			} else {
				t = 1.0f;
				color.a = targetAlpha;
				
				// If we're ready to destroy this. ... do so
				if(destroyWhenReady) {
					Destroy(gameObject);
					return;
				}
			}
			
			sprite.color = color;
			
		}
	}

    /// <summary>
    /// A true result only means the check coroutine started; read MainState a frame later to see
    /// the outcome.
    /// </summary>
    public bool SetGuiMainState(GUIMainState mainState)
    {
        if (ObjectAnimator != null)
        {

            StartCoroutine(CheckTransitionIsAvaliableForMainState(mainState));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true whether or not an Animator exists.
    /// </summary>
    public bool SetGuiSubState(GUISubState subState)
    {
        if (ObjectAnimator != null)
        {
            
            StartCoroutine(CheckTransitionIsAvaliableForSubState(subState));
        }
        return true;
    }

    IEnumerator CheckTransitionIsAvaliableForMainState(GUIMainState newState)
    { 
        if (ObjectAnimator != null)
        {
            ObjectAnimator.SetInteger("MainState", (int)newState);
            // Waiting one frame lets the Animator evaluate the new parameter before IsInTransition
            // is read.
            yield return 0;

            if (ObjectAnimator.IsInTransition(0))
            {
                // A main-state change also clears any sub-state.
                MainState = newState;
                SubState = GUISubState.None;
            }
        }
    }

    IEnumerator CheckTransitionIsAvaliableForSubState(GUISubState newSubState)
    {
        if (ObjectAnimator != null)
        {
            ObjectAnimator.SetInteger("SubState", (int)newSubState);
            // A sub-state change needs the "StarSubState" trigger as well as the integer
            // parameter.
            ObjectAnimator.SetTrigger("StarSubState");
            yield return 0;

            if (ObjectAnimator.IsInTransition(0))
            {
                SubState = newSubState;
            }
            else 
            {
                // No transition means the request did not take, so SubState falls back to None.
                SubState = GUISubState.None;
            }
        }
    }

}
