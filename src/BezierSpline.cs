using UnityEngine;

/// <summary>
/// One cubic Bezier curve (points 0 and 3 the ends, 1 and 2 the handles) with a table of its
/// length, so a point can be had by share of the length as well as by curve parameter.
/// </summary>
public class BezierSpline : MonoBehaviour
{
	private Vector3[] points = new Vector3[4];
	// lengths[i]: the length from the start to parameter i / (lengths.Length - 1).
	private float[] lengths = new float[] { 0f, 0f };

	public void SetControlPoint(int index, Vector3 point)
	{
		points[index] = point;
	}

	public void GenerateLUT(int samples)
	{
		lengths = new float[samples + 1];
		Vector3 previous = GetPoint(0f);
		for (int i = 1; i <= samples; i++)
		{
			Vector3 p = GetPoint(i / (float)samples);
			lengths[i] = lengths[i - 1] + Vector3.Distance(previous, p);
			previous = p;
		}
	}

	public Vector3 GetPoint(float t)
	{
		float u = 1f - t;
		return points[0] * (u * u * u) + points[1] * (3f * u * u * t) + points[2] * (3f * u * t * t) + points[3] * (t * t * t);
	}

	// The curve's tangent at parameter t, of unit length.
	public Vector3 GetDirection(float t)
	{
		float u = 1f - t;
		Vector3 d = (points[1] - points[0]) * (3f * u * u) + (points[2] - points[1]) * (6f * u * t) + (points[3] - points[2]) * (3f * t * t);
		float m = Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
		return m > 0f ? d / m : d;
	}

	/// <summary>
	/// The parameter at which that share of the curve's length lies (from the table).
	/// </summary>
	public float GetProgressFromLengthPercentage(float percentage)
	{
		int last = lengths.Length - 1;
		float total = lengths[last];
		if (total <= 0f)
		{
			return percentage;
		}
		float wanted = Mathf.Clamp(percentage, 0f, 1f) * total;
		for (int i = 1; i <= last; i++)
		{
			if (lengths[i] >= wanted)
			{
				float span = lengths[i] - lengths[i - 1];
				float f = span > 0f ? (wanted - lengths[i - 1]) / span : 0f;
				return (i - 1 + f) / last;
			}
		}
		return 1f;
	}

	public Vector3 GetPointFromPercentage(float percentage, bool byLength)
	{
		return GetPoint(byLength ? GetProgressFromLengthPercentage(percentage) : percentage);
	}
}
