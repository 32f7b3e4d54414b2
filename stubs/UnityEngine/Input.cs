// Stand-in for the Unity engine: Input, fed by the host through the public Set*/Add* methods.
// Changes made between frames become visible at the next BeginFrame; Down/Up last exactly one frame.
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Touch
	{
		public TouchPhase phase;
	}

	public static class Input
	{
		static Vector3 sMousePosition;
		static readonly bool[] sHeldNow = new bool[3], sHeld = new bool[3];
		static readonly HashSet<int> sPendingDown = new HashSet<int>(), sPendingUp = new HashSet<int>(), sDown = new HashSet<int>(), sUp = new HashSet<int>();
		static readonly HashSet<KeyCode> sKeysNow = new HashSet<KeyCode>(), sKeys = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> sPendingKeyDown = new HashSet<KeyCode>(), sPendingKeyUp = new HashSet<KeyCode>(), sKeyDown = new HashSet<KeyCode>(), sKeyUp = new HashSet<KeyCode>();
		static string sPendingString = "", sInputString = "";
		static float sPendingScroll, sScroll;

		// Screen position (y from the bottom) of the last press and release of each button, and a count of left presses.
		internal static readonly Vector3[] sPressPosition = new Vector3[3], sReleasePosition = new Vector3[3];
		internal static int sPressCount;

		public static void SetMousePosition(Vector3 position) { sMousePosition = position; }

		public static void SetMouseButton(int button, bool down)
		{
			if (sHeldNow[button] == down)
				return;
			sHeldNow[button] = down;
			if (down)
			{
				sPendingDown.Add(button);
				sPressPosition[button] = sMousePosition;
				if (button == 0)
					sPressCount++;
			}
			else
			{
				sPendingUp.Add(button);
				sReleasePosition[button] = sMousePosition;
			}
		}

		// Backspace and Return also type '\b' and '\n' into inputString, as in Unity.
		public static void SetKey(KeyCode key, bool down)
		{
			if (down ? !sKeysNow.Add(key) : !sKeysNow.Remove(key))
				return;
			(down ? sPendingKeyDown : sPendingKeyUp).Add(key);
			if (down && key == KeyCode.Backspace)
				sPendingString += "\b";
			else if (down && (key == KeyCode.Return || key == KeyCode.KeypadEnter))
				sPendingString += "\n";
		}

		public static void AddInputString(string text) { sPendingString += text; }

		// Wheel movement for the next frame, read as GetAxis("Mouse ScrollWheel") (0.1 per notch, up is positive).
		public static void AddMouseScroll(float delta) { sPendingScroll += delta; }

		internal static void BeginFrame()
		{
			Roll(sPendingDown, sDown);
			Roll(sPendingUp, sUp);
			Roll(sPendingKeyDown, sKeyDown);
			Roll(sPendingKeyUp, sKeyUp);
			sHeldNow.CopyTo(sHeld, 0);
			sKeys.Clear();
			sKeys.UnionWith(sKeysNow);
			sInputString = sPendingString;
			sPendingString = "";
			sScroll = sPendingScroll;
			sPendingScroll = 0f;
			Event.sCurrent = null;
		}

		static void Roll<T>(HashSet<T> pending, HashSet<T> frame)
		{
			frame.Clear();
			frame.UnionWith(pending);
			pending.Clear();
		}

		// Forgets every held button, key, press and GUI focus (EngineHost.Reset between runs).
		internal static void Reset()
		{
			for (int i = 0; i < 3; i++)
				sHeldNow[i] = false;
			sKeysNow.Clear();
			sPendingDown.Clear(); sPendingUp.Clear(); sPendingKeyDown.Clear(); sPendingKeyUp.Clear();
			sPendingString = "";
			sPendingScroll = 0f;
			sMousePosition = Vector3.zero;
			sPressCount = 0;
			BeginFrame();
			GUI.FocusControl(null);
			GUI.BeginOnGUI();
		}

		internal static string inputString { get { return sInputString; } }
		internal static IEnumerable<KeyCode> keysDown { get { return sKeyDown; } }

		public static Vector3 mousePosition { get { return sMousePosition; } }
		public static bool GetMouseButton(int button) { return sHeld[button] || sDown.Contains(button); }
		public static bool GetMouseButtonDown(int button) { return sDown.Contains(button); }
		public static bool GetMouseButtonUp(int button) { return sUp.Contains(button); }
		public static bool GetKey(KeyCode key) { return sKeys.Contains(key) || sKeyDown.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return sKeyDown.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return sKeyUp.Contains(key); }
		public static float GetAxis(string axisName) { return axisName == "Mouse ScrollWheel" ? sScroll : 0f; }

		// The host is a desktop without a touch screen.
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }
	}
}
