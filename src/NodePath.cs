/*
 * Draws a dotted curve through the active children of each TargetObjects entry, in edit mode too.
 * Draw deletes every child of this object and creates one "Inner Dot" container. For each target,
 * it fits a BezierPath through the world positions of that target's children and instantiates Dot
 * at each drawing point.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class NodePath : MonoBehaviour {
	
	public bool Enable = true;
	public Transform[] TargetObjects;
	public Transform Dot;
	
	[Range(0.1f,1)]
	public float curve = 0.3f;
	public int SegmentPerCurve = 10;
	
	public bool RedrawEveryFrame;
	private int currentResolution;
	private float timeToRedraw;
	private GameObject drawObject;
	
	// Use this for initialization
	private void Start () {
		Draw();
	}
	
	private void Draw()
	{
		if(!Enable) return;

		if(transform.childCount > 0)
		{
			// Children are destroyed from the last index down because each removal shifts the
			// indices of later children; DestroyImmediate removes them at once, including in edit
			// mode.
			for(int i=transform.childCount - 1;i>=0;i--)
			{
				DestroyImmediate(transform.GetChild(i).gameObject);
			}
		}
		
		drawObject = new GameObject("Inner Dot");

		drawObject.transform.parent = transform;
		drawObject.transform.localPosition = Vector3.zero;
		drawObject.transform.localScale = Vector3.one;
		
		foreach(Transform go in TargetObjects)
		{
			// Each target's scale is set before its children's world positions are read, so those
			// positions are taken at 1/APP_SCALE.
			go.transform.localScale = Vector3.one / Main.APP_SCALE;
			
			List<Vector3> mainPoints = new List<Vector3>();
			for(int i = 0; i < go.childCount; i++)
			{
				Transform vertex = go.GetChild(i);
				if(!vertex.gameObject.activeSelf)
					continue;
				
				mainPoints.Add(vertex.position);
			}
			BezierReduce(mainPoints);
		}
		
		// Scaling the container after the dots are placed multiplies their offsets from it by
		// APP_SCALE, and brings each dot's local scale of 1/APP_SCALE back to 1 relative to this
		// object.
		drawObject.transform.localScale = Vector3.one * Main.APP_SCALE;
	}
	
	private void BezierReduce(List<Vector3> mainPoints)
	{
		BezierPath path = new BezierPath();
		path.SamplePoints(mainPoints, 100, 1000, curve);
		List<Vector3> drawingPoint = path.GetDrawingPoints1(SegmentPerCurve);
		
		Vector3 scale = new Vector3(Main.APP_SCALE, Main.APP_SCALE, 1);
		
		for(int i=0;i<drawingPoint.Count;i++)
		{
			Vector3 cornerPoint = drawingPoint[i];
			// Every dot is flattened to this object's z.
			cornerPoint.z = transform.position .z;
			Transform cube = Instantiate(Dot, cornerPoint, Quaternion.identity) as Transform;
			cube.parent = drawObject.transform;
			cube.localScale = Vector3.one / Main.APP_SCALE;
		}
	}
}
