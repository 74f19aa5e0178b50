// Stand-in for UnityEngine.GUI (immediate-mode debug buttons): draws nothing; a button is clicked when the mouse goes down inside it.
namespace UnityEngine
{
	public static class GUI
	{
		public static bool Button(Rect position, string text)
		{
			if (!Input.GetMouseButtonDown(0))
				return false;
			// GUI space runs down from the top of the screen.
			Vector3 mouse = Input.mousePosition;
			float y = Screen.height - mouse.y;
			return mouse.x >= position.x && mouse.x < position.x + position.width && y >= position.y && y < position.y + position.height;
		}
	}
}
