/*
 * Shows a popup dialog over the current scene, set up by one of the ScreenType values, with
 * localized body text, one to three buttons wired to actions, and in some cases a framed icon that
 * pulses while light trails run around it. A factory method instantiates the prefab and calls
 * SetScreen at once, which builds the sprites, text and button handlers; Unity then calls Start,
 * which adds the dimming filter and begins a 0.3 s scale-up. Update drives both the open and the
 * close scale tween from TweenTimeStarted, and OnCancel starts or reverses a tween, so the object
 * destroys itself once a close finishes. OnDestroy frees the sprites, removes the trails,
 * re-enables the menu buttons and clears the shared IsScreenVisible flag.
 */
using System;
using UnityEngine;

public class ModalScreen : MonoBehaviour
{
    public enum ScreenType
    {
        AskForPost,
        AskForMail,
        AskForFBConnect,
        AskForFBDisconnect,
        AskForQuit,
        AskForReview,
        AskForFiends,
        AskGoToMarket,
        AskForGCConnect,
        RewardScreen,
    }

    /// <summary>
    /// Shared by every instance: Start sets it and OnDestroy clears it, so it reflects the last of
    /// those calls rather than a count of open popups.
    /// </summary>
    public static bool  IsScreenVisible;

    private ScreenType              mCurrentScreen;
    /// <summary>
    /// Reward amount read from the save globals in SetScreen; it fills the "%%" placeholder in the
    /// single-argument CreateBodyText and is the amount OnTellAFriend credits.
    /// </summary>
    private int                     mCurrentScarabGiveAway;
    private GameObject              cam;
    private Transform               Button_Positive;
    private Transform               Button_Negative;
    private GameObject              ScreenText;
    private Sprite                  Background;
    private Sprite                  mFilterSprite;
    private Sprite                  mFrameSprite;
    private Sprite                  mRewardSprite;

    /// <summary>
    /// Hold the current trail wave; the second wave replaces these references, and OnDestroy
    /// destroys the trail objects they point to at that moment.
    /// </summary>
    private TrailEffect             trailLeft;
    private TrailEffect             trailRight;

    /// <summary>
    /// Time.time when the current open or close tween began; OnCancel rewrites it to reverse a
    /// tween midway.
    /// </summary>
    private float                   TweenTimeStarted;
    private float                   TweenDuration = 0.3f;

    /// <summary>
    /// IsClosing selects the shrink direction in UpdateTween and makes Update destroy the popup
    /// when the tween ends; IsOpening stays true only until the first open completes; AddTrails
    /// asks Update to start the trail animation once opening is done.
    /// </summary>
    bool                            IsClosing;
    bool                            IsOpening;
    bool                            AddTrails;

    /// <summary>
    /// Runs after SetScreen, because the factories call SetScreen right after Instantiate and Unity
    /// calls Start only before the first Update.
    /// </summary>
    private void Start()
    {
        transform.name = "ModalScreen";
        
        // Disable radio-button
        SetButtonEnable(false);
		
    	// The menu camera is preferred; CreateFilter and the positioning below both read cam, so
    	// one of the two camera objects must exist in the scene.
    	cam = GameObject.Find("AutoAdjustingCamera_menu");
		if(cam == null)	cam = GameObject.Find("AutoAdjustingCamera");

        CreateFilter();
        TweenTimeStarted = Time.time;
        // Starts nearly invisible; the first Update overwrites this scale with the tween value.
        transform.localScale = new Vector3(0.01f, 0.01f, 1f);
        transform.position = new Vector3(cam.transform.position.x, cam.transform.position.y, -750.0f);
        IsOpening = true;
        IsScreenVisible = true;
    }

    /// <summary>
    /// Adds a looping two-step scale tween to the sprite's object: 0.5 s easing to full size, then
    /// after a 0.5 s delay 0.5 s easing to 90 %, repeated until StopPulsingTween clears loopArray.
    /// </summary>
    private void AddPulsingTween(Sprite sprite)
    {
        UnityTween tween = sprite.GetGameObject().AddComponent<UnityTween>();
        tween.scales = new TweenScaleObject[2];

        TweenScaleObject tweenObject1 = new TweenScaleObject();
        tweenObject1.delay = 0f;
        tweenObject1.ease = Ease.EaseOutSine;
        tweenObject1.totalTime = 0.5f;
        tweenObject1.tweenValue.x = 1f;
        tweenObject1.tweenValue.y = 1f;
        tweenObject1.tweenValue.z = 0f;
        tween.scales[0] = tweenObject1;

        TweenScaleObject tweenObject2 = new TweenScaleObject();
        tweenObject2.delay = 0.5f;
        tweenObject2.ease = Ease.EaseOutSine;
        tweenObject2.totalTime = 0.5f;
        tweenObject2.tweenValue.x = 0.9f;
        tweenObject2.tweenValue.y = 0.9f;
        tweenObject2.tweenValue.z = 0f;
        tween.scales[1] = tweenObject2;

        tween.loopArray = true;
        tween.Start();
    }

    /// <summary>
    /// Ends the reward icon's pulse by turning off looping on its tween, if it has one; it is
    /// called when the right trail of the second wave ends.
    /// </summary>
    private void StopPulsingTween(TrailEffect trail)
    {
        if (mRewardSprite.GetGameObject().GetComponent<UnityTween>() != null)
        {
            mRewardSprite.GetGameObject().GetComponent<UnityTween>().loopArray = false;
        }
    }

    /// <summary>
    /// First of two trail waves around the reward icon: the left trail runs along y=390 from x=420
    /// to 610 and the right along y=520 from 610 to 420, covering the two horizontal edges of the
    /// box 420–610 by 390–520. When the left trail ends, AddSecondTrailWave draws the vertical
    /// edges.
    /// </summary>
    private void AddFirstTrailWave()
    {
        // Cleared first because Update calls this on every frame once the tween value reaches 1,
        // so the wave must start only once.
        AddTrails = false;

        trailLeft = new TrailEffect();
        trailLeft.endTrailDelegate = AddSecondTrailWave;
        trailLeft.Init(25f, -850.0f, new Vector2(420f, 390f), new Vector2(610f, 390f), TrailEffect.Type.Default);

        trailRight = new TrailEffect();
        trailRight.Init(25f, -850.0f, new Vector2(610f, 520f), new Vector2(420f, 520f), TrailEffect.Type.Default);
    }

    /// <summary>
    /// Covers the two vertical edges, x=610 from 390 to 520 and x=420 from 520 to 390, each
    /// continuing from where a first-wave trail ended; the end of the right trail stops the icon's
    /// pulsing.
    /// </summary>
    private void AddSecondTrailWave(TrailEffect trail)
    {
        trailLeft = new TrailEffect();
        trailLeft.Init(25f, -850.0f, new Vector2(610f, 390f), new Vector2(610f, 520f), TrailEffect.Type.Default);

        trailRight = new TrailEffect();
        trailRight.endTrailDelegate = StopPulsingTween;
        trailRight.Init(25f, -850.0f, new Vector2(420f, 520f), new Vector2(420f, 390f), TrailEffect.Type.Default);
    }

    private void Update()
    {
        UpdateSprites();

        // Fermeture avec touche escape
        if (Input.GetKeyDown(KeyCode.Escape))
        {
             OnCancel();
        }

        // Elapsed time since TweenTimeStarted, mapped linearly from 0 to 1 over TweenDuration; for
        // example, 0.15 s into a 0.3 s tween gives 0.5.
        float tweenValue = Equations.ChangeFloat(Time.time - TweenTimeStarted, 0, 1, TweenDuration, Ease.Linear);

        UpdateTween(tweenValue);

        // Also true on every later frame of an open popup, so this block keeps running;
        // AddFirstTrailWave clears AddTrails so that it fires once.
        if (tweenValue >= 1)
        {
            IsOpening = false;

            if (AddTrails)
            {
                AddFirstTrailWave();
            }
        }

        // A finished close destroys the popup; OnDestroy then does the cleanup.
        if (IsClosing && tweenValue >= 1)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Reapplies each sprite's transform and fixed depth on every frame; the background is unhidden
    /// here, so it first appears on the first Update after Init hid it. The reward icon sits at
    /// -830, apart from the frame and background at -825.
    /// </summary>
    private void UpdateSprites()
    {
        if (Background != null)
        {
            Background.Transform();
            Background.SetZ(-825.0f);
            Background.hidden = false;
        }

        if (mFrameSprite != null)
        {
            mFrameSprite.Transform();
            mFrameSprite.SetZ(-825.0f);
        }

        if (mRewardSprite != null)
        {
            mRewardSprite.Transform();
            mRewardSprite.SetZ(-830.0f);
        }
    }

    /// <summary>
    /// Scales the whole popup: opening uses the tween value and closing its complement, so 0.2
    /// gives scale 0.2 when opening and 0.8 when closing. Values above 1 pin the scale to full size
    /// when opening and to 0.1 when closing.
    /// </summary>
    private void UpdateTween(float tweenValue)
    {
        if (tweenValue <= 1)
        {
            if (IsClosing)
            {
                transform.localScale = new Vector3(1f, 1f, 1f) * (1f - tweenValue);
            }
            else
            {
                transform.localScale = new Vector3(1f, 1f, 1f) * tweenValue;
            }
        }
        else
        {
            if (IsClosing)
            {
                transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
            }
            else
            {
                transform.localScale = new Vector3(1f, 1f, 1f);
            }
        }
    }

    /// <summary>
    /// Called at the start of every SetScreen; builds the background sprite on draw layer 1, above
    /// the filter on layer 0, and looks up the prefab's named children. ScreenText must exist as a
    /// child, since .gameObject is read from the lookup result.
    /// </summary>
    private void Init()
    {
        CreateImage(ref Background, "popup_background", new Vector2(0.0f, 0.0f));
        Background.hidden = true;
        Background.SetDrawLayer(1);
        
        Button_Positive = transform.FindChild("Button_Positive");
        Button_Negative = transform.FindChild("Button_Negative");
        
        ScreenText      = transform.FindChild("ScreenText").gameObject;
    }

    /// <summary>
    /// Static because it only searches the scene by name; it does nothing when
    /// RadioButtonsAndFriends is absent. A child that has a RadioButton is treated as one;
    /// otherwise a Button is used, and its label visibility follows the flag too. Children with
    /// neither are skipped.
    /// </summary>
    static void SetButtonEnable(bool Value)
    {
        GameObject Container = GameObject.Find("RadioButtonsAndFriends");
        if (Container == null)
        {
            return;
        }
        
        Transform Buttons = Container.transform;
        
        for (int i = 0; i < Buttons.GetChildCount(); i++)
        {
            RadioButton radio   =  Buttons.GetChild(i).GetComponent<RadioButton>();
            Button      button  =  Buttons.GetChild(i).GetComponent<Button>();
            
            if (radio != null)
            {
                radio.ButtonIsEnabled = Value;
            }
            else if (button != null)
            {
                button.ButtonIsEnable = Value;
                button.textLabel.Visible = Value;
            }
        }
    }

    /// <summary>
    /// For screens that need no text key or reward; RewardScreen is the only case that reads those
    /// two arguments.
    /// </summary>
    public void SetScreen(ScreenType screenType)
    {
        SetScreen(screenType, string.Empty, 0);
    }

    /// <summary>
    /// Each case binds the buttons to handlers and sets the body text; every case except
    /// RewardScreen fills "%%" with mCurrentScarabGiveAway. Handlers are added with +=, so calling
    /// this twice on one instance attaches each handler twice.
    /// </summary>
    public void SetScreen(ScreenType screenType, string LocalID, int reward)
    {
        Init();
        mCurrentScreen = screenType;
        mCurrentScarabGiveAway = SaveGameGlobals.Instance.SoftCashReward;
        switch (screenType)
        {
            case ScreenType.AskForFBDisconnect:
                SetButton("FACEBOOK_DISCONNECT_POSITIVE_BUTTON", Button_Positive, OnDisconnect);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("ASK_FACEBOOK_DISCONNECT_MESSAGE");
                break;
            case ScreenType.AskForFBConnect:
                SetButton("FACEBOOK_CONNECT_POSITIVE_BUTTON", Button_Positive, OnConnect);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("ASK_FACEBOOK_CONNECT_MESSAGE");
                break;
            case ScreenType.AskForPost:
                SetButton("FACEBOOK_POST_POSITIVE_BUTTON", Button_Positive, OnPost);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                // The post index set by CreateModalScreen(type, SpecialID) picks both the text and
                // the icon; for example, index 3 gives ASK_FACEBOOK_POST_MESSAGE_3 and
                // icon_popup_facebook_3.
                CreateBodyText("ASK_FACEBOOK_POST_MESSAGE_"+LoadLevelHelper.ParamObject.GetComponent<ParamsObject>().mTemplePostIndex);
                CreateImages("icon_popup_facebook_"+LoadLevelHelper.ParamObject.GetComponent<ParamsObject>().mTemplePostIndex);
                break;
            case ScreenType.AskForMail:
                SetButton("ASK_MAIL_POSITIVE_BUTTON", Button_Positive, OnEnterMail);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("ASK_MAIL_MESSAGE");
                break;
            case ScreenType.AskForQuit:
                SetButton("QUIT", Button_Positive, OnQuit);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("CONFIRM_QUIT");
                CreateImages("icon_popup_scarabe");
                // Must follow CreateImages, which assigns mRewardSprite.
                AddPulsingTween(mRewardSprite);
                // Update starts the trails once the opening tween completes.
                AddTrails = true;
                break;
            case ScreenType.AskForFiends:
                if (mFilterSprite != null)
                {
                    mFilterSprite.FreeSprite();
                }

                SetButton("OK", Button_Positive, OnTellAFriend);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("TELL_A_FRIEND_MESSAGE");
                break;
            case ScreenType.AskForGCConnect:
                if (mFilterSprite != null)
                {
                    mFilterSprite.FreeSprite();
                }
                
                SetButton("CONNECT_BUTTON", Button_Positive, OnGamecenterConnect);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("CONNECT_GAMECENTER");
                break;
            case ScreenType.AskGoToMarket:
                if (mFilterSprite != null)
                {
                    mFilterSprite.FreeSprite();
                }
                
                SetButton("ASK_GOTO_MARKET_POSITIVE_BUTTON", Button_Positive, OnGoToMarket);
                SetButton("Cancel_button_title", Button_Negative, OnCancel);
                CreateBodyText("ASK_GOTO_MARKET_MESSAGE");
                break;
            case ScreenType.RewardScreen:
                if (mFilterSprite != null)
                {
                    mFilterSprite.FreeSprite();
                }
                
                // A single centred button; in this case the negative button gets no handler or
                // label.
                SetButton("OK", Button_Positive, OnCancel, new Vector2(0f, -205f));
                // Uses the caller's key and reward instead of the stored reward.
                CreateBodyText(LocalID, reward);
                CreateImages("icon_popup_scarabe");
                AddPulsingTween(mRewardSprite);
                AddTrails = true;
                break;
            case ScreenType.AskForReview:
                // 0 means the player has not answered yet; OnRateNow stores 1 and OnDontAskAgain
                // stores -1, so either answer stops later prompts, and the popup then destroys
                // itself instead.
                if (SaveGameGlobals.Instance.HasRatedGame == 0)
                {
					FlurryLibBinding.LogEvent("RatePrompt_Shown");

					// A third button is built from the button prefab and parented to the popup, so
					// it scales and is destroyed with it; the three buttons are laid out at x
					// -200, 0 and 200.
					GameObject dontAskButton = Instantiate(AssetLoader.Load<GameObject>("Prefabs/Screen_Button")) as GameObject;
					dontAskButton.transform.parent = transform;
					
                    SetButton("RATE_NOW_BUTTON", Button_Positive, OnRateNow, new Vector2(-200f, -219f));
                    SetButton("RATE_LATER_BUTTON", dontAskButton.transform, OnCancel, new Vector2(+0f, -218f));
                    SetButton("DONT_ASK_AGAIN_BUTTON", Button_Negative, OnDontAskAgain, new Vector2(+200f, -218f));
                    CreateBodyText("RATE_MESSAGE");
                    CreateImages("icon_popup_scarabe");
                }
                else
                {
                    Destroy(this.gameObject);
                }
                break;
        }
    }

    /// <summary>
    /// Takes the field by ref so that the caller's sprite field is assigned; parenting to the popup
    /// makes the sprite follow the scale tween, with offset as its local position.
    /// </summary>
    private void CreateImage(ref Sprite sprite, string SpriteName, Vector2 offset)
    {
        sprite = SpriteSet.InstanciateSprite(SpriteName);
        sprite.clientTransform.parent = transform;
        sprite.GetGameObject().transform.localPosition = offset;
    }

    /// <summary>
    /// Places the frame and icon around (0, -70), with the frame shifted 5 units left and the icon
    /// one draw layer above it (3 over 2), and raises the body text to y=68 so the icon fits below
    /// it.
    /// </summary>
    private void CreateImages(string SpriteName)
    {
        Vector2 offset = new Vector2(0f, -70f);

        CreateImage(ref mFrameSprite, "popup_cadreimage", new Vector2(offset.x - 5f, offset.y));
        mFrameSprite.SetDrawLayer(2);

        CreateImage(ref mRewardSprite, SpriteName, offset);
        mRewardSprite.SetDrawLayer(mFrameSprite.drawLayer+1);

        ScreenText.transform.localPosition = new Vector3(ScreenText.transform.localPosition.x, 68f, ScreenText.transform.localPosition.z);
    }

    private void CreateBodyText(string LocalID)
    {
        CreateBodyText(LocalID, mCurrentScarabGiveAway);
    }

    /// <summary>
    /// Loads the localized string and replaces every "%%" with the reward, so a reward of 50 shows
    /// as "50". Wrapping to 90 % of the background width needs Background, which Init creates
    /// first. Queue 8000 draws the text above the buttons (7999) and the filter (7997).
    /// </summary>
    private void CreateBodyText(string LocalID, int reward)
    {
        ScreenText.GetComponent<TextMesh>().text = LocalizationManager.GetLocalizedText(LocalID).str;
        ScreenText.GetComponent<TextMesh>().text = ScreenText.GetComponent<TextMesh>().text.Replace("%%", reward.ToString());
        ScreenText.renderer.material.color = GUIConstant.DARK_GRAY;
        StringUtils.WrapText(ScreenText.GetComponent<TextMesh>(), Background.width * 0.9f);
        ScreenText.renderer.material.renderQueue = 8000;
    }

    /// <summary>
    /// Adds the handler to the button's CustomButton OnClick, then creates a localized label that
    /// is parented to the button, centred on it and placed 75 units lower in z.
    /// </summary>
    private static void SetButton(string LocalID, Transform button, System.Action OnClickCall)
    {
        button.GetComponent<CustomButton>().OnClick += OnClickCall;
        button.renderer.material.renderQueue = 7999;
        
        GameObject textMesh = LocalizationManager.CreateTextMeshFromLocale(LocalID, "TextLithosBlackCentered");
        textMesh.renderer.material.color = GUIConstant.RED_CONTINUE;
        textMesh.transform.position = new Vector3(button.position.x, button.position.y, button.position.z - 75f);
        textMesh.transform.parent = button;
        textMesh.GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
        textMesh.renderer.material.renderQueue = 8000;
    }

    /// <summary>
    /// Positions the button after its label is attached, so the label moves with it as a child;
    /// local z is fixed at -10.
    /// </summary>
    private static void SetButton(string LocalID, Transform button, System.Action OnClickCall, Vector2 position)
    {
        SetButton(LocalID, button, OnClickCall);
        button.localPosition = new Vector3(position.x, position.y, -10f);
    }

    /// <summary>
    /// A 2048x2048 tinted sprite centred on the camera dims the scene behind the popup; it is not
    /// parented to the popup, so it does not scale with it. Queue 7997 is the lowest of the popup's
    /// render queues.
    /// </summary>
    private void CreateFilter()
    {
        mFilterSprite = SpriteSet.InstanciateSprite("filter_pause");
        mFilterSprite.SetSizeXY(2048, 2048);
        mFilterSprite.SetCenterPosition(cam.transform.position.x, -cam.transform.position.y);
        mFilterSprite.SetZ(-825.0f);
        mFilterSprite.hidden = false;
        mFilterSprite.SetDrawLayer(0);
        mFilterSprite.SetColor(new Color(1f, 1f, 1f, 0.3607843f));
        mFilterSprite.manager.material.renderQueue = 7997;
    }

    private void OnDestroy()
    {
        IsScreenVisible = false;
        
        // The world map is told to unlock its new bonus level only when its GUI object is in the
        // scene.
        GameObject gui = GameObject.Find("WorldMapGui");
        if (gui != null)
        {
            gui.GetComponent<WorldMapGUI>().UnlockNewBonusLevel();
        }

        if (trailLeft != null && trailLeft.trail != null)
        {
            Destroy(trailLeft.trail);
        }

        if (trailRight != null && trailRight.trail != null)
        {
            Destroy(trailRight.trail);
        }

        // Re-enable radio-button
        SetButtonEnable(true);

        FreeSprites();
        // The same trigger is sent whatever the screen type was.
        ScenarioManager.SendTrigger(new ScenarioManager.ScenarioTrigger.RewardScreenClosed());
    }

    /// <summary>
    /// Frees each sprite and clears its field, so a second call frees nothing.
    /// </summary>
    private void FreeSprites()
    {
        if (Background != null)
        {
            Background.FreeSprite();
            Background = null;
        }

        if (mFilterSprite != null)
        {
            mFilterSprite.FreeSprite();
            mFilterSprite = null;
        }

        if (mFrameSprite != null)
        {
            mFrameSprite.FreeSprite();
            mFrameSprite = null;
        }

        if (mRewardSprite != null)
        {
            mRewardSprite.FreeSprite();
            mRewardSprite = null;
        }
    }

    /// <summary>
    /// During an open or close tween, the elapsed time is mirrored to TweenDuration minus elapsed
    /// and the direction is set to opening; otherwise a close starts now. For example, 0.1 s into a
    /// close the scale is 1 - 0.1/0.3 ≈ 0.67; the new elapsed time is 0.2 s, giving an opening
    /// scale of 0.2/0.3 ≈ 0.67, so the popup reverses without a jump.
    /// </summary>
    public void OnCancel()
    {
        if (IsClosing || IsOpening)
        {
            TweenTimeStarted = Time.time - (TweenDuration - (Time.time - TweenTimeStarted));
            IsClosing = false;
        }
        else
        {
            TweenTimeStarted = Time.time;
            IsClosing = true;
        }
    }

    public void OnQuit()
    {
        Destroy(this.gameObject);
        Application.Quit();
    }

    /// <summary>
    /// Records that the mail prompt was answered and saves before the mail composer opens, then
    /// closes the popup.
    /// </summary>
    public void OnEnterMail()
    {
        SaveGameGlobals.Instance.HasEnteredEmailGame = 1;
        SaveGameGlobals.Instance.Save();

        EtceteraWrapper.showMailComposer(
            "NEWSLETTER_EMAIL",
            "NEWSLETTER_SUBJECT",
            "NEWSLETTER_BODY",
            true
            );

        OnCancel();
    }

    public void OnConnect()
    {
        FacebookWrapper.Init("YOUR_FACEBOOK_APP_ID");
        // We only need post to publish a templated post
        FacebookWrapper.LoginWithRequestedPermissions(new string[] { "publish_stream" });
        OnCancel();
    }

    public void OnDisconnect()
    {
        FacebookWrapper.Logout();
        OnCancel();
    }

    public void OnGoToMarket()
    {
        LoadLevelHelper.LoadMarket(LevelLoader.Instance.GetCurrentLevel());
        OnCancel();
    }

    /// <summary>
    /// Without a valid session, the connect flow runs instead and nothing is posted from here.
    /// </summary>
    public void OnPost()
    {
        if(FacebookWrapper.IsSessionValid())
        {
            GameObject.Find( "FacebookWrapperEventListener" ).GetComponent< FacebookWrapperEventListener >().PostTempleCompletion();
            OnCancel();
        }
        else
        {
            OnConnect();
        }
    }

    /// <summary>
    /// Credits mCurrentScarabGiveAway to the current profile and saves before the mail composer
    /// opens, so the credit does not wait on the mail; the end-of-level tell-a-friend button is
    /// then disabled.
    /// </summary>
    public void OnTellAFriend()
    {
        SaveGameGlobals.Instance.CurrentProfile.InGameMoney += mCurrentScarabGiveAway;
        SaveGameGlobals.Instance.CurrentProfile.Save();

        EtceteraWrapper.showMailComposer(
            string.Empty,
            LocalizationManager.GetLocalizedText("TELL_A_FRIEND_TITLE").str,
            LocalizationManager.GetLocalizedText("TELL_A_FRIEND_BODY").str,
            true
            );

        LevelEnder.Instance.DisableTellAFriendButton();
        OnCancel();
    }

    /// <summary>
    /// Stores 1 so that AskForReview is not shown again, then opens both a web view with the
    /// localized link and the review URL.
    /// </summary>
    public void OnRateNow()
    {
        SaveGameGlobals.Instance.HasRatedGame = 1;
        SaveGameGlobals.Instance.Save();

        EtceteraWrapper.showWebView(
            LocalizationManager.GetLocalizedText("RATE_WEBVIEW_TITLE").str,
            LocalizationManager.GetLocalizedText("RATE_APP_LINK").str
            );

        Application.OpenURL(iOSUtils.ReviewURL());

        OnCancel();
    }

    /// <summary>
    /// -1 also stops later review prompts, because AskForReview shows only when the value is 0.
    /// </summary>
    public void OnDontAskAgain()
    {
        SaveGameGlobals.Instance.HasRatedGame = -1;
        SaveGameGlobals.Instance.Save();
        OnCancel();
    }

    public void OnGamecenterConnect()
    {
        Application.OpenURL("gamecenter:");
        OnCancel();
    }

    /// <summary>
    /// SetScreen runs here, before Start, so the screen is set up before the filter and the opening
    /// tween.
    /// </summary>
    public static ModalScreen CreateModalScreen(ScreenType type)
    {
        GameObject modalscreen = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ModalScreen")) as GameObject;
        modalscreen.GetComponent<ModalScreen>().SetScreen(type);
        return modalscreen.GetComponent<ModalScreen>();
    }

    /// <summary>
    /// The post index must be set before SetScreen, which reads it for the AskForPost text and
    /// icon.
    /// </summary>
    public static ModalScreen CreateModalScreen(ScreenType type, int SpecialID)
    {
        GameObject modalscreen = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ModalScreen")) as GameObject;
        LoadLevelHelper.ParamObject.GetComponent<ParamsObject>().mTemplePostIndex = SpecialID;
        modalscreen.GetComponent<ModalScreen>().SetScreen(type);
        return modalscreen.GetComponent<ModalScreen>();
    }

    /// <summary>
    /// The only factory for RewardScreen; it passes the text key and the reward that replaces "%%".
    /// </summary>
    public static ModalScreen CreateRewardScreen(string LocalID, int reward)
    {
        GameObject modalscreen = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ModalScreen")) as GameObject;
        ModalScreen mScreen = modalscreen.GetComponent<ModalScreen>();
        mScreen.SetScreen(ScreenType.RewardScreen, LocalID, reward);
        return modalscreen.GetComponent<ModalScreen>();
    }

}
