using System.IO;
using UnityEngine;
using Xunit;

public class EngineInputTests
{
	static BoxCollider2D Box(string name, Vector3 position, float size)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		BoxCollider2D box = go.AddComponent<BoxCollider2D>();
		box.size = new Vector2(size, size);
		return box;
	}

	static Collider2D HitAt(Camera cam, float x, float y)
	{
		Ray ray = cam.ScreenPointToRay(new Vector3(x, y, 0f));
		return Physics2D.OverlapPoint(new Vector2(ray.origin.x, ray.origin.y));
	}

	// Buttons (ClickItem2D) count a tap only when their own collider is the one hit: the nearest
	// to the camera among enabled colliders of active objects, through the pixel camera.
	[Fact]
	public void TapHitsTheNearestActiveCollider()
	{
		Engine.Reset(Path.Combine(Path.GetTempPath(), "engine-input-tests"), false);
		GameObject camObj = new GameObject("Camera");
		camObj.transform.position = new Vector3(50f, 50f, -100f);
		Camera cam = camObj.AddComponent<Camera>();

		BoxCollider2D back = Box("Back", new Vector3(150f, 150f, 0f), 200f);
		BoxCollider2D front = Box("Front", new Vector3(150f, 150f, -5f), 50f);
		Box("Hidden", new Vector3(150f, 150f, -10f), 50f).gameObject.SetActive(false);
		BoxCollider2D off = Box("Off", new Vector3(150f, 150f, -20f), 50f);
		off.enabled = false;

		Assert.Same(front, HitAt(cam, 110f, 110f));
		Assert.Same(back, HitAt(cam, 180f, 180f));
		Assert.Null(HitAt(cam, 250f, 250f));
	}
}
