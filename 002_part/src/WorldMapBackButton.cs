/*
 * Plays a click sound, waits 0.05 seconds, then loads the Menu scene. It asks for the Main menu
 * when the new workflow is disabled, the save is freemium or there is exactly one episode, and for
 * the Episodes menu otherwise.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class WorldMapBackButton : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		StartCoroutine(startScene());
	}

	private IEnumerator startScene()
	{
		yield return new WaitForSeconds(0.05f);
		ParamsObject paramObject = LoadLevelHelper.ParamObject;
		if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled || SaveGameGlobals.Instance.isFreemium == 1 || EpisodesManager.Instance.ContentList.Count == 1)
		{
			paramObject.mMenuToLoad = "Main";
			LoadLevelHelper.LoadLevel("Menu");
		}
		else
		{
			paramObject.mMenuToLoad = "Episodes";
			LoadLevelHelper.LoadLevel("Menu");
		}
	}
}
