/*
 * Updates AudioManager's position when the camera moves, if both exist.
 */
using UnityEngine;

public partial class SceneManager
{
	partial void MoveListener()
	{
		if (AudioManager.inst != null && Camera.main != null)
		{
			AudioManager.inst.UpdatePosition();
		}
	}
}
