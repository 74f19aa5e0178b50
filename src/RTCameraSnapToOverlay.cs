/*
 * For two seconds after Start, this camera moves over the overlay's x and y every half second. It
 * then scales both its orthographic size and its transform by the scale that the overlay inherits
 * from its parents.
 */
using UnityEngine;
using System.Collections;

public class RTCameraSnapToOverlay : MonoBehaviour {

    [SerializeField] private Transform overlay;

    private float startSize;
    private Camera cam;
    private float t = 0;
	
	// Use this for initialization
	void Start () {
        cam = GetComponent<Camera>();
        startSize = cam.orthographicSize;
        StartCoroutine(UpdateLayout());
	}

    private IEnumerator UpdateLayout()
    {
        t = 0;
        while (t < 2f)
        {
            var newPos = Vector3.zero;
            newPos.x = overlay.position.x;
            newPos.y = overlay.position.y;
            newPos.z = transform.position.z;
            transform.position = newPos;

            // Lossy over local x scale gives the scale from the overlay's parents; for example,
            // lossy 2 with local 1 doubles the starting size.
            float scale = overlay.lossyScale.x / overlay.localScale.x;
            cam.orthographicSize = startSize * scale;
            transform.localScale = new Vector3(scale, scale, 1);

            // Updates run at t = 0, 0.5, 1 and 1.5, four times in all.
            yield return new WaitForSeconds(0.5f);
            t += 0.5f;
        }
    }
}
