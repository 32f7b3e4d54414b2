using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Debug overlay kept across scenes: updates and draws its elements in OnGUI, sorted by Order().
/// F1 opens the overlay's menu; each element is told whether the menu is open. An element added
/// with behindProfiler stays hidden behind the closed menu. In the level editor only inEdit
/// elements show, in a level only inGame ones, in the front end all of them.
/// </summary>
public class DebugGUI : MonoBehaviour
{
	public interface Element
	{
		int Order();
		void DisplayGUI(bool inMenu);
		void UpdateGUI(bool inMenu);
	}

	private class Entry
	{
		public Element element;
		public bool inEdit;
		public bool behindProfiler;
		public bool inGame;
	}

	private static DebugGUI mInstance = null;
	// Static so elements may register before the overlay exists.
	private static List<Entry> mEntries = new List<Entry>();
	private bool mMenuOpen = false;

	public static void Create()
	{
		if (mInstance != null)
		{
			return;
		}
		GameObject go = new GameObject("DebugGUI");
		DontDestroyOnLoad(go);
		mInstance = go.AddComponent<DebugGUI>();
	}

	public static void Add(Element element, bool inEdit, bool behindProfiler, bool inGame)
	{
		Entry entry = new Entry();
		entry.element = element;
		entry.inEdit = inEdit;
		entry.behindProfiler = behindProfiler;
		entry.inGame = inGame;
		mEntries.Add(entry);
		mEntries.Sort((a, b) => a.element.Order().CompareTo(b.element.Order()));
	}

	private bool IsShown(Entry entry)
	{
		if (entry.behindProfiler && !mMenuOpen)
		{
			return false;
		}
		if (ConfigSwitcher.IsLevelEditor)
		{
			return entry.inEdit;
		}
		if (LevelLoader.Instance != null)
		{
			return entry.inGame;
		}
		return true;
	}

	/// <summary>
	/// Elements that are destroyed engine objects are dropped; the rest that show in this mode.
	/// </summary>
	private List<Entry> ShownEntries()
	{
		mEntries.RemoveAll(e => e.element is Object && (e.element as Object) == null);
		return mEntries.FindAll(IsShown);
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.F1))
		{
			mMenuOpen = !mMenuOpen;
		}
		foreach (Entry entry in ShownEntries())
		{
			entry.element.UpdateGUI(mMenuOpen);
		}
	}

	private void OnGUI()
	{
		List<Entry> shown = ShownEntries();
		if (shown.Count == 0)
		{
			return;
		}
		GUILayout.BeginArea(new Rect(10, 10, 400, Screen.height - 20));
		foreach (Entry entry in shown)
		{
			entry.element.DisplayGUI(mMenuOpen);
		}
		GUILayout.EndArea();
	}
}
