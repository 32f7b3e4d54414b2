// Plays a script of timed input steps, one per line:  WHEN COMMAND [ARGS]
//   WHEN     a frame number, or +N for N frames after the previous step
//   click X Y      left press at (X, Y) then release on the next frame; X, Y in screen pixels from the top-left
//   press X Y | release X Y | move X Y
//   (for these four, "on TEXT" in place of X Y: the centre of the GUI button with that text drawn in the last frame)
//   key NAME       a KeyCode pressed then released on the next frame (keydown NAME / keyup NAME for one edge)
//   type TEXT      typed characters
//   scroll D       mouse wheel notches
//   scroll on TEXT the wheel over the view holding the GUI button with that text, as far as brings it into view
//   wait TEXT      holds the next steps until a log line contains TEXT (their +N then counts from that frame)
//   quit           ends the run
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace Host
{
	public class InputScript
	{
		private class Step { public bool Relative; public int Frame; public string Command; public string Args; }

		private readonly Queue<Step> mSteps = new Queue<Step>();
		private int mBase;
		private bool mWaiting;
		private bool mReleaseMouse;
		private readonly List<KeyCode> mReleaseKeys = new List<KeyCode>();
		public bool QuitRequested { get; private set; }

		public static InputScript Load(string path)
		{
			InputScript script = new InputScript();
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				string[] parts = line.Split(new[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
				Step step = new Step { Relative = parts[0].StartsWith("+"), Frame = int.Parse(parts[0].TrimStart('+')), Command = parts[1], Args = parts.Length > 2 ? parts[2] : "" };
				script.mSteps.Enqueue(step);
			}
			return script;
		}

		// Called before each frame with that frame's number.
		public void Apply(int frame, LogWatch log)
		{
			if (mReleaseMouse) { Input.SetMouseButton(0, false); mReleaseMouse = false; }
			foreach (KeyCode key in mReleaseKeys) Input.SetKey(key, false);
			mReleaseKeys.Clear();
			if (mWaiting)
			{
				if (log.Waiting != null) return;
				mWaiting = false;
				mBase = frame;
			}
			while (mSteps.Count > 0)
			{
				Step step = mSteps.Peek();
				int at = step.Relative ? mBase + step.Frame : step.Frame;
				if (at > frame) return;
				mSteps.Dequeue();
				mBase = frame;
				Run(step, log);
				if (mWaiting || mReleaseMouse) return;
			}
		}

		private void Run(Step step, LogWatch log)
		{
			Console.WriteLine("[Input] " + step.Command + " " + step.Args);
			string[] a = step.Args.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			switch (step.Command)
			{
				case "click": Move(a); Input.SetMouseButton(0, true); mReleaseMouse = true; break;
				case "press": Move(a); Input.SetMouseButton(0, true); break;
				case "release": Move(a); Input.SetMouseButton(0, false); break;
				case "move": Move(a); break;
				case "key": Input.SetKey(Key(a[0]), true); mReleaseKeys.Add(Key(a[0])); break;
				case "keydown": Input.SetKey(Key(a[0]), true); break;
				case "keyup": Input.SetKey(Key(a[0]), false); break;
				case "type": Input.AddInputString(step.Args); break;
				case "scroll": if (a[0] == "on") ScrollTo(Text(a)); else Input.AddMouseScroll(float.Parse(a[0], CultureInfo.InvariantCulture)); break;
				case "wait": mWaiting = true; log.Waiting = line => line.Contains(step.Args) && !line.StartsWith("[Input]"); break;
				case "quit": QuitRequested = true; break;
				default: throw new FormatException("unknown input command: " + step.Command);
			}
		}

		private static void Move(string[] a)
		{
			Vector2 at;
			Rect view;
			if (a[0] != "on") at = new Vector2(float.Parse(a[0], CultureInfo.InvariantCulture), float.Parse(a[1], CultureInfo.InvariantCulture));
			else if (!EngineHost.FindButton(Text(a), out at, out view) || !view.Contains(at)) throw new InvalidOperationException("no GUI button on screen: " + Text(a));
			Input.SetMousePosition(new Vector3(at.x, Screen.height - at.y, 0f));
		}

		private static string Text(string[] a) { return string.Join(" ", a, 1, a.Length - 1); }

		// The stand-in scrolls a view 20 px per notch (0.1 of the wheel axis); half a line of margin.
		private static void ScrollTo(string text)
		{
			if (!EngineHost.FindButton(text, out Vector2 at, out Rect view)) throw new InvalidOperationException("no GUI button " + text);
			float below = at.y + 10f - view.yMax, above = at.y - 10f - view.y;
			float notches = below > 0f ? Mathf.Ceil(below / 20f) : above < 0f ? Mathf.Floor(above / 20f) : 0f;
			Input.SetMousePosition(new Vector3(view.center.x, Screen.height - view.center.y, 0f));
			Input.AddMouseScroll(-0.1f * notches);
		}

		private static KeyCode Key(string name) { return (KeyCode)Enum.Parse(typeof(KeyCode), name, true); }
	}
}
