// Stand-in for UnityEngine.Camera: an orthographic pixel camera (as 2D Toolkit sets it) whose view's bottom-left is at its position.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private const float nearClipPlane = 0.3f;

		// Half the view's height in world units: by default one unit to a pixel.
		private float m_OrthographicSize = Screen.height / 2f;

		public float orthographicSize
		{
			get { return m_OrthographicSize; }
			set { m_OrthographicSize = value; }
		}

		// The first enabled camera tagged "MainCamera" on an active object.
		public static Camera main
		{
			get
			{
				foreach (GameObject go in Engine.LiveObjects())
				{
					if (!go.activeInHierarchy || go.tag != "MainCamera")
						continue;
					Camera cam = go.GetComponent<Camera>();
					if (cam != null && cam.enabled)
						return cam;
				}
				return null;
			}
		}

		float UnitsPerPixel()
		{
			return m_OrthographicSize * 2f / Screen.height;
		}

		// Starts on the near plane and looks along +z.
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = transform.position;
			float scale = UnitsPerPixel();
			return new Ray(new Vector3(origin.x + position.x * scale, origin.y + position.y * scale, origin.z + nearClipPlane), new Vector3(0f, 0f, 1f));
		}

		// For the player, to find an object's place on screen; z is the distance in front of the camera.
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 origin = transform.position;
			float scale = UnitsPerPixel();
			return new Vector3((position.x - origin.x) / scale, (position.y - origin.y) / scale, position.z - origin.z);
		}
	}
}
