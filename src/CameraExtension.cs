/*
 * Adds half the screen's pixel width and height to the camera's x and y position.
 */
using UnityEngine;

public static class CameraExtension {
	public static Vector2 GetCenterPoint(this tk2dCamera cam) {
		Vector2 centerScreen = Vector2.zero;
		centerScreen.x = cam.transform.position.x + Screen.width / 2f;
		centerScreen.y = cam.transform.position.y + Screen.height / 2f;
		return centerScreen;
	}
}
