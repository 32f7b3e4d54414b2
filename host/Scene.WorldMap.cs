using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	public static partial class SceneTable
	{
		// The world map: a HUD camera, the scrolling map camera, the map GUI and the HUD buttons under the radio group.
		static partial void WorldMap()
		{
			MakeCamera("AutoAdjustingCamera", true);
			MakeCamera("AutoAdjustingCamera_menu", false).tag = "Untagged";
			new GameObject("AudioListener").AddComponent<AudioListener>();
			new GameObject("RayCasterUpdater").AddComponent<RayCasterUpdater>();
			new GameObject("TutorialAnimation").AddComponent<TutorialAnimation>();
			new GameObject("StoryLog").AddComponent<StoryLog>();
			GameObject sheets = new GameObject("SpriteSheets");
			new GameObject("gui_mainmenu").transform.parent = sheets.transform;
			new GameObject("gui_worldmap").transform.parent = sheets.transform;
			GameObject group = new GameObject("RadioButtonsAndFriends", typeof(RadioButtonGroup));
			HudButton(group, "PlayiPad", typeof(PlayLevelButton), "PLAY", 830, 690);
			HudButton(group, "MyCityiPad", typeof(WorldMapMyCityButton), "WORLD_MAP_MY_CITY", 830, 12);
			HudButton(group, "GoToLevelButtoniPad", typeof(WorldMapBackButton), "RETURN_TO_MENU", 14, 12);
			HudButton(group, "MarketiPad", typeof(WorldMapMarketButton), "WORLD_MAP_MARKET", 14, 690);
			new GameObject("WorldMapGui").AddComponent<WorldMapGUI>();
			new GameObject("BGMPlayer").AddComponent<BGMPlayer>();
			new GameObject("ScreenLog", typeof(ScreenLog), typeof(MapLog));
		}

		// A scene button that builds itself in Start and does its own raycasting from the HUD camera.
		static void HudButton(GameObject parent, string name, System.Type action, string label, float x, float y)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			Button button = go.AddComponent<Button>();
			button.InstanciatedFromCode = false;
			button.DoesItsOwnRaycasting = true;
			button.ScreenPosition = new Vector2(x, y);
			button.NormalSpriteName = "button_main_medium_normal";
			button.DownSpriteName = "button_main_medium_down";
			button.OverSpriteName = "button_main_medium_rollover";
			button.DisabledSpriteName = "button_main_medium_disable";
			button.textLabel.textFromLocal = true;
			button.textLabel.text = label;
			button.textLabel.material = Resources.Load<Material>("GUI/RedLithosFontBlack");
			button.textLabel.font = Resources.Load<Font>("GUI/LithosPro-Black");
			go.AddComponent(action);
		}
	
		// Host side: nothing is drawn, so this prints the map whenever it changes, the camera at rest: its x, the level buttons
		// (number, medal, * when selected, "hidden" until revealed), the cinematic buttons and the info panel's texts
		// (level, gold time, money, best time).
		public class MapLog : MonoBehaviour
		{
			private string mLast;
			private float mLastX;

			private void LateUpdate()
			{
				float x = GameObject.Find("AutoAdjustingCamera_menu").transform.position.x;
				bool scrolling = x != mLastX;
				mLastX = x;
				if (scrolling)
					return;
				List<string> levels = new List<string>(), cinematics = new List<string>(), panel = new List<string>();
				foreach (LevelRadioButton b in FindObjectsOfType(typeof(LevelRadioButton)))
					levels.Add(b.Level + " " + b.GetComponent<RadioButton>().NormalSpriteName.Replace("worldmap_level_", "") + (b.transform.localScale.x == 0f ? " hidden" : "") + (b.selected ? "*" : ""));
				foreach (CinematicRadioButton b in FindObjectsOfType(typeof(CinematicRadioButton)))
					cinematics.Add(b.Level + (b.selected ? "*" : ""));
				List<TextMesh> texts = new List<TextMesh>((TextMesh[])FindObjectsOfType(typeof(TextMesh)));
				texts.Sort((a, b) => a.transform.position.y != b.transform.position.y ? b.transform.position.y.CompareTo(a.transform.position.y) : a.transform.position.x.CompareTo(b.transform.position.x));
				foreach (TextMesh t in texts)
					if (t.gameObject.layer == LayerMask.NameToLayer("WorldmapMenu") && t.transform.parent == null && t.renderer.enabled && t.text.Length > 0)
						panel.Add(t.text);
				levels.Sort((a, b) => int.Parse(a.Split(' ')[0]).CompareTo(int.Parse(b.Split(' ')[0])));
				string map = "x=" + Mathf.RoundToInt(x) + " | levels " + string.Join(", ", levels)
					+ " | cinematics " + string.Join(", ", cinematics) + " | panel " + string.Join(" ", panel).Replace("\n", " ");
				if (map != mLast)
					Console.WriteLine("[Map] " + map);
				mLast = map;
			}
		}
	}
}
