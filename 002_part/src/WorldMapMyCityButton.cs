/*
 * Plays a click sound, waits 0.05 seconds, records WorldMap as the scene to load in the shared
 * parameters, then loads the MetaGoal level.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class WorldMapMyCityButton : MonoBehaviour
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
		paramObject.mSceneToLoad = "WorldMap";
		LoadLevelHelper.LoadLevel("MetaGoal");
	}
}
