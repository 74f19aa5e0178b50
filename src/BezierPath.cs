using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A smooth path through points: the points closer than a distance to the last one kept are
/// dropped, and each stretch between kept points becomes a cubic Bezier curve whose handles lie
/// along the neighbours' direction, scaled by the curve factor.
/// </summary>
public class BezierPath
{
	private List<Vector3> controlPoints = new List<Vector3>();

	/// <summary>
	/// minSqrDistance and maxSqrDistance are squared distances: a point nearer the last kept one
	/// than the first is dropped; a stretch longer than the second gets midpoints until it is not.
	/// </summary>
	public void SamplePoints(List<Vector3> sourcePoints, float minSqrDistance, float maxSqrDistance, float scale)
	{
		List<Vector3> kept = new List<Vector3>();
		if (sourcePoints.Count == 0)
		{
			controlPoints.Clear();
			return;
		}
		kept.Add(sourcePoints[0]);
		for (int i = 1; i < sourcePoints.Count; i++)
		{
			Vector3 last = kept[kept.Count - 1];
			float sqr = SqrLength(sourcePoints[i] - last);
			if (sqr < minSqrDistance && i < sourcePoints.Count - 1)
			{
				continue;
			}
			// Halving a stretch quarters its squared length.
			int pieces = 1;
			while (sqr / (pieces * pieces) > maxSqrDistance)
			{
				pieces *= 2;
			}
			for (int k = 1; k <= pieces; k++)
			{
				kept.Add(last + (sourcePoints[i] - last) * (k / (float)pieces));
			}
		}
		Interpolate(kept, scale);
	}

	private void Interpolate(List<Vector3> points, float scale)
	{
		controlPoints.Clear();
		if (points.Count < 2)
		{
			controlPoints.AddRange(points);
			return;
		}
		for (int i = 0; i < points.Count; i++)
		{
			Vector3 p = points[i];
			if (i == 0)
			{
				controlPoints.Add(p);
				controlPoints.Add(p + (points[1] - p) * scale);
			}
			else if (i == points.Count - 1)
			{
				controlPoints.Add(p + (points[i - 1] - p) * scale);
				controlPoints.Add(p);
			}
			else
			{
				Vector3 across = points[i + 1] - points[i - 1];
				float acrossLength = Mathf.Sqrt(SqrLength(across));
				Vector3 tangent = acrossLength > 0f ? across / acrossLength : across;
				float back = Mathf.Sqrt(SqrLength(p - points[i - 1])) * scale;
				float forth = Mathf.Sqrt(SqrLength(points[i + 1] - p)) * scale;
				controlPoints.Add(p - tangent * back);
				controlPoints.Add(p);
				controlPoints.Add(p + tangent * forth);
			}
		}
	}

	/// <summary>
	/// The points to draw: segmentsPerCurve steps along each curve, ends included once.
	/// </summary>
	public List<Vector3> GetDrawingPoints1(int segmentsPerCurve)
	{
		List<Vector3> drawing = new List<Vector3>();
		if (controlPoints.Count < 4)
		{
			drawing.AddRange(controlPoints);
			return drawing;
		}
		int curves = (controlPoints.Count - 1) / 3;
		for (int c = 0; c < curves; c++)
		{
			int start = c * 3;
			for (int j = c == 0 ? 0 : 1; j <= segmentsPerCurve; j++)
			{
				float t = j / (float)segmentsPerCurve;
				float u = 1f - t;
				drawing.Add(controlPoints[start] * (u * u * u) + controlPoints[start + 1] * (3f * u * u * t) + controlPoints[start + 2] * (3f * u * t * t) + controlPoints[start + 3] * (t * t * t));
			}
		}
		return drawing;
	}

	private static float SqrLength(Vector3 v)
	{
		return v.x * v.x + v.y * v.y + v.z * v.z;
	}
}
