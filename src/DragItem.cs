/*
 * Adds drag detection to a click item. On press it records the screen position: the first touch on
 * device, the mouse in the editor. On each hold it measures the offset from that point, and once
 * the squared length passes 18*18 = 324, i.e. more than 18 pixels, it sets isDragging and
 * publishes the offset in diff. Until then diff stays zero.
 */
using UnityEngine;

public class DragItem : ClickItem 
{
	private static float START_DRAG_THRESHOLD_SQR = 18 * 18; // too low is dragging too sensitive, too high the user has to drag too long
	
	public bool isDragging = false;
	
	Vector2 startPos = Vector2.zero;
	Vector2 _diff = Vector2.zero;
	public Vector2 diff = Vector2.zero;
	
	public override void Init()
	{
		base.Init();
		
		isDragging = false;
	}
	
	protected override void OnStateDown()
	{
		if (!Application.isEditor) {
			if (Input.touches.Length > 0) {
				startPos.x = Input.touches[0].position.x;
				startPos.y = Input.touches[0].position.y;
			}
		}
		else {
			startPos.x = Input.mousePosition.x;
			startPos.y = Input.mousePosition.y;
		}
				
		// This calls the override below, which clears only the drag fields and not the base hold
		// flags.
		Reset();
	}

	protected override void OnStateHold()
	{
		Vector2 currentPos;
		if (!Application.isEditor) {
			if (Input.touches.Length > 0) {
				currentPos.x = Input.touches[0].position.x;
				currentPos.y = Input.touches[0].position.y;
			}
			else {
				// With no touch this frame the offset is zero, so a drag cannot start.
				currentPos = startPos;
			}
		}
		else {
			currentPos.x = Input.mousePosition.x;
			currentPos.y = Input.mousePosition.y;
		}

		_diff = currentPos - startPos;
		
		if (!isDragging && _diff.sqrMagnitude > START_DRAG_THRESHOLD_SQR)
		{
			isDragging = true;
		}
		
		if (isDragging) {
			diff = _diff;
		}
	}
	
	protected override void OnStateUp()
	{
		isDragging = false;
	}
	
	public void ResetDragDiff()
	{
		// Re-bases the start point to the current pointer so diff counts from here, while keeping
		// the drag state.
		bool isDrag = isDragging;
		OnStateDown();
		isDragging = isDrag;
	}
	
	public override void Reset()
	{
		_diff = diff = Vector2.zero;
		isDragging = false;
	}
	
	public void FullReset()
	{
		Reset();
		base.Reset();
	}
}
