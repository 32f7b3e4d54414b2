/*
 * Acts as a loading screen between episode entry and the next scene. Awake builds the loading
 * background and a localized red "LOADING" text. Start shows the activity view, then either plays
 * a pending cinematic or loads MetaGoal or WorldMap. OnDisable hides the activity view again.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;

public class EpisodeInitState : MonoBehaviour
{
	/// <summary>
	/// Walks cinematic numbers from 1 up to HighestCinematicPlayable and plays the lowest one not
	/// yet played. For example, with highest 3 and only 1 played, it plays 2. Returns false when
	/// the episode has no cinematics, cinematics are disabled, or all are played.
	/// </summary>
	private static bool PlayNonPlayedUnlockedAnimation()
	{
		if (ProgressManager.CurrentProgress.episode.MaxCinematics == 0)
		{
			return false;
		}
		if (!ConfigSwitcher.IsCinematicDisabled)
		{
			for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; i++)
			{
				if (!ProgressManager.CurrentProgress.IsCinematicPlayed(i))
				{
					LoadLevelHelper.PlayCinematic(i);
					return true;
				}
			}
		}
		return false;
	}

	public void Awake()
	{
		GameObject backgroundPrefab = AssetLoader.Load<GameObject>("Prefabs/BackgroundLoadingScreen");
		UnityEngine.Object.Instantiate(backgroundPrefab).name = "BackgroundLoadingScreen";
		GameObject loadingText = LocalizationManager.CreateTextMeshFromLocale("LOADING", "TextLithosBlack");
		loadingText.renderer.material.color = GUIConstant.RED_CONTINUE;
		loadingText.name = "LOADING";
		loadingText.transform.position = LoadingScreen.LoadingTextPosition;
		loadingText.layer = 11;
	}

	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void Start()
	{
		EtceteraWrapper.showActivityView(LocalizationManager.GetLocalizedText("ACTIVITY_VIEW").str, true);
		// A started cinematic skips the unlock update and the level load below.
		if (PlayNonPlayedUnlockedAnimation())
		{
			return;
		}
		WorldMapPageHandler.Instance().UpdateCinematicUnlockValue();
		// MetaGoal is loaded only when the last level's gold was just unlocked; otherwise
		// WorldMap.
		if (ProgressManager.CurrentProgress.LastLevelGoldJustUnlocked)
		{
			LoadLevelHelper.LoadLevel("MetaGoal");
		}
		else
		{
			LoadLevelHelper.LoadLevel("WorldMap");
		}
	}

	[SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
	public void OnDisable()
	{
		EtceteraWrapper.hideActivityView();
	}
}
