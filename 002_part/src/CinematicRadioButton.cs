/*
 * Drives a menu button that starts a cinematic in two clicks. The first click selects it and
 * starts a looping pulse tween on its pressed sprite. The second click plays a start sound, turns
 * raycasting off and, one second later, plays the cinematic for Level and turns raycasting back
 * on. CreateLoadLevelButton builds one from a prefab and wires its level and callback, and
 * OnButtonUnselected removes the tween and restores the sprite's scale and position.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


public class CinematicRadioButton : MonoBehaviour {
	
	public delegate void CinematicSelectedDelegate(int level);
	
	public CinematicSelectedDelegate OnClickedDelegate;

	public
		int Level = 1;
	public bool selected = false;

	bool clicked = false;
	RadioButton radio = null;
    bool mEnabled = true;

    /// <summary>
    /// Runs after the start click, so raycasting stays off for the whole one-second wait before the
    /// cinematic is played.
    /// </summary>
    IEnumerator startLevel()
    {
        yield return new WaitForSeconds(1);

		PlayCinematic();
		RayCasterManager.Instance().mRaycasting = true;
    }

	void PlayCinematic()
	{
		LoadLevelHelper.PlayCinematic(Level);
	}
	
	void OnButtonClicked()
	{
        if (!mEnabled)
            return;

		// clicked is set only by the start click and is never cleared in this class, so every
		// later click on this instance is ignored.
		if (clicked)
			return;
		
		// The callback gets Level on both the selecting click and the starting click, before the
		// selected check.
		if (OnClickedDelegate != null)
			OnClickedDelegate(Level);
		
		if (selected == false)
		{
			AudioManager.PlayOneShotSFX("001_menu_button_click");
			OnButtonSelected();
		}
		else
		{
			clicked = true;
			AudioManager.PlayOneShotSFX("006_worldmap_start_level");
			RayCasterManager.Instance().mRaycasting = false;
			StartCoroutine(startLevel());
		}
		
	}
	
	void OnButtonUnselected()
	{
		selected = false;
		if (radio != null)
		{		
			// The tween added by OnButtonSelected is removed first so it no longer drives the
			// sprite when scale and position are reset.
			Destroy(radio.DownButtonSprite.GetGameObject().GetComponent<UnityTween>());
			radio.DownButtonSprite.clientTransform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			radio.ResetDownSpritePosition();
		}
	}

	void OnButtonSelected()
	{
		float scale_start = 1.2f;
		float scale_end = 1.0f;
		float framerate = .65f;
		
		selected = true;
		radio = GetComponent<RadioButton>();
		if (radio == null)
			return;
		Vector3 localPosition = radio.DownButtonSprite.GetCenterPosition();
		radio.DownButtonSprite.clientTransform.localScale = new Vector3(scale_end, scale_end, 1.0f);
		
		// Two looped steps of 0.65 s each: the first offsets y by 8 from the negated center y and
		// scales to 1.2, and the second, delayed by 0.65 s, returns to that y at scale 1.0.
		UnityTween tween = radio.DownButtonSprite.GetGameObject().AddComponent<UnityTween>();
		tween.scales = new TweenScaleObject[2];
		tween.positions = new TweenPositionObject[2];
		
		TweenPositionObject tmp = new TweenPositionObject();
		tmp.delay = 0.0f;
        tmp.totalTime = framerate;
        tmp.ease = Ease.EaseOutSine;
		tmp.tweenValue = new Vector3(localPosition.x, -localPosition.y + 8, -720.0f);
		tween.positions[0] = tmp;
		TweenScaleObject scale = new TweenScaleObject();
		scale.delay = 0.0f;
        scale.ease = Ease.EaseOutSine;
        scale.totalTime = framerate;
		scale.tweenValue.x = scale_start;
		scale.tweenValue.y = scale_start;
		scale.tweenValue.z = 0.0f;
		tween.scales[0] = scale;
		
		tmp = new TweenPositionObject();
		tmp.delay = framerate;
        tmp.totalTime = framerate;
        tmp.ease = Ease.EaseOutSine;
        tmp.tweenValue = new Vector3(localPosition.x, -localPosition.y, -720.0f);
		tween.positions[1] = tmp;		
		scale = new TweenScaleObject();
		scale.delay = framerate;
        scale.ease = Ease.EaseOutSine;
        scale.totalTime = framerate;
		scale.tweenValue.x = scale_end;
		scale.tweenValue.y = scale_end;
		scale.tweenValue.z = 0.0f;
		tween.scales[1] = scale;
		
		tween.loopArray = true;
	}
	void Update()
	{
		// Transform is called on the pressed sprite each frame, but only while selected and after
		// a RadioButton was found.
		if (selected == true && radio != null)
		{
			radio.DownButtonSprite.Transform();
		}
	}

	public static GameObject CreateLoadLevelButton(int level, CinematicSelectedDelegate function)
	{
		// The prefab must carry a CinematicRadioButton component; level 3 gives the name
		// CinematicRadioButton3.
		GameObject button = GameObject.Instantiate(AssetLoader.Load<GameObject>("Prefabs/CinematicRadioButton")) as GameObject;
		button.GetComponent<CinematicRadioButton>().Level = level;
		button.GetComponent<CinematicRadioButton>().OnClickedDelegate = function;
		button.name = "CinematicRadioButton" + level.ToString();
		return button;
	}

    public void SetEnabled(bool value)
    {
        mEnabled = value;
    }
}
