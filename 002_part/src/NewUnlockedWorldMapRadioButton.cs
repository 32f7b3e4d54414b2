/*
 * Reveals a world map level button the first time its level is seen and runs that level's scripted
 * world map events. Start reads the level from the sibling LevelRadioButton. For a new level it
 * marks the level seen, saves, and shrinks the button to zero scale. It then either grows the
 * button back at once or loads an event script whose commands arrive in OnWorldmapCommand.
 * Commands are colon-separated strings that reveal the button, start a tutorial, create and
 * animate named sprites, play sounds or pan the camera. Waiting variants pause the event manager
 * until their tween calls OnSpriteActionCompleted. Update pushes the button's and every sprite's
 * transforms each frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(RadioButton))]
public class NewUnlockedWorldMapRadioButton : MonoBehaviour
{
	private const float delay = 1f;

	/// <summary>
	/// Set by OnTweenFinished when any button scale tween completes, or right away in Start for a
	/// level already seen.
	/// </summary>
	public bool TweenIsDone;

	public bool AnimationHasBeenPlayed;

	/// <summary>
	/// Cached by HideLevelButton or ShowLevelButton; until then Update skips the button refresh.
	/// </summary>
	private RadioButton button;

	/// <summary>
	/// Sprites created by sprite: and spriteanimated: commands, keyed by the name in the command.
	/// Every other sprite command indexes this map directly, so it must name a sprite created
	/// earlier.
	/// </summary>
	private Dictionary<string, Sprite> mAnimaticSprite = new Dictionary<string, Sprite>();

	/// <summary>
	/// Looping audio handles from playpersistentsound commands, searched by clip name on
	/// stoppersistentsound; destroyed handles stay in the list and are skipped by the null check.
	/// </summary>
	private List<AudioSource> sources = new List<AudioSource>();

	/// <summary>
	/// Scale tweens queued by ShowLevelButton through AddTween; StartAction starts each one.
	/// </summary>
	private List<UnityTween> mButtonTween = new List<UnityTween>();

	private void OnTweenFinished()
	{
		TweenIsDone = true;
	}

	/// <summary>
	/// Attaches a one-entry scale tween to the transform. After a 1 second delay it bounces the
	/// scale to (1, 1, 0) over 1 second, then calls OnTweenFinished.
	/// </summary>
	private void AddTween(Transform transform)
	{
		UnityTween unityTween = transform.gameObject.AddComponent<UnityTween>();
		unityTween.scales = new TweenScaleObject[1];
		TweenScaleObject tweenScaleObject = new TweenScaleObject();
		tweenScaleObject.delay = 1f;
		tweenScaleObject.ease = Ease.EaseOutBounce;
		tweenScaleObject.totalTime = 1f;
		tweenScaleObject.tweenValue.x = 1f;
		tweenScaleObject.tweenValue.y = 1f;
		tweenScaleObject.tweenValue.z = 0f;
		tweenScaleObject.SetTweenCompleteDelegate(OnTweenFinished);
		unityTween.scales[0] = tweenScaleObject;
		unityTween.loopArray = false;
		mButtonTween.Add(unityTween);
	}

	/// <summary>
	/// The 1 second wait equals the scale tween delay in AddTween, so the unlock sound begins as
	/// the button starts to grow.
	/// </summary>
	private static IEnumerator playDelayedSound()
	{
		yield return new WaitForSeconds(1f);
		AudioManager.PlayOneShotSFX("005_worldmap_unlock_level");
	}

	private void Start()
	{
		LevelRadioButton component = GetComponent<LevelRadioButton>();
		// The level is marked seen and saved before anything is shown, so a later Start takes the
		// else branch.
		if (ProgressManager.Progress.IsLevelNeverSeenOnWorldMap(component.Level))
		{
			SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LevelSeenOnWorldMap[component.Level] = 1;
			SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
			// Clears any pause so the loaded script runs; waiting sprite commands set it again.
			WorldmapEventManager.IsPaused = false;
			// The button stays at zero scale until a showlevel command, or the missing-script
			// fallback below, grows it.
			HideLevelButton();
			TextAsset textAsset = AssetLoader.Load<TextAsset>(WorldMapGUI.WorldMapEventsPath + component.Level, false);
			// No event script for this level: reveal with sound at once, without registering for
			// commands.
			if (textAsset == null)
			{
				ShowLevelButton(true);
				return;
			}
			// The handler is registered before Load so it is in place when the script's commands
			// are dispatched.
			WorldmapEventManager.RegisterCommand(OnWorldmapCommand);
			WorldmapEventManager.Load(component.Level.ToString());
		}
		else
		{
			// Already seen: nothing to reveal, so the button counts as done. An optional follow-up
			// script may still run; for level 12 the asset name ends in "12-1".
			TweenIsDone = true;
			TextAsset textAsset = AssetLoader.Load<TextAsset>(WorldMapGUI.WorldMapEventsPath + component.Level + "-1", false);
			if (!(textAsset == null))
			{
				WorldmapEventManager.IsPaused = false;
				WorldmapEventManager.RegisterCommand(OnWorldmapCommand);
				WorldmapEventManager.Load(component.Level + "-1");
			}
		}
	}

	/// <summary>
	/// Collapses both button sprites and this object to zero scale, and caches the RadioButton so
	/// Update starts refreshing it.
	/// </summary>
	private void HideLevelButton()
	{
		button = GetComponent<RadioButton>();
		button.DownButtonSprite.clientTransform.localScale = new Vector3(0f, 0f, 0f);
		button.NormalButtonSprite.clientTransform.localScale = new Vector3(0f, 0f, 0f);
		base.transform.localScale = new Vector3(0f, 0f, 0f);
	}

	/// <summary>
	/// Queues the same delayed bounce on both sprites and the root object; when playSound is set,
	/// the unlock sound follows after the same delay.
	/// </summary>
	private void ShowLevelButton(bool playSound)
	{
		button = GetComponent<RadioButton>();
		AddTween(button.DownButtonSprite.clientTransform);
		AddTween(button.NormalButtonSprite.clientTransform);
		AddTween(base.transform);
		if (playSound)
		{
			StartCoroutine(playDelayedSound());
		}
	}

	/// <summary>
	/// Stops the static event manager from calling this handler once the component is disabled.
	/// </summary>
	private void OnDisable()
	{
		WorldmapEventManager.UnregisterCommand(OnWorldmapCommand);
	}

	/// <summary>
	/// Only Simple commands are handled; any other command type is ignored. Fields are read by
	/// position after splitting on ':'. For example, "spritepos:hero:10:20" moves the sprite named
	/// hero to x 10, y 20. Missing fields throw IndexOutOfRangeException, and unparsable numbers or
	/// booleans throw FormatException.
	/// </summary>
	public void OnWorldmapCommand(WorldmapEventManager.WorldmapCommand command)
	{
		WorldmapEventManager.WorldmapCommand.Simple simple = command as WorldmapEventManager.WorldmapCommand.Simple;
		// The sound flag is read from field 2, so "showlevel:x:false" reveals silently;
		// "showlevel" alone or with one field plays the sound.
		if (simple != null && (simple.Action == "showlevel" || simple.Action.StartsWith("showlevel:")))
		{
			if (simple.Action.Split(':').Length > 2)
			{
				ShowLevelButton(bool.Parse(simple.Action.Split(':')[2]));
			}
			else
			{
				ShowLevelButton(true);
			}
		}
		else if (simple != null && simple.Action.StartsWith("starttuto:"))
		{
			// "starttuto:N" starts scenario N and hooks the world map GUI and the tutorial
			// animation to it. Both are found by object name and must exist in the scene.
			int num = int.Parse(simple.Action.Split(':')[1]);
			ScenarioManager.OnLevelWasLoaded(num);
			WorldMapGUI worldMapGUI = GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>();
			worldMapGUI.scenarioLevel = num;
			worldMapGUI.RegisterScenarioEvent();
			GameObject.Find("TutorialAnimation").GetComponent<TutorialAnimation>().RegisterEvent();
		}
		else if (simple != null && simple.Action.StartsWith("sprite:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			// Re-creating a name frees the old sprite before its entry is replaced.
			if (mAnimaticSprite.ContainsKey(spriteName))
			{
				mAnimaticSprite[spriteName].FreeSprite();
			}
			mAnimaticSprite[spriteName] = SpriteSet.InstanciateSprite(spriteName);
			// New sprites start fully transparent on draw layer 50; spriteshow or spritefadein
			// raises the alpha later.
			mAnimaticSprite[spriteName].SetColor(new Color(0f, 0f, 0f, 0f));
			mAnimaticSprite[spriteName].SetDrawLayer(50);
		}
		else if (simple != null && simple.Action.StartsWith("spriteanimated:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite.ContainsKey(spriteName))
			{
				mAnimaticSprite[spriteName].FreeSprite();
			}
			mAnimaticSprite[spriteName] = SpriteSet.InstanciateAnimatedSprite(spriteName);
			mAnimaticSprite[spriteName].SetColor(new Color(0f, 0f, 0f, 0f));
			mAnimaticSprite[spriteName].SetDrawLayer(50);
		}
		else if (simple != null && simple.Action.StartsWith("spriteplayanim:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// Format "spriteplayanim:name:anim:flag"; the flag is parsed as a bool and passed
				// to PlayAnim.
				mAnimaticSprite[spriteName].PlayAnim(simple.Action.Split(':')[2], bool.Parse(simple.Action.Split(':')[3]));
			}
		}
		else if (simple != null && simple.Action.StartsWith("spriteshow:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// Alpha goes to 1 at once; spritefadein reaches the same alpha over time.
				mAnimaticSprite[spriteName].SetColor(new Color(0f, 0f, 0f, 1f));
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritefadein:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// Pauses the script until the fade ends and OnSpriteActionCompleted clears the
				// pause. The _continue form fades without pausing, so later commands run during
				// it.
				WorldmapEventManager.IsPaused = true;
				AddShowTween(mAnimaticSprite[spriteName], float.Parse(simple.Action.Split(':')[2]), true);
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritefadein_continue:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				AddShowTween(mAnimaticSprite[spriteName], float.Parse(simple.Action.Split(':')[2]), false);
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritepos:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// "spritepos:name:x:y" moves the sprite immediately, unlike spritetranslate, which
				// tweens.
				mAnimaticSprite[spriteName].SetCenterPosition(new Vector3(float.Parse(simple.Action.Split(':')[2]), float.Parse(simple.Action.Split(':')[3]), -800f));
				mAnimaticSprite[spriteName].SetZ(-700f);
				mAnimaticSprite[spriteName].Transform();
			}
		}
		else if (simple != null && simple.Action.StartsWith("spriteposconfig:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				Vector2 position = new Vector2();
				// Field 2 selects the table (0 special buildings, 1 roads, 2 city names) and field
				// 3 the key. Stored positions are halved, so (400, 300) becomes (200, 150). Any
				// other selector leaves the position at (0, 0).
				if (int.Parse(simple.Action.Split(':')[2]) == 0)
				{
					position = WorldMapGUI.SpecialBuildingsPositions[simple.Action.Split(':')[3]] / 2f;
				}
				else if (int.Parse(simple.Action.Split(':')[2]) == 1)
				{
					position = WorldMapGUI.RoadsPositions[simple.Action.Split(':')[3]] / 2f;
				}
				else if (int.Parse(simple.Action.Split(':')[2]) == 2)
				{
					position = WorldMapGUI.CityNamesPosition[simple.Action.Split(':')[3]] / 2f;
				}
				mAnimaticSprite[spriteName].SetCenterPosition(new Vector3(position.x, position.y, -800f));
				mAnimaticSprite[spriteName].SetZ(-700f);
				mAnimaticSprite[spriteName].Transform();
			}
		}
		else if (simple != null && simple.Action.StartsWith("spriterot:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// "spriterot:name:degrees" sets the z rotation directly.
				mAnimaticSprite[spriteName].GetGameObject().transform.localEulerAngles = new Vector3(0f, 0f, float.Parse(simple.Action.Split(':')[2]));
				mAnimaticSprite[spriteName].Transform();
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritetranslate:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				WorldmapEventManager.IsPaused = true;
				// "spritetranslate:name:seconds:x:y" moves linearly to (x, -y, -800), so y 100
				// targets world y -100. It pauses the script until the move completes.
				AddTranslateTween(mAnimaticSprite[spriteName], float.Parse(simple.Action.Split(':')[2]), new Vector3(float.Parse(simple.Action.Split(':')[3]), 0f - float.Parse(simple.Action.Split(':')[4]), -800f), true);
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritetranslate_continue:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				AddTranslateTween(mAnimaticSprite[spriteName], float.Parse(simple.Action.Split(':')[2]), new Vector3(float.Parse(simple.Action.Split(':')[3]), 0f - float.Parse(simple.Action.Split(':')[4]), -800f), false);
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritehide:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// Alpha drops to 0 at once; the sprite stays in the map and can be shown again.
				mAnimaticSprite[spriteName].SetColor(new Color(0f, 0f, 0f, 0f));
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritefadeout:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				WorldmapEventManager.IsPaused = true;
				// Waiting fade-out, paused and resumed the same way as spritefadein.
				AddHideTween(mAnimaticSprite[spriteName], float.Parse(simple.Action.Split(':')[2]), true);
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritefadeout_continue:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				AddHideTween(mAnimaticSprite[spriteName], float.Parse(simple.Action.Split(':')[2]), false);
			}
		}
		else if (simple != null && simple.Action.StartsWith("spritedrawlayer:"))
		{
			string spriteName = simple.Action.Split(':')[1];
			if (mAnimaticSprite[spriteName] != null)
			{
				// "spritedrawlayer:name:layer" replaces the default layer 50.
				mAnimaticSprite[spriteName].SetDrawLayer(int.Parse(simple.Action.Split(':')[2]));
			}
		}
		else if (simple != null && simple.Action.StartsWith("playsound:"))
		{
			string clip = simple.Action.Split(':')[1];
			// Format "playsound:clip:duration:_:loop"; field 3 is not read. A looping sound's
			// handle is destroyed after duration seconds, while a non-looping sound plays once and
			// ignores duration.
			bool loop = bool.Parse(simple.Action.Split(':')[4]);
			float duration = float.Parse(simple.Action.Split(':')[2]);
			if (loop)
			{
				AudioSource audioSource = AudioManager.PlaySFXWithHandle(clip, false, loop);
				UnityEngine.Object.Destroy(audioSource, duration);
			}
			else
			{
				AudioManager.PlayOneShotSFX(clip);
			}
		}
		else if (simple != null && simple.Action.StartsWith("playpersistentsound:"))
		{
			string clip = simple.Action.Split(':')[1];
			// Plays looping until a stoppersistentsound with the same clip name.
			sources.Add(AudioManager.PlaySFXWithHandle(clip, false, true));
		}
		else if (simple != null && simple.Action.StartsWith("stoppersistentsound:"))
		{
			string clipName = simple.Action.Split(':')[1];
			foreach (AudioSource source in sources)
			{
				// Matches by clip name, so every persistent source playing that clip is destroyed.
				if (source != null && source.clip.name == clipName)
				{
					UnityEngine.Object.DestroyImmediate(source);
				}
			}
		}
		else if (simple != null && simple.Action.StartsWith("cameratranslate:"))
		{
			// "cameratranslate:seconds:x" pans the menu camera linearly to x and keeps y and z. x
			// is parsed as an integer, so "cameratranslate:2:150" reaches x 150 after 2 seconds.
			GameObject gameObject = GameObject.Find("AutoAdjustingCamera_menu");
			UnityTween unityTween = gameObject.AddComponent<UnityTween>();
			unityTween.positions = new TweenPositionObject[1];
			TweenPositionObject tweenPositionObject = new TweenPositionObject();
			tweenPositionObject.ease = Ease.Linear;
			tweenPositionObject.totalTime = float.Parse(simple.Action.Split(':')[1]);
			tweenPositionObject.startValue = gameObject.transform.position;
			tweenPositionObject.tweenValue = new Vector3(int.Parse(simple.Action.Split(':')[2]), gameObject.transform.position.y, gameObject.transform.position.z);
			unityTween.positions[0] = tweenPositionObject;
			unityTween.loopArray = false;
			unityTween.Start();
		}
	}

	/// <summary>
	/// Adds a new linear position tween from the sprite's current position to dest. With wait,
	/// completion clears the event manager pause. Each call adds one more UnityTween component to
	/// the sprite's object.
	/// </summary>
	private void AddTranslateTween(Sprite sprite, float duration, Vector3 dest, bool wait)
	{
		UnityTween unityTween = sprite.GetGameObject().AddComponent<UnityTween>();
		unityTween.positions = new TweenPositionObject[1];
		TweenPositionObject tweenPositionObject = new TweenPositionObject();
		tweenPositionObject.ease = Ease.Linear;
		tweenPositionObject.totalTime = duration;
		tweenPositionObject.startValue = sprite.GetGameObject().transform.position;
		tweenPositionObject.tweenValue = dest;
		if (wait)
		{
			tweenPositionObject.SetTweenCompleteDelegate(OnSpriteActionCompleted);
		}
		unityTween.positions[0] = tweenPositionObject;
		unityTween.loopArray = false;
		unityTween.Start();
	}

	/// <summary>
	/// Linear alpha tween from 0 to 1 over duration, with the same wait rule as AddTranslateTween.
	/// </summary>
	private void AddShowTween(Sprite sprite, float duration, bool wait)
	{
		UnityTween unityTween = sprite.GetGameObject().AddComponent<UnityTween>();
		unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
		TweenSpriteAlphaObject tweenSpriteAlphaObject = new TweenSpriteAlphaObject();
		tweenSpriteAlphaObject.sprite = sprite;
		tweenSpriteAlphaObject.ease = Ease.Linear;
		tweenSpriteAlphaObject.totalTime = duration;
		tweenSpriteAlphaObject.startValue = 0f;
		tweenSpriteAlphaObject.tweenValue = 1f;
		if (wait)
		{
			tweenSpriteAlphaObject.SetTweenCompleteDelegate(OnSpriteActionCompleted);
		}
		unityTween.spriteAlphas[0] = tweenSpriteAlphaObject;
		unityTween.loopArray = false;
		unityTween.Start();
	}

	/// <summary>
	/// Linear alpha tween from 1 to 0 over duration, with the same wait rule as AddTranslateTween.
	/// </summary>
	private void AddHideTween(Sprite sprite, float duration, bool wait)
	{
		UnityTween unityTween = sprite.GetGameObject().AddComponent<UnityTween>();
		unityTween.spriteAlphas = new TweenSpriteAlphaObject[1];
		TweenSpriteAlphaObject tweenSpriteAlphaObject = new TweenSpriteAlphaObject();
		tweenSpriteAlphaObject.sprite = sprite;
		tweenSpriteAlphaObject.ease = Ease.Linear;
		tweenSpriteAlphaObject.totalTime = duration;
		tweenSpriteAlphaObject.startValue = 1f;
		tweenSpriteAlphaObject.tweenValue = 0f;
		if (wait)
		{
			tweenSpriteAlphaObject.SetTweenCompleteDelegate(OnSpriteActionCompleted);
		}
		unityTween.spriteAlphas[0] = tweenSpriteAlphaObject;
		unityTween.loopArray = false;
		unityTween.Start();
	}

	/// <summary>
	/// Completion callback for the waiting sprite tweens; resumes the script paused by their
	/// command.
	/// </summary>
	public void OnSpriteActionCompleted()
	{
		WorldmapEventManager.IsPaused = false;
	}

	/// <summary>
	/// Plays the delayed unlock sound and starts every queued button scale tween.
	/// </summary>
	private void StartAction()
	{
		StartCoroutine(playDelayedSound());
		foreach (UnityTween item in mButtonTween)
		{
			item.Start();
		}
	}

	/// <summary>
	/// The button refresh begins only once HideLevelButton or ShowLevelButton has cached it. Every
	/// animatic sprite is transformed each frame, including fully transparent ones.
	/// </summary>
	private void Update()
	{
		if (button != null)
		{
			button.UpdateTransform();
		}
		foreach (KeyValuePair<string, Sprite> item in mAnimaticSprite)
		{
			item.Value.Transform();
		}
	}
}
