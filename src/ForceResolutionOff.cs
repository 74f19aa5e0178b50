using UnityEngine;

public class ForceResolutionOff : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// A tk2dCamera is required on the same object. Forced resolution is switched off only
		// once, at Start.
		GetComponent<tk2dCamera>().forceResolutionInEditor = false;
	}
}
