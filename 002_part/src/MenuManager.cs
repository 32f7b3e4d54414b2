/*
 * MenuManager runs the front-end menu as a state machine whose screens are nested State classes.
 * Only one state is current at a time. ChangeState calls LeaveState on the old screen and then
 * EnterState on the new one, and Unity's Update and OnGUI, plus OnHitByRayCast, are forwarded to
 * whichever state is current. Start picks the first screen from the one-shot
 * LoadLevelHelper.ParamObject.mMenuToLoad and usually wraps it in WaitForEndOfAnim, so it appears
 * only when MenuGUIManager reports the end of its animation. States build buttons through the
 * manager's Create*Button factories, must release them with DestroyButton in LeaveState, and share
 * the title label, the profile label, the hidden-renderer set and the SaveGameGlobals.Instance
 * save data.
 */
using System.Collections;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class MenuManager : MonoBehaviour
{
    /// <summary>
    /// Contract every menu screen follows. EnterState creates the screen's objects and LeaveState
    /// must destroy them, because ChangeState calls LeaveState on the old screen before calling
    /// EnterState on the next one. Update and OnGui are called every frame from
    /// MonoBehaviour.Update and OnGUI while the state is current.
    /// </summary>
    public interface State
    {
        /// <summary>
        /// Receives the manager so the state can use its shared labels, its button factories and
        /// ChangeState; most states store it in an mm field for their click handlers.
        /// </summary>
        void EnterState(MenuManager eh);
        void Update(MenuManager eh);
        void OnGui(MenuManager eh);
        void OnHitByRayCast(MenuManager eh);
        /// <summary>
        /// Must undo what EnterState created; buttons left here stay in the scene after the next
        /// screen is built.
        /// </summary>
        void LeaveState(MenuManager eh);
    }

    /// <summary>
    /// Inert placeholder screen. It is the initial value of mCurrentState, so the forwarding in
    /// Update and OnGUI has an object to call before Start picks a real screen. Credits switches to
    /// it right before loading another level, which tears down the credits without building a new
    /// menu.
    /// </summary>
    private class StateNull : State
    {
        public void EnterState(MenuManager eh)
        {
            // An empty string makes SetTitle turn localization off, so the shared title is simply
            // blanked; this needs the title label created in Start to exist already.
            eh.SetTitle(string.Empty);
        }

        public void Update(MenuManager eh)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager eh)
        {
        }
    }

    /// <summary>
    /// Single title label shared by all screens; states change it only through SetTitle.
    /// </summary>
    private TextLabel title;

    /// <summary>
    /// Created in Start and ticked after the current state in Update; its endOfAnimation callback
    /// releases WaitForEndOfAnim.
    /// </summary>
    private MenuGUIManager mGUIManager;
    /// <summary>
    /// GameObject named "ProfileLabel"; EpisodeDetail finds it by that name to hide its renderer.
    /// </summary>
    private GameObject mProfileDisplay;

    /// <summary>
    /// Accumulates every renderer ever found under 3DObjectContainer by ToggleMenuAssets and is
    /// never cleared, so later calls also toggle renderers that were collected earlier.
    /// </summary>
    private HashSet<Renderer> rend = new HashSet<Renderer>();

    /// <summary>
    /// Five button slots in one column at x 700, each 64 units below the last (156, 220, 284, 348,
    /// 412). Screens index into it: MainMenu and Profile use 0 to 3, Question uses 2 and 3,
    /// EnterName uses 3, CorruptedWarning uses 4, and Language uses up to five slots in order.
    /// </summary>
    private readonly Vector2[] ButtonPositions = new[] 
    {
        new Vector2(700f, 156f), 
        new Vector2(700f, 220f), 
        new Vector2(700f, 284f), 
        new Vector2(700f, 348f), 
        new Vector2(700f, 412f),
    };

    /// <summary>
    /// True while no profile is selected. MainMenu uses it to send Play to name entry and to
    /// disable the profile button.
    /// </summary>
    public static bool NoProfilCreated
    {
        get
        {
            return SaveGameGlobals.Instance.CurrentProfile == null;
        }
    }

    /// <summary>
    /// Read-only check that stops at the first corrupted flag, looking at the globals, then each
    /// profile, then each episode of that profile. CorruptedWarning repeats the same walk but also
    /// saves each corrupted part and collects the profile names.
    /// </summary>
    private bool IsSaveCorrupted
    {
        get
        {
            if (SaveGameGlobals.Instance.IsCorrupted)
            {
                return true;
            }
            foreach (SaveGameProfile profile in SaveGameGlobals.Instance.Profiles.Values)
            {
                if (profile.IsCorrupted)
                {
                    return true;
                }
                foreach (SaveGameProfileEpisode episode in profile.Episodes.Values)
                {
                    if (episode.IsCorrupted)
                    {
                        return true;
                    }
                }
            }
			return false;
		}
	}

    /// <summary>
    /// Starts as StateNull (whose EnterState is not called here), so Update and OnGUI always have a
    /// state to forward to.
    /// </summary>
    private State mCurrentState = new StateNull();

    /// <summary>
    /// Both null checks let ChangeState accept null. Leave runs before Enter, so the old screen's
    /// buttons and labels are gone before the new screen places its own in the same slots. When a
    /// state's Update or click handler calls this, the rest of that handler keeps running on the
    /// old, already-left state object.
    /// </summary>
    private void ChangeState(State newState)
    {
        if (mCurrentState != null)
        {
            mCurrentState.LeaveState(this);
        }

        mCurrentState = newState;

        if (mCurrentState != null)
        {
            mCurrentState.EnterState(this);
        }
    }

    /// <summary>
    /// Builds the shared title label at (832, -101, -800) with empty text; SetTitle later switches
    /// its localization flag and text.
    /// </summary>
    private void CreateTitle()
    {
        var titleGO = new GameObject("Title");
        titleGO.transform.position = new Vector3(832f, -101f, -800f);
        title = titleGO.AddComponent<TextLabel>() as TextLabel;
        title.text = string.Empty;
        title.characterSize = 32;
        // The label starts with localization off because its text is empty; SetTitle turns it on
        // for non-empty keys.
        title.textFromLocal = false;
        title.textMeshPrefab = "Prefabs/ButtonText";
        title.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        title.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        title.color = textColor;
        title.WrapText = false;
        title.MaxWidth = 0f;
        // Recreate applies the properties set above; every label built in this class follows the
        // same pattern of setting fields and then calling Recreate.
        title.Recreate();
    }

    void Awake ()
    {
        // Runs in Awake so LORVOZAManager is initialized before any Start, including this class's
        // own.
        LORVOZAManager.Init();
    }
	
    /// <summary>
    /// Order matters. Purchases are restored first so DLCPurchased is up to date before any screen
    /// reads it. The GUI manager, the title and the profile label are created before the first
    /// ChangeState, because every EnterState calls SetTitle and EpisodeDetail looks up the profile
    /// label.
    /// </summary>
    void Start()
    {
        RestorePurchases();
        mGUIManager = new MenuGUIManager();

        CreateTitle();
        CreateProfileLabel();

        // One-shot parameter: it is read and then cleared, so a later return to this scene without
        // a new value falls through to the default branch.
        string menu = LoadLevelHelper.ParamObject.mMenuToLoad;
        LoadLevelHelper.ParamObject.mMenuToLoad = string.Empty;

        // Screens chosen by the switch go into state and are shown after the intro animation; the
        // EpisodeDetail cases bypass that and return early.
        MenuManager.State state = null;
        switch (menu)
        {
            case "Credits":
                state = new Credits();
                break;

            // Enters the purchase screen at once, with MainMenu as its back screen. Passing true
            // makes the EpisodeDetail constructor mark the profile as having seen the purchase
            // screen and save it.
            case "EpisodeDetailFirstTime":
                ChangeState(new EpisodeDetail(EpisodesManager.Instance.SelectedContent, new MainMenu(), true));
                // Each path out of Start hides the activity view, including the two early returns.
                EtceteraWrapper.hideActivityView();
                return;
            // Same as the first-time case but with firstTime false; for the first episode this
            // shows the play-demo button instead of the main-menu button.
            case "EpisodeDetail":
                ChangeState(new EpisodeDetail(EpisodesManager.Instance.SelectedContent, new MainMenu(), false));
                EtceteraWrapper.hideActivityView();
                return;
            case "Episodes":
                state = new Episodes();
                break;
            // An empty or unrecognised key lands here: a corrupted save anywhere shows the
            // warning, otherwise the main menu opens.
            default:
                if (IsSaveCorrupted)
                {
                    state = new CorruptedWarning();
                }
                else
                {
                    state = new MainMenu();
                }
                break;
        }

        // The real screen is deferred. WaitForEndOfAnim holds it while it is current, and the
        // delegate wired here lets MenuGUIManager trigger EndOfAnim, which performs the
        // ChangeState to the held screen.
        WaitForEndOfAnim waitForAnim = new WaitForEndOfAnim(state);
        mGUIManager.endOfAnimation = new MenuGUIManager.EndOfAnimation(waitForAnim.EndOfAnim);

        ChangeState(waitForAnim);
        EtceteraWrapper.hideActivityView();
    }

    /// <summary>
    /// The state updates before the GUI manager, so a state change made in a state's Update is
    /// already in place when the manager ticks.
    /// </summary>
    private void Update()
    {
        mCurrentState.Update(this);
        mGUIManager.Update();
    }

    /// <summary>
    /// WaitForSeconds(0) still suspends the coroutine, so the visibility call happens on a later
    /// frame, after the state change that started it has finished.
    /// </summary>
    private IEnumerator invalidateLORVOZAButtons()
    {
        yield return new WaitForSeconds(0f);
        SetLORVOZAButtonsVisible(true);
    }

    /// <summary>
    /// Stops the ad, logs the event and opens RateScreen with a new MainMenu as the screen both of
    /// its buttons return to.
    /// </summary>
    private void OnRateClicked(Button button)
    {
        LORVOZAAdBinding.Stop();
        FlurryLibBinding.LogEvent("Rate_btn_pressed_MainMenu");
        ChangeState(new RateScreen(new MainMenu()));
    }

    /// <summary>
    /// Checks e-mail availability first. If it is missing, a localized three-part alert is shown
    /// and nothing else happens, so the ad keeps running.
    /// </summary>
    private void OnSplashClicked(Button button)
    {
        FlurryLibBinding.LogEvent("iSplash_btn_pressed");
        if(!EtceteraWrapper.isEmailAvailable())
        {
            EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("EMAIL_UNAVAILABLE_TITLE").str,LocalizationManager.GetLocalizedText("EMAIL_UNAVAILABLE_BODY").str,LocalizationManager.GetLocalizedText("EMAIL_UNAVAILABLE_BUTTON").str);
            return;
        }
        // The invalidate coroutine is started before the splash so the visibility refresh runs on
        // a later frame.
        StartCoroutine(invalidateLORVOZAButtons());
        LORVOZAAdBinding.Stop();
        LORVOZASplashBinding.StartSplash();
    }

    /// <summary>
    /// The string parameter is not read. The logged Status is 3 when the newsletter button must
    /// show, else 2 when there is no network, else 1. Example: offline with the newsletter required
    /// logs 3, because the newsletter test is checked first.
    /// </summary>
    public void InvalidateButtons(string empty)
    {
        StartCoroutine(invalidateLORVOZAButtons());
        bool mustBeNewletter = iOSIconsBinding.MustShowNewsletterSubscriptionButton();
        bool mustBeOffline = !NetworkUtils.isNetworkAvailable() ;
        
        Hashtable hash = new Hashtable();
        hash.Add("Status", mustBeNewletter ? 3 : (mustBeOffline ? 2 : 1));
        FlurryLibBinding.LogEventWithParameters("iSplash_btn_sent", hash);
    }
	
	private void OnEnable()
	{
		// Paired with the removal in OnDisable, so the mail handler is attached only while this
		// component is enabled and is not added twice.
		EtceteraManager.mailComposerFinished += mailComposerFinished;
	}

	private void OnDisable()
    {
        // Disabling the component also stops the ad before the handler is detached.
        LORVOZAAdBinding.Stop();
        EtceteraManager.mailComposerFinished -= mailComposerFinished;
		
    }

    /// <summary>
    /// Logs the sent event only when the result string is exactly "Sent"; StartAdIfRequired is
    /// called for every result, including cancel or failure.
    /// </summary>
    void mailComposerFinished( string result )
    {
		if(result == "Sent")
        {
            FlurryLibBinding.LogEvent("TellFriend_sent");
        }
        StartAdIfRequired();
    }
	
    private void CreateRateAndSplashButtons()
    {
    }
	
	
    /// <summary>
    /// Resolves the localization key to its text and size, then delegates to the StringSizePair
    /// overload.
    /// </summary>
    private static GameObject CreateEpisodeButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate, EpisodesManager.GameContent content)
    {
        return CreateEpisodeButton(position, LocalizationManager.GetLocalizedText(locale), buttonDelegate, content);
    }

    /// <summary>
    /// Builds an episode button whose label gets a completion percentage when the episode is owned.
    /// Index 0 counts as owned without a purchase. Example: title "Episode 2", purchased, with
    /// GetEpisodePercent returning "45" gives "Episode 2\n45%"; an unpurchased episode shows only
    /// its title.
    /// </summary>
    private static GameObject CreateEpisodeButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate, EpisodesManager.GameContent content)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        string percent = string.Empty;
        string str = locale.str;

        // DLCPurchased is indexed by the content's SaveGameIndex and holds 1 for bought and 0 for
        // not bought, the same values RestorePurchases checks and writes.
        if (SaveGameGlobals.Instance.DLCPurchased[content.SaveGameIndex] == 1  || content.SaveGameIndex == 0)
        {  
            percent = ProgressManager.GetEpisodePercent(SaveGameGlobals.Instance.CurrentProfile, content.SaveGameIndex);
            str = locale.str + "\n" + percent + "%";
        }

        // The four sprite names fill the normal, pressed, rollover and disabled slots, in the
        // order CreateMediumButton uses with its explicit rollover name; here the normal sprite is
        // reused for rollover.
        button.Init("button_buy_normal".ToString(),
                    "button_buy_down".ToString(),
                    "button_buy_normal".ToString(),
                    "button_buy_disable".ToString(),
                    position,
                    string.Empty,
                    0,
                    true,
                    false,
                    false,
                    string.Empty,
                    string.Empty,
                    CreateEpisodeTextLabelForButton(str));

        // Multicast delegates run in subscription order, so the click sound is subscribed first
        // and plays before the caller's handler. Every factory in this class repeats this pattern.
        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }
    
    /// <summary>
    /// Label for episode buttons: a fixed size of 28 and the centred multi-line prefab, so the "\n"
    /// percentage line renders under the title. The text is already resolved, so localization
    /// lookup stays off.
    /// </summary>
    private static Button.TextLabel CreateEpisodeTextLabelForButton(string locale)
	{
		Button.TextLabel title = new Button.TextLabel();
		title.characterSize = 28;
	    title.text = locale;
	    title.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
        title.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
	    title.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
		title.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
		// Position zero centres the text on the button; both pressed values shrink it to 90 %
		// while the button is held.
		title.position = new Vector2(0f, 0f);
		title.pressedPositionScale = 0.9f;
		title.pressedScale = 0.9f;
		title.textFromLocal = false;
		return title;
	}

    private void DestroyRateAndSplashButtons()
    {
    }

    /// <summary>
    /// Image-only variant: an empty label with size 0.
    /// </summary>
    private GameObject CreateSplashButton(Vector2 position, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateSplashButton(position, new StringSizePair(string.Empty,0), buttonDelegate);
    }

    /// <summary>
    /// All four states use the same sprite, so the button does not change look when pressed or
    /// disabled.
    /// </summary>
    private GameObject CreateSplashButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();
        button.Init(
            "isplash_ipad_silver",
            "isplash_ipad_silver",
            "isplash_ipad_silver",
            "isplash_ipad_silver",
            position,
            string.Empty,
            0,
            true,
            false,
            false,
            string.Empty,
            string.Empty,
            CreateTextLabelForButton(locale));

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    private GameObject CreateRateButton(Vector2 position, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateRateButton(position, new StringSizePair(string.Empty,0), buttonDelegate);
    }

    /// <summary>
    /// Image-only button like the splash one: one sprite for all four states, with the label built
    /// from the given pair.
    /// </summary>
    private GameObject CreateRateButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();
        button.Init(
            "pub_pr2",
            "pub_pr2",
            "pub_pr2",
            "pub_pr2",
            position,
            string.Empty,
            0,
            true,
            false,
            false,
            string.Empty,
            string.Empty,
            CreateTextLabelForButton(locale));

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }
    
    /// <summary>
    /// The string overloads here and below resolve the key through LocalizationManager and pass the
    /// text and font size on to the StringSizePair version.
    /// </summary>
    private GameObject CreateButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateButton(position, LocalizationManager.GetLocalizedText(locale), buttonDelegate);
    }
    
    private GameObject CreateLORVOZAButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateLORVOZAButton(position, LocalizationManager.GetLocalizedText(locale), buttonDelegate);
    }

    private GameObject CreateBuyItNowButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateBuyItNowButton(position, LocalizationManager.GetLocalizedText(locale), buttonDelegate);
    }

	private GameObject CreateBigButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate)
	{
        return CreateBigButton(position, LocalizationManager.GetLocalizedText(locale), buttonDelegate);
	}

    /// <summary>
    /// Uses the replay sprites and switches the label to the centred multi-line prefab after it is
    /// built, so long localized text can span lines.
    /// </summary>
    private GameObject CreateBigButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
	{
		GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
		Button button = buttonObject.GetComponent<Button>();
		
		Button.TextLabel textLabelForButton = CreateTextLabelForButton(locale);
		textLabelForButton.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
		
		button.Init("button_replay_normal",
		            "button_replay_down",
		            "button_replay_normal",
		            "button_replay_disable",
		            position,
		            string.Empty,
		            0,
		            true,
		            false,
		            false,
		            string.Empty,
		            string.Empty,
		            textLabelForButton);
		
		button.OnButtonClicked += OnButtonClick;
		button.OnButtonClicked += buttonDelegate;
		
		return buttonObject;
	}
	
    /// <summary>
    /// Buy-sprite button with a multi-line label, used for RATE_NOW on RateScreen and BUY on
    /// EpisodeDetail.
    /// </summary>
    private GameObject CreateBuyItNowButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        Button.TextLabel textLabelForButton = CreateTextLabelForButton(locale);
        textLabelForButton.textMeshPrefab ="Prefabs/MultiLineParagraphCenter";

        button.Init("button_buy_normal",
                    "button_buy_down",
                    "button_buy_normal",
                    "button_buy_disable",
                    position,
                    string.Empty,
                    0,
                    true,
                    false,
                    false,
                    string.Empty,
                    string.Empty,
                    textLabelForButton);

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    private GameObject CreateMediumButton(Vector2 position, string locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateMediumButton(position, LocalizationManager.GetLocalizedText(locale), buttonDelegate);
    }

    /// <summary>
    /// Medium main-menu sprites with all four states distinct; RateScreen uses it for its return
    /// button.
    /// </summary>
    private GameObject CreateMediumButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        button.Init("button_main_medium_normal",
            "button_main_medium_down",
            "button_main_medium_rollover",
            "button_main_medium_disable",
            position,
            string.Empty,
            0,
            true,
            false,
            false,
            string.Empty,
            string.Empty,
            CreateTextLabelForButton(locale));

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    /// <summary>
    /// Default large menu button used by most screens; the sprites cover normal, pressed, rollover
    /// and disabled.
    /// </summary>
    private GameObject CreateButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        button.Init("button_main_big_normal",
            "button_main_big_down",
            "button_main_big_rollover",
            "button_main_big_disable",
            position,
            string.Empty,
            0,
            true,
            false,
            false,
            string.Empty,
            string.Empty,
            CreateTextLabelForButton(locale));

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    /// <summary>
    /// Icon button with no text label. The sprite name itself is the normal state, and the same
    /// name with "_down" appended is the pressed state. Example: "facebook" and "facebook_down".
    /// Rollover and disabled are left empty.
    /// </summary>
    private GameObject CreateSocialButton(Vector2 position, string Name, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        button.Init(Name,
            Name + "_down",
        string.Empty,
        string.Empty,
            position,
            string.Empty,
            0,
            true,
            false,
            false,
            string.Empty,
            string.Empty);


        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    /// <summary>
    /// Label is shifted 32 units left of the button centre before Init.
    /// </summary>
    private GameObject CreateLORVOZAButton(Vector2 position, StringSizePair locale, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        Button.TextLabel textLabelForButton = CreateTextLabelForButton(locale);
        textLabelForButton.position.x += -32f;

        button.Init("button_more_games_normal",
            "button_more_games_down",
            "button_more_games_normal",
            "button_more_games_disable",
            position,
            string.Empty,
            0,
            true,
            false,
            false,
            string.Empty,
            string.Empty,
            textLabelForButton);

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    /// <summary>
    /// Most screens put their back button at the shared default position (788, 545).
    /// </summary>
    private GameObject CreateBackButton(Button.ButtonEmptyDelegate buttonDelegate)
    {
        return CreateBackButton(new Vector2(788, 545), buttonDelegate);
    }

    /// <summary>
    /// Medium-sized button whose text comes from the RETURN_TO_MENU key, whatever screen it returns
    /// to.
    /// </summary>
    private GameObject CreateBackButton(Vector2 position, Button.ButtonEmptyDelegate buttonDelegate)
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        Button button = buttonObject.GetComponent<Button>();

        button.Init("button_main_medium_normal",
        "button_main_medium_down",
        "button_main_medium_rollover",
        "button_main_medium_disable",
        position,
        string.Empty,
        0,
        true,
        false,
        false,
        string.Empty,
        string.Empty,
        CreateTextLabelForButton(LocalizationManager.GetLocalizedText("RETURN_TO_MENU")));

        button.OnButtonClicked += OnButtonClick;
        button.OnButtonClicked += buttonDelegate;

        return buttonObject;
    }

    /// <summary>
    /// Accepts null so LeaveState can release buttons that were only created sometimes, such as the
    /// language, already-purchased or delete buttons. Unity's null comparison also treats an
    /// already-destroyed object as null. FreeButton runs before Destroy so the button can release
    /// what it holds while it still exists.
    /// </summary>
    private void DestroyButton(GameObject buttonObject)
    {
        if (buttonObject == null)
        {
            return;
        }

        Button button = buttonObject.GetComponent<Button>();
        button.FreeButton();
        Destroy(buttonObject);
    }

    /// <summary>
    /// Shared label builder. Font size comes from the StringSizePair, so each localized string
    /// carries its own size, and the text is used as given, with localization lookup off.
    /// </summary>
    private static Button.TextLabel CreateTextLabelForButton(StringSizePair locale)
    {
        Button.TextLabel title = new Button.TextLabel();

        title.characterSize = locale.fontSize;
        title.text = locale.str;
        title.color = new Color(0.49019608f, 0.019607844f, 0f);
        title.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        title.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        title.position = new Vector2(0f, 0f);
        title.pressedPositionScale = 0.9f;
        title.pressedScale = 0.9f;
        title.textFromLocal = false;

        return title;
    }

    /// <summary>
    /// Same colour value as the literal colours on most labels here. It is shared by the title
    /// label and the name-entry text field style.
    /// </summary>
    private static readonly Color textColor = new Color(0.49019608f, 0.019607844f, 0f, 1f); 
    
    /// <summary>
    /// Builds the profile label from CURRENT_PROFILE_ON_WAX, formatted with {0} as the name and {1}
    /// as the rounded percentage.
    /// </summary>
    private void CreateProfileLabel()
    {
        StringSizePair profileText = LocalizationManager.GetLocalizedText("CURRENT_PROFILE_ON_WAX");
        float percent = ProgressManager.GetProfileProgressPercent(SaveGameGlobals.Instance.CurrentProfile);
        // Values strictly between 99 and 100 are capped at 99, so rounding cannot show 100 for an
        // unfinished profile. Example: 99.6 becomes 99 rather than rounding to 100; exactly 100 is
        // left alone.
        if(percent < 100f && percent > 99f)
        {
            percent = 99f;
        }
        string profileStr = string.Empty;
        // With no current profile the label text stays empty, but the GameObject is still created
        // so later lookups by name succeed.
        if( SaveGameGlobals.Instance.CurrentProfile != null )
        {
            profileStr = string.Format(profileText.str, SaveGameGlobals.Instance.CurrentProfile.ProfileName, (Mathf.Clamp(Mathf.RoundToInt(percent), 0, 100)));
        }
        
        mProfileDisplay = new GameObject("ProfileLabel");
        mProfileDisplay.transform.position = new Vector3(832f, -505f, -800f);
        TextLabel label = mProfileDisplay.AddComponent<TextLabel>() as TextLabel;
        label.text = profileStr;
        label.characterSize = profileText.fontSize;
        label.textFromLocal = false;
        label.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
        label.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        label.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        label.color = new Color(0.45882353f, 0f, 0f, 1f);
        label.WrapText = false;
        label.MaxWidth = 0f;
        label.Recreate();
    }

    /// <summary>
    /// Called after a profile is chosen or named. It dereferences CurrentProfile directly, so a
    /// current profile must exist. The value is only clamped to 0 to 100 after rounding; unlike
    /// CreateProfileLabel there is no 99 cap.
    /// </summary>
    private void UpdateProfileLabel()
    {
        StringSizePair profileText = LocalizationManager.GetLocalizedText("CURRENT_PROFILE_ON_WAX");

		string profileStr = string.Format(profileText.str, SaveGameGlobals.Instance.CurrentProfile.ProfileName, (Mathf.Clamp(Mathf.RoundToInt(ProgressManager.GetProfileProgressPercent(SaveGameGlobals.Instance.CurrentProfile)), 0, 100)));
        // Text is changed on the existing component and Recreate is called, so the label keeps its
        // position and style.
        mProfileDisplay.GetComponent<TextLabel>().text = profileStr;
        mProfileDisplay.GetComponent<TextLabel>().Recreate();
    }

    /// <summary>
    /// A non-empty argument is treated as a localization key; an empty one turns localization off
    /// so the title is simply blank.
    /// </summary>
    private void SetTitle(string locale)
    {
        title.textFromLocal = locale != string.Empty;
        title.Text = locale;
    }
	
    /// <summary>
    /// Static and attached by every factory here, so each factory button plays the click sound. The
    /// Settings volume buttons are built without it and play the sound in their own handlers.
    /// </summary>
    private static void OnButtonClick(Button button)
    {
        AudioManager.PlayOneShotSFX("001_menu_button_click");
    }
	
    private void OnGUI()
    {
        mCurrentState.OnGui(this);
    }

    /// <summary>
    /// Forwards to the current state the same way Update and OnGUI do.
    /// </summary>
    private void OnHitByRayCast()
    {
        mCurrentState.OnHitByRayCast(this);
    }
	
    /// <summary>
    /// Looks up 3DObjectContainer each time and adds its current renderers to the set. It then
    /// switches every renderer in the set. Entries destroyed since an earlier call compare equal to
    /// null and are skipped rather than touched.
    /// </summary>
    private void ToggleMenuAssets(bool visible)
    {
        Renderer[] menurenderers = GameObject.Find("3DObjectContainer").GetComponentsInChildren<Renderer>();

        foreach (Renderer r in menurenderers)
        {
            rend.Add(r);
        }

        foreach (Renderer mr in rend)
        {
            if (mr == null)
                continue;
            mr.enabled = visible;
        }
    }
    public void SetLORVOZAButtonsVisible(bool visible)
    {
    }
	
    public void StartAdIfRequired()
    {
    }
	
    /// <summary>
    /// Applies purchases the store has saved. For each saved transaction it marks every content
    /// entry with a matching product identifier whose flag is still 0, and it saves once at the end
    /// only if something changed. EpisodeDetail.LeaveState calls it again.
    /// </summary>
    private static void RestorePurchases()
    {
        List<StoreKitTransaction> list = StoreKitBinding.getAllSavedTransactions();
        bool hasChanged = false;
        foreach (StoreKitTransaction transaction in list)
        {
            foreach (EpisodesManager.GameContent content in EpisodesManager.Instance.ContentList)
            {
                // The flag test comes first, so an already-owned entry is skipped and does not
                // count as a change.
                if (SaveGameGlobals.Instance.DLCPurchased[content.SaveGameIndex] == 0 &&
                    content.ProductIdentifier == transaction.productIdentifier)
                {
                    hasChanged = true;
                    SaveGameGlobals.Instance.DLCPurchased[content.SaveGameIndex] = 1;
                }
            }
		}
        if (hasChanged)
        {
            SaveGameGlobals.Instance.Save();
        }
	}

    /// <summary>
    /// Rate prompt overlay. It hides the 3D menu assets and the shared title and places a
    /// background prefab, text and two buttons at their own depths. Both buttons lead back to the
    /// screen given to the constructor.
    /// </summary>
    public class RateScreen : State
    {
        private MenuManager mm;

        private GameObject ratebutton;
        private GameObject backbutton;
        private GameObject bg;

        /// <summary>
        /// Screen entered after either button; the caller passes a new MainMenu.
        /// </summary>
        private State backstate;

        private TextLabel text;
        /// <summary>
        /// Set after the first Update, so the visibility call there runs once per instance.
        /// </summary>
        private bool setbuttonvisiblefalse;
        public RateScreen(State back)
        {
            backstate = back;
        }
		
        /// <summary>
        /// Records the rating and saves before leaving, so the choice persists even if the rating
        /// call switches away from the app. The rating call comes after ChangeState, when this
        /// screen's objects are already destroyed.
        /// </summary>
        private void OnRateClicked(Button button)
        {
            FlurryLibBinding.LogEvent("RatePrompt_Shown");
            SaveGameGlobals.Instance.HasRatedGame = 1;
            SaveGameGlobals.Instance.Save();
            mm.ChangeState(backstate);
			
            LORVOZARatingBinding.RateNowButton();
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(backstate);
        }
		
        /// <summary>
        /// The background is at z -850 and the text and both buttons at z -870, with SetZ
        /// overriding the depth the button factories assigned.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle(string.Empty);

            bg = Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Rating")) as GameObject;
            bg.transform.position = new Vector3(512f, -512f, -850f);
            mm.ToggleMenuAssets(false);
            CreateText();

            ratebutton = mm.CreateBuyItNowButton(new Vector2(610,500), "RATE_NOW", OnRateClicked);
            ratebutton.GetComponent<Button>().SetZ(-870f);

            backbutton = mm.CreateMediumButton(new Vector2(646,608), "RETURN_TO_MENU", OnBackClicked);
            backbutton.GetComponent<Button>().SetZ(-870f);
        }

        /// <summary>
        /// Hides the LORVOZA buttons on the first frame this screen is current; the flag keeps this
        /// to a single call per instance.
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (!setbuttonvisiblefalse)
            {
                mm.SetLORVOZAButtonsVisible(false);
                setbuttonvisiblefalse = true;
            }
        }

        public void OnGui(MenuManager mm)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        /// <summary>
        /// Undoes EnterState: it destroys the buttons, text and background, restores the 3D assets
        /// and the button visibility, and queues the deferred visibility refresh.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(ratebutton);
            ratebutton = null;
            mm.DestroyButton(backbutton);
            backbutton = null;
            RemoveText();
            
            Destroy(bg);
            
            mm.SetLORVOZAButtonsVisible(true);
            
            mm.ToggleMenuAssets(true);
            mm.StartCoroutine(mm.invalidateLORVOZAButtons());
        }
        
        /// <summary>
        /// The text and its size come from two separate lookups of the same key. It is drawn
        /// top-left aligned and wrapped at a width of 240.
        /// </summary>
        private void CreateText()
        {
            var textGO = new GameObject("Text");
            textGO.transform.position = new Vector3(638f, -350f, -870f);
            text = textGO.AddComponent<TextLabel>() as TextLabel;
			
            text.text = LocalizationManager.GetLocalizedText("RATE_SCREEN_TEXT").str;
            text.characterSize = LocalizationManager.GetLocalizedText("RATE_SCREEN_TEXT").fontSize;
			
            text.textFromLocal = false;
            text.textMeshPrefab = "Prefabs/MultiLineParagraphTopLeft";
            text.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            text.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            text.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            text.WrapText = true;
            text.MaxWidth = 240f;
            text.Recreate();
        }

        private void RemoveText()
        {
            Destroy(text.gameObject);
        }
    }

    /// <summary>
    /// Purchase confirmation overlay with its own title, text and one continue button. The
    /// constructor arguments choose whether continuing returns to the main menu or opens the world
    /// map for the purchased content.
    /// </summary>
    public class ThanksForPurchasing : State
    {
        private const float lateralOffset = 20f;
        private const float verticalOffset = 20f;

		private GameObject titleObj;
        private MenuManager mm;

        private GameObject backbutton;
        private GameObject bg;

        private TextLabel text;
        private bool setbuttonvisiblefalse;


        /// <summary>
        /// True returns to MainMenu; false selects gameContent and loads the world map.
        /// </summary>
        private bool fromMainMenu;

		private EpisodesManager.GameContent gameContent;

        public ThanksForPurchasing(bool fromMainMenu, EpisodesManager.GameContent gameContent)
        {
            this.fromMainMenu = fromMainMenu;
	   		this.gameContent = gameContent;
        }

        /// <summary>
        /// The non-menu path selects the content, makes its product the current episode and loads
        /// the world-map scene, so no further menu state is entered.
        /// </summary>
        private void OnBackClicked(Button button)
        {
            if (fromMainMenu)
            {
                mm.ChangeState(new MainMenu());
            }
            else
            {
				EpisodesManager.Instance.SelectContent(gameContent);
				ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
				LoadLevelHelper.LoadWorldMap();
            }
        }

        /// <summary>
        /// Its own title label is created and the shared one is blanked. The background is always
        /// Background_Purchase_0, whatever gameContent is.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;

			CreateTitle();
            mm.SetTitle(string.Empty);
			
            bg = Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Purchase_0")) as GameObject;
            bg.transform.position = new Vector3(512f, -512f, -850f);
            mm.ToggleMenuAssets(false);
            CreateText();


            backbutton = mm.CreateButton(new Vector2(170, 560), "TITLE_MENU_CONTINUE", OnBackClicked);
			backbutton.GetComponent<Button>().SetZ(-870f);
        }
		

		/// <summary>
		/// Separate GameObject named "TitleRating" at z -870, destroyed in LeaveState; text and
		/// size come from PURCHASE_TITLE.
		/// </summary>
		private void CreateTitle()
		{
			titleObj = new GameObject("TitleRating");
			titleObj.transform.position = new Vector3(291f, -181f, -870f);
			TextLabel tl = titleObj.AddComponent<TextLabel>() as TextLabel;
			
			StringSizePair checkboxtext = LocalizationManager.GetLocalizedText("PURCHASE_TITLE");
			tl.text = checkboxtext.str;
			tl.characterSize = checkboxtext.fontSize;

			tl.textFromLocal = false;
			tl.textMeshPrefab = "Prefabs/ButtonText";
			tl.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			tl.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
			tl.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			tl.WrapText = false;
			tl.MaxWidth = 0;
			tl.Recreate();
		}

        /// <summary>
        /// Same one-shot hide as RateScreen.
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (!setbuttonvisiblefalse)
            {
                mm.SetLORVOZAButtonsVisible(false);
                setbuttonvisiblefalse = true;
            }
        }

        public void OnGui(MenuManager mm)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        /// <summary>
        /// Undoes EnterState, including the extra title object that RateScreen does not have.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
			mm.DestroyButton(backbutton);
            backbutton = null;
            RemoveText();
            
            Destroy(bg);
            
            mm.SetLORVOZAButtonsVisible(true);
            
            mm.ToggleMenuAssets(true);
            mm.StartCoroutine(mm.invalidateLORVOZAButtons());
			
			Destroy (titleObj);
        }

        /// <summary>
        /// Thank-you text at (192, -214), top-left aligned and wrapped at 250.
        /// </summary>
        private void CreateText()
        {
            var textGO = new GameObject("Text");
            textGO.transform.position = new Vector3(192f, -214f, -870f);
            text = textGO.AddComponent<TextLabel>() as TextLabel;
            text.text = LocalizationManager.GetLocalizedText("PURCHASE_THANKS").str;
            text.characterSize = LocalizationManager.GetLocalizedText("PURCHASE_THANKS").fontSize;
            text.textFromLocal = false;
            text.textMeshPrefab = "Prefabs/MultiLineParagraphTopLeft";
            text.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            text.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            text.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            text.WrapText = true;
            text.MaxWidth = 250f;
            text.Recreate();
        }

        private void RemoveText()
        {
            Destroy(text.gameObject);
        }
    }
    
    /// <summary>
    /// Asks whether to resume the saved game. Yes loads the saved level, No starts the episode
    /// flow, and the extra back button or Escape returns to the main menu.
    /// </summary>
    private class ContinueConfirm : Question
    {
		private GameObject backButton;
        
        /// <summary>
        /// Replaces whatever position the base class passes to CreateQuestion.
        /// </summary>
        protected Vector3 positionofquestion = new Vector3(825f, -210f, -800f);
        
        /// <summary>
        /// The click handler only starts a coroutine, so the level load runs 0.05 s after the click
        /// instead of inside the button callback.
        /// </summary>
        protected override void OnYesClicked(Button button)
        {
            mm.StartCoroutine(WaitForSoundToPlayYES());
        }
 					
		/// <summary>
		/// Writes the level and the continue flag into the shared ParamObject before LoadLevel,
		/// since the level loader scene reads them from there. The cinematic unlock value is
		/// updated after the load request.
		/// </summary>
		private IEnumerator WaitForSoundToPlayYES()
		{			
			yield return new WaitForSeconds(0.05f);
            var obj = LoadLevelHelper.ParamObject;
            int Level = SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad;
            obj.mLevelToLoad = Level;
            obj.mContinueGame = true;

            LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
            WorldMapPageHandler.Instance().UpdateCinematicUnlockValue();
		}
        
        /// <summary>
        /// Like Yes, this only starts a coroutine that acts 0.05 s later.
        /// </summary>
        protected override void OnNoClicked(Button button)
        {
            mm.StartCoroutine(WaitForSoundToPlayNO());
        }
        
        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }
		
		/// <summary>
		/// Goes straight to the first episode's world map when the new workflow is off, the game is
		/// freemium, or only one content entry exists; otherwise it shows the episode list.
		/// </summary>
		private IEnumerator WaitForSoundToPlayNO()
		{			
			yield return new WaitForSeconds(0.05f);
            if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled || SaveGameGlobals.Instance.isFreemium == 1 || EpisodesManager.Instance.ContentList.Count == 1)
            {
				EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
				ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
				LoadLevelHelper.LoadWorldMap();				
            }
            else
            {
                mm.ChangeState(new Episodes());
            }
		}
        
        /// <summary>
        /// Ignores the pos argument and uses positionofquestion. The question text is a
        /// localization key (localization on), drawn at size 28 and wrapped at 270.
        /// </summary>
        public override GameObject CreateQuestion(Vector3 pos, string locale)
        {
            pos = positionofquestion;
            GameObject questionObject = new GameObject(locale);
            questionObject.transform.position = pos;
            TextLabel text = questionObject.AddComponent<TextLabel>() as TextLabel;
            text.text = locale;
            text.characterSize = 28;
            text.textFromLocal = true;
            text.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
            text.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            text.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            text.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            text.WrapText = true;
            text.MaxWidth = 270f;
            text.Recreate();
            return questionObject;
        }

        /// <summary>
        /// The title and question keys must be set before base.EnterState, which reads them to
        /// build the title and the question label. The episode to resume is then chosen by the
        /// profile's saved episode index.
        /// </summary>
        public override void EnterState(MenuManager mm)
        {
            title = "TITLE_MENU_CONTINUE";
            question = "CONTINUE_QUESTION";
            base.EnterState(mm);
            
			EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[SaveGameGlobals.Instance.CurrentProfile.GameStateEpisodeToLoad]);
			ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
			
            backButton = mm.CreateBackButton(OnBackClicked);
			
			// The question text holds placeholders: "%%" for the level and "@@" for a line break.
			// Localization is switched off while the placeholders are replaced and switched back
			// on after.
			TextLabel text = questionObject.GetComponent<TextLabel>();
            text.TextFromLocal = false;
			// A bonus level is shown as the BONUS_LEVEL_ID text plus its offset past the episode's
			// last level. Example: saved level 23 with MaxLevel 20 gives that text followed by "
			// 3". Other levels use the number from AdjustLevelWithEpisodes.
			bool isBonus = ProgressManager.IsBonusLevel(SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad);
			if(isBonus) {
				text.Text = text.Text.Replace("%%", LocalizationManager.GetLocalizedText("BONUS_LEVEL_ID").str + " " + (SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad - ProgressManager.CurrentProgress.episode.MaxLevel));
			}
			else
			{
				text.Text = text.Text.Replace("%%", EpisodesManager.AdjustLevelWithEpisodes(SaveGameGlobals.Instance.CurrentProfile.GameStateLevelToLoad).ToString());
			}
            text.Text = text.Text.Replace("@@", "\n");
            text.TextFromLocal = true;
        }

        /// <summary>
        /// The base removes the yes/no buttons and the question; the back button added in
        /// EnterState is removed here.
        /// </summary>
        public override void LeaveState(MenuManager mm)
        {
            base.LeaveState(mm);
            mm.DestroyButton(backButton);
            backButton = null;
        }

        /// <summary>
        /// Replaces the base's empty Update so Escape returns to the main menu.
        /// </summary>
        public override void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                mm.ChangeState(new MainMenu());
            }
        }
    }

    /// <summary>
    /// Confirms deleting a profile slot; yes, no and Escape all return to a screen chosen from the
    /// Profile flow.
    /// </summary>
    private class DeleteProfileConfirm : Question
    {
        private int profileToDelete;

        public DeleteProfileConfirm(int profile)
        {
            profileToDelete = profile;
        }

        /// <summary>
        /// After the delete, if the removed slot was the current one, a new unnamed profile is
        /// created in that slot through EnterName; otherwise the profile list is rebuilt.
        /// </summary>
        protected override void OnYesClicked(Button button)
        {
            SaveGames.DeleteProfile(profileToDelete);
            if (profileToDelete == SaveGameGlobals.Instance.CurrentProfileIndex)
            {
                mm.ChangeState(new EnterName(SaveGameGlobals.Instance.CurrentProfileIndex));
            }
            else
            {
                mm.ChangeState(new Profile());
            }
        }

        protected override void OnNoClicked(Button button)
        {
            mm.ChangeState(new Profile());
        }

        public override void EnterState(MenuManager mm)
        {
            title = "TITLE_MENU_DELETE_PROFILE";
            question = "DELETE_QUESTION";
            base.EnterState(mm);

            // "@@" becomes a line break first, then {0} is filled with the name of the profile
            // being deleted. The profile is looked up by slot, so it must still exist when this
            // screen is entered.
            TextLabel text = questionObject.GetComponent<TextLabel>();
            text.TextFromLocal = false;
            text.Text = text.Text.Replace("@@", "\n");
            text.Text = string.Format(text.Text, SaveGameGlobals.Instance.Profiles[profileToDelete].ProfileName);
            text.TextFromLocal = true;
        }

        public override void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                mm.ChangeState(new Profile());
            }
        }
    }

    /// <summary>
    /// Shown at start-up when any part of the save data is flagged corrupted. It re-saves each
    /// corrupted part, lists the affected profile names and offers one OK button.
    /// </summary>
    private class CorruptedWarning : State
    {
        protected GameObject messageObject;
        private GameObject yesButton;
        protected MenuManager mm;
        protected readonly Vector3 messagePosition = new Vector3(830, -284, -800f);


        /// <summary>
        /// Without a usable current profile the player goes to name entry for the current slot;
        /// otherwise to the main menu.
        /// </summary>
        private void OnYesClicked(Button button)
        {
            if (SaveGameGlobals.Instance.CurrentProfile == null)
            {
                mm.ChangeState(new EnterName(SaveGameGlobals.Instance.CurrentProfileIndex));
            }
            else
            {
                mm.ChangeState(new MainMenu());
            }
        }

        /// <summary>
        /// The message is the localized header, a blank line, then each corrupted profile name in
        /// quotes on its own line. Example: profiles A and B give header, "\n", "\n\"A\"",
        /// "\n\"B\"". The font size comes from the header entry.
        /// </summary>
        private GameObject CreateMessage(Vector3 pos, string locale, IList<string> corruptProfiles)
        {
			var messageObject = new GameObject(locale);
            messageObject.transform.position = pos;
            var t = messageObject.AddComponent<TextLabel>() as TextLabel;
            StringSizePair objective = LocalizationManager.GetLocalizedText(locale);
            t.text = objective.str + "\n";

            foreach (string profile in corruptProfiles)
            {
                t.text += "\n\"" + profile + "\"";
            }

            t.characterSize = objective.fontSize;
            t.textFromLocal = false;
			t.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
			t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            t.WrapText = true;
            t.MaxWidth = 270f;
            t.Recreate();
            return messageObject;
        }

        /// <summary>
        /// Saves each corrupted part as it is found and collects the profile names. A profile is
        /// listed once even if several of its episodes are corrupted.
        /// </summary>
        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_CORRUPT");

            bool globalCorrupt = false;
            List<string> corruptProfiles = new List<string>();

            if (SaveGameGlobals.Instance.IsCorrupted)
            {
                globalCorrupt = true;
                SaveGameGlobals.Instance.Save();
            }
            foreach (SaveGameProfile profile in SaveGameGlobals.Instance.Profiles.Values)
            {
                bool profileCorrupt = false;
                if (profile.IsCorrupted)
                {
                    profileCorrupt = true;
                    profile.Save();
                }
                foreach (SaveGameProfileEpisode episode in profile.Episodes.Values)
                {
                    if (episode.IsCorrupted)
                    {
                        profileCorrupt = true;
                        episode.Save();
                    }
                }
                if (profileCorrupt)
                {
                    corruptProfiles.Add(profile.ProfileName);
                }
            }

            // The message key is built from the flags: SAVE_ERROR, then _GLOBAL if the globals
            // were corrupted, then _PROFILE if any profile was. This gives one of four keys, for
            // example SAVE_ERROR_GLOBAL_PROFILE when both apply.
            string locale = "SAVE_ERROR";

            if (globalCorrupt)
            {
                locale += "_GLOBAL";
            }

            if (corruptProfiles.Count > 0)
            {
                locale += "_PROFILE";
            }

            messageObject = CreateMessage(messagePosition, locale, corruptProfiles);
			// The OK button goes in the fifth slot, below the message.
			yesButton = mm.CreateButton(mm.ButtonPositions[4], "OK", OnYesClicked);
        }

        /// <summary>
        /// Return or keypad Enter works like pressing OK.
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                OnYesClicked(yesButton.GetComponent<Button>());
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        /// <summary>
        /// Removes the OK button and the message object.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(yesButton);
            yesButton = null;
            Destroy(messageObject);
        }
    }

    /// <summary>
    /// Explains that the current profile cannot be deleted. OK and Escape both rebuild the profile
    /// list.
    /// </summary>
    private class CannotDeleteProfile : State
    {
        protected GameObject messageObject;
        private GameObject okButton;
        protected MenuManager mm;
        protected string title = string.Empty;
        protected string message = string.Empty;
        protected string param = string.Empty;
        protected Vector3 messagePosition = new Vector3(824, -222, -800f);

        protected void OnOkClicked(Button button)
        {
            mm.ChangeState(new Profile());
        }

        /// <summary>
        /// The message is a localization key (localization on) at size 28, wrapped at 270.
        /// </summary>
        private GameObject CreateMessage(Vector3 pos, string locale)
        {
			var messageObject = new GameObject(locale);
            messageObject.transform.position = pos;
            var t = messageObject.AddComponent<TextLabel>() as TextLabel;
			t.text = locale;
            t.characterSize = 28;
            t.textFromLocal = true;
			t.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
			t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			t.WrapText = true;
			t.MaxWidth = 270f;
            t.Recreate();
            return messageObject;
        }

        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_PROFILES");
            messageObject = CreateMessage(messagePosition, "CANNOT_DELETE_PROFILE");
            // The Vector3 is converted to the Vector2 parameter, dropping z; (700, 348) is the
            // same spot as ButtonPositions[3].
            okButton = mm.CreateButton(new Vector3(700f, 348f, 0f), "OK", OnOkClicked);
        }

        public void Update(MenuManager mm)
        {
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				mm.ChangeState(new Profile());
			}
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(okButton);
            okButton = null;
            Destroy(messageObject);
        }
    }

    /// <summary>
    /// Quit confirmation: Yes calls Application.Quit, No returns to the main menu; it uses the base
    /// layout.
    /// </summary>
    private class QuitConfirm : Question
    {
        protected override void OnYesClicked(Button button)
        {
            Application.Quit();
        }

        protected override void OnNoClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        /// <summary>
        /// Sets the keys that base.EnterState reads for the title and question.
        /// </summary>
        public override void EnterState(MenuManager mm)
        {
            title = "QUIT";
            question = "CONFIRM_QUIT";
            base.EnterState(mm);
        }
    }

   
	
    /// <summary>
    /// Name entry for a profile slot. Each constructor at once stores a placeholder profile named
    /// "_" in the slot and makes it current, so the slot is taken before any name is typed. The
    /// name itself is typed into an IMGUI text field provided by a PlatformImplementation.
    /// </summary>
    private class EnterName : State
    {
        /// <summary>
        /// The length limit is applied with the literal 8 in EnterState and Validate.
        /// </summary>
        private const int maxLength = 8;

        protected GameObject questionObject;
        private GameObject errorObject;
        private GameObject yesButton;
        private GameObject backButton;
        private SaveGameProfile newProfile;
        protected MenuManager mm;
        /// <summary>
        /// Set by the two-argument bool constructor; after OK it continues into the play flow
        /// instead of stopping at the main menu.
        /// </summary>
        private bool ReturnToWorlmap;

        protected readonly Vector3 questionPosition = new Vector3(825, -200f, -820f);
        private readonly Vector3 errorPosition = new Vector3(825, -300, -800f);

        /// <summary>
        /// -1 means there is no previous profile to go back to. Only the (index, lastIndex)
        /// constructor sets it, and only then is a back button shown.
        /// </summary>
        private int mLastIndex = -1;
		private Sprite mProfileLabelBackground;  

        /// <summary>
        /// Last accepted name; Validate falls back to it when input grows past 8 characters.
        /// </summary>
        string lastName = string.Empty;

        public EnterName(int index)
        {
            newProfile = new SaveGameProfile("_");
            newProfile.Index = index;
            SaveGameGlobals.Instance.Profiles[index] = newProfile;
            SaveGameGlobals.Instance.CurrentProfile = newProfile;
        }
        
        public EnterName(int index, bool goToWorldmap)
        {
            ReturnToWorlmap = goToWorldmap;
            newProfile = new SaveGameProfile("_");
            newProfile.Index = index;
            SaveGameGlobals.Instance.Profiles[index] = newProfile;
            SaveGameGlobals.Instance.CurrentProfile = newProfile;
        }



        public EnterName(int index, int lastIndex)
        {
            mLastIndex = lastIndex;
            newProfile = new SaveGameProfile("_");
            newProfile.Index = index;
            SaveGameGlobals.Instance.Profiles[index] = newProfile;
            SaveGameGlobals.Instance.CurrentProfile = newProfile;
        }
		

        /// <summary>
        /// Default name for a slot, with the slot number counted from 1: slot 0 formats
        /// DEFAULT_PROFILE_NAME with 1.
        /// </summary>
        private static StringSizePair GetProfileLocale(int profile)
        {
            StringSizePair baseLocale = LocalizationManager.GetLocalizedText("DEFAULT_PROFILE_NAME");
            string locale = string.Format(baseLocale.str, profile + 1);

            return new StringSizePair(locale, baseLocale.fontSize);
        }

        /// <summary>
        /// Commits the typed name and seeds the profile's in-game money with TotalSoftCashBought
        /// before saving. It then records the slot as current and refreshes the profile label.
        /// </summary>
        private void OnYesClicked(Button button)
        {
            SaveGameGlobals.Instance.CurrentProfile.ProfileName = impl.Name;
            SaveGameGlobals.Instance.CurrentProfile.InGameMoney = SaveGameGlobals.Instance.TotalSoftCashBought;
            SaveGameGlobals.Instance.CurrentProfile.Save();
            SaveGames.SetCurrentProfile(SaveGameGlobals.Instance.CurrentProfile.Index);
            mm.UpdateProfileLabel();
            // Both paths enter MainMenu. When the flag is set, the play decision is then started
            // as a coroutine on the manager, so it runs 0.05 s later from the main menu.
            if (ReturnToWorlmap)
            {

                mm.ChangeState(new MainMenu());
                mm.StartCoroutine(startPlay());
            }
            else
            {
                mm.ChangeState(new MainMenu());
            }
        }

        private void OnBackClicked(Button button)
        {
            // return to the selected profile
            SaveGames.SetCurrentProfile(mLastIndex);
            // remove the new profil we just created
            SaveGames.DeleteProfile(newProfile.Index);
            mm.ChangeState(new Profile());
        }

        /// <summary>
        /// The question text is resolved here (localization off), drawn with the entry's own size
        /// and wrapped at 378.
        /// </summary>
        private GameObject CreateQuestion(Vector3 pos, string locale)
        {
            var questionObject = new GameObject(locale);
            questionObject.transform.position = pos;
            var t = questionObject.AddComponent<TextLabel>() as TextLabel;
            StringSizePair objective = LocalizationManager.GetLocalizedText(locale);
            t.text = objective.str;
            t.characterSize = objective.fontSize;
            t.textFromLocal = false;
			t.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
			t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			t.WrapText = true;
			t.MaxWidth = 378f;
            t.Recreate();
            return questionObject;
        }

        /// <summary>
        /// Error label with no text yet; SetError fills and redraws it.
        /// </summary>
        private GameObject CreateError(Vector3 pos)
        {
            var errorObject = new GameObject("Error");
            errorObject.transform.position = pos;
			var t = errorObject.AddComponent<TextLabel>() as TextLabel;
			t.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
			t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			t.WrapText = true;
			t.MaxWidth = 378f;
			t.textFromLocal = false;
			return errorObject;
        }

		private void CreateProfileLabelBackground()
		{
		}
		
        
        /// <summary>
        /// Builds the question, the error line, the OK button (moved to z -850) and the optional
        /// back button, then seeds the text field with a default name.
        /// </summary>
        public virtual void EnterState(MenuManager mm)
        {
            this.mm = mm;
			mm.SetLORVOZAButtonsVisible(false);
            mm.SetTitle("TITLE_MENU_PROFILES");
            questionObject = CreateQuestion(questionPosition, "ENTER_NAME_QUESTION");
            errorObject = CreateError(errorPosition);
            SetError("ERROR_NO_ERROR");
			
			CreateProfileLabelBackground();
			
			yesButton = mm.CreateButton(mm.ButtonPositions[3], "OK", OnYesClicked);
			yesButton.GetComponent<Button>().SetZ(-850f);
			
            if (mLastIndex != -1)
            {
                backButton = mm.CreateBackButton(OnBackClicked);
            }

            // The default name is the first 8 characters of the localized DEFAULT_PROFILE_NAME,
            // which must be at least 8 characters long or Substring throws.
            impl.Name = GetProfileLocale(SaveGameGlobals.Instance.CurrentProfile.Index).str.Substring(0,8);
            lastName = impl.Name.Substring(0, Mathf.Min(8, impl.Name.Length));

            impl.EnterState(this);
        }

		bool mIsValide = true;

        /// <summary>
        /// Runs every frame. It reads what the text field produced, cleans it with Validate and
        /// writes it back, so invalid characters vanish as they are typed, then enables OK by
        /// IsValid. Enter from the text field is recorded in OnGui and only acted on here, and the
        /// flag is cleared every frame.
        /// </summary>
        public void Update(MenuManager mm)
        {
            impl.Update(this);
            string name = impl.Name;
            Validate(ref name);
            lastName = name;
            impl.Name = name;
            yesButton.GetComponent<Button>().SetEnabled(IsValid(name));

            if (IsValid(name))
            {
                if (Input.GetKeyDown(KeyCode.KeypadEnter) || impl.EnterPressed)
                {
					OnYesClicked(yesButton.GetComponent<Button>());
                }
            }
            impl.EnterPressed = false;
        }

        /// <summary>
        /// Keeps only ASCII letters and digits. If the cleaned name is longer than 8, the previous
        /// accepted name is restored. Example: "Bob!" becomes "Bob", and typing a ninth character
        /// into "ABCDEFGH" keeps "ABCDEFGH".
        /// </summary>
        private void Validate(ref string name)
        {
            // Replace all characters that aren't A-Z or 0-9, with an empty sting
            name = Regex.Replace(name, @"[^a-zA-Z0-9]", string.Empty);

            if (name.Length > 8)
            {
                name = lastName;
            }
        }

        /// <summary>
        /// An empty name is rejected first. Then the name is compared, ignoring case, with every
        /// stored profile name, including the placeholder for this slot. Since cleaned names
        /// contain only letters and digits, they never equal the placeholder "_". Example: "bob" is
        /// a duplicate when a profile "Bob" exists.
        /// </summary>
        private bool IsValid(string name)
        {
			mIsValide = false;
            if (name.Length == 0)
            {
                SetError("ERROR_EMPTY_NAME");
                return false;
            }

            foreach (SaveGameProfile profile in SaveGameGlobals.Instance.Profiles.Values)
            {
                if (name.ToLower() == profile.ProfileName.ToLower())
                {
                    SetError("ERROR_DUPLICATE_NAME");
                    return false;
                }
            }
			mIsValide = true;
            SetError("ERROR_NO_ERROR");
            return true;
        }

        /// <summary>
        /// Redraws the error label with the message's own font size; Update calls this on every
        /// frame through IsValid.
        /// </summary>
        private void SetError(string message)
        {
            StringSizePair objective = LocalizationManager.GetLocalizedText(message);
            TextLabel t = errorObject.GetComponent<TextLabel>();
            t.text = objective.str;
            t.characterSize = objective.fontSize;
            t.WrapText = true;
            t.MaxWidth = 270f;
            t.Recreate();
        }

        public void OnGui(MenuManager eh)
        {
            impl.OnGui(this);
        }

        public void OnHitByRayCast(MenuManager eh)
        {
            impl.OnHitByRayCast(this);
        }

        /// <summary>
        /// Removes the OK and back buttons, the question and the error objects; DestroyButton
        /// tolerates a back button that was never created.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
			mm.SetLORVOZAButtonsVisible(true);
            if (mProfileLabelBackground != null)
			{
				mProfileLabelBackground.FreeSprite();
            }
            impl.LeaveState(this);
            mm.DestroyButton(yesButton);
            yesButton = null;
            mm.DestroyButton(backButton);
            backButton = null;
            Destroy(questionObject);
            Destroy(errorObject);
        }

        /// <summary>
        /// Decides where Play goes, the same way as MainMenu.startPlay. With no usable save: a
        /// freemium player past the free levels sees the purchase screen, a freemium player below
        /// the limit goes to the world map, one episode or the old workflow goes to the first
        /// episode's world map, and otherwise the episode list opens. With a usable save, a
        /// freemium player past the limit sees the purchase screen; anyone else is asked to
        /// continue. Example: HighestLevelCompleted 10 with LastFreemiumLevel 10 counts as past the
        /// limit.
        /// </summary>
        private IEnumerator startPlay()
        {
            yield return new WaitForSeconds(0.05f);
            if (SaveGameGlobals.Instance.CurrentProfile.GameSaved == "None" || !SaveGameGlobals.Instance.CurrentProfile.IsValidResume)
            {
                if (SaveGameGlobals.Instance.isFreemium == 1)
                {
                    EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
                    ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
                    if (ProgressManager.HighestLevelCompleted >= ConfigSwitcher.WIP.LastFreemiumLevel)
                    {
                        mm.ChangeState(new EpisodeDetail(EpisodesManager.Instance.SelectedContent, new MainMenu(), false));
                    }
                    else
                    {
                        LoadLevelHelper.LoadWorldMap();
                    }
                }
                else if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled || EpisodesManager.Instance.ContentList.Count == 1)
                {
                    EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
                    ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
                    LoadLevelHelper.LoadWorldMap();
                }
                else
                {
                    mm.ChangeState(new Episodes());
                }
            }
            else if (SaveGameGlobals.Instance.isFreemium == 1 && ProgressManager.HighestLevelCompleted >= ConfigSwitcher.WIP.LastFreemiumLevel)
            {
                EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
                ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
                mm.ChangeState(new EpisodeDetail(EpisodesManager.Instance.SelectedContent, new MainMenu(), false));
            }
            else
            {
                mm.ChangeState(new ContinueConfirm());
            }
        }

        /// <summary>
        /// Separates how the name is typed from the EnterName screen logic; the screen reads and
        /// writes Name and consumes EnterPressed.
        /// </summary>
        private interface PlatformImplementation
        {
            string Name { get; set; }

            void EnterState(EnterName en);

            void Update(EnterName en);

            void LeaveState(EnterName en);

            void OnGui(EnterName en);

            void OnHitByRayCast(EnterName en);

            bool EnterPressed { get; set; }
        }

        /// <summary>
        /// The PC text-field version is the one in use.
        /// </summary>
        private PlatformImplementation impl = new PC();

        /// <summary>
        /// Keyboard entry through an IMGUI text field drawn in OnGui.
        /// </summary>
        private class PC : PlatformImplementation
        {
            private string name = string.Empty;
            private GUIStyle style;
            private bool firstFrame = true;
			
            public string Name
            {
                get
                {
                    return name;
                }
                set
                {
                    name = value;
                }
            }

            public bool EnterPressed { get; set; }

            /// <summary>
            /// The style is built once on entering, using the shared text colour for every
            /// interaction state.
            /// </summary>
            public void EnterState(EnterName en)
            {
                style = new GUIStyle();
                style.font = AssetLoader.Load<Font>("GUI/LithosPro-BlackGUI");
                style.fontSize = FontSize;
                style.name = "CustomField";
                style.normal.textColor = MenuManager.textColor;
                style.hover.textColor = MenuManager.textColor;
                style.active.textColor = MenuManager.textColor;
                style.focused.textColor = MenuManager.textColor;
				style.alignment = TextAnchor.UpperCenter;
            }

            public void Update(EnterName en)
            {
                style.fontSize = FontSize;
            }

            public void LeaveState(EnterName en)
            {
            }

            private int FontSize
            {
                get
                {
                    return 28;
                }
            }

            /// <summary>
            /// Applies the selection and cursor colours and the full-screen GUI matrix before
            /// drawing. An Enter or Return key event is checked before the text field is drawn and
            /// sets EnterPressed. Focus is forced onto the named field on the first call only. An
            /// ArgumentOutOfRangeException raised while drawing is caught and ignored.
            /// </summary>
            public void OnGui(EnterName en)
            {
                GUI.skin.settings.selectionColor = new Color(0.2901961f, 0.14509805f, 0.047058824f, 0.69803923f);
                GUI.skin.settings.cursorFlashSpeed = 1f;
                GUI.skin.settings.cursorColor = textColor;

                GUI.matrix = FullScreenHandler.GuiMatrix;
                try 
                {
                    var text = name;
                    Vector2 vector2 = new Vector2(0f, 1f).Offset3_2(new Vector2(0f ,-35f));
                    GUI.SetNextControlName("MyTextField");
                    if (Event.current.Equals(Event.KeyboardEvent("[enter]")) ||
                        Event.current.Equals(Event.KeyboardEvent("return")))
                    {
                        EnterPressed = true;
                    }
                    // The rect's x and y come from the offset vector: x is 640 minus twice its y,
                    // and y is 230 plus its y. The field is 342 wide and as tall as the font size.
                    name = GUI.TextField(
						new Rect(640 - vector2.y*2f, 230 + vector2.y, 342.0f, FontSize),
                        text,
                        style);
                    if (firstFrame)
                    {
                        GUI.FocusControl("MyTextField");
                        firstFrame = false;
                    }
                }
                catch (ArgumentOutOfRangeException)
                {

                }
            }

            public void OnHitByRayCast(EnterName en)
            {

            }
        }
    }

    /// <summary>
    /// Main menu: Play, Settings, Change Profile and Quit in slots 0 to 3. While it is current it
    /// also listens for GameCenter authentication results.
    /// </summary>
    private class MainMenu : State
    {
        private GameObject playButton;
        private GameObject extraButton;
        private GameObject profileButton;
        private GameObject settingsButton;
        private GameObject quitButton;
        private GameObject CreditsButton;
        private ModalScreen mCurrentModalScreen;
        private MenuManager mm;

        /// <summary>
        /// Without a profile, Play first goes to name entry, with the flag telling it to continue
        /// into the play flow after OK.
        /// </summary>
        private void OnPlayClicked(Button button)
        {
            if (MenuManager.NoProfilCreated)
            {
                mm.ChangeState(new EnterName(SaveGameGlobals.Instance.CurrentProfileIndex, true));
            }
            else
            {
                mm.StartCoroutine(startPlay());
            }
        }

        /// <summary>
        /// Same decision tree as EnterName.startPlay, started 0.05 s after the click.
        /// </summary>
        private IEnumerator startPlay()
        {
            yield return new WaitForSeconds(0.05f);
            if (SaveGameGlobals.Instance.CurrentProfile.GameSaved == "None" || !SaveGameGlobals.Instance.CurrentProfile.IsValidResume)
            {
                if (SaveGameGlobals.Instance.isFreemium == 1)
                {
        			EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
                    ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
                    if(ProgressManager.HighestLevelCompleted >= ConfigSwitcher.WIP.LastFreemiumLevel)
                    {
                        mm.ChangeState(new EpisodeDetail(EpisodesManager.Instance.SelectedContent, new MainMenu(), false));
                        
                    }
                    else
                    {
        				LoadLevelHelper.LoadWorldMap();
                    }
                }
                else if (ConfigSwitcher.WIP.IsNewWorkFlowDisabled || EpisodesManager.Instance.ContentList.Count == 1)
                {
					EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
					ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
					LoadLevelHelper.LoadWorldMap();
				}
                else
                {
                    mm.ChangeState(new Episodes());
                }
            }
            else if (SaveGameGlobals.Instance.isFreemium == 1  && ProgressManager.HighestLevelCompleted >= ConfigSwitcher.WIP.LastFreemiumLevel)
            {
				EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
                ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
                mm.ChangeState(new EpisodeDetail(EpisodesManager.Instance.SelectedContent, new MainMenu(), false));
            }
            else
            {
                mm.ChangeState(new ContinueConfirm());
            }
        }
        /// <summary>
        /// Stops the ad before opening the profile list.
        /// </summary>
        private void OnProfileClicked(Button button)
        {
            LORVOZAAdBinding.Stop();
            mm.ChangeState(new Profile());
        }

        private void OnQuitClicked(Button button)
        {
            mm.ChangeState(new QuitConfirm());
        }

        private void OnSettingsClicked(Button button)
        {
            LORVOZAAdBinding.Stop();
            mm.ChangeState(new Settings());
        }

        private void OnCreditsClicked(Button button)
        {
            mm.ChangeState(new Credits());
        }
		
        /// <summary>
        /// Waits for the end of the frame before switching to the thanks screen for the first
        /// content entry.
        /// </summary>
        private static IEnumerator ReloadLater(MenuManager mm)
        {
            yield return new WaitForEndOfFrame();
			
            mm.ChangeState(new ThanksForPurchasing(true, EpisodesManager.Instance.ContentList[0]));
        }

        private void Reload()
        {
            mm.StartCoroutine(ReloadLater(mm));
        }

        /// <summary>
        /// Subscribes to the GameCenter events here and unsubscribes in LeaveState, so handlers do
        /// not pile up across visits. Authentication is only requested when GameCenter is
        /// available, the player is not yet signed in, has opted in, the network is up, and the
        /// build is not the demo build.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;

            mm.SetTitle("TITLE_MENU_MAIN");
            int i = 0;

			playButton = mm.CreateButton(mm.ButtonPositions[i++], "PLAY", OnPlayClicked);

            settingsButton = mm.CreateButton(mm.ButtonPositions[i++], "SETTINGS", OnSettingsClicked);
			
            profileButton = mm.CreateButton(mm.ButtonPositions[i++], "CHANGE_PROFILE", OnProfileClicked);

			// The profile button is still created, but disabled while no profile exists.
			if (MenuManager.NoProfilCreated)
            {
                profileButton.GetComponent<Button>().SetEnabled(false);
            }

			quitButton = mm.CreateButton(mm.ButtonPositions[i++], "QUIT", OnQuitClicked);

            GameCenterManager.playerAuthenticated += GameCenterPlayerAuthenticated;
            GameCenterManager.playerFailedToAuthenticate += GameCenterPlayerFailedToAuthenticate;

            if (GameCenterBinding.isGameCenterAvailable() && !GameCenterBinding.isPlayerAuthenticated() &&
                SaveGameGlobals.Instance.PlayerWantsGameCenter == 1 && NetworkUtils.isNetworkAvailable() && 
                !LORVOZAConfig.AppleDemoBuild)
            {
                GameCenterBinding.authenticateLocalPlayer();
            }
            mm.StartAdIfRequired();
        }

        private static EpisodeButton CreateEpisodeButton(GameObject obj)
        {
            return obj.AddComponent<EpisodeButtoniOS>() as EpisodeButton;
        }

        private void SetEnabled(bool enabled)
        {
            playButton.GetComponent<Button>().SetEnabled(enabled);
            profileButton.GetComponent<Button>().SetEnabled(enabled);
            settingsButton.GetComponent<Button>().SetEnabled(enabled);
            extraButton.GetComponent<Button>().SetEnabled(enabled);
           
        }

        public void Update(MenuManager mm)
        {
        }

        /// <summary>
        /// A successful sign-in stores the opt-in and saves; a failed one stores opt-out, so the
        /// next visit does not try again.
        /// </summary>
        private void GameCenterPlayerAuthenticated()
        {
            SaveGameGlobals.Instance.PlayerWantsGameCenter = 1;
            SaveGameGlobals.Instance.Save();
        }

        private void GameCenterPlayerFailedToAuthenticate(string error)
        {
            SaveGameGlobals.Instance.PlayerWantsGameCenter = 0;
            SaveGameGlobals.Instance.Save();
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {
        }

        /// <summary>
        /// Releases the buttons through DestroyButton, which tolerates fields that were never set,
        /// and detaches the GameCenter handlers added in EnterState.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(playButton);
            playButton = null;
            mm.DestroyButton(extraButton);
            extraButton = null;
            mm.DestroyButton(profileButton);
            profileButton = null;
            mm.DestroyButton(settingsButton);
            profileButton = null;
            mm.DestroyButton(quitButton);
            quitButton = null;
            GameCenterManager.playerAuthenticated -= GameCenterPlayerAuthenticated;
            GameCenterManager.playerFailedToAuthenticate -= GameCenterPlayerFailedToAuthenticate;
        }
    }
    
// --------------------- Episodes info -------------------------------------------------------
    private class Episodes : State
    {
        /// <summary>
        /// Episode list screen; the back button returns to the main menu.
        /// </summary>
        private GameObject backButton;
        private MenuManager mm;
        
        /// <summary>
        /// Each episode button appears here and, as a key, in the map to its content;
        /// OnEpisodeClicked looks the content up by the clicked button.
        /// </summary>
        private List<Button> purchaseButtons = new List<Button>();
        private Dictionary<Button, EpisodesManager.GameContent> buttonConfigMap = new Dictionary<Button, EpisodesManager.GameContent>();

        /// <summary>
        /// Removes each episode button from the map, frees it and destroys its GameObject; used
        /// both on leaving and before a rebuild.
        /// </summary>
        private void DestroyDLCButtons()
        {
            foreach (Button button in purchaseButtons)
            {
                buttonConfigMap.Remove(button);
                button.GetComponent<Button>().FreeButton();
				Destroy(button.gameObject);
            }
        }

        private void OnDLCUpdated()
        {
            DestroyDLCButtons();
            CreateButtons();
        }

        /// <summary>
        /// Starts fresh on the world map when there is no usable save, otherwise asks whether to
        /// continue.
        /// </summary>
        private void OnPlayClicked(Button button)
        {
            if (SaveGameGlobals.Instance.CurrentProfile.GameSaved == "None" || !SaveGameGlobals.Instance.CurrentProfile.IsValidResume)
            {
                LoadLevelHelper.LoadWorldMap();
            }
            else
            {
                mm.ChangeState(new ContinueConfirm());
            }
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        /// <summary>
        /// The clicked content becomes selected and current. Owned content opens its world map. The
        /// first content, while the current episode's highest completed level is below 11, also
        /// opens the world map. Anything else opens the purchase screen, with a new episode list as
        /// its back screen.
        /// </summary>
        private void OnEpisodeClicked(Button button)
        {
            EpisodesManager.Instance.SelectContent(buttonConfigMap[button]);
            ProgressManager.SetCurrentEpisode(buttonConfigMap[button].ProductIdentifier);
            if (buttonConfigMap[button].Purchased)
            {
                LoadLevelHelper.LoadWorldMap();
            }
            else if (SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.HighestLevelCompleted < 11 &&
                buttonConfigMap[button].ProductIdentifier == EpisodesManager.Instance.ContentList[0].ProductIdentifier)
            {
                // easy trick to show the world map because at this stage if episode1 is not purchased we dont want to show the details
                // Note: it will be the same for the rest
                LoadLevelHelper.LoadWorldMap();
            }
            else
            {
                mm.ChangeState(new EpisodeDetail(buttonConfigMap[button], new Episodes(), false));
            }
        }

		/// <summary>
		/// Three fixed positions, so the content list must not have more than three entries. Labels
		/// come from EPISODE_TITLE_ plus the content's index; the second entry uses
		/// EPISODE_TITLE_1.
		/// </summary>
		private void CreateButtons()
		{
			int index = 0;
			Vector2[] ButtonPositions = new Vector2[] {
				new Vector2(705.0f, 156.0f + 20f), 
				new Vector2(705.0f, 280.0f - 2f), 
				new Vector2(705.0f, 380.0f), 
			};
			foreach (EpisodesManager.GameContent content in EpisodesManager.Instance.ContentList)
			{
				Button button = CreateEpisodeButton(ButtonPositions[index++], LocalizationManager.GetLocalizedText("EPISODE_TITLE_" + EpisodesManager.Instance.ContentList.IndexOf(content)), OnEpisodeClicked, content).GetComponent<Button>();
				purchaseButtons.Add(button);
				buttonConfigMap.Add(button, content);
			}
		}
        

        /// <summary>
        /// The back button is created before the episode buttons.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;

            mm.SetTitle("TITLE_MENU_EPISODES");
            backButton = mm.CreateBackButton(OnBackClicked);
            CreateButtons();
        }

        public void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                mm.ChangeState(new MainMenu());
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {
        }

        /// <summary>
        /// Removes the episode buttons first, then the back button.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            DestroyDLCButtons();
            mm.DestroyButton(backButton);
            backButton = null;
        }
    }
    
// ----------------------------------- Episode info --------------------------------------------------
    private class EpisodeDetail : State
    {
        /// <summary>
        /// Purchase and details screen for one content entry. The buy button gets an
        /// EpisodeButtoniOS component for the purchase itself. The screen also offers store
        /// restoration with a 15-second timeout, and a demo or main-menu exit.
        /// </summary>
        private GameObject titleObj;
        
        private TextLabel text;
        private GameObject profilelabel;

        private GameObject bg;

        private EpisodesManager.GameContent dlc;

        /// <summary>
        /// Screen that OnBackClicked returns to; each reload passes it on to the new instance.
        /// </summary>
        private State backmenu;

        /// <summary>
        /// None means idle or waiting. The store callbacks set Restored or Failed, and Update
        /// handles the result on its next call, then sets it back to None.
        /// </summary>
        private enum RestorationStatus
        {
            None,
            Restored,
            Failed,
        }

        private RestorationStatus restorationCompleted;
        /// <summary>
        /// Started when a restore is requested; Update reports a failure once it passes 15.
        /// </summary>
        private Timer restorationTimer;

        private bool firstTime;

        private GameObject buyButton;
        private GameObject alreadyPurchasedButton;
        private GameObject exitButton;
        private MenuManager mm;

        /// <summary>
        /// Parameterless constructor kept private so every instance has content and a back screen.
        /// </summary>
        private EpisodeDetail()
        {

        }

        /// <summary>
        /// A first visit marks the profile as having reached the purchase screen and saves it at
        /// construction time, before the screen is entered.
        /// </summary>
        public EpisodeDetail (EpisodesManager.GameContent dlc, State back, bool firstTime)
        {
            backmenu = back;
            this.dlc = dlc;
            this.firstTime = firstTime;
            if (firstTime)
            {
                SaveGameGlobals.Instance.CurrentProfile.WentToPurchaseScreen = true;
                SaveGameGlobals.Instance.CurrentProfile.Save();
            }
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(backmenu);
        }

        private void CreateTitle()
        {
            titleObj = new GameObject("TitleRating");
            titleObj.transform.position = new Vector3(294f, -181f, -870f);
            TextLabel tl = titleObj.AddComponent<TextLabel>() as TextLabel;
            
            StringSizePair checkboxtext = LocalizationManager.GetLocalizedText("PURCHASE_TITLE");
            tl.text = checkboxtext.str;
            tl.characterSize = checkboxtext.fontSize;

            tl.textFromLocal = false;
			tl.textMeshPrefab = "Prefabs/ButtonText";
			tl.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			tl.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            tl.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			tl.WrapText = false;
			tl.MaxWidth = 0;
            tl.Recreate();
        }

        /// <summary>
        /// On a device it starts the timeout, subscribes to the restore results, asks the store to
        /// restore, shows a busy view and disables all three buttons until a result arrives. In the
        /// editor it marks the content bought, saves and reloads the screen instead.
        /// </summary>
        private void OnAlreadyPurchasedClicked(Button button)
        {
            if (!Application.isEditor)
            {
                restorationTimer.resetTime();
                restorationTimer.startTime();

                StoreKitManager.restoreTransactionsFinished += TransactionRestorationSucceeded;
                StoreKitManager.restoreTransactionsFailed += TransactionRestorationFailed;
                StoreKitBinding.restoreCompletedTransactions();
                EtceteraWrapper.showActivityView(LocalizationManager.GetLocalizedText("ACTIVITY_VIEW").str, true);
                SetButtonsEnable(false);
            }
            else
            {
                SaveGameGlobals.Instance.DLCPurchased[dlc.SaveGameIndex] = 1;
                SaveGameGlobals.Instance.Save();
                Reload();
            }
        }

        /// <summary>
        /// Plays the first episode: it goes to the world map when there is no usable save,
        /// otherwise it asks whether to continue.
        /// </summary>
        private void OnPlayDemoClicked(Button button)
        {
            if(SaveGameGlobals.Instance.CurrentProfile.GameSaved == "None" || !SaveGameGlobals.Instance.CurrentProfile.IsValidResume)
			{
				EpisodesManager.Instance.SelectContent(EpisodesManager.Instance.ContentList[0]);
				ProgressManager.SetCurrentEpisode(EpisodesManager.Instance.SelectedContent.ProductIdentifier);
				LoadLevelHelper.LoadWorldMap();
			}
			else
			{
				mm.ChangeState(new ContinueConfirm());
			}
        }

        /// <summary>
        /// The store callbacks only hide the busy view and record the outcome; everything else
        /// happens in Update.
        /// </summary>
        private void TransactionRestorationSucceeded()
        {
            EtceteraWrapper.hideActivityView();
            restorationCompleted = RestorationStatus.Restored;
        }

        /// <summary>
        /// The store's error text is shown as the body of the failure alert.
        /// </summary>
        private void TransactionRestorationFailed(string error)
        {
            EtceteraWrapper.hideActivityView();
            EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_TITLE").str, error, LocalizationManager.GetLocalizedText("OK").str); 
            restorationCompleted = RestorationStatus.Failed;
        }

        /// <summary>
        /// The background prefab is chosen by the save index; index 1 loads
        /// "Prefabs/Background_Purchase_1". The 3D menu assets are hidden and the shared title is
        /// replaced by this screen's own title object.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            float lateralOffset = 20f;
            float verticalOffset = 20f;

            this.mm = mm;

            restorationTimer = new Timer();

            CreateText();

            bg = Instantiate(AssetLoader.Load<GameObject>("Prefabs/Background_Purchase_"+dlc.SaveGameIndex)) as GameObject;
            bg.transform.position = new Vector3(512f, -512f, -850f);
            mm.SetLORVOZAButtonsVisible(false);
            mm.ToggleMenuAssets(false);
            mm.SetTitle(string.Empty);
			CreateTitle();
			
            profilelabel = GameObject.Find("ProfileLabel");

            // The buy button has no click delegate of its own. Its EpisodeButtoniOS component
            // receives the content, a callback to Reload, and the other buttons, which are
            // collected before Init.
            buyButton = mm.CreateBuyItNowButton(new Vector2(150 + lateralOffset, 380 + verticalOffset), LocalizationManager.GetLocalizedText("BUY"), null);
            EpisodeButton episodeButton = CreateEpisodeButton(buyButton);
           
	    	episodeButton.gamecontent = dlc;
	    	episodeButton.reloadDelegate  = Reload;
            
            // The restore button exists only while the content is not owned; later code checks it
            // for null.
            if (SaveGameGlobals.Instance.DLCPurchased[dlc.SaveGameIndex] != 1 )
            {
                alreadyPurchasedButton = mm.CreateButton(new Vector2(150 + lateralOffset, 481 + verticalOffset), "ALREADY_PURCHASED", OnAlreadyPurchasedClicked);
            }
            Vector2 buttonposition = new Vector2(150 + lateralOffset, 540f + verticalOffset);
            // For the first episode on a later visit, the exit slot becomes a play-demo button
            // whose text has the last free level number formatted in; otherwise it returns to the
            // back screen.
            if (dlc.SaveGameIndex == 0 && !firstTime)
            {
                StringSizePair playDemoButtonText = LocalizationManager.GetLocalizedText("PLAY_DEMO");
                playDemoButtonText.str = string.Format(playDemoButtonText.str, ConfigSwitcher.WIP.LastFreemiumLevel);
                exitButton = mm.CreateButton(buttonposition, playDemoButtonText, OnPlayDemoClicked);
            }
            else
            {
                exitButton = mm.CreateButton(buttonposition, "MAIN_MENU", OnBackClicked);
            }

            // All buttons are moved to z -870 to match the text and the title.
            float z = -870f;
            
            buyButton.GetComponent<Button>().SetZ(z);
            
            if (alreadyPurchasedButton != null)
            {
                alreadyPurchasedButton.GetComponent<Button>().SetZ(z);
            }
            
            exitButton.GetComponent<Button>().SetZ(z);

            
            if (alreadyPurchasedButton != null)
            {
                episodeButton.buttons.Add(alreadyPurchasedButton.GetComponent<Button>());
            }
            
            episodeButton.buttons.Add(exitButton.GetComponent<Button>());
            episodeButton.Init();
            
            // Calling Update once here hides the profile label on the same frame the screen
            // appears.
            Update(mm);
        }

        private static EpisodeButton CreateEpisodeButton(GameObject obj)
        {
            return obj.AddComponent<EpisodeButtoniOS>() as EpisodeButton;
        }

        private IEnumerator DoReload()
        {
            yield return new WaitForEndOfFrame();
			
            mm.ChangeState(new EpisodeDetail(dlc, backmenu, false));
            
        }

        /// <summary>
        /// Rebuilds this screen as a fresh instance with firstTime false, at the end of the frame,
        /// from a coroutine on the manager.
        /// </summary>
        public void Reload()
        {
            mm.StartCoroutine(DoReload());
        }

        /// <summary>
        /// Runs every frame: Escape returns to the main menu, and the profile label's renderer is
        /// hidden again each frame. The restore timeout counts as a failure after 15 and shows an
        /// alert.
        /// </summary>
        public void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                mm.ChangeState(new MainMenu());
            }
            profilelabel.GetComponentInChildren<Renderer>().enabled = false;
            restorationTimer.Update();
            if (restorationTimer.getTime() > 15)
            {
                restorationTimer.stopTime();
                restorationTimer.resetTime();

                restorationCompleted = RestorationStatus.Failed;
                EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_TITLE").str, LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_BODY").str, LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_BUTTON").str); 
            }
            // Once a result is in, the store handlers are removed and the busy view is hidden. A
            // successful restore only counts if a saved transaction matches this content's
            // product. A miss or a failure rebuilds the screen, which re-enables the buttons.
            if (restorationCompleted != RestorationStatus.None)
            {
                StoreKitManager.restoreTransactionsFinished -= TransactionRestorationSucceeded;
                StoreKitManager.restoreTransactionsFailed -= TransactionRestorationFailed;
                EtceteraWrapper.hideActivityView();

                if (restorationCompleted == RestorationStatus.Restored)
                {
                    List<StoreKitTransaction> list = StoreKitBinding.getAllSavedTransactions();
                    bool episodeFound = false;

                    foreach (StoreKitTransaction transaction in list)
                    {
                        if (transaction.productIdentifier == dlc.ProductIdentifier)
                        {
                            episodeFound = true;
                        }
                    }

                    if (episodeFound)
                    {
                        SaveGameGlobals.Instance.DLCPurchased[dlc.SaveGameIndex] = 1;
                        SaveGameGlobals.Instance.Save();
                        EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_SUCCESS_TITLE").str, LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_SUCCESS_BODY").str, LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_SUCCESS_BUTTON").str); 

                        Reload();
                    }
                    else
                    {
                        EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_TITLE").str, LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_BODY").str, LocalizationManager.GetLocalizedText("ALREADY_PURCHASED_FAILED_BUTTON").str); 
                        mm.ChangeState(new EpisodeDetail(dlc, backmenu, firstTime));
                    }
                }
                else
                {
                    mm.ChangeState(new EpisodeDetail(dlc, backmenu, firstTime));
                }
                // This writes to the instance that may already have been left by the ChangeState
                // above; it makes sure the same result is not handled twice.
                restorationCompleted = RestorationStatus.None;
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {
        }

        /// <summary>
        /// Restores the 3D assets and the LORVOZA visibility. RestorePurchases runs again so saved
        /// transactions reach DLCPurchased on the way out.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(buyButton);
            buyButton = null;
            mm.DestroyButton(exitButton);
            exitButton = null;
            mm.DestroyButton(alreadyPurchasedButton);
            alreadyPurchasedButton = null;
            Destroy(bg);
            RemoveText();
            mm.ToggleMenuAssets(true);
            mm.SetLORVOZAButtonsVisible(true);

            MenuManager.RestorePurchases();
            
            Destroy (titleObj);
        }

        private void productListReceived(List<StoreKitProduct> productList)
        {
            foreach (StoreKitProduct product in productList)
            {
                if (product.productIdentifier == dlc.ProductIdentifier)
                {

                }
            }
        }

        /// <summary>
        /// Called only from the restore path, where the already-purchased button exists, because
        /// that button is only offered for content not yet owned.
        /// </summary>
        private void SetButtonsEnable(bool enable)
        {
            buyButton.GetComponent<Button>().SetEnabled(enable);
            alreadyPurchasedButton.GetComponent<Button>().SetEnabled(enable);
            exitButton.GetComponent<Button>().SetEnabled(enable);
        }

        /// <summary>
        /// Index 0 uses BUY_TEXT and index 1 uses BUY_TEXT_DLC1. Any other index logs an error and
        /// leaves the text unset, though the label is still built.
        /// </summary>
        private void CreateText()
        {
            var textGO = new GameObject("Text");
            textGO.transform.position = new Vector3(168, -220, -870f);
            text = textGO.AddComponent<TextLabel>() as TextLabel;


            if (dlc.SaveGameIndex == 0)
            {
                text.text = LocalizationManager.GetLocalizedText("BUY_TEXT").str;
                text.characterSize = LocalizationManager.GetLocalizedText("BUY_TEXT").fontSize;
            }
			else if(dlc.SaveGameIndex == 1)
			{
				text.text = LocalizationManager.GetLocalizedText("BUY_TEXT_DLC" + dlc.SaveGameIndex).str;
				text.characterSize = LocalizationManager.GetLocalizedText("BUY_TEXT_DLC" + dlc.SaveGameIndex).fontSize;
			}
			else
			{
				Debug.LogError("Unknown DLC");
			}

            text.textFromLocal = false;
            text.textMeshPrefab = "Prefabs/MultiLineParagraphTopLeft";
            text.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            text.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            text.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            text.WrapText = true;
            text.MaxWidth = 275f;
            text.Recreate();
        }

        private void RemoveText()
        {
            Destroy(text.gameObject);
        }
    }
    
    /// <summary>
    /// Language picker. Choosing a language saves it and re-enters a new Language screen, so every
    /// label is rebuilt in the new language.
    /// </summary>
    private class Language : State
    {
        private GameObject backButton;
        private MenuManager mm;
        
        private List<GameObject> languageButtons = new List<GameObject>();

        private void SetLanguage(string language)
        {
#pragma warning disable 612,618
            LocalizationManager.Language = language;
            SaveGameGlobals.Instance.Language = language;
#pragma warning restore 612,618
            SaveGameGlobals.Instance.Save();
        }

        private void OnEnClicked(Button button)
        {
            SetLanguage("English");
            mm.ChangeState(new Language());
        }

        private void OnFrClicked(Button button)
        {
            SetLanguage("French");
            mm.ChangeState(new Language());
        }
        
        private void OnDeClicked(Button button)
        {
            SetLanguage("German");
            mm.ChangeState(new Language());
        }

        private void OnSpClicked(Button button)
        {
            SetLanguage("Spanish");
            mm.ChangeState(new Language());
        }
		
        private void OnItClicked(Button button)
        {
            SetLanguage("Italian");
            mm.ChangeState(new Language());
        }
		
        private void OnNlClicked(Button button)
        {
            SetLanguage("Dutch");
            mm.ChangeState(new Language());
        }
		
        private void OnPtClicked(Button button)
        {
            SetLanguage("Portuguese");
            mm.ChangeState(new Language());
        }
		
        private void OnSvClicked(Button button)
        {
            SetLanguage("Swedish");
            mm.ChangeState(new Language());
        }
		
        private void OnDaClicked(Button button)
        {
            SetLanguage("Danish");
            mm.ChangeState(new Language());
        }
		
        private void OnJaClicked(Button button)
        {
            SetLanguage("Japanese");
            mm.ChangeState(new Language());
        }
        


        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new Settings());
        }

        /// <summary>
        /// Up to five supported languages get buttons in slot order, each labelled with the
        /// language's own name at size 28 rather than a localized key.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_LANGUAGES");
            int index = 0;
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.English))
            {
                languageButtons.Add(mm.CreateButton(mm.ButtonPositions[index++], new StringSizePair("English",28), OnEnClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.French))
            {
                languageButtons.Add(mm.CreateButton(mm.ButtonPositions[index++], new StringSizePair("Français",28), OnFrClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.German))
            {
                languageButtons.Add(mm.CreateButton(mm.ButtonPositions[index++], new StringSizePair("Deutsch",28), OnDeClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.Spanish))
            {
                languageButtons.Add(mm.CreateButton(mm.ButtonPositions[index++], new StringSizePair("Español",28), OnSpClicked));
            }
            if (ConfigSwitcher.Locale.IsLanguageSupported(ConfigSwitcher.Locale.Language.Italian))
            {
                languageButtons.Add(mm.CreateButton(mm.ButtonPositions[index++], new StringSizePair("Italiano",28), OnItClicked));
            }
            
            backButton = mm.CreateBackButton(OnBackClicked);
		}

        public void Update(MenuManager mm)
        {
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {
        }

        /// <summary>
        /// Releases each language button, then the back button.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            foreach (GameObject obj in languageButtons)
            {
                mm.DestroyButton(obj);
            }
            mm.DestroyButton(backButton);
            backButton = null;
        }
    }
    
    /// <summary>
    /// Profile list with four fixed slots. Each slot has a select button, and a delete button when
    /// the slot holds a profile; the slot number is recovered from the clicked button through the
    /// two dictionaries.
    /// </summary>
    private class Profile : State
    {
        private GameObject[] profileButton = new GameObject[4];
        private GameObject[] profileDeleteButton = new GameObject[4];
        private GameObject unlockAll;
        private GameObject backButton;
        private MenuManager mm;
        
        private Dictionary<Button, int> profileOfSelectButton = new Dictionary<Button, int>();
        private Dictionary<Button, int> profileOfDeleteButton = new Dictionary<Button, int>();

        /// <summary>
        /// The clicked slot becomes current before the check. An empty slot goes to name entry,
        /// which keeps the previous slot so its back button can restore it; an existing profile
        /// refreshes the label and returns to the main menu.
        /// </summary>
        private void OnProfileSelect(Button button)
        {
            int current = SaveGames.GetCurrentProfile();
            int newProfile = profileOfSelectButton[button];

            SaveGames.SetCurrentProfile(newProfile);
            if (!SaveGameGlobals.Instance.Profiles.ContainsKey(newProfile))
            {
                mm.ChangeState(new EnterName(newProfile, current));
            }
            else
            {
                mm.UpdateProfileLabel();
                mm.ChangeState(new MainMenu());
            }
        }

        /// <summary>
        /// Deleting the current profile is refused with an explanation screen; any other slot goes
        /// to confirmation.
        /// </summary>
        private void OnProfileDelete(Button button)
        {
            if (SaveGames.GetCurrentProfile() == profileOfDeleteButton[button])
            {
                mm.ChangeState(new CannotDeleteProfile());
            }
            else
            {
                mm.ChangeState(new DeleteProfileConfirm(profileOfDeleteButton[button]));
            }
        }

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }

        private void UnlockAll(Button button)
        {
            ProgressManager.UnlockAll();
            mm.ChangeState(new Profile());
        }

        /// <summary>
        /// An empty slot, or one holding the unnamed placeholder "_", shows dashes. When the
        /// current profile is such a placeholder, the slot is also removed from Profiles. A named
        /// slot is formatted with {0} as the name and {1} as the progress percentage.
        /// </summary>
        private StringSizePair GetProfileLocale(int profile)
        {
            StringSizePair baseLocale = LocalizationManager.GetLocalizedText("CHANGE_TO_PROFILE");

            string locale;
            if (!SaveGameGlobals.Instance.Profiles.ContainsKey(profile) || SaveGameGlobals.Instance.Profiles[profile].ProfileName == "_")
            {
                locale = "----------";
                if (SaveGameGlobals.Instance.CurrentProfile.ProfileName == "_")
                {
                    SaveGameGlobals.Instance.Profiles.Remove(profile);
                }
            }
            else
            {
                string name = SaveGameGlobals.Instance.Profiles[profile].ProfileName;
                locale = string.Format(baseLocale.str, name, ProgressManager.GetProfileProgressPercent(SaveGameGlobals.Instance.Profiles[profile]));
            }
            return new StringSizePair(locale,baseLocale.fontSize);
        }

		/// <summary>
		/// Delete button with no disabled sprite and an empty label.
		/// </summary>
		private GameObject CreateDeleteButton(Vector2 position, Button.ButtonEmptyDelegate buttonDelegate)
		{
			GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			Button button = buttonObject.GetComponent<Button>();
			button.Init("button_main_delete_normal",
				            "button_main_delete_down",
				            "button_main_delete_rollover",
				            string.Empty,
				            position,
				            string.Empty,
				            0,
				            true,
				            false,
				            false,
				            string.Empty,
							string.Empty, 
							CreateTextLabelForButton(new StringSizePair(string.Empty,28))); 
			
			button.OnButtonClicked += OnButtonClick;
			button.OnButtonClicked += buttonDelegate;
			
			return buttonObject;
		}



        /// <summary>
        /// Every slot gets a select button at its slot position. A delete button is only added for
        /// an occupied slot, 250 to the right and 12 down, and both are recorded against the slot
        /// number.
        /// </summary>
        private void CreateProfileButton(int profile)
        {

            profileButton[profile] = mm.CreateButton(mm.ButtonPositions[profile] + new Vector2(0f,0f), GetProfileLocale(profile), OnProfileSelect);
            profileOfSelectButton.Add(profileButton[profile].GetComponent<Button>(), profile);
					if(SaveGameGlobals.Instance.Profiles.ContainsKey(profile) )
					{
						profileDeleteButton[profile] = CreateDeleteButton(mm.ButtonPositions[profile] + new Vector2(250f,12f), OnProfileDelete);
                        profileOfDeleteButton.Add(profileDeleteButton[profile].GetComponent<Button>(), profile);
            		}
        }

        /// <summary>
        /// DestroyButton tolerates slots that never got a delete button.
        /// </summary>
        private void DestroyProfileButton(int profile)
        {
            mm.DestroyButton(profileButton[profile]);
            profileButton[profile] = null;
            mm.DestroyButton(profileDeleteButton[profile]);
            profileDeleteButton[profile] = null;
        }

        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_PROFILES");
            int index = 0;
            CreateProfileButton(index++);
            CreateProfileButton(index++);
            CreateProfileButton(index++);
            CreateProfileButton(index++);
            // The unlock button only exists when cheats are enabled; LeaveState checks the same
            // switch.
            if (ConfigSwitcher.IsCheatEnabled)
            {
                unlockAll = mm.CreateButton(new Vector3(700f, 490f, 0f), "UNLOCK_ALL", UnlockAll);
            }
            backButton = mm.CreateBackButton(OnBackClicked);
        }

        public void Update(MenuManager mm)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                mm.ChangeState(new MainMenu());
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {
        }

        public void LeaveState(MenuManager mm)
        {
            int index = 0;
            DestroyProfileButton(index++);
            DestroyProfileButton(index++);
            DestroyProfileButton(index++);
            DestroyProfileButton(index++);
            if (ConfigSwitcher.IsCheatEnabled)
            {
                mm.DestroyButton(unlockAll);
                unlockAll = null;
            }
            mm.DestroyButton(backButton);
            backButton = null;
        }
    }
    
    /// <summary>
    /// Settings screen: a language button when switching is allowed, a full-screen checkbox, music
    /// and sound volume counters with plus and minus buttons, credits, back, and a version label
    /// drawn with IMGUI.
    /// </summary>
    private class Settings : State
    {
        private GameObject languageButton;
        private GameObject UnlockAllutton;
        private GameObject musicBox;
        private GameObject soundBox;
        private GameObject musicUp;
        private GameObject musicDown;
        private GameObject soundUp;
        private GameObject soundDown;

        private GameObject musicSubTitle;
        private GameObject soundSubTitle;
		
		private GUIStyle mStyle;

        private GameObject couponButton;

        private GameObject backButton;
        private GameObject creditsButton;
        private GameObject fullscreenButton;
        private GameObject fullscreenTitle;
        private GameObject qualityTitle;
        private Vector3 checkboxPosition = new Vector3(870f, 325f, -800f);
        private MenuManager mm;

        private void OnLanguageClicked(Button button)
        {
            mm.ChangeState(new Language());
        }
		
        /// <summary>
        /// Only flips the screen mode; Update notices the change and rebuilds the checkbox.
        /// </summary>
        private void OnFullscreenClicked(Button button)
        {
            Screen.fullScreen = !Screen.fullScreen;
        }
	


        /// <summary>
        /// Offline, it only logs an error. Online, it shows a text prompt whose result reaches
        /// OnCouponConfirm through the event subscribed in EnterState.
        /// </summary>
        private void OnCouponClicked(Button button)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.LogError("No Internet connection");
            }
            else
            {
                EtceteraWrapper.showField("COUPON_QUESTION","","","", "COUPON_REDEEM", "CANCEL");
            }
        }

        private void OnCreditsClicked(Button button)
        {
            mm.ChangeState(new Credits());
        }

		private void UnlockAll(Button button)
		{
			ProgressManager.UnlockAll();
			mm.ChangeState(new MainMenu());
		}

        private void OnBackClicked(Button button)
        {
            mm.ChangeState(new MainMenu());
        }
		
		/// <summary>
		/// Each volume handler changes the level, plays the click itself (these buttons lack the
		/// shared click handler), and writes the new value into its counter box.
		/// </summary>
		private void OnMusicUpClicked(Button button)
		{
			AudioManager.IncreaseMusicVolume();
			AudioManager.PlayOneShotSFX("001_menu_button_click");
			musicBox.GetComponent<Button>().textLabel.Text = AudioManager.GetMusicVolume().ToString();
		}
		
		private void OnMusicDownClicked(Button button)
		{
			AudioManager.DecreaseMusicVolume();
			AudioManager.PlayOneShotSFX("001_menu_button_click");
			musicBox.GetComponent<Button>().textLabel.Text = AudioManager.GetMusicVolume().ToString();
		}
		
		private void OnSoundUpClicked(Button button)
		{
			AudioManager.IncreaseSoundVolume();
			AudioManager.PlayOneShotSFX("001_menu_button_click");
			soundBox.GetComponent<Button>().textLabel.Text = AudioManager.GetSoundVolume().ToString();
		}
		
		private void OnSoundDownClicked(Button button)
		{
			AudioManager.DecreaseSoundVolume();
			AudioManager.PlayOneShotSFX("001_menu_button_click");
			soundBox.GetComponent<Button>().textLabel.Text = AudioManager.GetSoundVolume().ToString();
		}
		
		/// <summary>
		/// Small button for the plus and minus controls, without the shared click sound.
		/// </summary>
		private GameObject CreateVolumeButton(Vector2 position, string symbol, Button.ButtonEmptyDelegate buttonDelegate)
		{
			GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			Button button = buttonObject.GetComponent<Button>();
			
			button.Init("button_main_small_normal",
                    "button_main_small_down",
                    "button_main_small_rollover",
                    "button_main_small_disable",
                    position,
                    string.Empty,
                    0,
                    true,
                    false,
                    false,
                    string.Empty,
                    string.Empty,
                    CreateTextLabelForButton(new StringSizePair(symbol)));
			
            button.OnButtonClicked += buttonDelegate;
			
			return buttonObject;
		}
		
		private GameObject CreateToggleButton(Vector2 position, string symbol, Button.ButtonEmptyDelegate buttonDelegate)
		{
			GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			Button button = buttonObject.GetComponent<Button>();
			
			button.Init("button_main_small_normal",
                    "button_main_small_down",
                    "button_main_small_rollover",
                    "button_main_small_disable",
                    position,
                    string.Empty,
                    0,
                    true,
                    false,
                    false,
                    string.Empty,
                    string.Empty,
                    CreateTextLabelForButton(new StringSizePair(symbol)));
            button.textLabel.Text = symbol;
			button.OnButtonClicked += buttonDelegate;
			
			return buttonObject;
		}
		
		/// <summary>
		/// The checked state is shown by the "button_main_ok" sprite, drawn 2 left and 5.5 up from
		/// the box position; Update reads that sprite name back to decide whether the box is
		/// checked.
		/// </summary>
		private GameObject CreateCheckBox(Vector2 position, Button.ButtonEmptyDelegate buttonDelegate, bool isChecked)
		{
			GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			Button button = buttonObject.GetComponent<Button>();

            if (isChecked)
            {
                button.Init("button_main_ok",
                            "button_main_ok",
                            "button_main_ok",
                            "button_main_ok",
                            position + new Vector2(-2,-5.5f),
                            string.Empty,
                            0,
                            true,
                            false,
                            false,
                            string.Empty,
                            string.Empty,
                            CreateTextLabelForButton(new StringSizePair(string.Empty)));
            }
            else
            {
                button.Init("button_main_box",
                            "button_main_box",
                            "button_main_box",
                            "button_main_box",
                            position,
                            string.Empty,
                            0,
                            true,
                            false,
                            false,
                            string.Empty,
                            string.Empty,
                            CreateTextLabelForButton(new StringSizePair(string.Empty)));
            }
            
            button.textLabel.Text = string.Empty;
			button.OnButtonClicked += buttonDelegate;
			
			return buttonObject;
		}
		
		/// <summary>
		/// The text is a localization key (localization on); the label is single-line.
		/// </summary>
		private GameObject CreateSubtitle(Vector3 pos, string locale)
		{
            var questionObject = new GameObject(locale);
            questionObject.transform.position = pos;
            var t = questionObject.AddComponent<TextLabel>() as TextLabel;
            t.text = locale;
            t.characterSize = 28;
            t.textFromLocal = true;
			t.textMeshPrefab = "Prefabs/ButtonText";
			t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			t.WrapText = false;
			t.MaxWidth = 0;
            t.Recreate();
            return questionObject;
		}
		
        /// <summary>
        /// Display-only counter: it has no click handler and rollover is disabled; the volume
        /// handlers write its text.
        /// </summary>
        private GameObject CreateBox(Vector2 pos)
        {
            Button.TextLabel title = new Button.TextLabel();
            
            title.characterSize = 28;
            title.text = string.Empty;
            title.color = new Color(0.49019608f, 0.019607844f, 0f);
            title.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            title.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            title.position = new Vector2(0, 0);
            title.pressedPositionScale = 0.9f;
            title.pressedScale = 0.9f;
            title.textFromLocal = false;
            
			GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
			Button button = buttonObject.GetComponent<Button>();
			button.Init("button_main_counter",
			            "button_main_counter",
                        "button_main_counter",
			            "button_main_counter",
				            pos,
				            string.Empty,
				            0,
				            true,
				            false,
				            false,
				            string.Empty,
						string.Empty,
						title);

            button.OverEnabled = false;
            return buttonObject;
        }
        
        /// <summary>
        /// The full-screen caption is placed from the checkbox position: (870, 325, -800) gives a
        /// label at (790, -345, -800).
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;

            mm.SetTitle("TITLE_MENU_SETTINGS");
            if(ConfigSwitcher.Locale.CanChangeLanguage)
            {
                languageButton = mm.CreateButton((Vector3)new Vector3(700f, 445f, 0f), "LANGUAGES", OnLanguageClicked);
            }
              
            fullscreenButton = CreateCheckBox((Vector3)checkboxPosition, OnFullscreenClicked, Screen.fullScreen);
            fullscreenTitle = CreateSubtitle(new Vector3(checkboxPosition.x - 80, -checkboxPosition.y - 20, checkboxPosition.z), "FullScreen");
            
            creditsButton = mm.CreateButton(new Vector2(712, 378), "CREDITS", OnCreditsClicked);

            musicBox = CreateBox(new Vector2(790f, 252));
            musicUp = CreateVolumeButton(new Vector2(902, 260), "+", OnMusicUpClicked);
            musicDown = CreateVolumeButton(new Vector2(702, 260), "-", OnMusicDownClicked);
            soundBox = CreateBox(new Vector2(790, 168));
            soundUp = CreateVolumeButton(new Vector2(902, 176), "+", OnSoundUpClicked);
            soundDown = CreateVolumeButton(new Vector2(702, 176), "-", OnSoundDownClicked);
            // The counters show the current levels as soon as the screen opens.
            musicBox.GetComponent<Button>().textLabel.Text = AudioManager.GetMusicVolume().ToString();
            soundBox.GetComponent<Button>().textLabel.Text = AudioManager.GetSoundVolume().ToString();
            musicSubTitle = CreateSubtitle(new Vector3(822f, -241f, -800f), "MUSIC");
            soundSubTitle = CreateSubtitle(new Vector3(822f, -157f, -800f), "SOUNDS");

	    backButton = mm.CreateBackButton(OnBackClicked);
	    SetupFontStyle();
            mVersion = LoadVersion();

            
            
            // Removed in LeaveState, so coupon results are only handled while this screen is
            // current.
            EtceteraWrapper.promptFinishedWithTextEvent += OnCouponConfirm;
		}

        /// <summary>
        /// Each frame the checkbox sprite is compared with the actual screen mode. On a mismatch
        /// the checkbox is rebuilt at its current screen position, so the box also follows mode
        /// changes not made from this screen.
        /// </summary>
        public void Update(MenuManager mm)
        {
			bool IsFullscreen = false;
			if(fullscreenButton.GetComponent<Button>().NormalButtonSprite.Name == "button_main_ok")
            {
				IsFullscreen = true;
			}
			if(IsFullscreen != Screen.fullScreen)
			{
				Vector2 pos = fullscreenButton.GetComponent<Button>().ScreenPosition;
                mm.DestroyButton(fullscreenButton);
                fullscreenButton = CreateCheckBox(pos, OnFullscreenClicked, Screen.fullScreen);
			}
	    if (Input.GetKeyDown(KeyCode.Escape))
	    {
		mm.ChangeState(new MainMenu());
	    }
	}

        /// <summary>
        /// The version label is placed by the full-screen GUI matrix, with its rect and font size
        /// chosen by IsHiDef.
        /// </summary>
        public void OnGui(MenuManager mm)
        {
            GUI.matrix = FullScreenHandler.GuiMatrix;
            if (PlatformConfig.IsHiDef)
            {
		 	GUI.Label(new Rect(264f, 750, 220, 20), mVersion, mStyle);
            }
			else
			{
				GUI.Label(new Rect(164f, 740f, 420, 40), mVersion, mStyle);
			}
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        /// <summary>
        /// Saving the globals on exit persists the volume and other settings changed here.
        /// DestroyButton tolerates the language and unlock buttons that may not exist.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            mm.DestroyButton(languageButton);
            languageButton = null;
            mm.DestroyButton(fullscreenButton);
	    	fullscreenButton = null;
            Destroy(fullscreenTitle);
            mm.DestroyButton(UnlockAllutton);
            UnlockAllutton = null;
            mm.DestroyButton(backButton);
            backButton = null;
            mm.DestroyButton(musicBox);
            musicBox = null;
            mm.DestroyButton(soundBox);
            soundBox = null;
			mm.DestroyButton(musicUp);
			musicUp = null;
			mm.DestroyButton(musicDown);
			musicUp = null;
			mm.DestroyButton(soundUp);
			soundUp = null;
			mm.DestroyButton(soundDown);
			soundDown = null;
            mm.DestroyButton(creditsButton);
            creditsButton = null;

            Destroy(musicSubTitle);
            Destroy(soundSubTitle);
            SaveGameGlobals.Instance.Save();
            
            EtceteraWrapper.promptFinishedWithTextEvent -= OnCouponConfirm;
        }

        private string mVersion = string.Empty;

        /// <summary>
        /// IsHiDef chooses a font size of 14 or 22; all interaction states use the build-tag
        /// colour.
        /// </summary>
        private void SetupFontStyle()
	{
		mStyle = new GUIStyle();
		mStyle.fontSize = PlatformConfig.IsHiDef ? 14 : 22;
		mStyle.name = "CustomField";
		mStyle.normal.textColor = GUIConstant.BUILD_TAG;
		mStyle.hover.textColor = GUIConstant.BUILD_TAG;
		mStyle.active.textColor = GUIConstant.BUILD_TAG;
		mStyle.focused.textColor = GUIConstant.BUILD_TAG;
		mStyle.alignment = TextAnchor.UpperCenter;
	}

        public static string LoadVersion()
        {
            string vrs = LocalizationManager.GetLocalizedText("VERSION").str;

            if ( Application.platform == RuntimePlatform.IPhonePlayer )
            {
            	vrs += WSUtils.GetBundleVersion();
            }
            else
            {
           
		        TextAsset versionFile = AssetLoader.Load<TextAsset>("Configs/Version");
		        List<Node> versionNode = new List<Node>();
		
		        if (versionFile != null)
		        {
		            versionNode = ConfigManager.getConfig(versionFile);
		        }
		
		        foreach (Node node in versionNode)
		        {
		            switch (node.name)
		            {
		                case "MAJOR":
		                    vrs += ((ValueNode)node).value;
		                    vrs += ".";
		                    break;
		                case "MINOR":
		                    vrs += ((ValueNode)node).value;
		                    vrs += ".";
		                    break;
		                case "SVN_REVISION":
		                    vrs += ((ValueNode)node).value;
		                    vrs += ".";
		                    break;
		                case "ASSET_SERVER_REVISION":
		                    vrs += ((ValueNode)node).value;
		                    break;
		            }
		        }
		        if (ConfigSwitcher.VersionTag != string.Empty)
		        {
		            vrs += " (" + ConfigSwitcher.VersionTag + ")";
		        }
            }
            return vrs;            
        }
        
        private void OnCouponConfirm(string coupon)
        {
            EtceteraWrapper.showActivityView("COUPON_VALIDATING", true);
        }
    }

    /// <summary>
    /// Holds the first real screen until the menu animation ends, keeping the LORVOZA buttons
    /// hidden meanwhile. Start wires EndOfAnim to MenuGUIManager's callback.
    /// </summary>
    private class WaitForEndOfAnim : State
    {
        private MenuManager mm;

        private State nextState;

        public WaitForEndOfAnim(State nextState)
        {
            this.nextState = nextState;
        }

        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetLORVOZAButtonsVisible(false);
        }

        public void Update(MenuManager mm)
        {

        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        public void LeaveState(MenuManager mm)
        {
            mm.SetLORVOZAButtonsVisible(true);
        }

        /// <summary>
        /// Switches to the held screen; LeaveState then makes the LORVOZA buttons visible again.
        /// </summary>
        public void EndOfAnim()
        {
            mm.ChangeState(nextState);
        }
    }

    /// <summary>
    /// Scrolling credits. Each line from Configs/Credits becomes a fading label that rises and is
    /// destroyed after 6 s, and each spawn schedules the next, so the list plays as a chain and
    /// then repeats. Credits music replaces the menu music while the screen is current.
    /// </summary>
    private class Credits : State
    {
        private GameObject mSeparator;
        private GameObject mEulaText;
        private GameObject mPrivacyText;
        
        private GameObject backButton;
        private MenuManager mm;
        private string previousBGM;
        private int creditEntriesLine;
        private List<string> creditEntries;
        private bool quit;
        /// <summary>
        /// Seconds of wait per text line of the previous entry before the next entry appears.
        /// </summary>
        private float spawnDelay = 0.5f;
        /// <summary>
        /// Line count of the last spawned entry; it scales the delay before the next one.
        /// </summary>
        private int lineCount = 1;
        /// <summary>
        /// Live credit labels, so LeaveState can destroy any not yet removed by destroyLater.
        /// </summary>
        private HashSet<GameObject> mTexts = new HashSet<GameObject>();
        

        /// <summary>
        /// Removes a label after 6 s, the same time its rise takes. After quit it does nothing,
        /// because LeaveState already destroyed and cleared every label.
        /// </summary>
        private IEnumerator destroyLater(GameObject obj)
        {
            yield return new WaitForSeconds(6f);

            if (!quit)
            {
                mTexts.Remove(obj);
                Destroy(obj);
            }
        }

        /// <summary>
        /// Waits spawnDelay times the previous entry's line count; a 3-line entry delays the next
        /// by 1.5 s. Past the last entry the index wraps to 0 after an extra 6 s pause, so the list
        /// loops.
        /// </summary>
        private IEnumerator spawn()
        {
			yield return new WaitForSeconds(spawnDelay * lineCount);

            if(creditEntriesLine >= creditEntries.Count)
            {
                creditEntriesLine = 0;
                yield return new WaitForSeconds(6f);
            }

            if (!quit)
            {
				string line = creditEntries[creditEntriesLine++];
                if (line != null)
                {
                    string[] split = line.Split(new char[]{'|'});
                    string text = string.Empty;
                    int textSize = 26;
                    bool isTitle = split.Length > 1;

                    if (!isTitle)
                    {
						string[] specialSplit = line.Split(new char[]{'\uFFFF'});
						if(specialSplit.Length > 1)
	                    {
	                        textSize = int.Parse(specialSplit[1], System.Globalization.CultureInfo.InvariantCulture);
	                    }
						
                        text = specialSplit[0].Replace("@@", "\n");
                    }
                    else
                    {
                        StringSizePair locale = LocalizationManager.GetLocalizedText(split[split.Length - 1]);
                        text = locale.str;
                        textSize = locale.fontSize;
                    }

                    GameObject obj = new GameObject("Credit");
                    TextLabel label = obj.AddComponent<TextLabel>() as TextLabel;
                    label.text = text;
                    label.characterSize = textSize;
                    label.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
                    label.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackInGame");
                    label.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
                    // Alpha starts at 0 so the label can fade in over 0.5 s.
                    label.color = new Color(0.47058824f, 0.30980393f, 0.1254902f, 0f);
                    label.WrapText = true;
                    label.MaxWidth = 300f;
                    label.Recreate();

                    UnityTween mTweenComponent = obj.AddComponent<UnityTween>() as UnityTween;
                    mTweenComponent = label.textMesh.gameObject.AddComponent<UnityTween>() as UnityTween;
                    mTweenComponent.alphas = new TweenAlphaObject[2];

                    TweenAlphaObject tweenAlpha = new TweenAlphaObject();
                    tweenAlpha.delay = 0f;
                    tweenAlpha.ease = Ease.Linear;
                    tweenAlpha.totalTime = 0.5f;
                    tweenAlpha.tweenValue = 1f;

                    mTweenComponent.alphas[0] = tweenAlpha;

                    tweenAlpha = new TweenAlphaObject();
                    // The fade-out starts later for shorter labels: 4 s when the rendered height
                    // is over 70, 4.5 s when over 30, otherwise 5 s.
                    if (label.textMesh.renderer.bounds.size.y > 70)
                    {
                        tweenAlpha.delay = 4f;
                    }
                    else if (label.textMesh.renderer.bounds.size.y > 30)
                    {
                        tweenAlpha.delay = 4.5f;
                    }
                    else
                    {
                        tweenAlpha.delay = 5f;
                    }
                    
                    tweenAlpha.ease = Ease.Linear;
                    tweenAlpha.totalTime = 0.5f;
                    tweenAlpha.tweenValue = 0f;

                    mTweenComponent.alphas[1] = tweenAlpha;

                    // The next entry's delay is based on how many lines this one renders.
                    lineCount = label.Text.Split(new char[]{'\n'}).Length;

                    // Each label starts at (832, -400, -800) and rises 245 over 6 s. Titles start
                    // 5 units higher per line.
                    obj.transform.position = new Vector3(832, -400f, -800f);
                    if (isTitle)
                    {
                        obj.transform.position += new Vector3(0, 5 * lineCount, 0 );
                    }
                    mTweenComponent.positions = new TweenPositionObject[1];

                    TweenPositionObject tweenPosition = new TweenPositionObject();
                    tweenPosition.delay = 0f;
                    tweenPosition.ease = Ease.Linear;
                    tweenPosition.totalTime = 6f;
                    tweenPosition.tweenValue = obj.transform.position + new Vector3(0, 245f, 0);

                    mTweenComponent.positions[0] = tweenPosition;

                    // The next spawn and this label's removal are scheduled on the manager,
                    // because states are not MonoBehaviours.
                    mm.StartCoroutine(spawn());

                    mm.StartCoroutine(destroyLater(obj));
                    
                    mTexts.Add(obj);
                }
            }
        }

        private GameObject CreateClickableText(string text, string url, Vector3 position)
        {
            GameObject creditsText = new GameObject("Title");
            creditsText.transform.position = position;
            TextLabelClickable t = creditsText.AddComponent<TextLabelClickable>() as TextLabelClickable;
            t.url = url;
            t.text = text;
            t.textFromLocal = true;
            t.textMeshPrefab = "Prefabs/ButtonText";
            t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
            t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
            t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
            t.WrapText = false;
            t.MaxWidth = 0;
            t.Recreate();
            return creditsText;
        }

		bool mModalScreenHasJustBeenLaunched = false;

        /// <summary>
        /// Clicks are ignored while a modal screen has focus. Coming from the world map, the flag
        /// is reset and the screen switches to StateNull. It then loads MetaGoal if the last
        /// cinematic was just unlocked, or the world map otherwise; from the menu it returns to
        /// Settings.
        /// </summary>
        private void OnBackClicked(Button button)
        {
			if(!mScreenHasFocus) return;
			
			ParamsObject obj = LoadLevelHelper.ParamObject;
            if (obj.mCameFromWorldMap)
            {
                obj.mCameFromWorldMap = false;
                mm.ChangeState(new StateNull());
                // once you get to the world map you are supposed to see the cinematic
                // which is casued in the world map so we shouldnt get to this if
                // as we may break back behviour
                if (WorldMapPageHandler.Instance().IsLastCinematicJustUnlocked())
                {
                    obj.mGameFinished = true;
                    LoadLevelHelper.LoadLevel("MetaGoal");
                }
                else
                {
                    LoadLevelHelper.LoadWorldMap();
                }
            }
            else
            {
                mm.ChangeState(new Settings());
            }
        }

        /// <summary>
        /// If Configs/Credits is missing, only the back button is created. The version string is
        /// appended as a final entry with the U+FFFF size marker, so it renders at size 22.
        /// </summary>
        public void EnterState(MenuManager mm)
        {
            this.mm = mm;
            mm.SetTitle("TITLE_MENU_CREDITS");
            backButton = mm.CreateBackButton(OnBackClicked);
            TextAsset config = AssetLoader.Load<TextAsset>("Configs/Credits");
            if(config == null)
            {
                return;
            }
			creditEntries = new List<string>((config.text).Split(new char[]{'\n','\r'}));
            creditEntries.Add(Settings.LoadVersion()+"\uFFFF22");
            // Remembers the current track so LeaveState can restore it; the volume multiplier
            // drops to 0.25 while credits play.
            previousBGM = AudioManager.current_BGM;
            AudioManager.VolumeMultiplier = 0.25f;
            AudioManager.FadeOutBGM(1f);
            AudioManager.PlayBGM("PRchap1_Instru");
            AudioManager.FadeInBGM(AudioManager.MusicVolume, 1);
        }

		bool mScreenHasFocus = true;
		bool mCreditHasBeenStarted = false;
        /// <summary>
        /// After a modal screen is launched, one frame is skipped. Focus then returns once no
        /// "ModalScreen" object exists, and the credits chain starts on the first frame with focus
        /// and only once.
        /// </summary>
        public void Update(MenuManager mm)
		{
			if(mModalScreenHasJustBeenLaunched)
			{
				mModalScreenHasJustBeenLaunched = false;
			}
			else if(!mScreenHasFocus && GameObject.Find("ModalScreen")==null)
			{
				mScreenHasFocus = true;
			}
			if(mScreenHasFocus && !mCreditHasBeenStarted)
			{
				mCreditHasBeenStarted = true;
                mm.StartCoroutine(spawn());
			}
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                mm.ChangeState(new Settings());
            }
        }

        public void OnGui(MenuManager eh)
        {
        }

        public void OnHitByRayCast(MenuManager eh)
        {

        }

        /// <summary>
        /// Restores the previous music and the full volume multiplier. Setting quit makes any
        /// pending spawn or destroyLater iteration do nothing, after the remaining labels are
        /// destroyed here.
        /// </summary>
        public void LeaveState(MenuManager mm)
        {
            Destroy(mSeparator);
            Destroy(mEulaText);
            Destroy(mPrivacyText);
			AudioManager.FadeOutBGM(1f);
			AudioManager.PlayBGM(previousBGM);
			AudioManager.FadeInBGM(AudioManager.MusicVolume, 1);
			AudioManager.VolumeMultiplier = 1f;
            mm.DestroyButton(backButton);
            backButton = null;
            mm.StopCoroutine("spawn");
            mm.StopCoroutine("destroyLater");
            foreach (GameObject obj in mTexts)
            {
                Destroy(obj);
            }
            mTexts.Clear();
            quit = true;
        }
    }

    /// <summary>
    /// Base for yes/no screens. Subclasses set the title and question keys, then call
    /// base.EnterState, and override the click handlers; Yes and No go in slots 2 and 3.
    /// </summary>
    private class Question : State
    {
		protected GameObject questionObject;
		private GameObject yesButton;
		private GameObject noButton;
		private GameObject backButton;
		protected MenuManager mm;
		
		protected string title = string.Empty;
		protected string question = string.Empty;
		protected string param = string.Empty;
		
		protected Vector3 questionPosition = new Vector3(825, -215, -800f);

		/// <summary>
		/// The question text is a localization key (localization on) at size 28, wrapped at 270;
		/// subclasses may override the whole builder.
		/// </summary>
		public virtual GameObject CreateQuestion(Vector3 pos, string locale)
		{
			GameObject questionObject = new GameObject(locale);
			questionObject.transform.position = pos;
			TextLabel t = questionObject.AddComponent<TextLabel>() as TextLabel;
			t.text = locale;
			t.characterSize = 28;
			t.textFromLocal = true;
			t.textMeshPrefab = "Prefabs/MultiLineParagraphCenter";
			t.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
			t.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
			t.color = new Color(0.49019608f, 0.019607844f, 0f, 1f);
			t.WrapText = true;
			t.MaxWidth = 270f;
			t.Recreate();
			return questionObject;
		}
		
		protected virtual void OnYesClicked(Button button)
		{

		}
		
		protected virtual void OnNoClicked(Button button)
		{

		}
		
		/// <summary>
		/// Reads title and question, so subclasses must assign them before calling this.
		/// </summary>
		public virtual void EnterState(MenuManager mm)
		{
			this.mm = mm;
			mm.SetTitle(title);
			questionObject = CreateQuestion((Vector3)questionPosition, question);
			yesButton = mm.CreateButton(mm.ButtonPositions[2], "YES", OnYesClicked);
			noButton = mm.CreateButton(mm.ButtonPositions[3], "NO", OnNoClicked);
		}
		
		public virtual void Update(MenuManager mm)
		{
		}
		
		public void OnGui(MenuManager eh)
		{
		}
		
		public void OnHitByRayCast(MenuManager eh)
		{
		}
		
		/// <summary>
		/// Removes only what this base created; subclasses remove their own extras after calling
		/// it.
		/// </summary>
		public virtual void LeaveState(MenuManager mm)
		{
			mm.DestroyButton(yesButton);
			yesButton = null;
			mm.DestroyButton(noButton);
			noButton = null;
			Destroy(questionObject);
		}
	}
}
