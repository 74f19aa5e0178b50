// Stand-in for UnityEngine.KeyCode: the keys the game reads (digits by their names "0" and "[0]"), with Unity's values.
namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13,
		Escape = 27,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		G = 103,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
		KeypadMinus = 269,
		KeypadEnter = 271
	}
}
