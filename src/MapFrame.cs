/*
 * Marks a Width by Height rectangle centred on this object with two child corner markers created
 * in Start, and exposes their world coordinates as edges. Left, Bottom, Right and Top read the
 * markers, so they follow the object's movement and scale, and Start must have run first.
 */
using UnityEngine;

public class MapFrame : MonoBehaviour {

	public float Width;
	public float Height;
	public float MaxWidth;
	public float MaxHeight;
	Transform UpperRight;
	Transform LowerLeft;
	
	public float	Left {
		get{
			return LowerLeft.position.x;
		}
	}
	
	public float Bottom {
		get{
			return LowerLeft.position.y;
		}
	}
	
	public float Right {
		get{
			return UpperRight.position.x;
		}
	}
	
	public float Top {
		get{
			return UpperRight.position.y;
		}
	}

	// Use this for initialization
	public void Start () {
		UpperRight = new GameObject("UR").transform;
		UpperRight.parent = transform;
		UpperRight.localPosition = new Vector3(Width / 2,Height / 2,0);
		LowerLeft = new GameObject("LL").transform;
		LowerLeft.parent = transform;
		LowerLeft.localPosition = new Vector3(-Width / 2,-Height/ 2,0);
	}
}
