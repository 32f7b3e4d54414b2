/*
 * On click, plays the menu sound, stores ScreenName as the menu to open in the shared params, then
 * loads the Menu scene.
 */
using UnityEngine;

[RequireComponent(typeof(Button))]
public class GoToMenuButton : MonoBehaviour
{
	public string ScreenName = string.Empty;

	private void OnButtonClicked()
	{
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		ParamsObject paramObject = LoadLevelHelper.ParamObject;
		paramObject.mMenuToLoad = ScreenName;
		LoadLevelHelper.LoadLevel("Menu");
	}
}
