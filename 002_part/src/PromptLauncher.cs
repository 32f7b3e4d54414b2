using UnityEngine;

/// <summary>
/// Prompts shown when the world map opens: the rating prompt asked for by My City.
/// </summary>
public static class PromptLauncher
{
	public static bool ShowPromptRatingOnNextWorldMap = false;

	/// <summary>
	/// Returns true when a prompt (a ModalScreen) was opened. Players who rated or declined are not
	/// asked again.
	/// </summary>
	public static bool ShowPrompt()
	{
		if (!ShowPromptRatingOnNextWorldMap)
		{
			return false;
		}
		ShowPromptRatingOnNextWorldMap = false;
		if (SaveGameGlobals.Instance.HasRatedGame != 0)
		{
			return false;
		}
		ModalScreen.CreateModalScreen(ModalScreen.ScreenType.AskForReview);
		return true;
	}
}
