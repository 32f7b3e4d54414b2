/*
 * Runs the end-of-level score screen. Start settles the result at once: it works out the medal
 * from the elapsed time, pays soft currency for medals better than the previous best, then saves,
 * records metrics and updates progress. Update then plays that result back frame by frame. After
 * the player presses the continue button, DoStep walks the Step enum: it slides a score panel in,
 * adds one sticker per earned medal, counts the gained amount and the total up by one per frame,
 * fades in an encouragement line and finally creates the navigation buttons. A mouse click during
 * that sequence calls SkipStep, which builds the final layout directly, and every sticker, text
 * and particle helper positions itself from the panel sprite, so the panel must exist before any
 * of them run.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Singleton-style component: the getter loads a prefab when nothing has registered yet, and Start
/// overwrites the reference with the live instance.
/// </summary>
public class LevelEnder : MonoBehaviour
{
    #region properties
    private static LevelEnder mInstance = null;
    public static LevelEnder Instance
    {
        get
        {
            if (mInstance == null)
            {
                // No Instantiate call is made here, unlike the other prefab loads in this class.
                mInstance = AssetLoader.Load<GameObject>("Prefabs/LevelEnder").GetComponent<LevelEnder>();
            }
            return mInstance;
        }
    }
    /// <summary>
    /// Off-screen start of the panel; ShowPanel moves it from here to (512, 364).
    /// </summary>
    private Vector2 BackgroundStartingPosition = new Vector2(512, -1024);
    /// <summary>
    /// Default only; Start replaces it with the SOFTCASH_PER_MEDAL config value before any reward
    /// is computed.
    /// </summary>
    private int ScarabPerMedal = 3;
    #endregion

    #region texturevariables
    private Sprite mMessagePanel; // Score panel 
    private Sprite Sticker; // image for colored medal
    /// <summary>
    /// Shared by every burst: EmitParticles moves it, and several steps wait for its particle count
    /// to reach zero before advancing.
    /// </summary>
    private GameObject mParticleSystem; // particle system for score item

    //texts
    private GameObject TotalTitleTextMesh;
    private GameObject TotalTextMesh;
    private GameObject MoneyGainedTextMesh;
    private GameObject TitleTextMesh;
    private GameObject LevelTextMesh;
    private GameObject Encouragement;
    #endregion

    #region intvariables
    //time
    private float StartedTime;

    //score data
    private int currentLevel;
    /// <summary>
    /// Amount shown as gained. ShowNeededSticker builds it up one sticker at a time, or SkipStep
    /// sets it at once, and UpdateTotal counts it into the total.
    /// </summary>
    private int moneyGained;

    //old best score data
    private int levelTime;
    private int OldTime;
    #endregion

    #region buttons
    //button 
    private Button mBigButton; //next button
    private Button mSmallButton; // next button
    private Button mRetryButton; // retry button
    #endregion

    //extra Sprite for shining button
    private Button mClickToContinueButton; // pause button
    /// <summary>
    /// Shine sprites around the big button; created by AddShinningStars and its coroutine, freed by
    /// RemoveShinningStars.
    /// </summary>
    private Sprite mShiningStar1;
    private Sprite mShiningStar2;

    ////SOUNDS
    private AudioSource mDanceSound;
    private AudioSource mSound;
    private AudioSource mVictorySound;
    /// <summary>
    /// Guard reused by several steps so a sound starts once per step; steps reset it to false
    /// before handing over.
    /// </summary>
    private bool mSoundplayed;
    /// <summary>
    /// True while the victory jingle plays and the dance music is lowered; Update restores the
    /// volume when the jingle ends.
    /// </summary>
    private bool mAdjustBGM;
    private int mMusicVolume;

    #region Performance
    private TypePerformance mPerformance;
    /// <summary>
    /// Medal tier of the stored best time for this level before this run, or Worst when no time is
    /// stored; only tiers above it pay out.
    /// </summary>
    private TypePerformance mBestTimePerfrmance;
    /// <summary>
    /// Result of ProgressManager.OnLevelCompleted; it selects the MetaGoal button actions and is
    /// cleared for bonus levels.
    /// </summary>
    private bool goToMyCity;
    #endregion
    //check when translation over
    private bool translationOver;
    /// <summary>
    /// Set once the continue button is pressed; the step machine only runs after that.
    /// </summary>
    private bool DoEndLevel;

    private float mDelayBetweenState;
    /// <summary>
    /// Starts at CreatePanel, the enum default, and is advanced with ++ or jumped by assignment.
    /// </summary>
    private Step mCurrentStep;

    /// <summary>
    /// Balance before this run's reward; the displayed total counts up from here while the saved
    /// profile already holds the new amount.
    /// </summary>
    private int moneyBeforeAdding;

    //state machine
    private enum Step
    {
        /// <summary>
        /// Order matters: steps advance with ++, and CreateNeededText compares the ordinal, where
        /// ShowFirstStiker is 4.
        /// </summary>
        CreatePanel,
        ShowPanel,
        WaitBeforeStart,
        CreateFirstSticker,
        ShowFirstStiker,
        CreateSecondSticker,
        ShowSecondStiker,
        CreateLastSticker,
        ShowLastStiker,
        Encouragement,
        ShowEncouragement,
        UpdateTotal,
        ShowButton,
        LastStep
    }

    /// <summary>
    /// Computes, credits and saves the whole reward before anything is shown; the panel is created
    /// last, after the sound, particle and button setup.
    /// </summary>
    void Start()
    {
        // Registering here replaces any prefab reference the Instance getter cached.
        mInstance = this;
        AudioManager.PlayBGM("101_Dance");
        // A handle on the dance track lets Update lower and restore its volume around the victory
        // jingle.
        mDanceSound = AudioManager.jukebox["101_Dance"].GetComponent<AudioSource>();

        EndOfLevelEstheticChanges();
        ScarabPerMedal = GlobalConfig.GetOrCreate().GetIntValue("SOFTCASH_PER_MEDAL");
        // Created once and reused for every burst on this screen.
        mParticleSystem = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ScoreParticle")) as GameObject;

        GameObject obj = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        obj.AddComponent<EndOfLevelButtonScript>();
        mClickToContinueButton = obj.GetComponent<Button>();
        // The continue button uses the pause-button sprites and a text label; Update polls its
        // Pushed flag.
        mClickToContinueButton.Init("button_pause_normal", "button_pause_down", "button_pause_rollover", "button_pause_disable", Extensions.Offset3_2(new Vector2(520, 695), Vector2.up * -64), string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton());
        mClickToContinueButton.textLabel.Text = LocalizationManager.GetLocalizedText("CLICK_TO_CONTINUE_SHORT").str;
        mClickToContinueButton.DoesItsOwnRaycasting = true;

        //time
        currentLevel = LevelLoader.Instance.GetCurrentLevel();
        // Elapsed time is truncated to a whole number before it goes to progress and metrics.
        levelTime = (int)ResourceManager.Instance().GetElapsedTime();

        //performance
        mPerformance = ResourceManager.Instance().GetLevelTimePerformance();
        // A stored best time of 0 means no earlier completion, so every earned medal counts as
        // new.
        if (ProgressManager.GetBetterTime(currentLevel) == 0)
        {
            mBestTimePerfrmance = TypePerformance.Worst;
        }
        else
        {
            mBestTimePerfrmance = ResourceManager.Instance().GetLevelTimePerformance(ProgressManager.GetBetterTime(currentLevel));
        }

        //money
        moneyBeforeAdding = SaveGameGlobals.Instance.CurrentProfile.InGameMoney;
        // GetHashCode on an enum yields its underlying value, so the difference counts medal tiers
        // gained over the previous best; for example codes 3 and 1 with 3 per medal give 6.
        int number = (mPerformance.GetHashCode() - mBestTimePerfrmance.GetHashCode()) * ScarabPerMedal;
        //check number
        if (number < 0)
        { //player already have better medal reached get zero beacause already awarding earlier
            number = 0;
        }
        // The profile is credited and saved here in full, while the screen later counts the
        // displayed total up from moneyBeforeAdding.
        SaveGameGlobals.Instance.CurrentProfile.InGameMoney += number;

        //save purpose
        SaveGameGlobals.Instance.CurrentProfile.Save();

        //metrics
        InGameMetrics.Instance().EventOnLevelEnded(mPerformance, number, levelTime);
        WorldMapPageHandler.Instance().UpdateUnlockValue();


        // The level number is adjusted for the episode before it is recorded together with the
        // medal and time.
        goToMyCity = ProgressManager.OnLevelCompleted(EpisodesManager.AdjustLevelWithEpisodes(currentLevel), DetermineMedal(), levelTime);



        //panel
        CreateMessagePanel();

        if (mPerformance == TypePerformance.Worst)
        {
            AchievementManager.Instance.Get<SingleTrigger>("NoMedal").Trigger();
        }
    }

    /// <summary>
    /// Maps the time performance to a medal; any other value, such as Worst, gives None.
    /// </summary>
    private MedalEnum DetermineMedal()
    {
        if (mPerformance == TypePerformance.Best)
            return MedalEnum.Gold;
        if (mPerformance == TypePerformance.Middle)
            return MedalEnum.Silver;
        if (mPerformance == TypePerformance.Bad)
            return MedalEnum.Bronze;
        return MedalEnum.None;
    }

    /// <summary>
    /// Places the panel off-screen and advances from CreatePanel to ShowPanel, so DoStep needs no
    /// CreatePanel case.
    /// </summary>
    void CreateMessagePanel()
    {
        mMessagePanel = SpriteSet.InstanciateSprite("scorebackground");
        mMessagePanel.SetCenterPosition(BackgroundStartingPosition.x, BackgroundStartingPosition.y);
        mMessagePanel.SetZ(-800);
        mCurrentStep++;
    }

    void Update()
    {
        //adjust BGM
        if (mAdjustBGM)
        {
            // When the jingle stops, the dance music goes back to half volume.
            if (!mVictorySound.isPlaying)
            {
                //back to normal sound
                mDanceSound.volume = 0.5f;
                mAdjustBGM = false;
            }
        }


        // The DoEndLevel guard makes this block run once; the button is freed and destroyed so it
        // cannot be pressed again.
        if (mClickToContinueButton.Pushed && !DoEndLevel)
        {//go to next state
            DoEndLevel = true;
            mClickToContinueButton.FreeButton();
            Destroy(mClickToContinueButton.gameObject);
            StartedTime = Time.time;
            mVictorySound = AudioManager.PlaySFXWithHandle("PR_Victory", false, false);
            //Victory Sound just to adjust
            mDanceSound.volume = 0.1f;
            mAdjustBGM = true;
        }

        if (DoEndLevel)
        {
            // A click jumps straight to the final layout; at LastStep clicks are ignored, so the
            // buttons are not built a second time.
            if (Input.GetMouseButtonDown(0) && mCurrentStep != Step.LastStep)
                SkipStep();
            // Emission is switched off here before DoStep runs, so a burst that DoStep starts
            // lasts only until the next frame, and later steps wait for the remaining particles to
            // die out.
            if (mParticleSystem.particleEmitter.particleCount >= 0)
            {
                mParticleSystem.particleEmitter.emit = false;
            }
            DoStep();
        }
    }

    /// <summary>
    /// Only one sticker exists at a time because the previous one is freed first. Particles fire at
    /// a fixed spot on the panel rather than at position, and StartedTime restarts.
    /// </summary>
    void CreateSticker(Vector2 position, string spritename)
    {
        EmitParticles(new Vector3(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.26f, -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.52f, -805));
        AudioManager.PlayOneShotSFX("098_score_sablier");

        if (Sticker != null)
        {
            Sticker.FreeSprite();
            Sticker = null;
        }
        Sticker = SpriteSet.InstanciateSprite(spritename);
        Sticker.SetCenterPosition(position);
        Sticker.SetZ(-805);
        StartedTime = Time.time;


    }

    /// <summary>
    /// Moves the shared emitter, gives it the panel's render queue and turns emission on; Update
    /// turns emission off again on the next frame. Returns its input unchanged.
    /// </summary>
    Vector3 EmitParticles(Vector3 tmp)
    {
        mParticleSystem.transform.position = tmp;
        mParticleSystem.GetComponent<ParticleRenderer>().material.renderQueue = mMessagePanel.manager.GetRenderQueue();
        mParticleSystem.particleEmitter.emit = true;
        return tmp;
    }

    //No alignement
    GameObject CreateText(string Text, Vector2 Position, float CharacterSize, Color color)
    {
        // Text sits at z -800 with a render queue one above the panel's, so it draws on top.
        GameObject TextObject = Instantiate(AssetLoader.Load<GameObject>("Prefabs/TextMesh")) as GameObject;
        TextObject.GetComponent<TextMesh>().characterSize = CharacterSize;
        TextObject.GetComponent<TextMesh>().text = Text;
        TextObject.transform.position = new Vector3(Position.x, Position.y, -800);
        //money renderQueue
        TextObject.renderer.material.renderQueue = mMessagePanel.manager.GetRenderQueue() + 1;
        TextObject.renderer.material.color = color;
        return TextObject;
    }
    //the alignement isn't recommanded to be with font correct
    GameObject CreateText(string Text, Vector2 Position, float CharacterSize, Color color, TextAnchor alignment)
    {
        // Builds through the plain overload, then changes only the anchor.
        GameObject TextObject = CreateText(Text, Position, CharacterSize, color);
        TextObject.GetComponent<TextMesh>().anchor = alignment;
        return TextObject;
    }

    //No alignement
    GameObject CreateTextFromLocal(string Text, Vector2 Position, Color color)
    {
        // The key is resolved through the localization manager with the TextLithosBlack font;
        // colour and queue are set as in CreateText, and the anchor is always centred.
        GameObject TextObject = LocalizationManager.CreateTextMeshFromLocale(Text, "TextLithosBlack");
        TextObject.transform.position = new Vector3(Position.x, Position.y, -800);
        //money renderQueue
        TextObject.renderer.material.renderQueue = mMessagePanel.manager.GetRenderQueue() + 1;
        TextObject.renderer.material.color = color;
        TextObject.GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
        return TextObject;
    }

    /// <summary>
    /// Runs one frame of the current step; CreatePanel and LastStep have no case and do nothing.
    /// Each case advances mCurrentStep itself, by ++ or by a jump.
    /// </summary>
    void DoStep()
    {
        switch (mCurrentStep)
        {//evry case = 1 state in UI
            case Step.ShowPanel:
                //interpolation for button
                if (!translationOver)
                {
                    // Once change reaches 1 it is clamped there, the slide ends and StartedTime
                    // restarts for the wait step.
                    float change = Equations.ChangeFloat(Time.time - StartedTime, 0, 1, 0.75f, Ease.EaseInExpo);
                    if (change > 0.5f && !mSoundplayed)
                    {
                        mSoundplayed = true;
                    }
                    if (change >= 1)
                    {
                        translationOver = true;
                        change = 1;
                        StartedTime = Time.time;
                    }
                    // Linear blend from the start to (512, 364): at change 0.5 the centre is (512,
                    // -1024) + (0, 1388) × 0.5 = (512, -330).
                    mMessagePanel.SetCenterPosition(BackgroundStartingPosition + (new Vector2(512, 364) - new Vector2(BackgroundStartingPosition.x, BackgroundStartingPosition.y)) * change);
                    mMessagePanel.SetZ(-800);
                }
                else
                {
                    // Texts are created on the frame after the slide ends, when the panel is at
                    // its final spot.
                    CreateNeededText();
                    mSoundplayed = false;
                    mCurrentStep++;
                }
                break;

            case Step.WaitBeforeStart:
                // Waits 1.5 s from the end of the slide.
                if (Time.time - StartedTime > 1.5f)
                {
                    mCurrentStep++;
                }

                break;

            case Step.CreateFirstSticker:
                // Stickers go bronze, silver, gold, with i as the tier code each one needs.
                ShowNeededSticker(1, "icon_bronze");
                break;

            case Step.ShowFirstStiker:
                UpdateShowingSticker(1);
                break;

            case Step.CreateSecondSticker:
                ShowNeededSticker(2, "icon_argent");
                break;

            case Step.ShowSecondStiker:
                UpdateShowingSticker(2);
                break;

            case Step.CreateLastSticker:
                ShowNeededSticker(3, "icon_gold");
                break;

            case Step.ShowLastStiker:
                UpdateShowingSticker(3);
                break;


            // Reached only after ShowLastStiker; ShowNeededSticker jumps past this step when a
            // tier is not earned.
            case Step.Encouragement:
                CreateHightestEncouragement();
                TrailEffect test = new TrailEffect();
                // The trail spans 150 units either side of the text, using the negated world y.
                test.Init(25, -800, new Vector2(Encouragement.transform.position.x - 150, -Encouragement.transform.position.y), new Vector2(Encouragement.transform.position.x + 150, -Encouragement.transform.position.y), TrailEffect.Type.Default);
                // Alpha starts at 0 so the tween added below fades the text in to 1 over 0.75 s.
                Encouragement.renderer.material.color = new Color(Encouragement.renderer.material.color.r, Encouragement.renderer.material.color.g, Encouragement.renderer.material.color.b, 0);
                UnityTween twwwen = Encouragement.gameObject.AddComponent<UnityTween>();
                twwwen.alphas = new TweenAlphaObject[1];
                TweenAlphaObject objecTween = new TweenAlphaObject();
                objecTween.delay = 0;
                objecTween.ease = Ease.EaseInExpo;
                objecTween.totalTime = 0.75f;
                objecTween.tweenValue = 1;
                twwwen.alphas[0] = objecTween;
                twwwen.loopArray = false;
                mCurrentStep++;
                break;

            case Step.ShowEncouragement:
                // Waits for the fade tween added in the Encouragement step.
                if (Encouragement.GetComponent<UnityTween>().IsTweenCompleted())
                {
                    mCurrentStep++;
                }
                break;

            case Step.UpdateTotal:
                EmitParticles(TotalTextMesh.transform.position);
                if (!mSoundplayed)
                {
                    AudioManager.PlayOneShotSFX("098_score_sablier");
                    mSoundplayed = true;
                }
                // Counts the displayed total up by one per frame until it reaches the saved
                // balance; for example 10 before and 6 gained shows 11 to 16 over six frames. With
                // nothing gained it moves on at once.
                if (moneyGained != 0 && int.Parse(TotalTextMesh.GetComponent<TextMesh>().text) != (moneyBeforeAdding + moneyGained))
                {
                    TotalTextMesh.GetComponent<TextMesh>().text = (int.Parse(TotalTextMesh.GetComponent<TextMesh>().text) + 1).ToString();
                }
                else
                {//next step
                    mCurrentStep++;
                }
                break;

            case Step.ShowButton:
                // LastStep has no case, so the machine idles after this.
                CreateButtons();
                mCurrentStep++;
                break;
        }
    }

    //score point
    void UpdateShowingSticker(int i)
    {
        // A tier above the previous best pays out: the +N text counts up by one per frame to
        // moneyGained, then the step waits for the particles to die before advancing. Tiers
        // already held only wait for the particles.
        if (mBestTimePerfrmance.GetHashCode() < i)
        {
            if (MoneyGainedTextMesh == null)
            {
                // Created here as +0 because, in the normal flow, CreateNeededText does not create
                // it before the sticker steps.
                MoneyGainedTextMesh = CreateText("+0", new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.32f, -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.4f), 5, GUIConstant.RED_CONTINUE, TextAnchor.MiddleLeft);
            }
            //add point
            if (moneyGained != 0 && int.Parse(MoneyGainedTextMesh.GetComponent<TextMesh>().text) != moneyGained)
            {
                // int.Parse accepts the leading plus sign, so the text itself is the counter; with
                // 3 per medal a new bronze shows +1, +2, +3 on three frames.
                MoneyGainedTextMesh.GetComponent<TextMesh>().text = "+" + (int.Parse(MoneyGainedTextMesh.GetComponent<TextMesh>().text) + 1);
                if (!mSoundplayed)
                {
                    // mSoundplayed stays true while counting, so the point sound starts once per
                    // sticker.
                    StartCoroutine(PlayPointSound());
                    mSoundplayed = true;
                }
            }
            else if (mParticleSystem.particleEmitter.particleCount == 0)
            {
                //sticker arleady aquire no sound
                mSoundplayed = false;
                // The reset lets the next sticker's count play the sound again.
                mCurrentStep++;
            }
        }
        else if(mParticleSystem.particleEmitter.particleCount == 0)
        {
            mCurrentStep++;
        }
    }

    void ShowNeededSticker(int i, string spriteName)
    {
        // The sticker for tier i is created only when the run reached that tier, and the reward is
        // added only for tiers above the previous best.
        if (mPerformance.GetHashCode() >= i)
        {
            if (mBestTimePerfrmance.GetHashCode() < i && mParticleSystem.particleEmitter.particleCount == 0)
            {
                moneyGained += ScarabPerMedal;
            }
            CreateSticker(new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.265f,
                    mMessagePanel.GetPosition().y + mMessagePanel.height * 0.52f), spriteName);

            mCurrentStep++;
        }
        else
        {//nothing to show go to next
            // If this tier was not reached, later tiers cannot be either, so the machine jumps to
            // counting the total or, with nothing gained, straight to the buttons.
            if (moneyGained != 0)
            {
                mCurrentStep = Step.UpdateTotal;
            }
            else
            {
                mCurrentStep = Step.ShowButton;
            }
        }
    }

    /// <summary>
    /// Bonus levels never take the MetaGoal actions. A retry button is added only when not heading
    /// to the meta goal and the tell-a-friend bonus does not apply; the big button is always
    /// created with the action chosen here.
    /// </summary>
    void CreateButtons()
    {
        if (ProgressManager.IsBonusLevel(LoadLevelHelper.ParamObject.mLevelToLoad))
        {
            goToMyCity = false;
        }

        string nextValue = "Continue";
        string retryValue = "Retry";
        if (goToMyCity)
        {
            nextValue = "MetaGoalThenContinue";
            retryValue = "MetaGoalThenRetry";
        }
        else if(!goToMyCity && !IsBonusForTellAFriend())
        {
            GameObject obj = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
            obj.AddComponent<EndOfLevelButtonScript>();
            mRetryButton = obj.GetComponent<Button>();
            mRetryButton.Init("button_reload_normal", "button_reload_down", "button_reload_rollover", string.Empty, mMessagePanel.GetPosition() + new Vector2(mMessagePanel.width * 0.08f, mMessagePanel.height * 0.78f), retryValue, 0, true, false, false, string.Empty, string.Empty);
            mRetryButton.DoesItsOwnRaycasting = true;
        }

        // At level 11 the survey configuration redirects the continue action; otherwise, with a
        // zero in DLCPurchased[0], the menu is loaded right away, before the big button below is
        // created.
        if (ConfigSwitcher.IsPellaRaSurvey && currentLevel == 11)
        {// new button here
            nextValue = "SurveyScreen";
            SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
            SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
        }
        else if (SaveGameGlobals.Instance.DLCPurchased[0] == 0 && currentLevel == 11)
        {
            LoadLevelHelper.ParamObject.mMenuToLoad = "EpisodeDetailFirstTime";
            SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
            SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
            LoadLevelHelper.LoadLevel("Menu");
        }

        CreateBigButton(nextValue, "button_continu");
    }

    /// <summary>
    /// True when level 5 is finished with the episode's highest completed level at 5 and level 6
    /// not yet seen on the map. It is also true when this run's medal is gold, beats the previous
    /// tier, and the gold count is 5, 11, 17 and so on; for example 11 - 5 = 6 and 6 % 6 == 0.
    /// </summary>
    bool IsBonusForTellAFriend()
    {
        if (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted == 5 && currentLevel == 5 && SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LevelSeenOnWorldMap[6] == 0)
        {
            return true;
        }

        if ((SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount() - 5) % 6 == 0 && DetermineMedal() == MedalEnum.Gold && mBestTimePerfrmance < mPerformance)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Disables the big button and drops its shine sprites; does nothing before the buttons exist.
    /// </summary>
    public void DisableTellAFriendButton()
    {
        if (mBigButton != null)
        {
            mBigButton.SetEnabled(false);
            RemoveShinningStars();
        }
    }


    /// <summary>
    /// add shinning tween to star
    /// </summary>
    /// <param name="mSprite">star</param>
    /// <param name="delay">custom delay</param>
    void AddTween(Sprite mSprite, float delay)
    {
        // Two looping entries: a fade to alpha 1 over 1 s, then after a 1 s delay a fade back to 0
        // over 0.75 s.
        UnityTween twwwen = mSprite.GetGameObject().AddComponent<UnityTween>();
        twwwen.spriteAlphas = new TweenSpriteAlphaObject[2];
        TweenSpriteAlphaObject objecTween;
        objecTween = new TweenSpriteAlphaObject(mSprite);
        objecTween.delay = 0;
        objecTween.ease = Ease.Linear;
        objecTween.totalTime = 1;
        objecTween.tweenValue = 1;
        twwwen.spriteAlphas[0] = objecTween;
        objecTween = new TweenSpriteAlphaObject(mSprite);
        objecTween.delay = 1;
        objecTween.ease = Ease.Linear;
        objecTween.totalTime = 0.75f;
        objecTween.tweenValue = 0;
        twwwen.spriteAlphas[1] = objecTween;
        twwwen.loopArray = true;
    }


    /// <summary>
    /// Sprite names are built from spriteName plus state suffixes, and the action string is passed
    /// through to the button.
    /// </summary>
    void CreateBigButton(string action, string spriteName)
    {
        GameObject obj = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        obj.AddComponent<EndOfLevelButtonScript>();
        mBigButton = obj.GetComponent<Button>();
        mBigButton.Init(spriteName + "_normal", spriteName + "_down", "gui_score_button_rollover_next", spriteName + "_disable", mMessagePanel.GetPosition()
            + new Vector2(mMessagePanel.width * 0.275f, mMessagePanel.height * 0.83f), action, 0, true, false, false, string.Empty, string.Empty);
        mBigButton.DoesItsOwnRaycasting = true;
    }

    /// <summary>
    /// Same pattern as CreateBigButton, placed at the panel's right side with the reload rollover
    /// sprite.
    /// </summary>
    void CreateSmallButton(string action, string spriteName)
    {

        GameObject obj = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        obj.AddComponent<EndOfLevelButtonScript>();
        mSmallButton = obj.GetComponent<Button>();
        mSmallButton.Init(spriteName + "_normal", spriteName + "_down", "button_reload_rollover",
            "_disable", mMessagePanel.GetPosition() + new Vector2(mMessagePanel.width * 0.8f, mMessagePanel.height * 0.78f), action, 0, true, false, false, string.Empty, string.Empty);
        mSmallButton.DoesItsOwnRaycasting = true;

    }
    /// <summary>
    /// Places the first shine 70 units right of the big button, 50 closer in z, on draw layer 10,
    /// then starts the coroutine for the second; mBigButton must exist first.
    /// </summary>
    void AddShinningStars()
    {
        mShiningStar1 = SpriteSet.InstanciateSprite("button_friends_big_shine_01");
        mShiningStar1.SetCenterPosition(mBigButton.GetCenterPosition() + new Vector2(70, 0));
        mShiningStar1.SetZ(mBigButton.GetZ() - 50);
        mShiningStar1.SetDrawLayer(10);
        AddTween(mShiningStar1, 0);
        StartCoroutine(AddSecondShinnnigStars());
    }

    void RemoveShinningStars()
    {
        if (mShiningStar1 != null)
        {
            mShiningStar1.FreeSprite();
            mShiningStar1 = null;
        }

        if (mShiningStar2 != null)
        {
            mShiningStar2.FreeSprite();
            mShiningStar2 = null;
        }
    }

    /// <summary>
    /// The second shine appears 0.3 s later at the same spot, so its loop runs behind the first.
    /// </summary>
    IEnumerator AddSecondShinnnigStars()
    {
        yield return new WaitForSeconds(0.3f);
        mShiningStar2 = SpriteSet.InstanciateSprite("button_friends_big_shine_02");
        mShiningStar2.SetCenterPosition(mBigButton.GetCenterPosition() + new Vector2(70, 0));
        mShiningStar2.SetZ(mBigButton.GetZ() - 50);
        mShiningStar2.SetDrawLayer(10);
        //tween child
        AddTween(mShiningStar2, 0.33f);
    }

    /// <summary>
    /// Jumps to the final layout in one frame. mCurrentStep becomes LastStep before
    /// CreateNeededText so that its ordinal test creates MoneyGainedTextMesh, which is written just
    /// below; the creators that check for null reuse objects the sequence already made.
    /// </summary>
    void SkipStep()
    {
        mMessagePanel.SetCenterPosition(512, 364);
        mMessagePanel.SetZ(-800);
        mCurrentStep = Step.LastStep;
        //The maximum point that you could get;
        moneyGained = (mPerformance.GetHashCode() - mBestTimePerfrmance.GetHashCode()) * ScarabPerMedal;
        if (moneyGained < 0)
        { // noMomney aquire
            moneyGained = 0;
        }
        CreateHighestSticker();
        CreateNeededText();
        CreateHightestEncouragement();
        if (moneyGained != 0)
            MoneyGainedTextMesh.GetComponent<TextMesh>().text = "+" + moneyGained;

        // The total is set straight to the final balance.
        TotalTextMesh.GetComponent<TextMesh>().text = (moneyBeforeAdding + moneyGained).ToString();
        CreateButtons();
    }

    /// <summary>
    /// Each text is created only when its field is null, so the calls from ShowPanel and from
    /// SkipStep can both run. World-space text uses the negated sprite y.
    /// </summary>
    void CreateNeededText()
    {
        if (TotalTextMesh == null)
        {// Total scarab before adding current gained points
            TotalTextMesh = CreateText(moneyBeforeAdding.ToString(),
                new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.75f,
                -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.625f), 5, GUIConstant.RED_CONTINUE);
        }


        if (TitleTextMesh == null)
        {
            TitleTextMesh = CreateTextFromLocal("SCORE_RESULT",
                new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.51f,
                    -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.065f), GUIConstant.RED_CONTINUE);
        }

        if (LevelTextMesh == null)
        {
            LevelTextMesh = CreateTextFromLocal("LEVEL_ID_BIG",
            new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.51f,
                -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.18f), GUIConstant.RED_CONTINUE);

            // Both branches fill the %% placeholder: bonus levels get the bonus label and a number
            // counted past the episode's MaxLevel, other levels get the level number with the
            // episode adjustment reverted.
            if (ProgressManager.IsBonusLevel(LevelLoader.Instance.GetCurrentLevel()))
            {
                LevelTextMesh.GetComponent<TextMesh>().text = LevelTextMesh.GetComponent<TextMesh>().text.Replace("%%", LocalizationManager.GetLocalizedText("BONUS_LEVEL_ID").str + " " + (LevelLoader.Instance.GetCurrentLevel() - ProgressManager.CurrentProgress.episode.MaxLevel));
            }
            else
            {
                LevelTextMesh.GetComponent<TextMesh>().text = LevelTextMesh.GetComponent<TextMesh>().text.Replace("%%", EpisodesManager.RevertLevelAdjustment(LoadLevelHelper.ParamObject.mLevelToLoad).ToString());
            }
        }

        if (TotalTitleTextMesh == null)
        {
            TotalTitleTextMesh = CreateTextFromLocal("TOTAL_MONEY_GAINED",
            new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.76f,
                -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.4f), GUIConstant.RED_CONTINUE);
        }

        // An ordinal above 4 means past ShowFirstStiker; in the normal flow this runs at
        // ShowPanel, so UpdateShowingSticker creates the text instead.
        if (MoneyGainedTextMesh == null && mCurrentStep.GetHashCode() > 4)
        {// create the amount of money gained
            MoneyGainedTextMesh = CreateText(string.Empty, new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.32f, -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.4f), 5, GUIConstant.RED_CONTINUE, TextAnchor.MiddleLeft);
        }
    }

    //create encouragement
    void CreateHightestEncouragement()
    {
        // Picks the localization key by performance, with OK for any other value; the text object
        // is made only once.
        string text = string.Empty;
        switch (mPerformance)
        {
            case TypePerformance.Bad:
                text = "SCORE_ENCOURAGE_BRONZE";
                break;

            case TypePerformance.Middle:
                text = "SCORE_ENCOURAGE_SILVER";
                break;

            case TypePerformance.Best:
                text = "SCORE_ENCOURAGE_GOLD";
                break;
            default:
                text = "SCORE_ENCOURAGE_OK";
                break;
        }

        if (Encouragement == null)
        {
            Encouragement = CreateTextFromLocal(text,
            new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.51f,
                -mMessagePanel.GetPosition().y - mMessagePanel.height * 0.29f), GUIConstant.RED_CONTINUE);
        }
    }


    //create higesht sticker
    void CreateHighestSticker()
    {
        // Creates only the top earned sticker; Worst or any other value creates none.
        switch (mPerformance)
        {
            case TypePerformance.Bad:
                CreateSticker(new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.265f,
                        mMessagePanel.GetPosition().y + mMessagePanel.height * 0.52f), "icon_bronze");
                break;

            case TypePerformance.Middle:
                CreateSticker(new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.265f,
                    mMessagePanel.GetPosition().y + mMessagePanel.height * 0.52f), "icon_argent");
                break;

            case TypePerformance.Best:
                CreateSticker(new Vector2(mMessagePanel.GetPosition().x + mMessagePanel.width * 0.265f,
                    mMessagePanel.GetPosition().y + mMessagePanel.height * 0.52f), "icon_gold");
                break;
        }
    }

    /// <summary>
    /// Dark red label, size 28, with the Lithos font and pause-menu material, used by the continue
    /// button.
    /// </summary>
    private static Button.TextLabel CreateTextLabelForButton()
    {
        Button.TextLabel label = new Button.TextLabel();
        label.characterSize = 28;
        label.color = new Color(0.5686275f, 0.0627451f, 0.0627451f);
        label.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        label.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
        label.position = new Vector2(0, 0);
        label.pressedPositionScale = 0.9f;
        label.pressedScale = 0.9f;
        label.textFromLocal = false;
        return label;
    }
    /// <summary>
    /// Silences the level before the score screen: market and port sounds stop, ground resources
    /// are cleared, and each AudioSource on the pausable sound owner is stopped and removed at once
    /// with DestroyImmediate.
    /// </summary>
    private static void EndOfLevelEstheticChanges()
    {
        //Close the Sound manager
        BuildingManager.Instance().StopAllMarketAndPortSounds();

        ResourceManager.Instance().ClearOnGroundResources();

        GameObject obj = AudioManager.PausableSoundOwner;
        if (obj != null)
        {
            AudioSource[] emitter = obj.GetComponents<AudioSource>();
            for (int i = 0; i < emitter.Length; i++)
            {
                emitter[i].Stop();
                DestroyImmediate(emitter[i]);
            }
        }
    }

    void OnDestroy()
    {//bgm stop
        // This also ends the dance track started in Start.
        AudioManager.StopBGM();
    }

    //strange problem sound are not hearable 
    IEnumerator PlayPointSound()
    {

        // Plays the looping point sound twice, 50 ms apart; the coroutine ends after the second
        // wait.
        AudioManager.PlayOneShotSFX("099_score_pointage_LOOP");
        yield return new WaitForSeconds(0.05f);
        AudioManager.PlayOneShotSFX("099_score_pointage_LOOP");
        yield return new WaitForSeconds(0.05f);
    }
}
