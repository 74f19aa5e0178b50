using System.Collections;
using UnityEngine;

/// <summary>
/// Fades the sprites and texts under its object out over a time (at once for 0).
/// </summary>
public class AnimationHelper : MonoBehaviour
{
	public void FadeOut(float duration)
	{
		StopAllCoroutines();
		if (duration <= 0f || !gameObject.activeInHierarchy)
		{
			SetAlpha(0f);
			return;
		}
		StartCoroutine(Fade(duration));
	}

	private IEnumerator Fade(float duration)
	{
		float t = 0f;
		while (t < 1f)
		{
			t += Time.deltaTime / duration;
			SetAlpha(Mathf.Lerp(1f, 0f, t));
			yield return null;
		}
		SetAlpha(0f);
	}

	private void SetAlpha(float alpha)
	{
		foreach (SpriteRenderer r in GetComponentsInChildren<SpriteRenderer>())
		{
			Color c = r.color;
			r.color = new Color(c.r, c.g, c.b, alpha);
		}
		foreach (TextMesh m in GetComponentsInChildren<TextMesh>())
		{
			Color c = m.color;
			m.color = new Color(c.r, c.g, c.b, alpha);
		}
	}
}
