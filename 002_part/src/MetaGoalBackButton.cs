/*
 * Plays a click, then after 0.05 seconds returns to the world map if the params name WorldMap as
 * the scene to load; otherwise it opens the Extra menu.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class MetaGoalBackButton : MonoBehaviour
{
	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnButtonClicked()
	{
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		base.StartCoroutine(this.startTransition());
	}

	private IEnumerator startTransition()
	{
		yield return new WaitForSeconds(0.05f);
		ParamsObject param = LoadLevelHelper.ParamObject;
		if (param.mSceneToLoad == "WorldMap")
		{
			LoadLevelHelper.LoadWorldMap();
		}
		else
		{
			param.mMenuToLoad = "Extra";
			LoadLevelHelper.LoadLevel("Menu");
		}
		yield break;
	}
}
