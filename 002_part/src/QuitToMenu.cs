using UnityEngine;

/// <summary>
/// The HUD "MENU" button of a level (action "quit_to_menu"): opens the pause menu, from which the
/// player resumes, restarts or leaves for the world map or the main menu.
/// </summary>
public class QuitToMenu : MonoBehaviour
{
	private void OnButtonClicked()
	{
		if (PauseManager.Instance().IsPauseActivated() || ObjectiveManager.LevelCompleted)
		{
			return;
		}
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		PauseManager.Instance().ActivatePause();
	}
}
