/*
 * Builds and drives one world map level button. The static CreateLoadLevelButton picks a prefab
 * from the player's progress, and SetupButton names, labels and places it. The first accepted
 * click selects the button and starts looping press tweens on the down sprite and on this
 * transform. A second click on the selected button latches input and either opens EpisodeDetail or
 * starts the level after one second. If a NewUnlockedWorldMapRadioButton is still animating at
 * selection, the tweens start later, from Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelRadioButton : MonoBehaviour
{
	/// <summary>
	/// Receives the Level value of the clicked button.
	/// </summary>
	public delegate void LevelSelectedDelegate(int level);

	public int Level = 1;

	/// <summary>
	/// Called on every click that passes the enabled and clicked guards, on both the select click
	/// and the start click.
	/// </summary>
	public LevelRadioButton.LevelSelectedDelegate OnClickedDelegate;

	/// <summary>
	/// Set by the first click, so the next click starts the level; cleared only by
	/// OnButtonUnselected.
	/// </summary>
	public bool selected;

	/// <summary>
	/// Latched by the start click so that later clicks return early; nothing in this class resets
	/// it.
	/// </summary>
	private bool clicked;

	/// <summary>
	/// Cleared by SetSelected only while its message is handled, so a programmatic selection makes
	/// no click sound.
	/// </summary>
	private bool playSounds = true;

	/// <summary>
	/// Makes Update start the tweens only once after the unlock animation ends.
	/// </summary>
	private bool tweenStarted;

	/// <summary>
	/// Assigned only in OnButtonSelected, so Update's deferred tween start cannot fire before the
	/// button has been selected.
	/// </summary>
	private NewUnlockedWorldMapRadioButton newunlock;

	/// <summary>
	/// Cached by TweenButton; while it is null, StopTweens and the per-frame sprite update in
	/// Update do nothing.
	/// </summary>
	private RadioButton radio;

	/// <summary>
	/// Saved by TweenText before it moves the label, so StopTweens can put it back; it stays zero
	/// until then.
	/// </summary>
	private Vector3 textPosBeforeTween = Vector3.zero;

	private Vector3 textScaleBeforeTween = Vector3.zero;

	private bool mEnabled = true;

	/// <summary>
	/// After a one-second wait, records the display level as the last level played and stores the
	/// reverted level number as the level to load. It clears the continue and retry flags and saves
	/// the episode before the load call. It then turns raycasting back on, which OnButtonClicked
	/// had switched off.
	/// </summary>
	private IEnumerator startLevel()
	{
		yield return new WaitForSeconds(1f);
		ParamsObject param = LoadLevelHelper.ParamObject;
		SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelPlayed = this.Level;
		param.mLevelToLoad = EpisodesManager.RevertLevelAdjustment(this.Level);
		param.mContinueGame = false;
		param.mLevelRetry = false;
		SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
		LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
		RayCasterManager.Instance().mRaycasting = true;
	}

	/// <summary>
	/// Guard order matters: a disabled or already started button fires no scenario trigger, no
	/// delegate and no sound.
	/// </summary>
	private void OnButtonClicked()
	{
		if (!this.mEnabled)
		{
			return;
		}
		if (this.clicked)
		{
			return;
		}
		ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.LevelClicked(this.Level));
		if (this.OnClickedDelegate != null)
		{
			this.OnClickedDelegate(this.Level);
		}
		if (!this.selected)
		{
			if (this.playSounds)
			{
				AudioManager.PlayOneShotSFX("012_gui_button_click", false);
			}
			this.OnButtonSelected();
		}
		else
		{
			// These steps run before the branch, so the EpisodeDetail path also leaves the button
			// latched with raycasting off; only startLevel turns raycasting back on.
			this.clicked = true;
			RayCasterManager.Instance().mRaycasting = false;
			// Example: with freemium active and LastFreemiumLevel at 10, level 11 opens the
			// EpisodeDetail menu and level 10 starts normally.
			if (SaveGameGlobals.Instance.isFreemium == 1 && this.Level > ConfigSwitcher.WIP.LastFreemiumLevel)
			{
				ParamsObject paramObject = LoadLevelHelper.ParamObject;
				paramObject.mMenuToLoad = "EpisodeDetail";
				LoadLevelHelper.LoadLevel("Menu");
			}
			else
			{
				AudioManager.PlayOneShotSFX("006_worldmap_start_level");
				base.StartCoroutine(this.startLevel());
			}
		}
	}

	private void OnButtonUnselected()
	{
		this.selected = false;
		this.StopTweens();
	}

	/// <summary>
	/// Skipped entirely when no RadioButton was cached, since the saved label values are only
	/// meaningful after TweenButton and TweenText have run.
	/// </summary>
	private void StopTweens()
	{
		if (this.radio != null)
		{
			// Unity's Object.Destroy takes effect at the end of the frame, so a tween added right
			// after this in the same frame briefly exists alongside the old one.
			UnityEngine.Object.Destroy(this.radio.DownButtonSprite.GetGameObject().GetComponent<UnityTween>());
			UnityEngine.Object.Destroy(base.transform.gameObject.GetComponent<UnityTween>());
			this.radio.DownButtonSprite.clientTransform.localScale = new Vector3(1f, 1f, 1f);
			this.radio.ResetDownSpritePosition();
			base.transform.position = this.textPosBeforeTween;
			base.transform.localScale = this.textScaleBeforeTween;
		}
	}

	/// <summary>
	/// Builds a two-step looping tween on the down sprite. For 0.65 s it eases 4 units lower and
	/// scales to 0.9, then after a 0.65 s delay it returns to the center and scale 1. Example: with
	/// a center of (100, 50), the targets are (100, -54, -720) and then (100, -50, -720).
	/// </summary>
	private void TweenButton()
	{
		this.radio = base.GetComponent<RadioButton>();
		if (this.radio == null)
		{
			return;
		}
		float fullScale = 1f;
		float pressedScale = 0.9f;
		float delay = 0.65f;
		Vector2 centerPosition = this.radio.DownButtonSprite.GetCenterPosition();
		UnityTween unityTween = this.radio.DownButtonSprite.GetGameObject().AddComponent<UnityTween>();
		unityTween.scales = new TweenScaleObject[2];
		unityTween.positions = new TweenPositionObject[2];
		TweenPositionObject tweenPositionObject = new TweenPositionObject();
		tweenPositionObject.delay = 0f;
		tweenPositionObject.totalTime = delay;
		tweenPositionObject.ease = Ease.EaseOutSine;
		tweenPositionObject.tweenValue = new Vector3(centerPosition.x, -centerPosition.y - 4f, -720f);
		unityTween.positions[0] = tweenPositionObject;
		TweenScaleObject tweenScaleObject = new TweenScaleObject();
		tweenScaleObject.delay = 0f;
		tweenScaleObject.ease = Ease.EaseOutSine;
		tweenScaleObject.totalTime = delay;
		tweenScaleObject.tweenValue.x = pressedScale;
		tweenScaleObject.tweenValue.y = pressedScale;
		tweenScaleObject.tweenValue.z = 0f;
		unityTween.scales[0] = tweenScaleObject;
		tweenPositionObject = new TweenPositionObject();
		tweenPositionObject.delay = delay;
		tweenPositionObject.totalTime = delay;
		tweenPositionObject.ease = Ease.EaseOutSine;
		tweenPositionObject.tweenValue = new Vector3(centerPosition.x, -centerPosition.y, -720f);
		unityTween.positions[1] = tweenPositionObject;
		tweenScaleObject = new TweenScaleObject();
		tweenScaleObject.delay = delay;
		tweenScaleObject.ease = Ease.EaseOutSine;
		tweenScaleObject.totalTime = delay;
		tweenScaleObject.tweenValue.x = fullScale;
		tweenScaleObject.tweenValue.y = fullScale;
		tweenScaleObject.tweenValue.z = 0f;
		unityTween.scales[1] = tweenScaleObject;
		unityTween.loopArray = true;
	}

	/// <summary>
	/// Applies the same press pattern to this object's own transform, starting from its world
	/// position. Example: at (5, 20), the targets are (5, 16, -720) and then (5, 20, -720). The
	/// position and scale are saved first for StopTweens.
	/// </summary>
	private void TweenText()
	{
		float fullScale = 1f;
		float pressedScale = 0.9f;
		float delay = 0.65f;
		if (base.transform.gameObject.GetComponent<UnityTween>() != null)
		{
			UnityEngine.Object.Destroy(base.transform.gameObject.GetComponent<UnityTween>());
		}
		UnityTween textTween = base.transform.gameObject.AddComponent<UnityTween>();
		Vector3 position = base.transform.position;
		this.textPosBeforeTween = position;
		this.textScaleBeforeTween = base.transform.localScale;
		textTween.scales = new TweenScaleObject[2];
		textTween.positions = new TweenPositionObject[2];
		TweenPositionObject tweenPositionObject = new TweenPositionObject();
		tweenPositionObject.delay = 0f;
		tweenPositionObject.totalTime = delay;
		tweenPositionObject.ease = Ease.EaseOutSine;
		tweenPositionObject.tweenValue = new Vector3(position.x, position.y - 4f, -720f);
		textTween.positions[0] = tweenPositionObject;
		TweenScaleObject tweenScaleObject = new TweenScaleObject();
		tweenScaleObject.delay = 0f;
		tweenScaleObject.ease = Ease.EaseOutSine;
		tweenScaleObject.totalTime = delay;
		tweenScaleObject.tweenValue.x = pressedScale;
		tweenScaleObject.tweenValue.y = pressedScale;
		tweenScaleObject.tweenValue.z = 0f;
		textTween.scales[0] = tweenScaleObject;
		tweenPositionObject = new TweenPositionObject();
		tweenPositionObject.delay = delay;
		tweenPositionObject.totalTime = delay;
		tweenPositionObject.ease = Ease.EaseOutSine;
		tweenPositionObject.tweenValue = new Vector3(position.x, position.y, -720f);
		textTween.positions[1] = tweenPositionObject;
		tweenScaleObject = new TweenScaleObject();
		tweenScaleObject.delay = delay;
		tweenScaleObject.ease = Ease.EaseOutSine;
		tweenScaleObject.totalTime = delay;
		tweenScaleObject.tweenValue.x = fullScale;
		tweenScaleObject.tweenValue.y = fullScale;
		tweenScaleObject.tweenValue.z = 0f;
		textTween.scales[1] = tweenScaleObject;
		textTween.loopArray = true;
	}

	/// <summary>
	/// Both branches do the same work: tweens start at once when there is no unlock component or
	/// its tween is done; otherwise Update starts them later.
	/// </summary>
	private void OnButtonSelected()
	{
		this.newunlock = base.GetComponent<NewUnlockedWorldMapRadioButton>();
		this.selected = true;
		if (this.newunlock != null && this.newunlock.TweenIsDone)
		{
			this.StopTweens();
			this.TweenButton();
			this.TweenText();
		}
		else if (this.newunlock == null)
		{
			this.StopTweens();
			this.TweenButton();
			this.TweenText();
		}
	}

	/// <summary>
	/// The deferred start also waits until no scenario is displayed.
	/// </summary>
	private void Update()
	{
		if (this.newunlock != null && this.newunlock.TweenIsDone && !this.tweenStarted && !ScenarioManager.ScenarioDisplayed)
		{
			this.tweenStarted = true;
			this.TweenButton();
			this.TweenText();
		}
		if (this.selected && this.radio != null)
		{
			this.radio.DownButtonSprite.Transform();
		}
	}

	/// <summary>
	/// Offsets the position by (13, 30) for completed levels and by (13, 25) otherwise. Example:
	/// pos (100, 200) on an uncompleted level gives (113, 225). Bonus levels show localized text
	/// instead of the number.
	/// </summary>
	private static void SetupButton(int level, Transform parent, Vector2 pos, GameObject obj)
	{
		obj.name = "LevelButton" + level;
		obj.GetComponent<LevelRadioButton>().Level = level;
		obj.transform.parent = parent;
		RadioButton component = obj.GetComponent<RadioButton>();
		if (ProgressManager.IsBonusLevel(level))
		{
			component.textLabel.text = LocalizationManager.GetLocalizedText("BONUS_LEVEL_ID").str;
		}
		else
		{
			component.textLabel.text = level.ToString();
		}
		Vector2 a = (!ProgressManager.Progress.IsLevelCompleted(level)) ? new Vector2(13f, 25f) : new Vector2(13f, 30f);
		component.Init(component.NormalSpriteName, component.DownSpriteName, pos + a);
	}

	private static GameObject LoadLevelPrefab(int level)
	{
		if (ProgressManager.IsBonusLevel(level))
		{
			return UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/UnplayedBonusLevelRadioButton")) as GameObject;
		}
		return UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/UnplayedLevelRadioButton")) as GameObject;
	}

	/// <summary>
	/// Checks run in this order: uncompleted first, then gold, silver and bronze; a completed level
	/// with no medal falls back to the unplayed prefab. Only uncompleted levels get the unlock
	/// component, and it is marked already played when the level was seen before.
	/// </summary>
	public static GameObject CreateLoadLevelButton(int level, Vector2 pos, Transform parent, LevelRadioButton.LevelSelectedDelegate function)
	{
		GameObject gameObject = null;
		bool levelCompleted = ProgressManager.Progress.IsLevelCompleted(level);
		if (!levelCompleted)
		{
			gameObject = LevelRadioButton.LoadLevelPrefab(level);
			LevelRadioButton.SetupButton(level, parent, pos, gameObject);
			if (ProgressManager.Progress.IsLevelNeverSeenOnWorldMap(level))
			{
				gameObject.AddComponent<NewUnlockedWorldMapRadioButton>();
				// Level 1 seen for the first time in save slot 0 or 1 starts scenario 100 or 200.
				// This requires a WorldMapGui object with a WorldMapGUI component in the scene.
				if (level == 1 && EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
				{
					ScenarioManager.OnLevelWasLoaded(100);
					GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>().scenarioLevel = 100;
				}
				if (level == 1 && EpisodesManager.Instance.SelectedContent.SaveGameIndex == 1)
				{
					ScenarioManager.OnLevelWasLoaded(200);
					GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>().scenarioLevel = 200;
				}
			}
			else
			{
				NewUnlockedWorldMapRadioButton component = gameObject.AddComponent<NewUnlockedWorldMapRadioButton>();
				component.AnimationHasBeenPlayed = true;
			}
		}
		else if (ProgressManager.Progress.IsLevelWonWithGold(level))
		{
			gameObject = (UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/GoldLevelRadioButton")) as GameObject);
			LevelRadioButton.SetupButton(level, parent, pos, gameObject);
		}
		else if (ProgressManager.Progress.IsLevelWonWithSilver(level))
		{
			gameObject = (UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/SilverLevelRadioButton")) as GameObject);
			LevelRadioButton.SetupButton(level, parent, pos, gameObject);
		}
		else if (ProgressManager.Progress.IsLevelWonWithBronze(level))
		{
			gameObject = (UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("Prefabs/BronzeLevelRadioButton")) as GameObject);
			LevelRadioButton.SetupButton(level, parent, pos, gameObject);
		}
		else
		{
			gameObject = LevelRadioButton.LoadLevelPrefab(level);
			LevelRadioButton.SetupButton(level, parent, pos, gameObject);
		}
		// The delegate is assigned on every path, replacing any delegate set by the prefab.
		gameObject.GetComponent<LevelRadioButton>().OnClickedDelegate = function;
		return gameObject;
	}

	/// <summary>
	/// When false, OnButtonClicked returns before doing anything.
	/// </summary>
	public void SetEnabled(bool value)
	{
		this.mEnabled = value;
	}

	/// <summary>
	/// SendMessage runs its receivers synchronously, so playSounds is false for the whole handling
	/// and is restored afterwards.
	/// </summary>
	public void SetSelected()
	{
		this.playSounds = false;
		base.gameObject.SendMessage("OnHitByRayCast", SendMessageOptions.DontRequireReceiver);
		this.playSounds = true;
	}
}
