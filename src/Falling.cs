using UnityEngine;

/// <summary>
/// Drops its object from where it was placed, faster and faster; reset puts it back to fall
/// again (pooled effects are reused).
/// </summary>
public class Falling : MonoBehaviour
{
	public float gravity = 2000f;

	private Vector3 start;
	private float speed;
	private bool placed;

	void Awake()
	{
		start = transform.localPosition;
		placed = true;
	}

	void Update()
	{
		speed += gravity * Time.deltaTime;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, p.y - speed * Time.deltaTime, p.z);
	}

	public void reset()
	{
		if (!placed)
		{
			start = transform.localPosition;
			placed = true;
		}
		transform.localPosition = start;
		speed = 0f;
	}
}
