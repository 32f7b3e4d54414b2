/*
 * Accepts the offered consumable. It plays start sounds, tells ConsumablesManager the button was
 * clicked with a translation start point of (512, -1024), and restores the time scale from
 * ConfigSwitcher. It then creates a new splash icon object, which the manager keeps as its
 * BonusIcon.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ButtonAcceptConsumable : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked()
    {
        AudioManager.PlayOneShotSFX("006_worldmap_start_level");
        AudioManager.PlayOneShotSFX("100_score_arrive_Option2");
        ConsumablesManager.Instance().SetStartingPositionForTranslation(new Vector2(512, -1024));
        ConsumablesManager.Instance().ButtonClicked = true;
        Time.timeScale = ConfigSwitcher.TimeScale;

        GameObject consumableIcon = new GameObject("ConsumableIcon");
        ConsumableIconSplash consumableIconScript = consumableIcon.AddComponent<ConsumableIconSplash>();
        consumableIconScript.spriteName = ConsumablesManager.GetBonusIconSpashSpriteName();
        ConsumablesManager.Instance().BonusIcon = consumableIcon.GetComponent<ConsumableIconSplash>();

        // The bonus is applied here only when the scenario is disabled and one is starting;
        // otherwise this handler never calls UseBonus.
        if (ConfigSwitcher.IsScenarioDisabled && ConsumablesManager.IsScenarioStarting())
        {
            ConsumablesManager.Instance().UseBonus();
        }

        AudioManager.PlayOneShotSFX("100_score_arrive_Option1");
    }
}
