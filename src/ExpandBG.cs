/*
 * Scales and positions this object so a background of ContentSize covers the whole screen, or with
 * ShrinkBg fits inside it, then shifts it by Anchor. It runs in edit mode as well; Start lays it
 * out once, and Update lays it out again on every frame in which Main.doUpdateLayout or
 * ForceUpdate is set. UpdateLayout must compute the ratios, then the scale, then the position,
 * because DisplayToScreen reads the lossyScale that StretchToScreen has just set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ExpandBG : MonoBehaviour
{
	[SerializeField] private Vector2 ContentSize 	= Vector2.one;
	[SerializeField] private Vector2 ModifierVector = Vector2.one;
	[SerializeField] private Vector2 Anchor			= new Vector2(0.5f, 0.5f);
	[SerializeField] private bool ForceUpdate       = false;
	[SerializeField] private bool ShrinkBg       = false;
	
	private Vector2 actualSize;
	private float contentRatio;
	private float actualRatio;
	
	private void Update()
	{
		if(Main.doUpdateLayout || ForceUpdate)
			UpdateLayout();
	}
	
	private void Start()
	{
		UpdateLayout();
    }
	
	public void UpdateLayout()
	{
		InternalCalculation();
		StretchToScreen();
		DisplayToScreen();
	}
	
	private void InternalCalculation()
	{
		contentRatio = ContentSize.x / ContentSize.y;
		
		actualSize = Vector3.Scale(ContentSize, ModifierVector);
		// actualRatio is width over height after the modifier; for example ContentSize 1024x768
		// with modifier (1,1) gives 1.333.
		actualRatio = contentRatio * ( ModifierVector.x / ModifierVector.y );
	}
	
	private void StretchToScreen()
	{
		Vector3 parentScale = Vector3.one;
		if(transform.parent != null)
		{
			// Dividing by the parent's lossyScale cancels the parent's scaling, so the resulting
			// world scale equals the computed value; z is left at 1.
			parentScale = new Vector3(1f / transform.parent.lossyScale.x, 1f / transform.parent.lossyScale.y, 1);
		}
		
		float scaleValue;
		if(!ShrinkBg)
		{
			// Cover mode: a screen narrower than the content fits the height and lets the width
			// overflow. For example, a 640x960 screen (0.667) against a 1.333 ratio gives
			// scaleValue 960/768 = 1.25, so the width becomes 1280, wider than 640.
			if(((float)Screen.width / (float)Screen.height) < actualRatio)
				scaleValue = Screen.height / actualSize.y;
			else
				scaleValue = Screen.width / actualSize.x;
		}
		else
		{
			// Shrink mode picks the opposite axis, so the whole content fits and the other axis
			// falls short of the screen.
			if(((float)Screen.width / (float)Screen.height) > actualRatio)
				scaleValue = Screen.height / actualSize.y;
			else
				scaleValue = Screen.width / actualSize.x;
		}
		
		Vector3 apply 			= new Vector3(scaleValue, scaleValue, 1f);
		
		Vector3 newScale;
		// ModifierVector is applied once more per axis, so a non-uniform modifier stretches the
		// content.
		newScale.x = parentScale.x * apply.x * ModifierVector.x;
		newScale.y = parentScale.y * apply.y * ModifierVector.y;
		newScale.z = 1;
		
		transform.localScale = newScale;
	}
	
	private void DisplayToScreen()
	{		
		Vector2 zeroPos = new Vector3(Screen.width / 2f, Screen.height / 2f);
		
		Vector2 totalSize = new Vector2(ContentSize.x * transform.lossyScale.x,
		                                ContentSize.y * transform.lossyScale.y);
		
		// totalDisplay is how far the scaled content exceeds the screen on each axis; it is
		// negative when the content is smaller.
		Vector2 totalDisplay = new Vector2(totalSize.x - Screen.width,
		                                   totalSize.y - Screen.height);
		
		Vector2 pos;
		// Anchor 0 moves the position right by half the overflow, 1 moves it left by half, and 0.5
		// keeps it at the screen centre. For example, total 1280 on a 640 screen with anchor 0
		// gives x = 320 + 320 = 640.
		pos.x = Mathf.Lerp(totalDisplay.x * 0.5f, -totalDisplay.x * 0.5f, Anchor.x);
		pos.y = Mathf.Lerp(totalDisplay.y * 0.5f, -totalDisplay.y * 0.5f, Anchor.y);
		
		Vector2 finPos = zeroPos + pos;
		
		transform.position = new Vector3(finPos.x, finPos.y, transform.position.z);
	}
}
