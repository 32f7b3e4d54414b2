/*
 * Leaves the market after a click sound. When ComeFromLevel is zero, it loads the scene stored in
 * the shared params. Otherwise, after one second, it sets the params to reload that level fresh
 * and loads LevelLoader.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MarketBackButtonScript : MonoBehaviour
{
	public void OnButtonClicked()
	{
		AudioManager.PlayOneShotSFX("001_menu_button_click");
		this.LeaveMarket();
	}

	public void LeaveMarket()
	{
		if (Market.ComeFromLevel == 0)
		{
			LoadLevelHelper.LoadLevel(LoadLevelHelper.ParamObject.mSceneToLoad);
		}
		else
		{
			base.StartCoroutine(this.ReloadLevel());
		}
	}

	private IEnumerator ReloadLevel()
	{
		yield return new WaitForSeconds(1f);
		ParamsObject param = LoadLevelHelper.ParamObject;
		param.mLevelToLoad = Market.ComeFromLevel;
		param.mContinueGame = false;
		param.mLevelRetry = false;
		LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
		yield break;
	}
}
