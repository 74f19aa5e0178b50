// Stand-in for UnityEngine.Input: the mouse, touches and keys the player sets for a frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static Vector3 mouse;
		private static bool held, down, up;
		private static bool axesReset;
		private static Touch[] current = new Touch[0];
		private static List<KeyCode> keysDown = new List<KeyCode>();
		private static bool multiTouch = true;

		static Input()
		{
			Engine.FrameEnded += EndFrame;
		}

		// --- the player's side ---

		public static void SetMouse(Vector3 position, bool pressed)
		{
			mouse = position;
			if (pressed && !held)
				down = true;
			if (!pressed && held)
				up = true;
			held = pressed;
		}

		// The first touch also moves the mouse, as touches do on a device.
		public static void SetTouches(Touch[] touches)
		{
			current = (Touch[])touches.Clone();
			if (touches.Length > 0)
				SetMouse(touches[0].position, touches[0].phase != TouchPhase.Ended);
		}

		public static void PressKey(KeyCode key)
		{
			keysDown.Add(key);
		}

		// A touch that began or moved holds still next frame; one that ended is gone.
		static void EndFrame()
		{
			down = false;
			up = false;
			axesReset = false;
			keysDown.Clear();
			List<Touch> next = new List<Touch>();
			foreach (Touch t in current)
			{
				if (t.phase == TouchPhase.Ended)
					continue;
				Touch still = t;
				still.phase = TouchPhase.Stationary;
				next.Add(still);
			}
			current = next.ToArray();
		}

		// --- the game's side ---

		public static Vector3 mousePosition
		{
			get { return mouse; }
		}

		public static bool GetMouseButton(int button)
		{
			return button == 0 && held && !axesReset;
		}

		public static bool GetMouseButtonDown(int button)
		{
			return button == 0 && down && !axesReset;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return button == 0 && up && !axesReset;
		}

		public static Touch[] touches
		{
			get
			{
				if (!multiTouch && current.Length > 1)
					return new Touch[] { current[0] };
				return (Touch[])current.Clone();
			}
		}

		public static bool multiTouchEnabled
		{
			get { return multiTouch; }
			set { multiTouch = value; }
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return !axesReset && keysDown.Contains(key);
		}

		// Unity's key names: "g", "0", "[0]", "[-]", "enter", "return", "escape".
		public static bool GetKeyDown(string name)
		{
			foreach (KeyCode key in keysDown)
			{
				if (KeyName(key) == name)
					return GetKeyDown(key);
			}
			return false;
		}

		// Buttons and keys read as released for the rest of the frame.
		public static void ResetInputAxes()
		{
			axesReset = true;
		}

		static string KeyName(KeyCode key)
		{
			if (key >= KeyCode.Alpha0 && key <= KeyCode.Alpha9)
				return ((int)(key - KeyCode.Alpha0)).ToString();
			if (key >= KeyCode.Keypad0 && key <= KeyCode.Keypad9)
				return "[" + (int)(key - KeyCode.Keypad0) + "]";
			switch (key)
			{
				case KeyCode.KeypadMinus:
					return "[-]";
				case KeyCode.KeypadEnter:
					return "enter";
				default:
					return key.ToString().ToLowerInvariant();
			}
		}
	}
}
