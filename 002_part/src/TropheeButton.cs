/*
 * Removes its own GameObject immediately in Awake. On click it shows achievements, or a connect
 * prompt when the player isn't authenticated.
 */
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class TropheeButton : MonoBehaviour
{
	private void Awake()
	{
		UnityEngine.Object.DestroyImmediate(base.gameObject);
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
			AchievementManager.Instance.ShowAchievements();
		}
	}
}
