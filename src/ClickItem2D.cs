/*
 * Runs the same press state machine as the 3D click item, but hit-tests with
 * Physics2D.OverlapPoint at the ray origin's x and y and compares the result with this object's
 * own Collider2D. OverlapPoint returns a single collider, so where colliders overlap the item
 * counts as hit only if it is the one returned. The disabled check sits inside the press branch,
 * so a disabled item under the pointer neither presses nor reaches the release-clearing branch.
 */
using UnityEngine;


public class ClickItem2D : AnimatedSprite2D 
{
	protected CLICK_STATE state = CLICK_STATE.UP;
	public bool holdTouch = false;
	public bool touch = false;

	protected bool _isIntersectRay = false;
	
	public override void Init() 
	{
		if (!initialized)
		{
			base.Init();
			
			Reset();
		}
	}
	
	public virtual void Reset()
	{
		if (state == CLICK_STATE.DISABLED) {
			Play("disable");
		}
		
		holdTouch = false;
		_isIntersectRay = false;
	}

	public virtual bool disabled
	{
		get { return state == CLICK_STATE.DISABLED ; }
		set { state = value ? CLICK_STATE.DISABLED: CLICK_STATE.UP; }
	}

	protected virtual void OnStateUp()
	{
	}
	protected virtual void OnStateDown()
	{
	}
	
	protected virtual void OnClicked()
	{
		
	}
	
	protected virtual void OnStateHold()
	{
		
	}

	public bool IntersectRay(Ray ray)
	{
		// Unlike ProcessInputInt, this tests the bounds of the sprite's Collider2D, not this
		// object's collider.
		return sprite.GetComponent<Collider2D>().bounds.IntersectRay (ray);
	}
	
	public virtual bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		return ProcessInputInt(pressed, hold, released, ray) == 1;
	}
	
	/// <summary>
	/// Processes the input.
	/// </summary>
	/// return
	///		0: no input is process
	///		1:	clicked
	///		2:	start down()
	/// <param name='pressed'>
	/// Pressed.
	/// </param>
	/// <param name='hold'>
	/// Hold.
	/// </param>
	/// <param name='released'>
	/// Released.
	/// </param>
	/// <param name='ray'>
	/// Ray.
	/// </param>
	public int ProcessInputInt(bool pressed, bool hold, bool released, Ray ray)
	{
		if (sprite != null)
		{
		
			// Only x and y of the ray origin are used; the ray's direction and z play no part.
			Vector2 touchPos = new Vector2(ray.origin.x, ray.origin.y);
			Collider2D hit = Physics2D.OverlapPoint(touchPos);
			

			if (GetComponent<Collider2D>() == hit)
			{
				if ( state != CLICK_STATE.DOWN)
				{
					if ((pressed || holdTouch) && state != CLICK_STATE.DISABLED)
					{
						touch = true;
						state = CLICK_STATE.DOWN;
	
						OnStateDown();
						
						return 2;
					}
				}
				else
				{
					if (released)
					{
						holdTouch = false;
						touch = false;
						state = CLICK_STATE.UP;
	
						OnClicked();
						OnStateUp();
						
						return 1;
					}
					else{
						OnStateHold();
					}
				}			
				
			}
			// out of bound
			else if (state == CLICK_STATE.DOWN)
			{
				// Moving off the item while down cancels the press without a click and keeps
				// holdTouch for re-entry.
				holdTouch = true;
				state = CLICK_STATE.UP;
				OnStateUp();
			}
			else if (released){
				touch = false;
				holdTouch = false;
			}
		}
		
		return 0;
	}
	
	public bool isClickHold { get{ return state == CLICK_STATE.DOWN;}}
	public bool isIntersectRay {get{return _isIntersectRay;}}
}
