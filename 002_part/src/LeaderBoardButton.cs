/*
 * Destroys its own game object as soon as it wakes; if clicked, it shows the default leaderboard,
 * or the AskForGCConnect modal when the player is not authenticated.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class LeaderBoardButton : MonoBehaviour
{
	private void Awake()
	{
		DestroyImmediate(base.gameObject);
	}

	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		if (!AchievementManager.Instance.IsPlayerAuthenticated())
		{
			ModalScreen.CreateModalScreen(ModalScreen.ScreenType.AskForGCConnect);
		}
		else
		{
			AchievementManager.Instance.ShowDefaultLeaderboard();
		}
	}
}
