// Host side, beside LevelLog: prints what the rest of a level's jobs change that LevelLog does not show: the mount set,
// thieves and mummies, which buildings the roads reach, the smokers' food, what the eaters ate, the collectables and
// hidden bonuses on the map, the bonus choice, the active bonuses and the bonus items in play, the soft cash, the eggs
// in stock and the level clock's tier.
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Prints, under its own prefix, the level state that LevelLog leaves out, using the same
	/// print-on-change scheme over a dictionary keyed by object or by a fixed name.
	/// </summary>
	public class RestLog : MonoBehaviour
	{
		/// <summary>
		/// Fixed strings such as "roads" or "cash" key the one-per-level lines, while characters,
		/// banks and eaters key their own lines; nothing is ever removed.
		/// </summary>
		private readonly Dictionary<object, string> mShown = new Dictionary<object, string>();

		private void Show(object key, string text)
		{
			string old;
			if (!mShown.TryGetValue(key, out old) || old != text)
				System.Console.WriteLine("[Rest] " + text);
			mShown[key] = text;
		}

		private void LateUpdate()
		{
			// Nothing is printed before the level loads or while the level editor is running.
			if (!global::LevelLoader.IsLoaded || ConfigSwitcher.IsLevelEditor)
				return;
			ResourceManager r = ResourceManager.Instance();
			Show("spruce", "mounts " + CharacterManager.Instance().GetCurrentSpruceType());
			foreach (Character c in FindObjectsOfType(typeof(Character)))
				if ((c is ThiefCharacter || c is MummyCharacter) && (mShown.ContainsKey(c) || c.GetAction().ToString() != "None"))
					Show(c, c.name + ": " + c.State.GetType().Name.Replace("CharacterState", "") + " " + c.GetAction());
			// IDs of the buildings that IsAccessible reports, in GetBuildings order and joined
			// with spaces; for example, buildings 3 and 7 give "roads reach #3 #7".
			List<string> reached = new List<string>();
			foreach (Building b in BuildingManager.Instance().GetBuildings())
			{
				if (b.IsAccessible())
					reached.Add("#" + b.GetUniqueID());
				// The "as" casts give null when the building's functionality is of another kind,
				// so only banks and eaters get lines, each keyed on its functionality object.
				Building.BankingFunctionnality bank = b.BuildingFunctionnality as Building.BankingFunctionnality;
				if (bank != null)
					Show(bank, "bank #" + b.GetUniqueID() + " holds " + bank.CurrentBankGoldTotal);
				Building.EaterFunctionnality eater = b.BuildingFunctionnality as Building.EaterFunctionnality;
				if (eater != null)
					Show(eater, "eater #" + b.GetUniqueID() + ": " + eater.GetEaterCharacterCount() + " eating, " + eater.TotalEatedStone + " stone and " + eater.TotalEatenGold + " food eaten");
			}
			Show("roads", "roads reach " + string.Join(" ", reached));
			List<string> items = new List<string>();
			foreach (CollectableItem item in r.GetCollectables())
				items.Add(item.Quantity + " " + item.mType);
			Show("items", "collectables: " + string.Join(", ", items));
			List<string> bonuses = new List<string>();
			foreach (KeyValuePair<ConsumablesManager.BonusType, float> bonus in ConsumablesManager.GetBonusDictionary())
				bonuses.Add(bonus.Key + " x" + bonus.Value);
			Show("bonus", "bonuses: " + string.Join(", ", bonuses));
			List<string> used = new List<string>();
			foreach (BaseConsumable c in FindObjectsOfType(typeof(BaseConsumable)))
				if (!(c is CollectableItem))
					used.Add(c.GetType().Name + (c.Quantity != 0 ? " " + c.Quantity : ""));
			// Sorted so that the order of FindObjectsOfType does not cause reprints.
			used.Sort();
			Show("used", "bonus items: " + string.Join(", ", used));
			// The bonus choice prints only while the consumables panel is visible; its last text
			// stays stored, so the same choice shown again later is not printed again.
			if (ConsumablesManager.IsVisible)
			{
				List<string> choices = new List<string>();
				foreach (ConsumablesManager.BonusChoice choice in ConsumablesManager.GetBonusChoicesList())
					choices.Add(choice.Type + " " + choice.Value);
				Show("choice", "bonus choice " + string.Join(", ", choices) + ", selected " + ConsumablesManager.Instance().SelectedBonus);
			}
			Show("cash", "soft cash " + SaveGameGlobals.Instance.CurrentProfile.InGameMoney);
			List<string> hidden = new List<string>();
			// Each hidden bonus shows its quantity, its type and its x,y position.
			foreach (HiddenBonus treasure in ConsumablesManager.Instance().ressourceList)
				hidden.Add(treasure.Quantity + " " + treasure.Type + " at (" + treasure.Position.x + "," + treasure.Position.y + ")");
			Show("hidden", "hidden bonuses: " + string.Join(", ", hidden));
			Show("eggs", "eggs in stock: food " + r.GetEggTypeCount(EggType.FoodEgg) + ", stone " + r.GetEggTypeCount(EggType.StoneEgg) + ", fast " + r.GetEggTypeCount(EggType.FastUnknownEgg) + ", slow " + r.GetEggTypeCount(EggType.SlowUnknownEgg));
			Show("tier", "time tier " + r.GetLevelTimePerformance());
		}
	}
}
