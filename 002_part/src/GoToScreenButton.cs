/*
 * A click plays the menu click sound, then loads the scene named by ScreenName.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class GoToScreenButton : MonoBehaviour
{
	public string ScreenName = string.Empty;

	private void OnButtonClicked()
	{
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		LoadLevelHelper.LoadLevel(ScreenName);
	}
}
