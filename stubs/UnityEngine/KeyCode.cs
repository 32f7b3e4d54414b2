// Stand-in for the Unity engine: KeyCode (Unity's values).
namespace UnityEngine
{
	/// <summary>
	/// Holds only a subset of Unity's KeyCode members.
	/// </summary>
	public enum KeyCode
	{
		Backspace = 8, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, D = 100, E, I = 105, P = 112, Q, W = 119, Z = 122,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter = 271,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, F1 = 282,
		RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, LeftAlt = 308
	}
}
