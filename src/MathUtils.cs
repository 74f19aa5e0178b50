using System;
using UnityEngine;

/// <summary>
/// Easing functions, each from start to end as t goes from 0 to 1 (t is not clamped), and a few
/// distances and angles.
/// </summary>
public class MathUtils
{
	public delegate float EaseEquation(float start, float end, float t);

	public static float Linear(float start, float end, float t)
	{
		return start + (end - start) * t;
	}

	public static float EaseInSine(float start, float end, float t)
	{
		return start + (end - start) * (1f - (float)Math.Cos(t * Math.PI / 2.0));
	}

	public static float EaseOutSine(float start, float end, float t)
	{
		return start + (end - start) * (float)Math.Sin(t * Math.PI / 2.0);
	}

	public static float EaseInOutQuad(float start, float end, float t)
	{
		float eased = t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
		return start + (end - start) * eased;
	}

	public static float EaseOutQuart(float start, float end, float t)
	{
		float u = 1f - t;
		return start + (end - start) * (1f - u * u * u * u);
	}

	// Exactly start at t = 0, where 2^(10(t-1)) alone would leave 1/1024.
	public static float EaseInExpo(float start, float end, float t)
	{
		if (t <= 0f)
		{
			return start;
		}
		return start + (end - start) * Mathf.Pow(2f, 10f * (t - 1f));
	}

	public static float DistanceVector2d(Vector2 a, Vector2 b)
	{
		float dx = b.x - a.x;
		float dy = b.y - a.y;
		return Mathf.Sqrt(dx * dx + dy * dy);
	}

	public static float GetDistanceBetweenPosition(Vector3 a, Vector3 b)
	{
		return Vector3.Distance(a, b);
	}

	/// <summary>
	/// The angle in degrees, 0 to 90, between the x axis and the line from a to b, whichever way
	/// the line goes; callers mirror it for leftward lines.
	/// </summary>
	public static float GetAngleBetweenPosition(Vector2 a, Vector2 b)
	{
		float dx = Mathf.Abs(b.x - a.x);
		float dy = b.y - a.y;
		return Mathf.Atan2(dy, dx) * 180f / Mathf.PI;
	}
}

public enum MoveDirection
{
	Up,
	Down,
	Left,
	Right
}
