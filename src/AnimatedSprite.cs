/*
 * Drives a button-style tk2d sprite found under the child path "Anim/Sprite". Play starts legacy
 * Animation clips on the sprite and on "Anim". Fade, FadeIn and FadeOut set up an alpha tween that
 * Update advances each frame. Init must have found the sprite before any fade or color call,
 * because those use sprite directly. FadeOutAndDestroy makes the tween's final step destroy the
 * whole GameObject.
 */
using UnityEngine;

public class AnimatedSprite : MonoBehaviour {
	public	tk2dBaseSprite	        sprite;
	protected bool	initialized = false;
	/// <summary>
	/// A value of 1 means no fade is running; Fade sets it to 0 and Update advances it toward 1.
	/// </summary>
	float	t = 1.0f;
	float	startAlpha;
	float	targetAlpha;
	float	timeScale;
	bool	destroyWhenReady;
	
	void Start() {
		Init();
	}
	
	void OnSpawned() {
		Init();
	}

    public virtual void Init()
    {
		if(!initialized)
		{
			sprite = gameObject.transform.FindChild("Anim").FindChild ( "Sprite" ).GetComponent<tk2dSprite>();

            if (sprite == null)
            {
                sprite = transform.FindChild("Anim").FindChild("Sprite").GetComponent<tk2dSlicedSprite>();
                if (sprite == null)
                {
                    // initialized stays false here, so the next Start or OnSpawned tries the
                    // lookup again.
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
            // This is an exact type-name match, so subclasses of either sprite type are skipped.
            string spriteType = ((object)sprite).GetType().ToString();
            if (spriteType == "tk2dSprite" || spriteType == "tk2dSlicedSprite")
            {
                if (sprite.GetComponent<Animation>() != null)
                {
                    // "up" and "down" play a color clip on the sprite and a motion clip on "Anim";
                    // "disable" plays only the color clip; any other name does nothing.
                    if (clipName == "up")
                    {
                        sprite.GetComponent<Animation>().Play("buttoncolor_up");
                        gameObject.transform.FindChild("Anim").GetComponent<Animation>().Play("button_up");
                    }
                    else if (clipName == "down") {
                        sprite.GetComponent<Animation>().Play("buttoncolor_down");
                        gameObject.transform.FindChild("Anim").GetComponent<Animation>().Play("button_down");
                    }
                    else if (clipName == "disable")
                    {
                        sprite.GetComponent<Animation>().Play("buttoncolor_disable");
                    }
                }
            }
        }
    }
	
	public virtual void Stop() {
		if(sprite != null)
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
	
	/// <summary>
	/// Reads the target rather than the current alpha, so it turns false as soon as a fade-out
	/// starts.
	/// </summary>
	public bool isVisible {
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
		// A duration of 0.5 gives a timeScale of 2, so t reaches 1 after half a second of
		// accumulated deltaTime.
		timeScale = 1.0f / duration;
	}

	public virtual void Update() {
		if(t < 1.0f) {
			t += Time.deltaTime * timeScale;
			
			Color color = sprite.color;
			
			// Example: start 1, target 0 and t 0.25 give alpha 0.75. Once t passes 1 it is
			// clamped, and alpha snaps exactly to the target.
			if(t < 1.0f) {
				color.a = Mathf.Lerp(startAlpha, targetAlpha, t);
			} else {
				t = 1.0f;
				color.a = targetAlpha;
				
				// If we're ready to destroy this. ... do so
				if(destroyWhenReady) {
					// Returns before writing the color, since the object is being destroyed.
					Destroy(gameObject);
					return;
				}
			}
			
			sprite.color = color;
			
		}
	}	
}
