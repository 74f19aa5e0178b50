/*
 * Static helpers that configure a Transition component. Each builds one node with a type, a target
 * in node.target, a start time of 0, a duration and optional easing, then commits it. The position
 * helpers reset and clear the Transition first and name their node "pos", which IsMoving later
 * looks up. The scaling helper adds its node without clearing, so the combined helpers must set up
 * the move before the scale. The number helpers show the start value immediately and add a NUMBER
 * node that counts toward the target.
 */
using UnityEngine;



	// sample utility function for numbers
public class AnimationDriver {
	
	public static void SetupRunningText(GameObject fx, int start, int target, float time, string format="0")
	{
		var text = fx.GetComponent<tk2dTextMesh>();
		
		// Shows the start value at once, and Commit makes the tk2d mesh rebuild with it.
		text.text = ""+start;
		
		text.Commit();
		
		var trans = fx.GetComponent<Transition>();
		
		// Unlike the TextCtrl variant, this one does not reset or clear the Transition, and the
		// node name is empty.
		var trN = trans.AddNode("");
		
		trN.type = TRANS_TYPE.NUMBER;
		
		// The numeric target travels in target.x; the other components are not set.
		trN.target.x = target;
		
		trN.startTime = 0f;
		
		trN.duration = time;
		
		// The format string controls how the counted value is written into the text.
		trN.textFormat=format;
		
		trans.CommitNode (trN);
	}
	
	public static void SetupRunningTextForTextCtrl(GameObject fx, int start, int target, float time=0.1f, string format="0")
	{
		var text = fx.GetComponent<TextCtrl>();
		
		text.Text = ""+start;
		
		var trans = fx.GetComponent<Transition>();
		
		// Resetting and clearing before adding "Test" leaves a single number node, so repeated
		// calls restart the count from the start value.
		trans.Reset();
		
		trans.ClearAllNode();
		
		var node = trans.GetNode("Test");		
		
		var trN = trans.AddNode("Test");
		
		trN.type = TRANS_TYPE.NUMBER_TEXTCTRL;
		
		trN.target.x = target;
		
		trN.startTime = 0f;
		
		trN.duration = time;
		
		trN.textFormat=format;
		
		trans.CommitNode (trN);
	}

	
	//examples
	public static void SetupMovingSprite(Transition fx, Vector3 target, float time, MathUtils.EaseEquation ease=null)
	{
		fx.Reset();
		
		fx.ClearAllNode(); //<- or renew to reset..
		
		// IsMoving looks up this name, so all three position helpers must keep using "pos".
		var node = fx.AddNode("pos");
		
		node.type = TRANS_TYPE.POSITION;
		
		node.target.x = target.x;
		node.target.y = target.y;
		node.target.z = target.z;
		
		node.startTime = 0;
		
		node.duration = time;
		
		// A null ease leaves the node's own default easing on all three axes.
		if(ease!=null){
			node.EaseSRTX = ease;
			node.EaseSRTY = ease;
			node.EaseSRTZ = ease;
		}
		
		fx.CommitNode(node);
	}
	
	public static void SetupMovingSpriteInGlobalPosition(Transition fx, Vector3 target, float time, MathUtils.EaseEquation ease=null)
	{
		fx.Reset();
		
		fx.ClearAllNode(); //<- or renew to reset..
		
		var node = fx.AddNode("pos");
		
		// Identical to SetupMovingSprite except that it uses GLOBAL_POSITION instead of POSITION.
		node.type = TRANS_TYPE.GLOBAL_POSITION;
		
		node.target.x = target.x;
		node.target.y = target.y;
		node.target.z = target.z;
		
		node.startTime = 0;
		
		node.duration = time;
		
		if(ease!=null){
			node.EaseSRTX = ease;
			node.EaseSRTY = ease;
			node.EaseSRTZ = ease;
		}
		
		fx.CommitNode(node);
	}
	
	public static bool IsMoving(Transition fx)
	{
		var lastNode = fx.GetNode("pos");
		
		// A missing "pos" node, whether never set up or cleared, counts as not moving.
		if(lastNode == null) return false;
		
		return !lastNode.finished;
	}
	
	public static void SetupScalingSprite(Transition fx, Vector3 target, float time, MathUtils.EaseEquation ease=null)
	{
		// There is no Reset or ClearAllNode here, so this node is added alongside any nodes
		// already on the Transition.
		var node = fx.AddNode("scale");
		
		node.type = TRANS_TYPE.SCALE;
		
		node.target.x = target.x;
		node.target.y = target.y;
		node.target.z = target.z;
		
		node.startTime = 0;
		
		node.duration = time;
		
		if(ease!=null){
			node.EaseSRTX = ease;
			node.EaseSRTY = ease;
			node.EaseSRTZ = ease;
		}
		
		fx.CommitNode(node);
	}
	
	public static void SetupMovingAndScalingSprite(Transition fx, Vector3 targetGlobalPosition, Vector3 targetScale, float time, MathUtils.EaseEquation ease)
	{
		// Order matters: the move setup clears the Transition, so setting up the scale first would
		// lose the scale node.
		SetupMovingSpriteInGlobalPosition(fx, targetGlobalPosition, time, ease);
		SetupScalingSprite(fx, targetScale, time, ease);
	}
	
	public static void SetupMovingAndScalingSpriteEaseXYZ(Transition fx, Vector3 targetGlobalPosition, Vector3 targetScale, float time, 
	                                                      MathUtils.EaseEquation easeX, MathUtils.EaseEquation easeY, MathUtils.EaseEquation easeZ)
	{
		SetupMovingSpriteInGlobalPositionEaseXYZ(fx, targetGlobalPosition, time, easeX,easeY,easeZ);
		// Scale always eases with EaseInExpo, whatever easeX, easeY and easeZ are.
		SetupScalingSprite(fx, targetScale, time, new MathUtils.EaseEquation(MathUtils.EaseInExpo));
	}
	
	// z eases as y when no z ease is given
	public static void SetupMovingAndScalingSpriteEaseXYZ(Transition fx, Vector3 targetGlobalPosition, Vector3 targetScale, float time, 
	                                                      MathUtils.EaseEquation easeX, MathUtils.EaseEquation easeY)
	{
		SetupMovingAndScalingSpriteEaseXYZ(fx, targetGlobalPosition, targetScale, time, easeX, easeY, easeY);
	}
	
	public static void SetupMovingSpriteInGlobalPositionEaseXYZ(Transition fx, Vector3 target, float time, 
	                                                            MathUtils.EaseEquation easeX, MathUtils.EaseEquation easeY, MathUtils.EaseEquation easeZ)
	{
		fx.Reset();
		
		fx.ClearAllNode(); //<- or renew to reset..
		
		var node = fx.AddNode("pos");
		
		node.type = TRANS_TYPE.GLOBAL_POSITION;
		
		node.target.x = target.x;
		node.target.y = target.y;
		node.target.z = target.z;
		
		node.startTime = 0;
		
		node.duration = time;
		
		// Each axis takes its ease independently; a null ease keeps that axis's default.
		if(easeX!=null){
			node.EaseSRTX = easeX;
		}
		if(easeY!=null){
			node.EaseSRTY = easeY;
		}
		if(easeZ!=null){
			node.EaseSRTZ = easeZ;
		}
		
		fx.CommitNode(node);
	}
}
