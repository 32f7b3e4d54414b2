// Host side: nothing is drawn, so this prints the screen's texts (labels, then [buttons], top to bottom) whenever
// they change. A button without text shows its sprite name; "(off)" marks a disabled one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public class ScreenLog : MonoBehaviour
	{
		private string mLast;

		private void LateUpdate()
		{
			List<KeyValuePair<Vector2, string>> items = new List<KeyValuePair<Vector2, string>>();
			foreach (global::TextLabel label in FindObjectsOfType(typeof(global::TextLabel)))
				if (label.textMesh != null && label.Text.Length > 0)
					items.Add(new KeyValuePair<Vector2, string>(new Vector2(label.transform.position.x, -label.transform.position.y), label.Text));
			foreach (Button button in FindObjectsOfType(typeof(Button)))
				if (button.ButtonIsVisible && button.NormalButtonSprite != null)
				{
					string text = button.textLabel.Textmesh != null && button.textLabel.Text.Length > 0 ? button.textLabel.Text : button.NormalSpriteName;
					items.Add(new KeyValuePair<Vector2, string>(button.ScreenPosition, "[" + text + (button.ButtonIsEnable ? "]" : " (off)]")));
				}
			items.Sort((a, b) => a.Key.y != b.Key.y ? a.Key.y.CompareTo(b.Key.y) : a.Key.x.CompareTo(b.Key.x));
			string screen = string.Join(" | ", items.ConvertAll(i => i.Value)).Replace("\n", " ");
			if (screen != mLast)
				Console.WriteLine("[Screen] " + screen);
			mLast = screen;
		}
	}
}
