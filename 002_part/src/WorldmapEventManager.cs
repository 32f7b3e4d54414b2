using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Runs a world map event script ("WorldmapEvents/Episode_n/name"), one event per line: a command
/// (e.g. "spritefadein:name:1.5"), then optionally the seconds to wait before the next line. Each
/// command goes to the registered listeners; a listener may pause the script until an animation ends.
/// </summary>
public class WorldmapEventManager
{
	public abstract class WorldmapCommand
	{
		public class Simple : WorldmapCommand
		{
			public Simple(string action) { Action = action; }
			public string Action { get; private set; }
		}
	}

	private class WorldmapEvent
	{
		public WorldmapEvent(WorldmapCommand command, float wait)
		{
			Command = command;
			Wait = wait;
		}
		public WorldmapCommand Command { get; private set; }
		public float Wait { get; private set; }
	}

	public static bool IsPaused { get; set; }
	public static bool IsActive { get { return events.Count > 0; } }

	private static Queue<WorldmapEvent> events = new Queue<WorldmapEvent>();
	private static bool eventStarted = false;
	private static float elapsed = 0f;
	private static System.Action<WorldmapCommand> commandCallback = null;

	public static void Load(string name)
	{
		events.Clear();
		eventStarted = false;

		TextAsset file = AssetLoader.Load<TextAsset>(WorldMapGUI.WorldMapEventsPath + name, false);
		if (file == null)
		{
			Debug.LogError("No world map events " + name);
			return;
		}

		StringReader reader = new StringReader(file.text);
		string line;
		while ((line = reader.ReadLine()) != null)
		{
			string[] tokens = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (tokens.Length == 0)
			{
				continue;
			}
			// A bad line is logged and dropped; the rest of the script still runs.
			try
			{
				float wait = tokens.Length > 1 ? float.Parse(tokens[1], CultureInfo.InvariantCulture) : 0f;
				events.Enqueue(new WorldmapEvent(new WorldmapCommand.Simple(tokens[0]), wait));
			}
			catch (Exception e)
			{
				Debug.LogError(line + "\n" + e);
			}
		}
	}

	public static void RegisterCommand(System.Action<WorldmapCommand> callback)
	{
		commandCallback += callback;
	}

	public static void UnregisterCommand(System.Action<WorldmapCommand> callback)
	{
		commandCallback -= callback;
	}

	/// <summary>
	/// Sends each command in turn and waits its seconds; nothing advances while paused. A script
	/// left with no listener (its map was closed) is dropped.
	/// </summary>
	public static void Update()
	{
		if (commandCallback == null)
		{
			events.Clear();
			return;
		}
		if (!IsPaused && eventStarted)
		{
			elapsed += Time.deltaTime;
		}
		while (!IsPaused && events.Count > 0)
		{
			WorldmapEvent current = events.Peek();
			if (!eventStarted)
			{
				eventStarted = true;
				elapsed = 0f;
				// A listener may unregister, or load another script, from here.
				if (commandCallback != null)
				{
					commandCallback(current.Command);
				}
				continue;
			}
			if (elapsed < current.Wait)
			{
				return;
			}
			events.Dequeue();
			eventStarted = false;
		}
	}
}
