/*
 * A click plays the menu click sound and then loads the world map through LoadLevelHelper.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class GoToWorldMapButton : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		LoadLevelHelper.LoadWorldMap();
	}
}
