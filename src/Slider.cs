using UnityEngine;

/// <summary>
/// A vertical scroller: a drag that starts inside its area (size, centred on origin, in its own
/// units) moves it up and down between minY and maxY. A touch that moves less than DRAG_LIMIT
/// pixels is a click for what lies on it (IsValidClick), not a scroll.
/// </summary>
public class Slider : MonoBehaviour
{
	public const float DRAG_LIMIT = 10f;

	private float minY;
	private float maxY;
	private Vector2 size;
	private Vector2 origin;

	private bool dragging;
	private bool scrolled;
	private float lastY;
	private float travelled;

	public bool IsValidClick
	{
		get { return !scrolled; }
	}

	public void Init(float minY, float maxY, Vector2 size, Vector2 origin)
	{
		this.minY = minY < maxY ? minY : maxY;
		this.maxY = minY < maxY ? maxY : minY;
		this.size = size;
		this.origin = origin;
		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(p.x, Mathf.Clamp(p.y, this.minY, this.maxY), p.z);
	}

	/// <summary>
	/// True while the touch is scrolling (it has moved past the limit).
	/// </summary>
	public bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
	{
		if (!enabled)
		{
			return false;
		}
		if (pressed)
		{
			dragging = Inside(ray.origin);
			scrolled = false;
			travelled = 0f;
			lastY = ray.origin.y;
			return false;
		}
		if (!dragging)
		{
			return false;
		}
		float dy = ray.origin.y - lastY;
		lastY = ray.origin.y;
		travelled += Mathf.Abs(dy);
		if (travelled > DRAG_LIMIT)
		{
			scrolled = true;
		}
		if (scrolled)
		{
			float scale = transform.parent != null ? transform.parent.lossyScale.y : 1f;
			Vector3 p = transform.localPosition;
			transform.localPosition = new Vector3(p.x, Mathf.Clamp(p.y + dy / scale, minY, maxY), p.z);
		}
		if (released)
		{
			dragging = false;
		}
		return scrolled;
	}

	private bool Inside(Vector3 world)
	{
		Vector3 local = transform.InverseTransformPoint(world);
		return Mathf.Abs(local.x - origin.x) <= size.x / 2f && Mathf.Abs(local.y - origin.y) <= size.y / 2f;
	}
}
