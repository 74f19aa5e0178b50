/*
 * Each frame copies the target's world position onto this object, but only on the axes whose flag
 * is set, and the other axes keep their current value.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {

	[SerializeField] private Transform target;
	[SerializeField] private bool x;
	[SerializeField] private bool y;
	[SerializeField] private bool z;
		
	// Update is called once per frame
	private void Update ()
	{
		Vector3 newPos = Vector3.zero;
		
		newPos.x = x ? target.position.x : transform.position.x;
		newPos.y = y ? target.position.y : transform.position.y;
		newPos.z = z ? target.position.z : transform.position.z;
		
		transform.position = newPos;
	}
}
