// Stand-in for the Unity engine: automatic IMGUI layout, simplified so a scripted click can reach a control.
// Without BeginArea the area is the whole screen. A vertical group stacks controls from its top, a
// horizontal one from its left, 4 px apart. A control is 20 px high (one 20 px line per text line for
// Label/Box) unless Height is given. Width: Width option; else in a vertical group the group's width;
// in a horizontal group 8 px per character + 8 for Label/Button/Box, the rest of the row for
// TextField/TextArea/HorizontalScrollbar. Max options cap both. FlexibleSpace takes no room. A scroll
// view shows its content moved up by the scroll position and clipped to the view; the wheel over it
// scrolls 20 px per notch.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class GUILayout
	{
		const float Line = 20f, Gap = 4f, CharWidth = 8f;

		class Group
		{
			public Rect rect;
			public bool horizontal;
			public float cursor, extent;
			public GUILayoutOption[] options;
			public bool area, scroll;
			public Vector2 savedOffset;
			public Rect? savedClip;
		}

		static readonly List<Group> sGroups = new List<Group>();

		internal static void Reset()
		{
			sGroups.Clear();
			sGroups.Add(new Group { rect = new Rect(0f, 0f, Screen.width, Screen.height) });
		}

		static Group Top { get { GUI.Sync(); return sGroups[sGroups.Count - 1]; } }

		static float? Option(GUILayoutOption[] options, GUILayoutOption.Kind kind)
		{
			if (options != null)
				foreach (GUILayoutOption o in options)
					if (o.kind == kind)
						return o.value;
			return null;
		}

		static float Remaining(Group g) { return Mathf.Max(0f, g.rect.width - g.cursor); }

		static Rect Place(Group g, float w, float h)
		{
			Rect r = g.horizontal ? new Rect(g.rect.x + g.cursor, g.rect.y, w, h) : new Rect(g.rect.x, g.rect.y + g.cursor, w, h);
			g.cursor += (g.horizontal ? w : h) + Gap;
			g.extent = Mathf.Max(g.extent, g.horizontal ? h : w);
			return r;
		}

		// contentWidth < 0: the control stretches over the rest of a horizontal row.
		static Rect Next(float contentWidth, float contentHeight, GUILayoutOption[] options)
		{
			Group g = Top;
			float w = Option(options, GUILayoutOption.Kind.Width) ?? (!g.horizontal ? g.rect.width : contentWidth >= 0f ? contentWidth : Remaining(g));
			float h = Option(options, GUILayoutOption.Kind.Height) ?? contentHeight;
			w = Mathf.Min(w, Option(options, GUILayoutOption.Kind.MaxWidth) ?? w);
			h = Mathf.Min(h, Option(options, GUILayoutOption.Kind.MaxHeight) ?? h);
			return Place(g, w, h);
		}

		static Rect NextText(string text, GUILayoutOption[] options)
		{
			text = text ?? "";
			int lines = 1, longest = 0, run = 0;
			foreach (char c in text)
			{
				if (c == '\n') { lines++; run = 0; }
				else longest = Mathf.Max(longest, ++run);
			}
			return Next(longest * CharWidth + 8f, lines * Line, options);
		}

		static Group Open(bool horizontal, GUILayoutOption[] options)
		{
			Group p = Top;
			Group g = new Group { horizontal = horizontal, options = options };
			float x = p.rect.x + (p.horizontal ? p.cursor : 0f), y = p.rect.y + (p.horizontal ? 0f : p.cursor);
			float w = Option(options, GUILayoutOption.Kind.Width) ?? (p.horizontal ? Remaining(p) : p.rect.width);
			float h = Option(options, GUILayoutOption.Kind.Height) ?? (p.horizontal ? p.rect.height : Mathf.Max(0f, p.rect.height - p.cursor));
			g.rect = new Rect(x, y, w, h);
			sGroups.Add(g);
			return g;
		}

		static void Close()
		{
			if (sGroups.Count < 2)
				return;
			Group g = Top;
			sGroups.RemoveAt(sGroups.Count - 1);
			if (g.area || g.scroll)
			{
				GUI.sOffset = g.savedOffset;
				GUI.sClip = g.savedClip;
			}
			if (g.area)
				return;
			Group p = Top;
			float used = Mathf.Max(0f, g.cursor - Gap);
			float w = g.scroll ? g.rect.width : Option(g.options, GUILayoutOption.Kind.Width) ?? (p.horizontal ? (g.horizontal ? used : g.extent) : g.rect.width);
			float h = g.scroll ? g.rect.height : Option(g.options, GUILayoutOption.Kind.Height) ?? (g.horizontal ? g.extent : used);
			Place(p, w, h);
		}

		public static void BeginArea(Rect screenRect)
		{
			GUI.Sync();
			Group g = new Group { area = true, savedOffset = GUI.sOffset, savedClip = GUI.sClip };
			GUI.sOffset += screenRect.position;
			GUI.sClip = new Rect(GUI.sOffset.x, GUI.sOffset.y, screenRect.width, screenRect.height);
			g.rect = new Rect(0f, 0f, screenRect.width, screenRect.height);
			sGroups.Add(g);
		}

		public static void EndArea() { Close(); }
		public static void BeginHorizontal(params GUILayoutOption[] options) { Open(true, options); }
		public static void EndHorizontal() { Close(); }
		public static void BeginVertical(params GUILayoutOption[] options) { Open(false, options); }
		public static void EndVertical() { Close(); }

		/// <summary>
		/// alwaysShowHorizontal and alwaysShowVertical are ignored and no scrollbar takes room. The
		/// position is clamped only at the top, unlike Unity, which keeps it within the content.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			Group view = Open(false, options);
			view.scroll = true;
			view.savedOffset = GUI.sOffset;
			view.savedClip = GUI.sClip;
			Vector2 origin = GUI.sOffset + view.rect.position;
			Rect clip = new Rect(origin.x, origin.y, view.rect.width, view.rect.height);
			float wheel = Input.GetAxis("Mouse ScrollWheel");
			if (wheel != 0f && clip.Contains(GUI.ToGUI(Input.mousePosition)))
				scrollPosition.y = Mathf.Max(0f, scrollPosition.y - wheel * 200f);
			GUI.sClip = clip;
			GUI.sOffset = origin - scrollPosition;
			sGroups.Add(new Group { rect = new Rect(0f, 0f, view.rect.width, float.MaxValue) });
			return scrollPosition;
		}

		public static void EndScrollView()
		{
			Close();
			Close();
		}

		public static void Space(float pixels) { Top.cursor += pixels; }
		public static void FlexibleSpace() { GUI.Sync(); }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Label(NextText(text, options), text); }
		public static void Box(string text, params GUILayoutOption[] options) { GUI.Box(NextText(text, options), text); }
		/// <summary>
		/// The style is ignored here and in the Button overload below, so it never changes the
		/// rect; in Unity the style's font and padding size the control.
		/// </summary>
		public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(NextText(text, options), text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Button(NextText(text, options), text); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Button(NextText(text, options), text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Edit(Next(-1f, Line, options), text, false); }
		/// <summary>
		/// Takes one 20 px line however many lines the text holds, unlike Unity, where a text area
		/// grows with its text.
		/// </summary>
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Edit(Next(-1f, Line, options), text, true); }

		/// <summary>
		/// Takes room only: the value comes back as given and no input moves it, unlike Unity,
		/// where dragging the bar changes it. The same holds for VerticalScrollbar.
		/// </summary>
		public static float HorizontalScrollbar(float value, float size, float leftValue, float rightValue, params GUILayoutOption[] options)
		{
			Next(-1f, Line, options);
			return value;
		}

		public static float VerticalScrollbar(float value, float size, float topValue, float bottomValue, params GUILayoutOption[] options)
		{
			Next(Line, Line, options);
			return value;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(GUILayoutOption.Kind.Width, width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(GUILayoutOption.Kind.Height, height); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(GUILayoutOption.Kind.MaxWidth, maxWidth); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(GUILayoutOption.Kind.MaxHeight, maxHeight); }
	}
}
