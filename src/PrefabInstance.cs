/*
 * Holds a prefab reference on an object; it runs in edit mode and has no behaviour of its own.
 */
using UnityEngine;


[ExecuteInEditMode]
public class PrefabInstance : MonoBehaviour {
	
	public GameObject prefab;
}
