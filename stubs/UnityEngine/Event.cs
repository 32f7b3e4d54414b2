// Stand-in for the Unity engine: IMGUI Event. Event.current describes this frame's input:
// a key pressed this frame, else a mouse press or release, else a repaint.
using System;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, KeyDown = 4, KeyUp = 5, Repaint = 7 }

	public class Event
	{
		internal static Event sCurrent;

		public EventType type;
		public KeyCode keyCode;
		public Vector2 mousePosition;

		/// <summary>
		/// Never null here and one event per frame; Unity's is null outside OnGUI and delivers
		/// several events each frame.
		/// </summary>
		public static Event current
		{
			get
			{
				if (sCurrent == null)
				{
					sCurrent = new Event { type = EventType.Repaint };
					if (Input.keysDown.Any())
					{
						sCurrent.type = EventType.KeyDown;
						sCurrent.keyCode = Input.keysDown.First();
					}
					else if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0))
					{
						sCurrent.type = Input.GetMouseButtonDown(0) ? EventType.MouseDown : EventType.MouseUp;
						sCurrent.mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
					}
				}
				return sCurrent;
			}
		}

		// "return", "a", "1", "escape", "[enter]" (keypad enter), "[5]" (keypad 5).
		public static Event KeyboardEvent(string key)
		{
			// Modifier prefixes Unity accepts, such as "#" or "^", are not parsed.
			Event e = new Event { type = EventType.KeyDown };
			KeyCode code;
			if (key == "[enter]")
				e.keyCode = KeyCode.KeypadEnter;
			else if (key.Length == 3 && key[0] == '[' && char.IsDigit(key[1]))
				e.keyCode = KeyCode.Keypad0 + (key[1] - '0');
			else if (key.Length == 1 && char.IsDigit(key[0]))
				e.keyCode = KeyCode.Alpha0 + (key[0] - '0');
			else if (Enum.TryParse(key, true, out code))
				e.keyCode = code;
			return e;
		}

		public override bool Equals(object obj)
		{
			Event o = obj as Event;
			if (o == null || o.type != type)
				return false;
			if (type == EventType.KeyDown || type == EventType.KeyUp)
				return o.keyCode == keyCode;
			return (type == EventType.MouseDown || type == EventType.MouseUp) && o.mousePosition == mousePosition;
		}

		public override int GetHashCode() { return ((int)type << 16) ^ (int)keyCode; }
	}
}
