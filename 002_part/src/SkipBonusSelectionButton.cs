/*
 * Skips bonus selection: clears the choice with -1, gives ConsumablesManager a translation start
 * of (512, 1024), marks the button clicked and restores the time scale from ConfigSwitcher.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class SkipBonusSelectionButton : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked()
    {
        AudioManager.PlayOneShotSFX("001_menu_button_click");
        ConsumablesManager.Instance().SelectedBonus = -1;
        ConsumablesManager.Instance().SetStartingPositionForTranslation(new Vector2(512, 1024));
        ConsumablesManager.Instance().ButtonClicked = true;
        Time.timeScale = ConfigSwitcher.TimeScale;
        AudioManager.PlayOneShotSFX("100_score_arrive_Option1");
    }
}
