// Host side: nothing is drawn, so this prints the level as it changes on screen: the buildings and their states, the
// workers and priests on the roads, the HUD (resources, objectives), the bottom menu's buttons and the results.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Each frame after the level has loaded, prints the level's buildings, workers, priests, HUD,
	/// objectives, menu buttons and results, but only the lines whose text differs from what was
	/// last printed under the same key.
	/// </summary>
	public class LevelLog : MonoBehaviour
	{
		/// <summary>
		/// Holds the last text shown per key: this component, each building, character, objective
		/// and the resource manager, or a type for one-off lines. Entries are never removed, so a
		/// destroyed object's last line stays here.
		/// </summary>
		private readonly Dictionary<object, string> mShown = new Dictionary<object, string>();

		private void Show(object key, string text)
		{
			string old;
			// A key seen for the first time always prints; after that it prints only when its text
			// changes.
			if (!mShown.TryGetValue(key, out old) || old != text)
				Console.WriteLine("[Level] " + text);
			mShown[key] = text;
		}

		private void LateUpdate()
		{
			if (!global::LevelLoader.IsLoaded)
				return;
			int level = global::LevelLoader.Instance.GetCurrentLevel();
			// Keyed on this, so the line repeats only when the current level number changes.
			Show(this, "level " + level + " loaded");
			foreach (Building b in BuildingManager.Instance().GetBuildings())
				Show(b, b.GetBuildingInfo().buildingType + "#" + b.GetUniqueID() + " at (" + b.GridPosX + "," + b.GridPosY + "): " + b.CurrentState.BuildingStateID);
			foreach (Character c in FindObjectsOfType(typeof(Character)))
				if (c is WorkerCharacter || c is PriestCharacter)
					Show(c, c.name + ": " + c.State.GetType().Name.Replace("CharacterState", "") + " " + c.GetAction());
			ResourceManager r = ResourceManager.Instance();
			Show(r, "HUD food " + r.GetGold() + ", stone " + r.GetStone() + ", joy " + r.GetJoy() + ", workers " + r.GetAvailableBuilders() + "/" + r.GetBuilders() + ", priests " + r.GetAvailablePriests() + "/" + r.GetPriests());
			foreach (Objective o in ObjectiveManager.Objectives)
				Show(o, "objective " + LocalizationManager.GetLocalizedText(o.Description + (o.FirstRequiredValue > 1 ? "_PLU" : "")).str.Replace("%%", o.FirstRequiredValue.ToString())
					+ (o.RemainingObjectiveTextMesh == null ? "" : " " + o.RemainingObjectiveTextMesh.text.Trim()) + (o.IsCompleted() ? ": met" : ""));
			List<string> buttons = new List<string>();
			foreach (InGameButtonBase item in FindObjectsOfType(typeof(InGameButtonBase)))
			{
				Button button = item.GetComponent<Button>();
				// Only buttons that have a normal sprite are listed.
				if (button.NormalButtonSprite != null)
					buttons.Add(button.mAssociatedAction + (button.ButtonIsEnable ? "" : " (disabled)"));
			}
			// Sorting makes the line independent of the order FindObjectsOfType returns, so a mere
			// reordering does not print it again.
			buttons.Sort();
			Show(typeof(BottomMenuGUI), "menu: " + string.Join(", ", buttons));
			if (ObjectiveManager.LevelCompleted)
				Show(typeof(ObjectiveManager), "objectives met in " + (int)r.GetElapsedTime() + " s");
			// Results are printed only while a LevelEnder exists and the progress marks this level
			// completed; the medal is read from the episode's Medal array at the level's index.
			if (FindObjectsOfType(typeof(LevelEnder)).Length > 0 && ProgressManager.Progress.IsLevelCompleted(level))
				Show(typeof(LevelEnder), "results: medal " + (MedalEnum)SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Medal[level] + ", best time " + ProgressManager.GetBetterTime(level)
					+ " s, soft cash " + SaveGameGlobals.Instance.CurrentProfile.InGameMoney + ", levels completed up to " + ProgressManager.HighestLevelCompleted);
		}
	}
}
