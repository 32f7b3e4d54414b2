// Stand-in for the Unity engine: immediate-mode GUI. Nothing is drawn; controls answer the input
// fed through Input. A click is a left press and release that both fall in the control's rectangle
// (GUI space: y from the top of the screen, through the inverse of GUI.matrix, relative to the open
// GUILayout area or scroll view and clipped by it); the control returns true in the frame of the release.
// A text field has the keyboard when the last left press fell in it, or when GUI.FocusControl named it
// after that press; it then takes this frame's Input string ('\b' erases one character).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUI
	{
		static int sFrame = -1;
		static GUISkin sSkin;
		static Color sColor = Color.white;
		static Matrix4x4 sMatrix = Matrix4x4.identity;
		static string sNextName, sFocusName;
		static int sFocusPress = -1;

		// Offset of the open GUILayout area / scroll view and its clip rectangle, both in GUI space.
		internal static Vector2 sOffset;
		internal static Rect? sClip;

		// Called before each OnGUI pass (and by itself at the first GUI call of a frame): fresh state as in Unity.
		internal static void BeginOnGUI()
		{
			sFrame = Time.frameCount;
			sSkin = null;
			sColor = Color.white;
			sMatrix = Matrix4x4.identity;
			sNextName = null;
			sOffset = Vector2.zero;
			sClip = null;
			GUILayout.Reset();
		}

		internal static void Sync()
		{
			if (sFrame != Time.frameCount)
				BeginOnGUI();
		}

		public static GUISkin skin { get { Sync(); return sSkin ?? (sSkin = new GUISkin()); } set { Sync(); sSkin = value; } }
		public static Color color { get { Sync(); return sColor; } set { Sync(); sColor = value; } }
		public static Matrix4x4 matrix { get { Sync(); return sMatrix; } set { Sync(); sMatrix = value; } }

		internal static Vector2 ToGUI(Vector3 screen)
		{
			Vector3 p = sMatrix.inverse.MultiplyPoint(new Vector3(screen.x, Screen.height - screen.y, 0f));
			return new Vector2(p.x, p.y);
		}

		internal static bool Hit(Rect local, Vector3 screen)
		{
			Vector2 p = ToGUI(screen);
			return local.Contains(p - sOffset) && (sClip == null || sClip.Value.Contains(p));
		}

		static string TakeName()
		{
			Sync();
			string name = sNextName;
			sNextName = null;
			return name;
		}

		static bool Clicked(Rect r)
		{
			TakeName();
			return Input.GetMouseButtonUp(0) && Hit(r, Input.sPressPosition[0]) && Hit(r, Input.sReleasePosition[0]);
		}

		public static bool Button(Rect position, string text) { Shown(position, text); return Clicked(position); }

		// Buttons by text as last drawn: the frame, the centre and the view clipping it (area or scroll view), on screen
		// in pixels from the top-left.
		internal static readonly Dictionary<string, Tuple<int, Vector2, Rect>> sButtons = new Dictionary<string, Tuple<int, Vector2, Rect>>();

		static void Shown(Rect r, string text)
		{
			Sync();
			Vector2 min = Vector2.zero, max = new Vector2(Screen.width, Screen.height);
			if (sClip != null) { min = sMatrix.MultiplyPoint(sClip.Value.position); max = sMatrix.MultiplyPoint(sClip.Value.position + sClip.Value.size); }
			sButtons[text] = Tuple.Create(Time.frameCount, (Vector2)sMatrix.MultiplyPoint(r.center + sOffset), Rect.MinMaxRect(min.x, min.y, max.x, max.y));
		}

		public static bool Button(Rect position, GUIContent content) { return Clicked(position); }

		public static void Label(Rect position, string text) { TakeName(); }
		public static void Label(Rect position, string text, GUIStyle style) { TakeName(); }
		public static void Box(Rect position, string text) { TakeName(); }

		public static string TextField(Rect position, string text) { return Edit(position, text, false); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Edit(position, text, false); }

		internal static string Edit(Rect position, string text, bool multiline)
		{
			string name = TakeName();
			bool focused = sFocusName != null && sFocusPress == Input.sPressCount
				? name == sFocusName
				: Input.sPressCount > 0 && Hit(position, Input.sPressPosition[0]);
			if (!focused || Input.inputString.Length == 0)
				return text;
			System.Text.StringBuilder sb = new System.Text.StringBuilder(text ?? "");
			foreach (char c in Input.inputString)
			{
				if (c == '\b')
				{
					if (sb.Length > 0)
						sb.Length--;
				}
				else if (c != '\n' && c != '\r' || multiline)
					sb.Append(c == '\r' ? '\n' : c);
			}
			return sb.ToString();
		}

		// Cells fill rows of xCount from the top left; a click on a cell selects it.
		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			TakeName();
			int rows = (texts.Length + xCount - 1) / xCount;
			float w = position.width / xCount, h = position.height / Mathf.Max(1, rows);
			for (int i = 0; i < texts.Length; i++)
				if (Clicked(new Rect(position.x + (i % xCount) * w, position.y + (i / xCount) * h, w, h)))
					return i;
			return selected;
		}

		public static void SetNextControlName(string name) { Sync(); sNextName = name; }

		// The named control keeps the keyboard until the next left press.
		public static void FocusControl(string name)
		{
			Sync();
			sFocusName = name;
			sFocusPress = Input.sPressCount;
		}
	}
}
