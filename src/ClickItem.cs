/*
 * Turns per-frame pointer input into a small press state machine (UP, DOWN, DISABLED) for a sprite
 * with a 3D collider. ProcessInputInt tests the ray against the sprite's collider bounds, moves
 * between states and calls the virtual hooks that subclasses override. A press that slides off the
 * item sets holdTouch, so sliding back on re-enters DOWN without a new press.
 */
using UnityEngine;


public class ClickItem : AnimatedSprite 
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
			
			// Reset is virtual, so a subclass's Reset runs here during Init.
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
		// Clearing disabled always returns to UP, even from DOWN.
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
		return sprite.GetComponent<Collider>().bounds.IntersectRay (ray);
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
			// Refreshed on every call whatever the state.
			_isIntersectRay = sprite.GetComponent<Collider>().bounds.IntersectRay(ray);
			
			if (_isIntersectRay && state != CLICK_STATE.DISABLED)
			{
				if ( state != CLICK_STATE.DOWN)
				{
					if (pressed || holdTouch)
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
				// Leaving the bounds while down cancels the press without OnClicked. holdTouch is
				// kept, so coming back over the item presses it again.
				holdTouch = true;
				state = CLICK_STATE.UP;
				OnStateUp();
			}
			else if (released){
				// Releasing off the item ends the touch, so a later pass over it needs a fresh
				// press.
				touch = false;
				holdTouch = false;
			}
		}
		
		return 0;
	}
	
	public bool isClickHold { get{ return state == CLICK_STATE.DOWN;}}
	public bool isIntersectRay {get{return _isIntersectRay;}}
}
