/*
 * Builds and runs the scrolling world map screen. Awake reads per-episode position configs,
 * creates the level, bonus and cinematic buttons, the bottom info bar and its text meshes, and
 * caches each level's gold time. Start selects a level button, moves the menu camera to it, and
 * draws the buildings, roads and city names already earned. Clicking a button refills the bottom
 * bar through OnLevelClicked or OnCinematicClicked. Each FixedUpdate drives the scenario and world
 * map event systems and, while none of them or a modal prompt is active, scrolls the menu camera
 * from the mouse position and pulses the edge arrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class WorldMapGUI : MonoBehaviour
{
    public const int SECOND_MAP_UNLOCK_LEVEL = 16;
    public const int TIME_BEFORE_TRAVEL = 1;
    private const float IOSScrollFactor = 0.75f;
    /// <summary>
    /// Scenario id started by CheckAndLoadScenario, which writes it through the object named
    /// WorldMapGui; it stays -1 when no scenario was started from this screen.
    /// </summary>
    public int scenarioLevel = -1;
    public int levelToSelect = -1;

    private Sprite barMapBottom;
    private Sprite barMapBottom02;
    private Sprite mNoRecordPanel;
    private Sprite mRecordPanel;
    private Sprite mMoneyPanel;
    private Sprite mMoneyImage;
    private Sprite mMedalSprite;
    private Sprite mMarketIcon;
    private Sprite mLevelPanel;
    private Sprite mMetaGoalPanel;
    private Sprite mCinematicPanel;

    /// <summary>
    /// Edge arrows, created only for the episode with SaveGameIndex 0 by InitArrow; UpdatePosition
    /// checks them for null because other episodes never create them.
    /// </summary>
    private Sprite LeftArrow;
    private Sprite RightArrow;

    private Sprite mLeftBorder;
    private Sprite mRightBorder;

    private Button mMarketButton;

    private Vector3 modifiedDelta = Vector3.zero;

    private float delta;
    private TextMesh mLevelText;
    private TextMesh mMoneyCountText;
    private TextMesh mGoldTimeLabelText;
    private TextMesh mBestTimeLabelText;
    private TextMesh mLastTimeLabelText;
    private TextMesh mCinematicText;
    private TextMesh mGoldTimeText;
    private TextMesh mBestTimeText;
    private TextMesh mLastTimeText;

    /// <summary>
    /// Edge-scrolling tuning read by UpdatePCScrollingMap. Speeds are world units per second; accel
    /// and decel are added to or taken from the current speed to get each step's target; the zone
    /// ratio is the share of screen width at each edge that starts scrolling; the border zone is
    /// the distance from minPosX or maxPosX over which scrolling slows down.
    /// </summary>
    private float mScrollingMaxSpeed = 700.0f;
    private float mScrollingAccel = 250.0f;
    private float mScrollingDecel = 2000.0f;
    private float mScrollingZoneRatio = 0.3f;
    private float mScrollingReverseAccelRatio = 1.8f;
    private float mScrollingSpeedMinRatio = 0.01f;
    private float mScrollingMapBorderZone = 350.0f;

    /// <summary>
    /// Signed scroll speed of the menu camera: negative moves left, positive right, 0 is stopped.
    /// UpdateArrows picks which arrow pulses from its sign.
    /// </summary>
    private float mCurrentScrollingSpeed = 0.0f;
    /// <summary>
    /// Share of the 728-unit screen height covered by the bottom bar, set in UpdatePosition; a
    /// cursor inside that band is treated as outside the game window, so it never scrolls the map.
    /// </summary>
    private float mBottomZoneRatio = 0.0f;

    public float MaxVelocity = 50.0f;
    /// <summary>
    /// Allowed x range for the menu camera. Awake shifts both bounds by 0.5 under Direct3D;
    /// MoveCameraToLevel, the scroll clamp and the arrow hiding in UpdateArrows all read them.
    /// </summary>
    private float maxPosX = 2560.0f;
    private float minPosX = 512.0f;
    /// <summary>
    /// Added to every parsed level, bonus and cinematic position, so a config point (200, 400) is
    /// stored as (160, 350) before Awake halves it to (80, 175).
    /// </summary>
    private Vector2 mDefaultButtonOffset = new Vector2(-40.0f, -50.0f);
    /// <summary>
    /// Keyed by level number as a string, in config units; Awake and CreateUnlockedBonusLevels
    /// divide by 2 before placing buttons.
    /// </summary>
    private Dictionary<string, Vector2> mLevelPositions = new Dictionary<string, Vector2>();
    private Dictionary<string, Vector2> mLevelBonusPositions = new Dictionary<string, Vector2>();
    /// <summary>
    /// Next free slot for a level that has no entry in the level position config; Awake advances it
    /// after each such level.
    /// </summary>
    private int mExtraLevelPositionX = 100;
    private int mExtraLevelPositionY = 62;
    /// <summary>
    /// Set by UpdatePCScrollingMap after each step; UpdateArrows only starts or stops arrow pulses
    /// while it is true.
    /// </summary>
    private bool scrolling = false;

    private Dictionary<string, Vector2> mCinematicsPositions = new Dictionary<string, Vector2>();

    /// <summary>
    /// The arrows rest at startScale; a pulse from StartScale grows them to endScale and shrinks
    /// them back.
    /// </summary>
    private Vector3 startScale = new Vector3(0.75f, 0.75f, 0.75f);
    private Vector3 endScale = new Vector3(1f, 1f, 1f);
    private UnityTween leftScaleTweenComponent;
    private UnityTween rightScaleTweenComponent;

    /// <summary>
    /// False from Awake until the end of Start, so other code can tell whether the map has finished
    /// setting up.
    /// </summary>
    public static bool IsLoaded { get; private set; }
    /// <summary>
    /// Static tables filled by InitButtonPositions with no offset and read by ShowSpecialBuilding,
    /// ShowRoad and ShowCityName; as statics they outlive this component.
    /// </summary>
    public static Dictionary<string, Vector2> SpecialBuildingsPositions = new Dictionary<string, Vector2>();
    public static Dictionary<string, Vector2> RoadsPositions = new Dictionary<string, Vector2>();
    public static Dictionary<string, Vector2> CityNamesPosition = new Dictionary<string, Vector2>();

    // Cached version of the levels' GoldTime.
    private int[] mGoldTime = new int[101];

    /// <summary>
    /// The plain camera does not move; only the _menu camera is translated by scrolling and
    /// MoveCameraToLevel.
    /// </summary>
    private GameObject autoAdjustingCameraObj;
    private GameObject autoAdjustingCameraMenuObj;

    private GameObject playButtonObj;
    private GameObject myCityButtonObj;
    private GameObject goToLevelButtonObj;

    /// <summary>
    /// Screen size at the last UpdatePosition; Update lays the bar out again only when Screen.width
    /// or Screen.height differs.
    /// </summary>
    private float lastW;
    private float lastH;

    /// <summary>
    /// Found lazily by UpdateArrows and kept apart from autoAdjustingCameraMenuObj, which Awake
    /// fills for the same name.
    /// </summary>
    private GameObject autoAdjustingCameraMenuObject = null;
    private Camera autoAdjustingCameraMenu;

    /// <summary>
    /// Starts one grow-then-shrink pulse of an arrow: 0.2 s up to endScale, then 0.2 s back to
    /// startScale, after which endDelegate runs. StopScale, called from that delegate, empties the
    /// scale list so the next StartScale can run again.
    /// </summary>
    private void StartScale(Sprite sprite, UnityTween scaleTween, BaseTweenObject.TweenCompleteDelegate endDelegate)
    {
        //
        // Create the transforms to cause the previous glyph to scale outwards giving it a feeling of depth
        // and urgency
        //
        UnityTween tween = scaleTween;
        // A non-empty scale list means a pulse is already running; returning keeps UpdateArrows,
        // called every fixed step, from restarting it.
        if (tween.scales.Length > 0)
        {
            return;
        }
        // Reset to the rest scale first so each pulse begins from the same size whatever the
        // previous one left.
        sprite.GetGameObject().transform.localScale = startScale;
        sprite.Transform();
        // Custom properities
        float time = 0.2f;
        tween.scales = new TweenScaleObject[2];

        // First scale up
        TweenScaleObject obja = new TweenScaleObject();
        obja.delay = 0f;
        obja.ease = Ease.EaseOutSine;
        obja.totalTime = time;
        obja.tweenValue = this.endScale;
        obja.tweenUpdateDelegate = new BaseTweenObject.TweenUpdateDelegate(sprite.Transform);
        tween.scales[0] = obja;

        // Scale down
        obja = new TweenScaleObject();
        // The second step's delay equals the first step's length, so shrinking begins only when
        // growing ends.
        obja.delay = time;
        obja.ease = Ease.EaseOutSine;
        obja.totalTime = time;
        obja.tweenValue = this.startScale;
        obja.tweenUpdateDelegate = new BaseTweenObject.TweenUpdateDelegate(sprite.Transform);
        // Only the last step carries the completion delegate, so the arrow is released once the
        // whole pulse is done.
        obja.tweenCompleteDelegate = endDelegate;
        tween.scales[1] = obja;
        tween.Start();
    }

    /// <summary>
    /// Completion callbacks handed to StartScale; each clears its own arrow's tween so it may pulse
    /// again.
    /// </summary>
    private void LeftArrowEnded()
    {
        StopScale(LeftArrow, leftScaleTweenComponent);
    }
    private void RightArrowEnded()
    {
        StopScale(RightArrow, rightScaleTweenComponent);
    }

    /// <summary>
    /// Ends an arrow pulse; with an already empty scale list it returns at once, so calling it
    /// every step while the speed is 0 does nothing more.
    /// </summary>
    private void StopScale(Sprite sprite, UnityTween scaleTween)
    {
        UnityTween tween = scaleTween;
        if (tween.scales.Length == 0)
        {
            return;
        }
        sprite.GetGameObject().transform.localScale = startScale;
        sprite.Transform();
        // Swapping in an empty array is what StartScale's Length check reads as idle.
        tween.scales = new TweenScaleObject[] { };
        tween.Start();
    }

    /// <summary>
    /// Adds a looping two-step alpha tween to an arrow: toward 0.6 over 0.5 s, then toward 0.4 over
    /// 0.5 s starting after the first.
    /// </summary>
    private void InitArrowTween(Sprite sprite)
    {
        GameObject letter = sprite.GetGameObject();
        UnityTween tween = letter.AddComponent<UnityTween>();
        tween.loopArray = true;

        float time = 0.5f;
        tween.spriteAlphas = new TweenSpriteAlphaObject[2];

        // First fade
        TweenSpriteAlphaObject obja = new TweenSpriteAlphaObject(sprite);
        obja.delay = 0f;
        obja.ease = Ease.EaseOutSine;
        obja.totalTime = time;
        obja.tweenValue = 0.6f;

        tween.spriteAlphas[0] = obja;
        // Then back to normal
        obja = new TweenSpriteAlphaObject(sprite);
        obja.delay = time;
        obja.ease = Ease.EaseInSine;
        obja.totalTime = time;
        obja.tweenValue = 0.4f;

        tween.spriteAlphas[1] = obja;
    }

    /// <summary>
    /// Arrows exist only for the episode with SaveGameIndex 0, which is also the only one
    /// UpdatePCScrollingMap scrolls. Each arrow gets two UnityTween components: one for the alpha
    /// loop from InitArrowTween and one for scale pulses driven by StartScale and StopScale.
    /// </summary>
    private void InitArrow()
    {
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
		{
			LeftArrow = SpriteSet.InstanciateSprite("bar_map_left_arrow");
			RightArrow = SpriteSet.InstanciateSprite("bar_map_right_arrow");
			LeftArrow.GetGameObject().transform.localScale = startScale;
			RightArrow.GetGameObject().transform.localScale = startScale;
			LeftArrow.Transform();
			RightArrow.Transform();	
			
			
			InitArrowTween(LeftArrow);
			InitArrowTween(RightArrow);

			leftScaleTweenComponent = LeftArrow.GetGameObject().AddComponent<UnityTween>();
			leftScaleTweenComponent.loopArray = true;
			rightScaleTweenComponent = RightArrow.GetGameObject().AddComponent<UnityTween>();
			rightScaleTweenComponent.loopArray = true;
		}
    }

    /// <summary>
    /// Runs from FixedUpdate after UpdatePCScrollingMap, so it sees the speed and scrolling flag of
    /// the same step.
    /// </summary>
    private void UpdateArrows()
    {
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
		{
			if (scrolling)
			{
				// Only the arrow on the side the camera is moving toward pulses; a speed of
				// exactly 0 while still flagged as scrolling ends both pulses.
				if (mCurrentScrollingSpeed < 0f)
				{
					StartScale(LeftArrow, leftScaleTweenComponent, LeftArrowEnded);
				}
				else if (mCurrentScrollingSpeed > 0f)
				{
					StartScale(RightArrow, rightScaleTweenComponent, RightArrowEnded);
				}
				else
				{
					LeftArrowEnded();
					RightArrowEnded();
				}
			}
	
			// Looked up by name on first use and again if the object or its camera was lost.
			if(autoAdjustingCameraMenuObject == null || autoAdjustingCameraMenu == null)
			{
				autoAdjustingCameraMenuObject = GameObject.Find("AutoAdjustingCamera_menu");
				autoAdjustingCameraMenu = autoAdjustingCameraMenuObject.camera;
			}
			
			// An arrow hides within 20 units of its bound or while a scenario runs. With minPosX
			// 512, a camera at x 530 has 530 <= 532, so the left arrow hides.
			bool leftHidden = autoAdjustingCameraMenu.transform.position.x <= minPosX + 20f || ScenarioManager.ScenarioActivated;
			bool rightHidden = autoAdjustingCameraMenu.transform.position.x >= maxPosX - 20f || ScenarioManager.ScenarioActivated;
	
			// The hidden flag is written only when it changes.
			if(leftHidden != LeftArrow.hidden)
			{
				LeftArrow.hidden = leftHidden;
			}
	
			if(rightHidden != RightArrow.hidden)
			{
				RightArrow.hidden = rightHidden;
			}
		}
    }

    /// <summary>
    /// Order matters: positions must be parsed before buttons are placed, buttons must exist before
    /// CheckAndLoadScenario looks them up by name, and the bar sprites, texts and arrows must exist
    /// before UpdatePosition places them.
    /// </summary>
    void Awake()
    {

		// Both bounds move by half a unit under Direct3D only, for every later clamp and check.
		if(GraphicUtils.IsDirect3D)
		{
			maxPosX += 0.5f;
			minPosX += 0.5f;
		}
	
		autoAdjustingCameraObj = GameObject.Find("AutoAdjustingCamera");
		autoAdjustingCameraMenuObj = GameObject.Find("AutoAdjustingCamera_menu");
	
		playButtonObj = GameObject.Find("PlayiPad");
		myCityButtonObj = GameObject.Find("MyCityiPad");
		goToLevelButtonObj = GameObject.Find("GoToLevelButtoniPad");
	
		// These three buttons use the camera that scrolling never moves, while the map itself is
		// seen through the _menu camera.
		playButtonObj.GetComponent<Button>().cameraOverride = autoAdjustingCameraObj.camera;
		myCityButtonObj.GetComponent<Button>().cameraOverride = autoAdjustingCameraObj.camera;
		goToLevelButtonObj.GetComponent<Button>().cameraOverride = autoAdjustingCameraObj.camera;
    	
    	// Level data comes from a local SVN folder when this switch is set: a missing folder is
    	// checked out and failure quits the application; an existing one is updated and failure is
    	// only logged.
    	if (ConfigSwitcher.IsLoadFromSVN)
		{
			string svnError = string.Empty;
			if(!Directory.Exists(Environment.CurrentDirectory + "/SVN"))
			{
				svnError = string.Empty;
				if (!SVNUtils.CheckoutSvnDatas(out svnError))
				{
					if(svnError != null)
					{
						Debug.LogError(svnError);
					}
					Debug.LogError("Unable to retrieve levels data from SVN (" + svnError + ")");
					Application.Quit();
				}
			}
			else
			{
				svnError = string.Empty;
				if (!SVNUtils.UpdateSvnDatas(out svnError))
				{
					if(svnError != null)
					{
						Debug.LogError(svnError);
					}
					Debug.LogError("Unable to update levels data (" + svnError + ")");
				}
			}
		}
	
		// Scenario state is reset and IsLoaded cleared before any buttons exist; Start sets
		// IsLoaded once setup is done.
		ScenarioManager.ResetScenario();
		IsLoaded = false;
		InitButtonPositions();
	
		Transform radioButtonsAndFriends = GameObject.Find("RadioButtonsAndFriends").transform;
		// Without the first DLC entry bought, the buttons stop at the lower of the highest
		// playable level and LastDemoLevelEnv0.
		int maxLevelsToShow = ProgressManager.HighestLevelPlayable;
		if(SaveGameGlobals.Instance.DLCPurchased[0] == 0)
		{
			maxLevelsToShow = Mathf.Min(ProgressManager.HighestLevelPlayable, ConfigSwitcher.WIP.LastDemoLevelEnv0);
		}
        // Creates one load button per level from 1 up to the limit; GameObject.Find relies on
        // their names elsewhere in this file.
        for (int i = 1; i <= maxLevelsToShow; ++i)
        {
			Vector2 buttonPosition;
            string currentLevelKey = i.ToString();
            if(mLevelPositions.ContainsKey(currentLevelKey))
			{
				// Config coordinates are halved before use; the same division appears for bonus,
				// cinematic, building, road and city name positions.
				buttonPosition = mLevelPositions[currentLevelKey] / 2;	
			}
            else
            {
                // A level without a config entry is stacked in a column from y 62 by steps of 100.
                // After the button at y 562 the next y would be 662, which passes 615, so x grows
                // by 100 and y goes back to 62: six buttons per column.
                buttonPosition = new Vector2(mExtraLevelPositionX, mExtraLevelPositionY);
                mExtraLevelPositionY += 100;
                if (mExtraLevelPositionY > 615)
                {
                    mExtraLevelPositionX += 100;
                    mExtraLevelPositionY = 62;
                }
            }
            LevelRadioButton.CreateLoadLevelButton(i, buttonPosition, radioButtonsAndFriends, OnLevelClicked);
        }

		// Bonus buttons come after the numbered levels so the name check inside skips bonus levels
		// that already have a button.
		CreateUnlockedBonusLevels(false);
		
        // Runs only right after a level is unlocked. LastLevelPlayed is saved as the highest
        // playable level, capped at LastFreemiumLevel + 1 for freemium profiles, before
        // CheckAndLoadScenario may start a scenario.
        if (WorldMapPageHandler.Instance().IsNewLevelJustUnlocked())
        {
			//HACK: For seeing next level (locked because need a new map) while playing in immersion.
			// Could be calculated at each level but it will be less performant and less easy to see the hack as this one is done at only one place
			int newHighestLevelPlayable = ProgressManager.HighestLevelPlayable;
			if(SaveGameGlobals.Instance.isFreemium == 1)
			{
				newHighestLevelPlayable = Mathf.Min(ProgressManager.HighestLevelPlayable, ConfigSwitcher.WIP.LastFreemiumLevel + 1);
			}
			SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelPlayed = newHighestLevelPlayable;
			SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
			
            CheckAndLoadScenario();
        }

		// Every cinematic from 1 up to HighestCinematicPlayable needs an entry in the cinematic
		// position config; the dictionary indexer throws for a missing key.
		if(!ConfigSwitcher.IsCinematicDisabled)
		{
	        for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; ++i)
	        {
				GameObject newge = CinematicRadioButton.CreateLoadLevelButton(i, OnCinematicClicked);
	            newge.transform.parent = radioButtonsAndFriends;
	            RadioButton radioBt = newge.GetComponent<RadioButton>();
	            radioBt.Init(radioBt.NormalSpriteName, radioBt.DownSpriteName, mCinematicsPositions[i.ToString()] / 2);
			}
        }

        barMapBottom = SpriteSet.InstanciateSprite("bar_map_bottom");
		barMapBottom02 = SpriteSet.InstanciateSprite("bar_map_bottom_02");
        mNoRecordPanel = SpriteSet.InstanciateSprite("bar_map_amber_box");
        mRecordPanel = SpriteSet.InstanciateSprite("bar_map_amber_box");
        mMoneyPanel = SpriteSet.InstanciateSprite("bar_map_money");
        mRightBorder = SpriteSet.InstanciateSprite("bar_map_gui_border");
        mLeftBorder = SpriteSet.InstanciateSprite("bar_map_gui_border");
        mMoneyImage = SpriteSet.InstanciateSprite("bar_map_scarabe");
        mLevelPanel = SpriteSet.InstanciateSprite("bar_map_level");
        mMetaGoalPanel = SpriteSet.InstanciateSprite("bar_map_metagoal_label");
        mCinematicPanel = SpriteSet.InstanciateSprite("bar_map_cinematic_box");
        // Text meshes are created before UpdatePosition, which places them, and before
        // OnLevelClicked, which fills them.
        InitText();

        // Configs/WorldMapConfigs holds one integer per line, parsed with the invariant culture;
        // line n is the gold time handed to GetLevelData for level n. Empty lines are dropped, so
        // they do not shift the numbering.
        var tempList = new List<int>();
		
        TextAsset txtFile = AssetLoader.Load<TextAsset>("Configs/WorldMapConfigs");
		string[] lines = txtFile.text.Split(new []{'\n'},System.StringSplitOptions.RemoveEmptyEntries);
	
		foreach(string line in lines)
		{
	        tempList.Add(int.Parse(line, System.Globalization.CultureInfo.InvariantCulture));
		}
	
        // Sums MaxLevel plus bonus level count for every episode up to and including the selected
        // one, so gold times are cached for every level number up to the end of this episode.
        int lastLevel = 0;
		for(int i = 0;i <= EpisodesManager.Instance.SelectedContent.SaveGameIndex; ++i)
		{
			lastLevel += ProgressManager.Episodes[EpisodesManager.Instance.ContentList[i].ProductIdentifier].MaxLevel;
			lastLevel += ProgressManager.Episodes[EpisodesManager.Instance.ContentList[i].ProductIdentifier].BonusLevels.Count;
		}
        for (int i = 1; i <= lastLevel; ++i)
        {
            GetLevelData(i, tempList);
        }
		// The episode with SaveGameIndex 0 gets three background prefabs, any other episode one.
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
		{
			Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Worldmap_0"));	
			Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Worldmap_1"));	
			Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Worldmap_2"));	
		}
		else
		{
			Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Worldmap_0"));	
		}
        // InitArrow comes before UpdatePosition so the arrows get placed; for other episodes they
        // stay null and UpdatePosition skips them.
        InitArrow();
        UpdatePosition();
    }

    /// <summary>
    /// Adds a looping scale pulse: 0.5 s toward 0.695, then 0.5 s toward 0.67, with the z scale
    /// target at 0.
    /// </summary>
    private static void AddPulsingTween(Sprite sprite)
    {
        GameObject net = sprite.GetGameObject();
        UnityTween tween = net.AddComponent<UnityTween>();
        tween.scales = new TweenScaleObject[2];
        TweenScaleObject obj = new TweenScaleObject();
        obj.delay = 0f;
        obj.ease = Ease.EaseOutSine;
        obj.totalTime = 0.5f;
        obj.tweenValue.x = 0.695f;
        obj.tweenValue.y = 0.695f;
        obj.tweenValue.z = 0f;
        tween.scales[0] = obj;
        obj = new TweenScaleObject();
        obj.delay = 0.5f;
        obj.ease = Ease.EaseOutSine;
        obj.totalTime = 0.5f;
        obj.tweenValue.x = 0.67f;
        obj.tweenValue.y = 0.67f;
        obj.tweenValue.z = 0f;
        tween.scales[1] = obj;
        tween.loopArray = true;
        tween.Start();
    }

	// Creates buttons for unlocked bonus levels that are not on the map yet.
	private void CreateUnlockedBonusLevels(bool SelectBonus)
	{
        // Safe to call more than once: a bonus level that already has a button named LevelButton
        // plus its number is skipped, and one with no bonus position entry gets no button.
        Transform radioButtonsAndFriends = GameObject.Find("RadioButtonsAndFriends").transform;

		foreach(int i in ProgressManager.CurrentProgress.episode.BonusLevels.Keys)
		{		
			if(ProgressManager.HasUnlockedBonusLevel(i))
			{
                GameObject levelButton = GameObject.Find("LevelButton" + i);
                if(levelButton != null)
                {	
					continue;
				}
				
				if(mLevelBonusPositions.ContainsKey((i).ToString()))
				{	
					Vector2 buttonPosition = mLevelBonusPositions[(i).ToString()] / 2;
	                GameObject newLevelButton = LevelRadioButton.CreateLoadLevelButton(i, buttonPosition, radioButtonsAndFriends, OnLevelClicked);
	                // Set by UnlockNewBonusLevel so a bonus level unlocked while the map is open
	                // becomes the selected button.
	                if(SelectBonus)
					{
						newLevelButton.GetComponent<LevelRadioButton>().SetSelected();
					}
				}
			}
		}
	}

	public void UnlockNewBonusLevel()
	{
		CreateUnlockedBonusLevels(true);
	}

    /// <summary>
    /// For the episode with SaveGameIndex 0 only: when the highest completed level is 1 or 25 and
    /// the next level's unlock animation has not played, it starts the matching scenario and stores
    /// its id in scenarioLevel. The button for that next level must already exist and carry
    /// NewUnlockedWorldMapRadioButton.
    /// </summary>
    private static void CheckAndLoadScenario()
    {
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
		{
	        switch (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted)
	        {
	            case 1:
	                if (!GameObject.Find("LevelButton" + (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted + 1)).GetComponent<NewUnlockedWorldMapRadioButton>().AnimationHasBeenPlayed)
	                {
	                    ScenarioManager.OnLevelWasLoaded(101);
	                    GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>().scenarioLevel = 101;
	                }
	                break;
	            case 25:
	                if (!GameObject.Find("LevelButton" + (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted + 1)).GetComponent<NewUnlockedWorldMapRadioButton>().AnimationHasBeenPlayed)
	                {
	                    ScenarioManager.OnLevelWasLoaded(105);
	                    GameObject.Find("WorldMapGui").GetComponent<WorldMapGUI>().scenarioLevel = 105;
	                }
	                break;
	        }
		}
    }

    /// <summary>
    /// Six position tables come from Configs/Episode_&lt;SaveGameIndex&gt;/. A missing file leaves
    /// its table untouched: the instance tables stay empty, while the static tables keep whatever
    /// an earlier load put in them. Level, bonus and cinematic positions get mDefaultButtonOffset;
    /// buildings, roads and city names get no offset because they are placed by their centre.
    /// </summary>
    private void InitButtonPositions()
    {
		string configFilenameLevel = "Configs/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex + "/" + "LevelOnWorldmap";
		string configFilenameBonus = "Configs/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex + "/" + "LevelBonusOnWorldmap";
		string configFilenameCinematic = "Configs/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex + "/" + "CinematicOnWorldmap";
        string specialBuidingsFile = "Configs/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex + "/" + "SpecialBuildingsOnWorldmap";
        string roadsFile = "Configs/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex + "/" + "RoadOnWorldmap";
        string cityNameFile = "Configs/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex + "/" + "CityNameOnWorldmap";

		TextAsset txtFile = AssetLoader.Load<TextAsset>(configFilenameLevel);
        List<Node> configArray = null;
		if(txtFile != null)
		{
	        configArray = ConfigManager.getConfig(txtFile);
	        this.ParseConfig(configArray, ref this.mLevelPositions, this.mDefaultButtonOffset);
		}

		txtFile = AssetLoader.Load<TextAsset>(configFilenameBonus);
        configArray = null;
		if(txtFile != null)
		{
	        configArray = ConfigManager.getConfig(txtFile);
	        this.ParseConfig(configArray, ref this.mLevelBonusPositions, this.mDefaultButtonOffset);
		}
		
		txtFile = AssetLoader.Load<TextAsset>(configFilenameCinematic);
        configArray = null;
		if(txtFile != null)
		{
	        configArray = ConfigManager.getConfig(txtFile);
	        this.ParseConfig(configArray, ref this.mCinematicsPositions, this.mDefaultButtonOffset);
		}

        txtFile = AssetLoader.Load<TextAsset>(specialBuidingsFile);
        configArray = null;
        if (txtFile != null)
        {
            configArray = ConfigManager.getConfig(txtFile);
            this.ParseConfig(configArray, ref SpecialBuildingsPositions, new Vector2(0f, 0f));
        }

        txtFile = AssetLoader.Load<TextAsset>(roadsFile);
        configArray = null;
        if (txtFile != null)
        {
            configArray = ConfigManager.getConfig(txtFile);
            this.ParseConfig(configArray, ref RoadsPositions, new Vector2(0f, 0f));
        }

        txtFile = AssetLoader.Load<TextAsset>(cityNameFile);
        configArray = null;
        if (txtFile != null)
        {
            configArray = ConfigManager.getConfig(txtFile);
            this.ParseConfig(configArray, ref CityNamesPosition, new Vector2(0f, 0f));
        }
    }

    /// <summary>
    /// Walks the parsed nodes in order: each value node is kept by name, and each end-of-section
    /// node writes table[ID] = (POINTX, POINTY) + offset from the values seen so far. The value map
    /// is not cleared between sections, so a key absent from one section keeps the previous
    /// section's value; a repeated ID overwrites the earlier entry.
    /// </summary>
    private void ParseConfig(List<Node> config, ref Dictionary<string, Vector2> table, Vector2 offset)
    {
        // The table is emptied first, so a reload drops entries from the previous file.
        table.Clear();
        Dictionary<string, string> dict = new Dictionary<string, string>();
        foreach (Node node in config)
        {
            if (node is EndSectionNode)
            {
                // POINTX and POINTY must be integers in invariant culture; int.Parse throws
                // otherwise, as does a section before any ID, POINTX or POINTY value.
                table[dict["ID"].ToString()] = (new Vector2((float)(int.Parse(dict["POINTX"].ToString(), System.Globalization.CultureInfo.InvariantCulture)), (float)(int.Parse(dict["POINTY"].ToString(), System.Globalization.CultureInfo.InvariantCulture)))) + offset;
            }
            else if (node is ValueNode)
            {
                dict[node.name] = (node as ValueNode).value;
            }
        }
    }

    /// <summary>
    /// Gathers value nodes and returns LEVELTIMEINSECOND when the STARTINGRESOURCES section ends;
    /// end nodes named LEVEL are passed over. Convert.ToInt32 turns a missing key (null) into 0,
    /// and 0 is also returned when no STARTINGRESOURCES section ends.
    /// </summary>
    private int ExtractGoldTime(List<Node> config_array)
    {
        Hashtable values = new Hashtable();
        foreach (Node node in config_array)
        {
            if ((node is EndSectionNode) && (node.name != "LEVEL"))
            {
                if (node.name == "STARTINGRESOURCES")
                {
                    return System.Convert.ToInt32(values["LEVELTIMEINSECOND"]);
                }
            }
            else if (node is ValueNode)
            {
                values[node.name] = (node as ValueNode).value;
            }
        }
        return 0;
    }

    /// <summary>
    /// Stores one level's gold time in mGoldTime under the reverted level number. From SVN it reads
    /// the level file's LEVELTIMEINSECONDBEST node; otherwise it takes entry level - 1 of the
    /// WorldMapConfigs list and leaves the slot at 0 when the list is shorter.
    /// </summary>
    private void GetLevelData(int level, IList<int> wmGoldList)
    {
        level = EpisodesManager.RevertLevelAdjustment(level);
        if (ConfigSwitcher.IsLoadFromSVN)
        {
            if (File.Exists("SVN/Levels/" + level + ".txt"))
            {
                List<Node> configArray = ConfigManager.getConfig(File.ReadAllText("SVN/Levels/" + level + ".txt"));
                foreach (Node node in configArray)
                {
                    // With several matching nodes the last one wins.
                    if (node.name == "LEVELTIMEINSECONDBEST")
                    {
                        this.mGoldTime[level] = (node as IntNode).intValue;
                    }
                }
            }
        }
        else if (level - 1 < wmGoldList.Count)
        {
            this.mGoldTime[level] = wmGoldList[level - 1];
        }
    }

    /// <summary>
    /// Each text is a ButtonText prefab on the WorldmapMenu layer with the same material and font;
    /// labels take their scale from the localized entry's FontScale. The last-time label and value
    /// exist only with cheats enabled, so any use of them must stay behind the same check.
    /// </summary>
    private void InitText()
    {
        GameObject levelTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        levelTextObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        StringSizePair txtLevel =
        LocalizationManager.GetLocalizedText("WORLD_MAP_LEVEL_ID");
        this.mLevelText = levelTextObject.GetComponent<TextMesh>();
        this.mLevelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mLevelText.renderer.material.color = GUIConstant.DARK_GRAY;
        this.mLevelText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mLevelText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
        this.mLevelText.text = txtLevel.str;
        GameObject moneyCountTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        moneyCountTextObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        txtLevel = LocalizationManager.GetLocalizedText("WORLD_MAP_LEVEL_ID");
        this.mMoneyCountText = moneyCountTextObject.GetComponent<TextMesh>();
        this.mMoneyCountText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mMoneyCountText.renderer.material.color = GUIConstant.DARK_GRAY;
        this.mMoneyCountText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mMoneyCountText.characterSize = 5f;
        // The money count is set once here; nothing else in this file refreshes it.
        this.mMoneyCountText.text = SaveGameGlobals.Instance.CurrentProfile.InGameMoney.ToString();
        GameObject goldTimeLabelObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        goldTimeLabelObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        txtLevel = LocalizationManager.GetLocalizedText("WORLD_MAP_GOLD_TIME");
        this.mGoldTimeLabelText = goldTimeLabelObject.GetComponent<TextMesh>();
        this.mGoldTimeLabelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mGoldTimeLabelText.renderer.material.color = GUIConstant.RED_GOLD_TIME;
        this.mGoldTimeLabelText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mGoldTimeLabelText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
        this.mGoldTimeLabelText.text = txtLevel.str;
        GameObject bestTimeLabelObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        bestTimeLabelObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        txtLevel = LocalizationManager.GetLocalizedText("WORLD_MAP_BEST_TIME");
        this.mBestTimeLabelText = bestTimeLabelObject.GetComponent<TextMesh>();
        this.mBestTimeLabelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mBestTimeLabelText.renderer.material.color = GUIConstant.RED_WORLDMAP;
        this.mBestTimeLabelText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mBestTimeLabelText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
        this.mBestTimeLabelText.text = txtLevel.str;
        if (ConfigSwitcher.IsCheatEnabled)
        {
            StringSizePair LastTime = new StringSizePair("Last time", SECOND_MAP_UNLOCK_LEVEL);
            GameObject lastTimeLabelObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
            lastTimeLabelObject.layer = LayerMask.NameToLayer("WorldmapMenu");
            this.mLastTimeLabelText = lastTimeLabelObject.GetComponent<TextMesh>();
            this.mLastTimeLabelText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            this.mLastTimeLabelText.renderer.material.color = GUIConstant.RED_WORLDMAP;
            this.mLastTimeLabelText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
            this.mLastTimeLabelText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
            this.mLastTimeLabelText.text = LastTime.str;
        }
        GameObject goldTimeTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        goldTimeTextObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        this.mGoldTimeText = goldTimeTextObject.GetComponent<TextMesh>();
        this.mGoldTimeText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mGoldTimeText.renderer.material.color = GUIConstant.DARK_GRAY;
        this.mGoldTimeText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mGoldTimeText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
        // Gold and best time values are replaced by OnLevelClicked whenever a level is chosen.
        this.mGoldTimeText.text = "03'00";
        GameObject bestTimeTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        bestTimeTextObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        this.mBestTimeText = bestTimeTextObject.GetComponent<TextMesh>();
        this.mBestTimeText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mBestTimeText.renderer.material.color = GUIConstant.DARK_GRAY;
        this.mBestTimeText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mBestTimeText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
        this.mBestTimeText.text = "04'27";
        if (ConfigSwitcher.IsCheatEnabled)
        {
            GameObject lastTimeTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
            lastTimeTextObject.layer = LayerMask.NameToLayer("WorldmapMenu");
            this.mLastTimeText = lastTimeTextObject.GetComponent<TextMesh>();
            this.mLastTimeText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            this.mLastTimeText.renderer.material.color = GUIConstant.DARK_GRAY;
            this.mLastTimeText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
            this.mLastTimeText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
            this.mLastTimeText.text = "04'27";
        }

        GameObject cinematicTextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ButtonText")) as GameObject;
        cinematicTextObject.layer = LayerMask.NameToLayer("WorldmapMenu");
        txtLevel = LocalizationManager.GetLocalizedText("WORLD_MAP_CINEMATIQUE");
        this.mCinematicText = cinematicTextObject.GetComponent<TextMesh>();
        this.mCinematicText.renderer.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        this.mCinematicText.renderer.material.color = GUIConstant.RED_WORLDMAP;
        this.mCinematicText.font = (AssetLoader.Load<Font>("GUI/LithosPro-Black"));
        this.mCinematicText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
        this.mCinematicText.text = txtLevel.str;
        // Hidden until OnCinematicClicked shows it.
        this.mCinematicText.renderer.enabled = false;
    }

    /// <summary>
    /// Fills the bottom bar for a level: the medal icon, the level number or bonus label, the gold
    /// time and the player's best time. Medal and levelTime are indexed by the level as clicked,
    /// while mGoldTime and lastTime use the number after RevertLevelAdjustment.
    /// </summary>
    public void OnLevelClicked(int level)
    {
        // Medal 3 gives the gold icon and marks the level done, which switches to the record
        // panel.
        bool levelDone = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Medal[level] == 3;
        int time = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.levelTime[level];

        string sprite = string.Empty;

        switch (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Medal[level])
        {
            case 3:
                sprite = "bar_map_icon_gold";
                break;

            case 2:
                sprite = "bar_map_icon_argent";
                break;

            case 1:
                sprite = "bar_map_icon_bronze";
                break;

            default:
                sprite = string.Empty;
                break;
        }

        // The previous medal sprite is freed first so only one is ever shown; a level without a
        // medal ends up with none.
        if (this.mMedalSprite != null)
        {
            this.mMedalSprite.FreeSprite();
            this.mMedalSprite = null;
        }
        if (!string.IsNullOrEmpty(sprite))
        {
            Vector2 positionOffset = new Vector2(-6f, -64f);
            this.mMedalSprite = SpriteSet.InstanciateSprite(sprite);
            this.mMedalSprite.SetDrawLayer(11);
            this.mMedalSprite.SetPosition(508f, 680f, positionOffset);
        }
		
		if(ProgressManager.IsBonusLevel(level))
		{
			StringSizePair txtLevel = LocalizationManager.GetLocalizedText("BONUS_LEVEL_ID");
			this.mLevelText.text = txtLevel.str;
            this.mLevelText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
 		}
		else
		{
			StringSizePair txtLevel =
			LocalizationManager.GetLocalizedText("WORLD_MAP_LEVEL_ID");
			this.mLevelText.text = level.ToString();
           this.mLevelText.transform.localScale = new Vector3(1f, 1f, 1f) * txtLevel.FontScale();
		}
		
        // From here on level is the reverted number used by the gold time cache.
        level = EpisodesManager.RevertLevelAdjustment(level);

        this.mNoRecordPanel.hidden = levelDone;
        this.mRecordPanel.hidden = !levelDone;
        this.mGoldTimeLabelText.renderer.enabled = true;
        this.mBestTimeLabelText.renderer.enabled = true;
        this.mGoldTimeText.renderer.enabled = true;
        // The index is capped at 100, the last slot of the 101-entry cache, so a higher level
        // reads slot 100.
        this.mGoldTimeText.text = FormatTime(this.mGoldTime[Mathf.Min(level, this.mGoldTime.Length - 1)]);
        this.mBestTimeText.renderer.enabled = true;
        // When the best time equals the gold time but the level has no gold medal, the shown best
        // time goes up by one second: gold 90 and best 90 with a silver medal shows 01'30 against
        // 01'31.
        if (time == this.mGoldTime[Mathf.Min(level, this.mGoldTime.Length - 1)] &&
            !levelDone)
        {
            time += 1;
        }
        this.mBestTimeText.text = FormatTime(time);

        if (ConfigSwitcher.IsCheatEnabled)
        {
            int time2 = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.lastTime[level];
            this.mLastTimeText.text = FormatTime(time2);
        }

        // Undoes what OnCinematicClicked shows, since both fill the same bar.
        this.mCinematicPanel.hidden = true;
        this.mCinematicText.renderer.enabled = false;
    }

    /// <summary>
    /// Switches the bar to cinematic mode: record panels, time labels and values hide, the
    /// cinematic panel and text show, the number shown is the cinematic's, and any medal sprite is
    /// freed.
    /// </summary>
    public void OnCinematicClicked(int level)
    {
        this.mNoRecordPanel.hidden = true;
        this.mRecordPanel.hidden = true;
		this.mLevelText.text = level.ToString();
        this.mGoldTimeLabelText.renderer.enabled = false;
        this.mBestTimeLabelText.renderer.enabled = false;
        this.mGoldTimeText.renderer.enabled = false;
        this.mBestTimeText.renderer.enabled = false;
        this.mCinematicPanel.hidden = false;
        this.mCinematicText.renderer.enabled = true;

        if (this.mMedalSprite != null)
        {
            this.mMedalSprite.FreeSprite();
            this.mMedalSprite = null;
        }
    }

    /// <summary>
    /// Formats seconds as minutes'seconds with two digits each, using integer division: 125 gives
    /// 02'05, and 0 gives --'-- for no recorded time.
    /// </summary>
    private string FormatTime(int time)
    {
        if (time == 0)
        {
            return "--'--";
        }
        else
        {
            return string.Format("{0:00}'{1:00}", time / 60, time - time / 60 * 60);
        }
    }

    /// <summary>
    /// Places a tutorial arrow for a scenario event. Level targets point at the named LevelButton,
    /// or at the first gold-won level for "gold"; misc targets point at the play button; HUD
    /// targets point at bar elements. Any other target type is ignored.
    /// </summary>
    public void OnScenarioEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
        ScenarioManager.ScenarioAnimationTarget.Level levelevent =
            scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Level;
        ScenarioManager.ScenarioAnimationTarget.Misc miscevent =
            scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.Misc;
        ScenarioManager.ScenarioAnimationTarget.HUD hudevent = 
            scenarioEvent.Target as ScenarioManager.ScenarioAnimationTarget.HUD;
      
        if (levelevent == null && miscevent == null && hudevent == null)
        {
            return;
        }
        TutorialAnimation tutorial = ScenarioManager.TutorialAnimation;
       
        if (levelevent != null)
        {
            Vector2 offset = new Vector2(0f, 0f);
            string target = string.Empty;
            
            // Scans from level 1 upward and selects the first level won with gold, so the arrow
            // and the selection match.
            if (levelevent.Target == "gold")
            {
                for (int i = 1; i <= ProgressManager.HighestLevelPlayable; ++i)
                {
                    if (ProgressManager.Progress.IsLevelWonWithGold(i))
                    {
                        target = i.ToString();
                        GameObject.Find("LevelButton" + target).GetComponent<LevelRadioButton>().SetSelected();
                        break;
                    }
                }
            }
            else
            {
                target = levelevent.Target;
            }
            
            if(scenarioEvent.AnimType == TutorialAnimationType.arrow_on_top_right)
            {
                offset = new Vector2(-70f, 90f);
            }

            // The button's world y is negated for the tutorial position, then shifted 4 left and
            // 80 down plus any arrow-specific offset.
            Vector3 pos = GameObject.Find("LevelButton" + target).transform.position;
            tutorial.DisplayTutorialAnimation(new Vector2(pos.x - 4f, -pos.y - 80f) + offset, scenarioEvent.AnimType);
        }
        else if (miscevent != null)
        {
            Vector3 pos = playButtonObj.transform.position;
            tutorial.DisplayTutorialAnimation(new Vector2(pos.x, -pos.y - 60f), scenarioEvent.AnimType);
        }
        else if (hudevent != null)
        {
            Vector3 pos = Vector3.zero;
            switch (hudevent.Target)
            {
                case "record":
                    pos = mBestTimeLabelText.transform.position;
                    tutorial.DisplayTutorialAnimation(new Vector2(pos.x - 102f, -pos.y), scenarioEvent.AnimType);
                    break;
                case "my_city":
                    pos = myCityButtonObj.transform.position;
                    // The My City arrow always uses arrow_up_left, whatever animation type the
                    // event asked for.
                    tutorial.DisplayTutorialAnimation(new Vector2(pos.x + 50f, -pos.y + 60f), TutorialAnimationType.arrow_up_left);
                    break;
                case "hourglass":
                    pos = mLevelText.transform.position;
                    tutorial.DisplayTutorialAnimation(new Vector2(pos.x + 13f, -pos.y - 60f), scenarioEvent.AnimType);
                    break;
                case "money":
                    pos = mMoneyCountText.transform.position;
                    tutorial.DisplayTutorialAnimation(new Vector2(pos.x + 80f, -pos.y - 60f), scenarioEvent.AnimType);
                    break;
            }
        }
    }

    public void OnScenarioEndEvent(ScenarioManager.ScenarioEvent scenarioEvent)
    {
    }

    /// <summary>
    /// Handles simple commands; "selectlastunlock" selects the button of the highest playable
    /// level.
    /// </summary>
    public void OnScenarioCommand(ScenarioManager.ScenarioCommand command)
    {
        ScenarioManager.ScenarioCommand.Simple simpleCmd = command as ScenarioManager.ScenarioCommand.Simple;
        if (simpleCmd != null)
        {
            if (simpleCmd.Action == "selectlastunlock")
            {
                GameObject.Find("LevelButton" + ProgressManager.HighestLevelPlayable)
                    .GetComponent<LevelRadioButton>()
                    .SetSelected();
            }
        }
    }

    /// <summary>
    /// Applies a scenario lock state. None disables every level and cinematic button and the three
    /// menu buttons; Everything enables them all; a Level unlock enables one level button; Other
    /// with "play" enables only the play button. The checks are separate, so each state is read
    /// independently.
    /// </summary>
    public void OnScenarioLock(ScenarioManager.ScenarioUnlocked unlock)
    {
        if (unlock is ScenarioManager.ScenarioUnlocked.None)
        {
            for (int i = 1; i <= ProgressManager.HighestLevelPlayable; ++i)
            {
                GameObject.Find("LevelButton" + i).GetComponent<LevelRadioButton>().SetEnabled(false);
                GameObject.Find("LevelButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = false;
            }

            for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; ++i)
            {
                GameObject.Find("CinematicRadioButton" + i).GetComponent<CinematicRadioButton>().SetEnabled(false);
                GameObject.Find("CinematicRadioButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = false;
            }

            SetButtonEnable(playButtonObj, false);
            SetButtonEnable(myCityButtonObj, false);
            SetButtonEnable(goToLevelButtonObj, false);
        }
        if (unlock is ScenarioManager.ScenarioUnlocked.Everything)
        {
            for (int i = 1; i <= ProgressManager.HighestLevelPlayable; ++i)
            {
                GameObject.Find("LevelButton" + i).GetComponent<LevelRadioButton>().SetEnabled(true);
                GameObject.Find("LevelButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = true;
            }

            for (int i = 1; i <= ProgressManager.CurrentProgress.HighestCinematicPlayable; ++i)
            {
                GameObject.Find("CinematicRadioButton" + i).GetComponent<CinematicRadioButton>().SetEnabled(true);
                GameObject.Find("CinematicRadioButton" + i).GetComponent<RadioButton>().ButtonIsEnabled = true;
            }

            SetButtonEnable(playButtonObj, true);
            SetButtonEnable(myCityButtonObj, true);
            SetButtonEnable(goToLevelButtonObj, true);
        }

        ScenarioManager.ScenarioUnlocked.Level levelUnlock = unlock as ScenarioManager.ScenarioUnlocked.Level;
        if (levelUnlock != null)
        {
            GameObject lvlBtn = GameObject.Find("LevelButton" + levelUnlock.LevelId);
            lvlBtn.GetComponent<LevelRadioButton>().SetEnabled(true);
            lvlBtn.GetComponent<RadioButton>().ButtonIsEnabled = true;
        }

        ScenarioManager.ScenarioUnlocked.Other otherUnlock = unlock as ScenarioManager.ScenarioUnlocked.Other;
        if (otherUnlock != null)
        {
            if (otherUnlock.Param == "play")
            {
                SetButtonEnable(playButtonObj, true);
            }
        }
    }

    /// <summary>
    /// Same four registrations as Start, for use after OnDisable has removed them.
    /// </summary>
    public void RegisterScenarioEvent()
    {
        ScenarioManager.RegisterLock(OnScenarioLock);
        ScenarioManager.RegisterCommand(OnScenarioCommand);
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
        ScenarioManager.RegisterEndEvent(OnScenarioEndEvent);
    }

    /// <summary>
    /// Removes every callback Start registers, so a disabled or destroyed map gets no scenario
    /// calls.
    /// </summary>
    void OnDisable()
    {
        ScenarioManager.UnregisterLock(OnScenarioLock);
        ScenarioManager.UnregisterCommand(OnScenarioCommand);
        ScenarioManager.UnregisterBeginEvent(OnScenarioEvent);
        ScenarioManager.UnregisterEndEvent(OnScenarioEndEvent);
    }

    /// <summary>
    /// Registers scenario callbacks, picks the button to select, moves the camera to it, then
    /// finishes loading. The decorations are drawn last because they check the unlock animation
    /// state of buttons that now exist.
    /// </summary>
    private void Start()
    {
        GameObject level = null;

        ScenarioManager.RegisterLock(OnScenarioLock);
        ScenarioManager.RegisterCommand(OnScenarioCommand);
        ScenarioManager.RegisterBeginEvent(OnScenarioEvent);
        ScenarioManager.RegisterEndEvent(OnScenarioEndEvent);
		
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex != 0)
		{
			// Any episode other than SaveGameIndex 0 uses a different localization key for the My
			// City label.
			myCityButtonObj.GetComponent<Button>().textLabel.Text = "WORLD_MAP_MY_CITY_DLC1";
		}
		
		// Freemium profiles that reached LastFreemiumLevel focus that level; everyone else focuses
		// the last completed level.
		if(SaveGameGlobals.Instance.isFreemium == 1 && ProgressManager.HighestLevelPlayable >= ConfigSwitcher.WIP.LastFreemiumLevel)
		{
		    level = GameObject.Find("LevelButton" + ConfigSwitcher.WIP.LastFreemiumLevel);
		}
		else
		{
		    level = GameObject.Find("LevelButton" + ProgressManager.LastLevelCompleted);
		}

        // The focused level is selected unless a scenario is running and the last completed level
        // is 1; in that case, or when no button is found, the bar shows cinematic 1.
        if (!ScenarioManager.ScenarioActivated || ((ScenarioManager.ScenarioActivated && ProgressManager.LastLevelCompleted != 1)))
        {
            if (level != null)
            {
                level.GetComponent<LevelRadioButton>().SetSelected();
				if(EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
				{
	                // When the focused button still has its unlock animation and a world map event
	                // file exists for the last completed level, the camera goes to the previous
	                // level's button.
	                bool newLvlBtn = level.GetComponent<NewUnlockedWorldMapRadioButton>() != null;
	                if (newLvlBtn)
	                {
	                    TextAsset txtFile = AssetLoader.Load<TextAsset>(WorldMapEventsPath + ProgressManager.LastLevelCompleted.ToString(), false);
	                    if (txtFile == null)
	                        MoveCameraToLevel(level);
	                    else
	                    {
	                        level = GameObject.Find("LevelButton" + (ProgressManager.LastLevelCompleted - 1));
	                        MoveCameraToLevel(level);
	                    }
	                }
	                else
	                {
	                    MoveCameraToLevel(level);
	                }
				}
            }
            else
            {
                OnCinematicClicked(1);
            }
        }
        else
            OnCinematicClicked(1);

        UpdateLayerInfo();
        // ModalScreenIsShown is the result of PromptLauncher.ShowPrompt; FixedUpdate uses it to
        // decide whether to look for the modal screen.
        ModalScreenIsShown = PromptLauncher.ShowPrompt();
        IsLoaded = true;

        // Any loading-screen borders still in the scene are destroyed now that the map is ready.
        GameObject borderLeft = GameObject.Find("Loading-BorderLeft");
        GameObject borderRight = GameObject.Find("Loading-BorderRight");
        GameObject borderTop = GameObject.Find("Loading-BorderTop");
        GameObject borderBottom = GameObject.Find("Loading-BorderBottom");
        if (borderLeft != null)
            Destroy(borderLeft);
        if (borderRight != null)
            Destroy(borderRight);
        if (borderTop != null)
            Destroy(borderTop);
        if (borderBottom != null)
            Destroy(borderBottom);

        ShowSpecialBuilding();
        ShowRoad();
        ShowCityName();
    }

    /// <summary>
    /// Moves the menu camera so its x matches the button, within minPosX..maxPosX; y and z stay. A
    /// button at x 300 puts the camera at 512.
    /// </summary>
    private void MoveCameraToLevel(GameObject levelButton)
    {
        Vector3 pos = levelButton.transform.position;
        float newPosX = Mathf.Clamp(pos.x, minPosX, maxPosX);
        autoAdjustingCameraMenuObj.transform.position = new Vector3(newPosX,
            autoAdjustingCameraMenuObj.transform.position.y,
            autoAdjustingCameraMenuObj.transform.position.z);
    }

    /// <summary>
    /// Draws each special building sprite that is completed and whose following level button either
    /// has no unlock animation or has played it. The last building is also drawn when the highest
    /// completed level equals its own level, whatever the animation state.
    /// </summary>
    private void ShowSpecialBuilding()
    {
        for (int i = 0; i < ProgressManager.SpecialBuildingCount; ++i)
        {
            NewUnlockedWorldMapRadioButton newLvlBtn = null;
            // The button checked is the one for the level right after the building's level.
            GameObject lvlButton = GameObject.Find("LevelButton" + (ProgressManager.GetSpecialBuildingLevel(i) + 1).ToString());
            if (lvlButton != null)
            {
                newLvlBtn = lvlButton.GetComponent<NewUnlockedWorldMapRadioButton>();
            }
            if (ProgressManager.IsSpecialBuildingCompleted(i)
                && (newLvlBtn == null || newLvlBtn.AnimationHasBeenPlayed)
                || (i == (ProgressManager.SpecialBuildingCount - 1)
                && SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted
                == ProgressManager.GetSpecialBuildingLevel(i)))
            {
                Sprite sprite = SpriteSet.InstanciateSprite("special_buildings0" + (i + 1));
                sprite.SetDrawLayer(50);
                // Position keys are 1-based: building i uses entry i + 1, halved like the buttons.
                sprite.SetCenterPosition(SpecialBuildingsPositions[(i+1).ToString()] / 2.0f);
                sprite.SetZ(-800f);
            }
        }
    }

    /// <summary>
    /// Draws each completed road once the button after its level has no pending unlock animation.
    /// Sprites are named path&lt;n&gt;, with an _episode_&lt;index&gt; suffix outside episode 0,
    /// and use RoadsPositions entry n = i + 1.
    /// </summary>
    private void ShowRoad()
    {
        for (int i = 0; i < ProgressManager.RoadCount; ++i)
        {
            NewUnlockedWorldMapRadioButton newLvlBtn = null;
            GameObject lvlButton = GameObject.Find("LevelButton" + (ProgressManager.GetRoadLevel(i) + 1).ToString());
            if (lvlButton != null)
            {
                newLvlBtn = lvlButton.GetComponent<NewUnlockedWorldMapRadioButton>();
            }
            if (ProgressManager.IsRoadCompleted(i))
            {
				if(newLvlBtn == null || newLvlBtn.AnimationHasBeenPlayed)
				{
					Sprite sprite = null;
					if(EpisodesManager.Instance.SelectedContent.SaveGameIndex != 0)
					{
						sprite = SpriteSet.InstanciateSprite("path" + (i + 1) + "_episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex);
					}
					else
					{
						sprite = SpriteSet.InstanciateSprite("path" + (i + 1));
					}
					
					sprite.SetDrawLayer(0);
					sprite.SetCenterPosition(RoadsPositions[(i + 1).ToString()] / 2.0f);
					sprite.SetZ(-700f);
				}
			}
        }
    }

    /// <summary>
    /// Each CityNames entry is a level number; its name sprite appears once that level is playable
    /// and its button's unlock animation, if any, has played.
    /// </summary>
    private void ShowCityName()
    {
        for (int i = 0; i < ProgressManager.CurrentProgress.episode.CityNames.Length; ++i)
        {
            NewUnlockedWorldMapRadioButton newLvlBtn = null;
            GameObject lvlButton = GameObject.Find("LevelButton" + ProgressManager.CurrentProgress.episode.CityNames[i].ToString());
            if (lvlButton != null)
            {
                newLvlBtn = lvlButton.GetComponent<NewUnlockedWorldMapRadioButton>();
            }
            if (ProgressManager.HighestLevelPlayable >= ProgressManager.CurrentProgress.episode.CityNames[i])
            {
                if (newLvlBtn == null || newLvlBtn.AnimationHasBeenPlayed)
                {
                    Sprite sprite = null;
                    // Zero-pads the index to two digits: i 0 gives cityname_01, i 9 gives
                    // cityname_10.
                    if (i < 9)
                    {
                        sprite = SpriteSet.InstanciateSprite("cityname_0" + (i + 1));
                    }
                    else
                    {
                        sprite = SpriteSet.InstanciateSprite("cityname_" + (i + 1));
                    }

                    sprite.SetDrawLayer(0);
                    sprite.SetCenterPosition(CityNamesPosition[(i + 1).ToString()] / 2.0f);
                    sprite.SetZ(-700f);
                }
            }
        }
    }

	/// <summary>
	/// Moves the GUI sprite sheets and the GoToLevel, Play and MyCity button groups onto the
	/// WorldmapMenu layer. Only direct children of those buttons are moved; deeper descendants keep
	/// their layer.
	/// </summary>
	private static void UpdateLayerInfo()
	{
        GameObject text = GameObject.Find("SpriteSheets/gui_mainmenu");
        text.layer = LayerMask.NameToLayer("WorldmapMenu");
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
		{
	        text = GameObject.Find("SpriteSheets/gui_worldmap");
	        text.layer = LayerMask.NameToLayer("WorldmapMenu");
		}
        text = GameObject.Find("RadioButtonsAndFriends");
        foreach (Transform button in text.transform)
        {
            if (button.gameObject.name.StartsWith("GoToLevelButtoni") || button.gameObject.name.StartsWith("Playi") || button.gameObject.name.StartsWith("MyCityi"))
            {
                button.gameObject.layer = LayerMask.NameToLayer("WorldmapMenu");
                foreach (Transform buttonChild in button.gameObject.transform)
                {
                    buttonChild.gameObject.layer = LayerMask.NameToLayer("WorldmapMenu");
                }
            }
        }
	}

    /// <summary>
    /// Edge scrolling for the episode with SaveGameIndex 0. The mouse maps to a 1024 by 728 layout;
    /// near an edge the target speed grows toward 700, elsewhere it is pulled toward 0 by 2000. The
    /// real speed then moves a fraction of the way to that target each fixed step, is scaled down
    /// near the camera bounds, and moves the menu camera.
    /// </summary>
    private void UpdatePCScrollingMap()
    {
		if(EpisodesManager.Instance.SelectedContent.SaveGameIndex != 0)
		{
			return;
		}
		
        if ((autoAdjustingCameraObj == null) || (autoAdjustingCameraMenuObj == null))
        {
            return;
        }
        bool cursorInGameWindow = true;

        Vector3 mousePosition = Input.mousePosition;
        var autoAdjustingCamera = this.autoAdjustingCameraObj.GetComponent<AutoAdjustingCamera>();
        // Uses the fixed camera so the mouse position does not depend on how far the map has
        // scrolled.
        Vector3 worldLinearMousePosition = autoAdjustingCamera.camera.ScreenToWorldPoint(mousePosition);
        worldLinearMousePosition.x = Mathf.Clamp(worldLinearMousePosition.x, 0.0f, 1024.0f);
        // x is 0 at the left edge and 1 at the right; y is 1 at the top and 0 at the bottom. A
        // world y of -364 gives 1 - 0.5 = 0.5.
        var NormalizedScreenPosition = new Vector2(
            worldLinearMousePosition.x / 1024.0f,
            1 - Mathf.Clamp01(worldLinearMousePosition.y / -728.0f)
        );

        // The cursor counts as outside when it leaves the camera's pixel rectangle or sits over
        // the bottom bar.
        if (!autoAdjustingCamera.camera.pixelRect.Contains(mousePosition) || NormalizedScreenPosition.y <= this.mBottomZoneRatio)
            cursorInGameWindow = false;

        float calculatedScrollingAcceleration = 0.0f;
        float mScrollingAcceleration = 0.0f;
        if (cursorInGameWindow)
        {
            // With a zone ratio of 0.3, x below 0.3 scrolls left and x above 0.7 scrolls right.
            if (NormalizedScreenPosition.x <= this.mScrollingZoneRatio || NormalizedScreenPosition.x >= 1.0f - this.mScrollingZoneRatio)
            {
                float delta = 0.0f;
                //
                // Calculate the acceleration required for the map to begin to scroll
                //
                if (NormalizedScreenPosition.x < this.mScrollingZoneRatio)
                {
                    // Depth into the left zone, 0 at its inner edge and 1 at the screen edge: x
                    // 0.15 gives 1 - 0.15 / 0.3 = 0.5.
                    delta = Mathf.Clamp01(1.0f - (NormalizedScreenPosition.x / this.mScrollingZoneRatio));
                    mScrollingAcceleration = -this.mScrollingAccel;
                    // Turning around costs 1.8 times the usual step, so moving right at speed 300
                    // with the mouse on the left gives a target of 300 - 450 = -150.
                    if (this.mCurrentScrollingSpeed > 0.0f)
                        mScrollingAcceleration *= this.mScrollingReverseAccelRatio;
                }
                else
                {
                    // Mirror of the left case: x 0.85 gives 1 - 0.15 / 0.3 = 0.5.
                    delta = Mathf.Clamp01(1.0f - ((1.0f - NormalizedScreenPosition.x) / this.mScrollingZoneRatio));
                    mScrollingAcceleration = this.mScrollingAccel;
                    if (this.mCurrentScrollingSpeed < 0.0f)
                        mScrollingAcceleration *= this.mScrollingReverseAccelRatio;
                }
                //
                // The "closer" the mouse is to the edge of the screen the faster the map should scroll
                // This timer simulates ramming up the speed
                //
                float speedAccelPercent = Equations.ChangeFloat(delta, 0.0f, 1.0f, 1.0f, Ease.EaseInExpo);
                // The eased depth caps the target, so the speed limit grows as the cursor nears
                // the edge. Outside the zones, and when the cursor is outside the window, the
                // target moves toward 0 by 2000 and is clamped so it never crosses 0: from 600 it
                // is 0.
                calculatedScrollingAcceleration = Mathf.Clamp(this.mCurrentScrollingSpeed + mScrollingAcceleration, -this.mScrollingMaxSpeed * speedAccelPercent, this.mScrollingMaxSpeed * speedAccelPercent);
            }
            else
            {
                //
                // Decellerate when not scrolling
                //
                if (this.mCurrentScrollingSpeed > 0.0f)
                    calculatedScrollingAcceleration = Mathf.Clamp(this.mCurrentScrollingSpeed - this.mScrollingDecel, 0.0f, this.mScrollingMaxSpeed);
                else
                    calculatedScrollingAcceleration = Mathf.Clamp(this.mCurrentScrollingSpeed + this.mScrollingDecel, -this.mScrollingMaxSpeed, 0.0f);
            }
        }
        else
        {
            //
            // Decellerate when not scrolling
            //
            if (this.mCurrentScrollingSpeed > 0.0f)
                calculatedScrollingAcceleration = Mathf.Clamp(this.mCurrentScrollingSpeed - this.mScrollingDecel, 0.0f, this.mScrollingMaxSpeed);
            else
                calculatedScrollingAcceleration = Mathf.Clamp(this.mCurrentScrollingSpeed + this.mScrollingDecel, -this.mScrollingMaxSpeed, 0.0f);
        }

        //
        // Simulate Logarithmic like progression of the speed towards the calculated acceleration
        //
        this.mCurrentScrollingSpeed = Mathf.Lerp(
            this.mCurrentScrollingSpeed,
            calculatedScrollingAcceleration,
            Mathf.Clamp01(Time.fixedDeltaTime * 5.0f)
        );

        //
        // Once we are moving slowly, just kill the speed so we don't get visual artifacts
        //
        if (this.mCurrentScrollingSpeed < 1.0f && this.mCurrentScrollingSpeed > -1.0f)
            this.mCurrentScrollingSpeed = 0.0f;

        //
        // If we are scrolling - do it
        //
        const float EPSILON = 0.05f;
        // By now the speed has moved Time.fixedDeltaTime * 5 of the way to the target (0.1 at a
        // 0.02 s step, so 600 toward 0 becomes 540) and is set to 0 once its size is below 1.
        Camera cam = this.autoAdjustingCameraMenuObj.camera;
        float cameraMagnitude = 1.0f;
        // Inside the border zone the speed scales by the remaining distance over 350, floored at
        // 0.01. At x 2385 with maxPosX 2560 that is 175 / 350 = 0.5; at 2559 it would be 1 / 350,
        // so the floor 0.01 applies.
        if (this.mCurrentScrollingSpeed > 0.0f)
        {
            if (cam.transform.position.x > this.maxPosX - this.mScrollingMapBorderZone)
            {
                cameraMagnitude = Mathf.Max(
                    ((this.maxPosX - cam.transform.position.x) / this.mScrollingMapBorderZone), this.mScrollingSpeedMinRatio);
            }
        }
        else if (this.mCurrentScrollingSpeed < 0.0f)
        {
            if (cam.transform.position.x < this.minPosX + this.mScrollingMapBorderZone)
            {
                cameraMagnitude = Mathf.Max(
                    ((cam.transform.position.x - this.minPosX) / this.mScrollingMapBorderZone), this.mScrollingSpeedMinRatio);
            }
        }

        float ScrollSpeed = (mCurrentScrollingSpeed * cameraMagnitude);
        // The step is speed times the fixed time step because this runs from FixedUpdate.
        float pixelsToScroll = ScrollSpeed * Time.fixedDeltaTime;
        if (!Mathf.Approximately(Mathf.Abs(pixelsToScroll), EPSILON))
        {
            scrolling = true;
            if (pixelsToScroll > 0.0f)
            {
                cam.transform.Translate(pixelsToScroll, 0.0f, 0.0f);

            }
            else if (pixelsToScroll < 0.0f)
            {
                cam.transform.Translate(pixelsToScroll, 0.0f, 0.0f);
                
            }

            // After moving, the camera is pulled back to the bound it crossed and the speed is
            // zeroed, so it cannot drift past the map's ends.
            if (cam.transform.position.x < this.minPosX)
            {
                Vector3 pos = cam.transform.position;
                pos.x = this.minPosX;
                this.mCurrentScrollingSpeed = 0.0f;
                cam.transform.position = pos;
            }
            else if (cam.transform.position.x > this.maxPosX)
            {
                Vector3 pos = cam.transform.position;
                pos.x = this.maxPosX;
                this.mCurrentScrollingSpeed = 0.0f;
                cam.transform.position = pos;
            }
        }
        else
        {
            scrolling = false;
        }
    }

    /// <summary>
    /// Lays the bar out again on any screen size change, refreshes the market icon if one exists,
    /// and goes back to the menu on Escape unless a scenario is running.
    /// </summary>
    public void Update()
    {
        if (Screen.width != lastW || Screen.height != lastH)
        {
            UpdatePosition();
        }

        if (mMarketIcon != null)
        {
            mMarketIcon.Transform();
        }

        if (Input.GetKeyDown(KeyCode.Escape) && !ScenarioManager.ScenarioActivated)
        {
            StartCoroutine(LoadMenu());
        }
    }

    /// <summary>
    /// Waits 0.05 s, then loads the Menu scene with mMenuToLoad set to "Main", or to "Episodes"
    /// when the new workflow is on, the profile is not freemium and more than one episode exists.
    /// </summary>
    private IEnumerator LoadMenu()
    {
        yield return new WaitForSeconds(0.05f);
        ParamsObject obj = LoadLevelHelper.ParamObject;
        obj.mMenuToLoad = "Main";

        // Skip episodes menu if new workflow is disabled or if freemium or if a single episode
        if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled || SaveGameGlobals.Instance.isFreemium == 1 || EpisodesManager.Instance.ContentList.Count == 1)
        {
            LoadLevelHelper.LoadLevel("Menu");
        }
        else
        {
            obj.mMenuToLoad = "Episodes";
            LoadLevelHelper.LoadLevel("Menu");
        }
    }

    /// <summary>
    /// Set from PromptLauncher.ShowPrompt in Start; while true, FixedUpdate looks for the modal
    /// screen every step.
    /// </summary>
    bool ModalScreenIsShown = false;

    /// <summary>
    /// ScenarioManager runs every step. World map events run only while no modal screen is found,
    /// and scrolling and arrows run only when no scenario, world map event or modal screen is
    /// active.
    /// </summary>
    private void FixedUpdate()
    {
        GameObject modalScreen = null;
        if (this.ModalScreenIsShown)
        {
            modalScreen = GameObject.Find("ModalScreen");
        }

        ScenarioManager.Update();
        if (modalScreen == null)
        {
            WorldmapEventManager.Update();
        }

        if (!ScenarioManager.ScenarioActivated && !WorldmapEventManager.IsActive && modalScreen == null)
        {
            UpdatePCScrollingMap();
            this.UpdateArrows();
        }
    }

    /// <summary>
    /// Every caller here passes one of the three objects found in Awake, each expected to carry a
    /// Button.
    /// </summary>
    private static void SetButtonEnable(GameObject buttonObj, bool val)
    {
        buttonObj.GetComponent<Button>().SetEnabled(val);
    }

    /// <summary>
    /// Places the bottom bar, its panels, texts, borders and arrows for the current screen size,
    /// using offsets from Extensions that are shared by every element. Sprites are placed with
    /// SetPosition; text meshes are set directly in world space with the layout y negated.
    /// </summary>
    private void UpdatePosition()
    {
        float offset3_2y_value = Extensions.Offset3_2Y(0f, -64f);
        float offset3_2x_value = Extensions.Offset3_2X(0f, 6f);
        Vector2 offsetOrtho = new Vector2(32f, 64f);

        barMapBottom.SetPosition(new Vector2(0f + offset3_2x_value, 679f + offset3_2y_value));
        barMapBottom.SetZ(-720f);
        barMapBottom.SetDrawLayer(0);
        // Drives the bottom dead zone in UpdatePCScrollingMap.
        this.mBottomZoneRatio = this.barMapBottom.height / 728.0f;

		barMapBottom02.SetPosition(new Vector2(512f + offset3_2x_value, 679f + offset3_2y_value));
		barMapBottom02.SetZ(-720f);
		barMapBottom02.SetDrawLayer(0);
		
        mNoRecordPanel.SetPosition(487f - offset3_2x_value, 673f  + offset3_2y_value);
        mNoRecordPanel.SetDrawLayer(10);
        mNoRecordPanel.SetZ(-720f);

        mRecordPanel.SetPosition(487f - offset3_2x_value, 673f + offset3_2y_value);
        mRecordPanel.SetDrawLayer(10);
        mRecordPanel.SetZ(-720f);

        mLevelPanel.SetPosition(489f - offset3_2x_value, 645f + offset3_2y_value);
        mLevelPanel.SetDrawLayer(9);
        mLevelPanel.SetZ(-720f);

        mMoneyPanel.SetPosition(255f - offset3_2x_value, 673f + offset3_2y_value);
        mMoneyPanel.SetDrawLayer(8);
        mMoneyPanel.SetZ(-720f);

        mMoneyImage.SetPosition(273f - offset3_2x_value, 700f + offset3_2y_value);
        mMoneyImage.SetDrawLayer(9);
        mMoneyImage.SetZ(-720f);
        mMoneyImage.SetSizeXY(88f, 55f);

        mMoneyCountText.transform.position = new Vector3((419.0f - offset3_2x_value), ((-721.0f - offset3_2y_value)), -730f);

        // The side borders straddle the screen edges: each is centred 5 units outside x 0 or x
        // 1024.
        mRightBorder.SetPosition(1024f - mRightBorder.width / 2.0f  + 5f, 673f + offset3_2y_value);
        mRightBorder.SetDrawLayer(8);
        mRightBorder.SetZ(-720f);
        mLeftBorder.SetPosition(-mLeftBorder.width / 2.0f - 5f, 673f + offset3_2y_value);
        mLeftBorder.SetDrawLayer(8);
        mLeftBorder.SetZ(-720f);

        mMetaGoalPanel.SetPosition(820 - offset3_2x_value * 6, -10f - offset3_2y_value);
        mMetaGoalPanel.Transform();
        mMetaGoalPanel.SetDrawLayer(10);
        mMetaGoalPanel.SetZ(-720f);

        mCinematicPanel.SetPosition(487f - offset3_2x_value, 673f + offset3_2y_value);
        mCinematicPanel.SetDrawLayer(10);
        mCinematicPanel.SetZ(-720f);

        // The arrows are null outside the episode with SaveGameIndex 0.
        if (LeftArrow != null)
        {
            LeftArrow.SetPosition(
                Extensions.Offset3_2(
                    new Vector2(0f, 300f), Vector2.right * 32f));
            LeftArrow.SetZ(-720f);
            LeftArrow.SetDrawLayer(0);
        }

        if (RightArrow != null)
        {
            RightArrow.SetPosition(
                Extensions.Offset3_2(
                    new Vector2(1024f - RightArrow.width, 300f), Vector2.right * -64f));
            RightArrow.SetZ(-720f);
            RightArrow.SetDrawLayer(0);
        }

        mLevelText.transform.position = new Vector3(533.0f - offset3_2x_value, ((-665.0f - offset3_2y_value)), -730f);
        mGoldTimeLabelText.transform.position = new Vector3(655.0f - offset3_2x_value, ((-703.0f - offset3_2y_value)), -730f);
        mBestTimeLabelText.transform.position = new Vector3(649.0f - offset3_2x_value, ((-732.0f - offset3_2y_value)), -730f);
        mGoldTimeText.transform.position = new Vector3(762.0f - offset3_2x_value, ((-703.0f - offset3_2y_value)), -730f);
        mBestTimeText.transform.position = new Vector3(764.0f - offset3_2x_value, ((-732.0f - offset3_2y_value)), -730f);
        mCinematicText.transform.position = new Vector3(681.0f - offset3_2x_value, ((-703.0f - offset3_2y_value)), -730f);
        // The last-time texts exist only with cheats on, so their placement is behind the same
        // check as in InitText.
        if (ConfigSwitcher.IsCheatEnabled)
        {
            mLastTimeLabelText.transform.position = new Vector3(649.0f - offset3_2x_value, ((-754.0f - offset3_2y_value)), -730f);
            mLastTimeText.transform.position = new Vector3(764.0f - offset3_2x_value, ((-754.0f - offset3_2y_value)), -730f);
        }
        // Stored last so Update skips relayout until the screen size changes again.
        lastW = Screen.width;
        lastH = Screen.height;

    }

    /// <summary>
    /// Folder of world map event files for the selected episode; Start adds the last completed
    /// level number to form a file name.
    /// </summary>
    public static string WorldMapEventsPath
    {
        get
        {
            return "WorldmapEvents/Episode_" + EpisodesManager.Instance.SelectedContent.SaveGameIndex.ToString() + "/";
        }
    }
}
