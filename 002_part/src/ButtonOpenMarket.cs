/*
 * Plays the level-start sound and loads the market scene for the level that LevelLoader reports as
 * current.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class ButtonOpenMarket : MonoBehaviour
{
    [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
    public void OnButtonClicked()
    {
        AudioManager.PlayOneShotSFX("006_worldmap_start_level");
        LoadLevelHelper.LoadMarket(LevelLoader.Instance.GetCurrentLevel());
    }
}
