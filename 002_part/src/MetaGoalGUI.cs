/*
 * Drives the meta-goal screen, where each gold earned in the selected content adds one building
 * stage to a city picture. Start turns the gold count into mUnlockCount, InitSpriteArray walks the
 * unlock order to count how many stages each spot has reached and builds current-stage,
 * locked-preview and cross-fade sprites, and CreateGUI adds the labels and the continue button. A
 * small state machine driven from Update then either plays the unlock animation for a new gold
 * (pause, animate and fade, wait for the continue click, load the next scene) or simply waits for
 * the player to leave. The content's SaveGameIndex (0 for the base game, otherwise the DLC tables)
 * selects the sprite table, the unlock order and the scarab positions, and several methods read
 * the same flags that Start sets.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class MetaGoalGUI : MonoBehaviour
{
    /// <summary>
    /// Describes one building stage: the sprite to show, its position, depth and draw layer. The
    /// shorter constructors chain into the five-argument one, filling in draw layer 0 and an offset
    /// of (0, -64).
    /// </summary>
    class MetaGoalUnlock
    {
        public MetaGoalUnlock(string spriteName, Vector2 position, int zIndex) : this(spriteName, position, zIndex, 0) { }
        public MetaGoalUnlock(string spriteName, Vector2 position, int zIndex, int drawLayer) : this(spriteName, position, zIndex, drawLayer, new Vector2(0, -64)) { }

        public MetaGoalUnlock(string spriteName, Vector2 position, int zIndex, Vector2 offset)
            : this(spriteName, position, zIndex, 0, offset) { }

        public MetaGoalUnlock(string spriteName, Vector2 position, int zIndex, int drawLayer, Vector2 offset)
        {
            mSpriteName = spriteName;
            mPosition = position;
            // Depths are stored below -720, so a larger zIndex lies further toward negative Z;
            // e.g. the base table's zIndex 5 gives -725 and DLC step 14 gives -734.
            mZIndex = -720 - zIndex;
            mDrawLayer = drawLayer;
            // The offset is passed through the Offset3_2 extension, starting from the zero vector,
            // rather than stored as given.
            mOffset = Vector2.zero.Offset3_2(offset);
        }

        public string mSpriteName;
        public Vector2 mPosition;
        public int mZIndex;
        public int mDrawLayer;
        public Vector2 mOffset;
    }

    /// <summary>
    /// Scarab animation centres in screen coordinates, one per base-game gold, read at index unlock
    /// count minus one; the last entry is also used for the game-finished unlock. AddIdentifier and
    /// AddNewIdentifierSprite read this list too, negating y where a world position is needed.
    /// </summary>
    readonly List<Vector2> ScarabAnimGoldPos = new List<Vector2>()
    {
        new Vector2(460,465), new Vector2(460,465), new Vector2(858,549), new Vector2(858,549), new Vector2(858,549), new Vector2(858,549), new Vector2(235,431), new Vector2(235,431), new Vector2(387,391), new Vector2(387,391),
        new Vector2(121,381), new Vector2(121,381), new Vector2(121,381), new Vector2(570,402), new Vector2(570,402), new Vector2(750,443), new Vector2(750,443), new Vector2(750,443), new Vector2(940,400), new Vector2(940,400),
        new Vector2(940,400), new Vector2(725,378), new Vector2(725,378), new Vector2(600,555), new Vector2(600,555), new Vector2(440,545), new Vector2(440,545), new Vector2(700,555), new Vector2(700,555), new Vector2(213,318),
        new Vector2(213,318), new Vector2(615,479), new Vector2(615,479), new Vector2(315,512), new Vector2(885,347), new Vector2(340, 304), new Vector2(885,347), new Vector2(340,304), new Vector2(755,300), new Vector2(755,300), new Vector2(315,512),
        new Vector2(755,300), new Vector2(545, 295)
    }; // 43 positions

    /// <summary>
    /// DLC counterpart of ScarabAnimGoldPos, read at unlock count minus one; its last entry (index
    /// 15) is used when the DLC is finished.
    /// </summary>
    readonly List<Vector2> ScarabAnimDLCGoldPos = new List<Vector2>()
    {
        new Vector2(558,532), new Vector2(541,483), new Vector2(548,443), new Vector2(352,526), new Vector2(585,563),
        new Vector2(692,412), new Vector2(558,297), new Vector2(529,281), new Vector2(540,210), new Vector2(539,250),
        new Vector2(783,470), new Vector2(767,451), new Vector2(394,541), new Vector2(500,390), new Vector2(536,415),
        new Vector2(536,415)
    };
    
    /// <summary>
    /// Per-content stage tables: index 0 holds one array per SpotEnum value (19 arrays, 43 stages
    /// in all), index 1 one single-stage array per SpotEnumDLC1 step. Within an array, element n is
    /// the picture after the spot's (n+1)-th unlock, and the last element doubles as the faint
    /// locked preview. Each array's length matches how often its spot appears in the matching
    /// unlock order, e.g. HouseB has four stages and four UnlockOrder entries.
    /// </summary>
    private readonly List<List<MetaGoalUnlock[]>> SpotsList = new List<List<MetaGoalUnlock[]>>() { 
        new List<MetaGoalUnlock[]>()
        {
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state3".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state10".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state4".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state12".ToString(), new Vector2(0, 0), 5), new MetaGoalUnlock("assets_state36".ToString(), new Vector2(0, 0), 5), new MetaGoalUnlock("assets_state41".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state17".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state23".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state18".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state24".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state7".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state31".ToString(), new Vector2(0, 0), 5), new MetaGoalUnlock("assets_state35".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state39".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state29".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state6".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state14".ToString(), new Vector2(0, 0), 5)},
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state2".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state9".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state1".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state8".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state5".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state11".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state15".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state20".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state22".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state16".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state19".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state25".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state21".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state26".ToString(), new Vector2(0, 0), 5), new MetaGoalUnlock("assets_state38".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state27".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state32".ToString(), new Vector2(0, 0), 5), new MetaGoalUnlock("assets_state37".ToString(), new Vector2(0, 0), 5),  },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state28".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state33".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state42".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state40".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state43".ToString(), new Vector2(0, 0), 5) , new MetaGoalUnlock("assets_state30".ToString(), new Vector2(0, 0), 5), new MetaGoalUnlock("assets_state34".ToString(), new Vector2(0, 0), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("assets_state44".ToString(), new Vector2(0, 0), 5) },
        },
        new List<MetaGoalUnlock[]>()
        {
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state1", new Vector2(0, 25), 0) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state2", new Vector2(0, 25), 1) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state3", new Vector2(0, 25), 2) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state4", new Vector2(0, 25), 3) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state5", new Vector2(0, 25), 4) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state6", new Vector2(0, 25), 5) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state7", new Vector2(0, 25), 6) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state8", new Vector2(0, 25), 7) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state9", new Vector2(0, 25), 8) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state10", new Vector2(0, 25), 9) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state11", new Vector2(0, 25), 10) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state12", new Vector2(0, 25), 11) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state13", new Vector2(0, 25), 12) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state14", new Vector2(0, 25), 13) },
            new MetaGoalUnlock[] {           new MetaGoalUnlock("dlc_assets_state15", new Vector2(0, 25), 14) },
        }
    };
    /// <summary>
    /// Set in Start to the SpotsList entry for the selected content; InitSpriteArray indexes it by
    /// spot value, so it must be assigned before that call.
    /// </summary>
    private List<MetaGoalUnlock[]> Spots = new List<MetaGoalUnlock[]>();

    /// <summary>
    /// Unlock counts at which a base-game spot receives its final stage, in ascending order: 2
    /// completes HouseA (order entries 0 and 1), 6 completes HouseB, and 43 the Karnak temple. A
    /// count's position in this list is the number of identifiers that should exist once it is
    /// reached.
    /// </summary>
    readonly List<int> SpecialBuildingEndStep = new List<int>()
    {
        2,6,8,10,13,15,18,21,23,25,27,29,31,33,37,38,41,42,43
    };

    /// <summary>
    /// Current-stage sprites of spots that are not being animated; ClearSprite frees exactly these.
    /// </summary>
    HashSet<Sprite> mSprites = new HashSet<Sprite>();
    /// <summary>
    /// Final-stage previews of spots that are not yet complete; they pulse through StartLockedTween
    /// and are freed separately from mSprites.
    /// </summary>
    HashSet<Sprite> mLockedSprites = new HashSet<Sprite>();
    /// <summary>
    /// Identifier objects in creation order; their count sets each new TextID suffix and gates
    /// IsIdentifierNeeded.
    /// </summary>
    List<GameObject> mIdentifierList = new List<GameObject>();
    /// <summary>
    /// Created in CreateButton; the waiting states enable it.
    /// </summary>
    Button continueButton;
    /// <summary>
    /// Base-game gold order: entry i names the spot that gains a stage with the (i+1)-th gold. It
    /// has 43 entries, each spot repeated as many times as it has stages in the first SpotsList
    /// table.
    /// </summary>
    readonly SpotEnum[] UnlockOrder = new SpotEnum[] { SpotEnum.HouseA, SpotEnum.HouseA, SpotEnum.HouseB, SpotEnum.HouseB, SpotEnum.HouseB, SpotEnum.HouseB, SpotEnum.BastetTemple, SpotEnum.BastetTemple, SpotEnum.HouseC, SpotEnum.HouseC,
                                                       SpotEnum.AnubisTemple, SpotEnum.AnubisTemple, SpotEnum.AnubisTemple, SpotEnum.HouseD, SpotEnum.HouseD,
                                                       SpotEnum.Sanctuary, SpotEnum.Sanctuary, SpotEnum.Sanctuary, SpotEnum.TaweretTemple, SpotEnum.TaweretTemple, SpotEnum.TaweretTemple, SpotEnum.Fountain, SpotEnum.Fountain, SpotEnum.Sarcophage, SpotEnum.Sarcophage, SpotEnum.Market, SpotEnum.Market, SpotEnum.Statue, SpotEnum.Statue, SpotEnum.HatorTemple, SpotEnum.HatorTemple, SpotEnum.Obelisk, SpotEnum.Obelisk,
                                                       SpotEnum.Port, SpotEnum.HeqetTemple, SpotEnum.KhnoumTemple, SpotEnum.HeqetTemple, SpotEnum.KhnoumTemple, SpotEnum.ThotTemple, SpotEnum.ThotTemple, SpotEnum.Port, SpotEnum.ThotTemple, SpotEnum.KarnakTemple};


    /// <summary>
    /// DLC gold order: one step per gold, and each step has a single stage.
    /// </summary>
    readonly SpotEnumDLC1[] UnlockOrderDLC1 = new SpotEnumDLC1[] { SpotEnumDLC1.Step0, SpotEnumDLC1.Step1, SpotEnumDLC1.Step2, SpotEnumDLC1.Step3, SpotEnumDLC1.Step4,
                                                            SpotEnumDLC1.Step5, SpotEnumDLC1.Step6, SpotEnumDLC1.Step7, SpotEnumDLC1.Step8, SpotEnumDLC1.Step9,
                                                            SpotEnumDLC1.Step10, SpotEnumDLC1.Step11, SpotEnumDLC1.Step12, SpotEnumDLC1.Step13, SpotEnumDLC1.Step14};
    /// <summary>
    /// Copied from the save in Start and cleared there, so the unlock animation plays only on the
    /// first visit after a new gold.
    /// </summary>
    bool lastLevelGoldJustUnlocked;
    /// <summary>
    /// Golds represented on screen, capped at the unlock order length in Start; the cheat keys may
    /// change it later.
    /// </summary>
    int mUnlockCount = 0;
    /// <summary>
    /// True when the whole content has just been finished: taken from the scene parameters, or for
    /// DLC once level 15 is completed, as long as PyramidAlreadyUnlocked is not yet set.
    /// </summary>
    bool mGameFinishedUnlock;
    TextLabel mUnlockCountBottomLabel;
    TextLabel mUnlockBarCountLabel;
    TextLabel mUnlockCountTopLabel;
    TextLabel mCityNameLabel;

    /// <summary>
    /// mPreviousSprite is the spot's prior stage and mUnlockedSprite the newly earned one;
    /// UpdateUnlockedSpriteAlpha cross-fades between them.
    /// </summary>
    Sprite mPreviousSprite;
    Sprite mUnlockedSprite;
    Sprite mHourglassSprite;
    Sprite NewIdentifierUnlocked = null;
    /// <summary>
    /// Spot value of the most recent unlock, or -1 when no gold counts; InitSpriteArray computes
    /// it.
    /// </summary>
    int lastUnlocked;

    /// <summary>
    /// Seconds: the pause before the animation, the full animation length, the delay in
    /// StateWaitForExitAfterUnlock, and the fade that closes the animation.
    /// </summary>
    const float WAIT_TIME_BEFORE_UNLOCK_PROCESS = 0.5f;
    const float WAIT_TIME_DURING_UNLOCK_PROCESS = 5;
    const float WAIT_TIME_AFTER_UNLOCK_PROCESS = 2.5f;
    const float UNLOCK_FADE_TIME = 1;
    /// <summary>
    /// Time.time recorded at the end of Start.
    /// </summary>
    float MetagoalEnterTime;
    /// <summary>
    /// Starts as a do-nothing state so Update can call mCurrentState before Start has chosen a real
    /// state.
    /// </summary>
    State mCurrentState = new StateNull();

    public MetaGoalGUI()
    {
    }

    /// <summary>
    /// Spot values index the first SpotsList table and key the per-spot counts in InitSpriteArray;
    /// Maximum is an alias of KarnakTemple.
    /// </summary>
    enum SpotEnum
    {
        None = -1,

        HouseA = 0,
        HouseB = 1,
        HouseC = 2,
        HouseD = 3,
        Sanctuary = 4,
        Sarcophage = 5,
        Market = 6,
        Port = 7,
        Statue = 8,
        Obelisk = 9,
        Fountain = 10,
        BastetTemple = 11,
        HeqetTemple = 12,
        TaweretTemple = 13,
        AnubisTemple = 14,
        HatorTemple = 15,
        KhnoumTemple = 16,
        ThotTemple = 17,
        KarnakTemple = 18,

        Maximum = 18
    };
    /// <summary>
    /// DLC steps index the second SpotsList table; Maxiumum is an alias of Step14.
    /// </summary>
    enum SpotEnumDLC1
    {
        None = -1,

        Step0 = 0,
        Step1 = 1,
        Step2 = 2,
        Step3 = 3,
        Step4 = 4,
        Step5 = 5,
        Step6 = 6,
        Step7 = 7,
        Step8 = 8,
        Step9 = 9,
        Step10 = 10,
        Step11 = 11,
        Step12 = 12,
        Step13 = 13,
        Step14 = 14,
        Maxiumum = 14,
    }
    /// <summary>
    /// Screen phases; ChangeState calls LeaveState on the old phase before EnterState on the new
    /// one, and the MonoBehaviour Update calls Update once per frame.
    /// </summary>
    interface State
    {
        void EnterState(MetaGoalGUI eh);
        void Update(MetaGoalGUI eh);
        void LeaveState(MetaGoalGUI eh);
    }

    /// <summary>
    /// Leaving before entering lets a phase unsubscribe from the button or add identifiers before
    /// the next phase starts.
    /// </summary>
    void ChangeState(State newState)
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
    /// Builds the scenery for the selected content by appending its SaveGameIndex to each prefab
    /// path, e.g. index 1 loads Prefabs/BackgroundMetaGoal1.
    /// </summary>
    void Awake()
    {

        Camera camera = GameObject.Find("AutoAdjustingCamera").GetComponent<Camera>();


        // Releases assets that are no longer referenced before this scene's prefabs are loaded.
        Resources.UnloadUnusedAssets();
        GameObject instantiatedBackground = Instantiate(AssetLoader.Load<GameObject>("Prefabs/BackgroundMetaGoal" + EpisodesManager.Instance.SelectedContent.SaveGameIndex)) as GameObject;
        instantiatedBackground.name = "BackgroundScene3D";
        GameObject instantiatedForeground = Instantiate(AssetLoader.Load<GameObject>("Prefabs/ForegroundMetaGoal" + EpisodesManager.Instance.SelectedContent.SaveGameIndex)) as GameObject;
        // The foreground takes the same object name as the background.
        instantiatedForeground.name = "BackgroundScene3D";

        GameObject borderLeft = Instantiate(AssetLoader.Load<GameObject>("Prefabs/BorderLeftMetagoal" + EpisodesManager.Instance.SelectedContent.SaveGameIndex)) as GameObject;
        borderLeft.name = "BorderLeft";
        // Each border's RectangleScript is handed the scene camera found above.
        borderLeft.GetComponent<RectangleScript>().camera = camera;
        
        GameObject borderRight = Instantiate(AssetLoader.Load<GameObject>("Prefabs/BorderRightMetagoal" + EpisodesManager.Instance.SelectedContent.SaveGameIndex)) as GameObject;
        borderRight.name = "BorderRight";
        borderRight.GetComponent<RectangleScript>().camera = camera;
    }

    void OnDestroy() { }
    public void InitSpriteArray()
    {
        // Maps each spot value to how many of its stages the first mUnlockCount golds have
        // reached.
        Dictionary<int, int> UnlockCount = new Dictionary<int, int>();

        lastUnlocked = -1;

        if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
        {
            int index = 0;
            // Every spot gets a key, even with zero unlocks, so the loop below can still create
            // its locked preview. For mUnlockCount 7 the first seven entries give HouseA 2, HouseB
            // 4 and BastetTemple 1, and lastUnlocked becomes BastetTemple.
            foreach (SpotEnum pos in UnlockOrder)
            {
                if (!UnlockCount.ContainsKey((int)pos))
                {
                    UnlockCount[(int)pos] = 0;
                }
                if (index < mUnlockCount)
                {
                    lastUnlocked = (int)pos;

                    UnlockCount[(int)pos]++;
                }
                index++;
            }
            // A finished game forces the final spot to be the one animated; Start sets
            // PyramidAlreadyUnlocked only after this method has run, so the test still sees it
            // unset.
            if (mGameFinishedUnlock && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked)
            {
                lastUnlocked = (int)SpotEnum.KarnakTemple;
            }
        }
        else
        {
            int index = 0;
            foreach (SpotEnumDLC1 pos in UnlockOrderDLC1)
            {
                if (!UnlockCount.ContainsKey((int)pos))
                {
                    UnlockCount[(int)pos] = 0;
                }
                if (index < mUnlockCount)
                {
                    lastUnlocked = (int)pos;

                    UnlockCount[(int)pos]++;
                }
                index++;
            }
            if (mGameFinishedUnlock && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked)
            {
                // 18 - 4 equals 14, the value of SpotEnumDLC1.Step14.
                lastUnlocked = (int)SpotEnum.KarnakTemple - 4;
            }
        }
        // For each spot, the final-stage preview is added while stages remain, then the current
        // stage is drawn on the even layer (layer*2) with the preview on the odd layer above it
        // (layer*2+1).
        foreach (KeyValuePair<int, int> toUnlock in UnlockCount)
        {
            if (toUnlock.Value < Spots[toUnlock.Key].Length)
            {
                // The preview uses the array's last element; e.g. HouseB with 2 of 4 stages
                // previews its fourth stage.
                MetaGoalUnlock unlock = Spots[toUnlock.Key][Spots[toUnlock.Key].Length - 1];
                Sprite spot = SpriteSet.InstanciateSprite(unlock.mSpriteName);
                spot.SetPosition(unlock.mPosition);
                spot.SetZ(unlock.mZIndex);
                spot.SetDrawLayer(unlock.mDrawLayer * 2 + 1);
                spot.hidden = false;
                mLockedSprites.Add(spot);
            }
            // Spots with no unlock get only the preview.
            if (toUnlock.Value <= 0)
                continue;
            // The count is 1-based, so a count of 2 selects the second stage.
            MetaGoalUnlock unlocked = Spots[toUnlock.Key][toUnlock.Value - 1];
            Sprite sprite = SpriteSet.InstanciateSprite(unlocked.mSpriteName);
            sprite.hidden = false;
            sprite.SetPosition(unlocked.mPosition);
            sprite.SetZ(unlocked.mZIndex);
            sprite.SetDrawLayer(unlocked.mDrawLayer * 2);

            // When an animation is due, the newest spot is held in mUnlockedSprite on the odd
            // layer instead of mSprites, and its prior stage, if any, becomes mPreviousSprite for
            // the cross-fade; with a count of 1 there is no prior stage and only the new stage
            // fades in.
            if (lastUnlocked == toUnlock.Key)
            {
                if (lastLevelGoldJustUnlocked || mGameFinishedUnlock)
                {
                    mUnlockedSprite = sprite;
                    sprite.SetDrawLayer(unlocked.mDrawLayer * 2 + 1);
                    if (toUnlock.Value > 1)
                    {
                        MetaGoalUnlock previousUnlock = Spots[toUnlock.Key][toUnlock.Value - 2];
                        mPreviousSprite = SpriteSet.InstanciateSprite(previousUnlock.mSpriteName);
                        mPreviousSprite.hidden = false;
                        mPreviousSprite.SetPosition(previousUnlock.mPosition);
                        mPreviousSprite.SetZ(previousUnlock.mZIndex);
                        mPreviousSprite.SetDrawLayer(previousUnlock.mDrawLayer * 2);
                    }
                    continue;
                }
            }
            mSprites.Add(sprite);
        }
    }

    /// <summary>
    /// Order matters: the save flags are consumed first, Spots and mUnlockCount are set before
    /// InitSpriteArray, and the GUI exists before a state enables the continue button.
    /// </summary>
    void Start()
    {
        AdjustCameraPosition();



        // The just-unlocked flag is cleared and saved at once, so it is acted on only once.
        lastLevelGoldJustUnlocked = SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked;
        SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.LastLevelGoldJustUnlocked = false;
        SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
        ParamsObject paramObject = LoadLevelHelper.ParamObject;
        mGameFinishedUnlock = paramObject.mGameFinished;
        // The game-finished parameter is consumed the same way.
        paramObject.mGameFinished = false;

        // The DLC also counts as finished once level 15 is completed, until the pyramid flag
        // records it.
        if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 1 && ProgressManager.HighestLevelCompleted >= 15 && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked)
        {
            mGameFinishedUnlock = true;
        }

        Spots = SpotsList[(int)EpisodesManager.Instance.SelectedContent.SaveGameIndex];

        if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
        {
            // Golds beyond the order length are ignored, e.g. 50 golds give 43 in the base game
            // and 15 in the DLC.
            mUnlockCount = Mathf.Min(SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount(), UnlockOrder.Length);
        }
        else
        {
            mUnlockCount = Mathf.Min(SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount(), UnlockOrderDLC1.Length);
        }



        InitSpriteArray();
        CreateGUI();

        // Animate only for a new gold or a first-time finish; otherwise go straight to waiting for
        // the player to leave.
        if (lastLevelGoldJustUnlocked || (mGameFinishedUnlock && !SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked))
        {
            if (mGameFinishedUnlock)
            {
                // Recorded after InitSpriteArray has used the unset flag, so later visits no
                // longer force the final spot.
                SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.PyramidAlreadyUnlocked = true;
                SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.Save();
            }
            if (mUnlockedSprite != null)
            {
                // The new stage starts at zero alpha so the fade in StateProcessUnlock reveals it.
                mUnlockedSprite.SetColor(new Color(0, 0, 0, 0));
            }
            ChangeState(new StateWait());
        }
        else
        {
            ChangeState(new StateWaitForExit());
        }

        // After a new gold, identifiers are added when StateProcessUnlock ends instead, so the
        // newest one appears after the animation.
        if (!lastLevelGoldJustUnlocked)
        {
            InitIdentifier();
        }


        // Locked previews start at zero alpha before their looping tween is attached.
        UpdatePulse(0);
        StartLockedTween();

        MetagoalEnterTime = Time.time;
    }

    /// <summary>
    /// Moves the camera vertically by the value Offset3_2Y returns for (0, -64).
    /// </summary>
    static void AdjustCameraPosition()
    {
        float screenOffset = Extensions.Offset3_2Y(0, -64);
        AutoAdjustingCamera camera = GameObject.Find("AutoAdjustingCamera").GetComponent<AutoAdjustingCamera>();
        camera.transform.position += new Vector3(0, screenOffset, 0);
    }

    void CreateGUI()
    {
        CreateCityNameLabel();
        CreateUnlockProgressLabel();
        CreateButton();
    }

    /// <summary>
    /// The text comes already localized, hence textFromLocal false; the pressed scales shrink the
    /// label to 90%.
    /// </summary>
    static Button.TextLabel CreateTextLabelForButton(StringSizePair locale)
    {
        Button.TextLabel buttonLabel = new Button.TextLabel();
        buttonLabel.characterSize = locale.fontSize;
        buttonLabel.text = locale.str;
        buttonLabel.color = GUIConstant.RED_GOLD_TIME;
        buttonLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        buttonLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
        buttonLabel.position = new Vector2(0, 0);
        buttonLabel.pressedPositionScale = 0.9f;
        buttonLabel.pressedScale = 0.9f;
        buttonLabel.textFromLocal = false;
        return buttonLabel;
    }

    /// <summary>
    /// The button starts disabled; StateWaitForClickToContinueAfterUnlock or StateWaitForExit
    /// enables it.
    /// </summary>
    void CreateButton()
    {
        GameObject buttonObject = Instantiate(AssetLoader.Load<GameObject>("GUI/Button")) as GameObject;
        buttonObject.name = "BackButton";
        continueButton = buttonObject.GetComponent<Button>();
        continueButton.Init("button_main_medium_normal".ToString(), "button_main_medium_down".ToString(), "button_main_medium_rollover".ToString(), "button_main_medium_disable".ToString(), new Vector2(360, 687), string.Empty, 0, true, false, false, string.Empty, string.Empty, CreateTextLabelForButton(LocalizationManager.GetLocalizedText("CLICK_TO_CONTINUE_SHORT")));
        buttonObject.AddComponent<MetaGoalBackButton>();
        continueButton.SetEnabled(false);
    }

    /// <summary>
    /// index is a 1-based unlock count; the marker sits at that gold's scarab position with y
    /// negated for world space, and its text key gets the 1-based identifier number, e.g. the third
    /// identifier reads METAGOAL_DESCRIPTION_3.
    /// </summary>
    void AddIdentifier(int index)
    {
        GameObject instantiated = Instantiate(AssetLoader.Load<GameObject>("Prefabs/MetaGoalIdentifier")) as GameObject;
        instantiated.transform.position = new Vector2(ScarabAnimGoldPos[index - 1].x, -ScarabAnimGoldPos[index - 1].y);
        mIdentifierList.Add(instantiated);
        instantiated.GetComponent<MetaGoalIdentifier>().TextID = "METAGOAL_DESCRIPTION_" + mIdentifierList.Count;

    }

    /// <summary>
    /// Replaces any previous arrow with a new animated one hovering 75 units above the current
    /// gold's scarab position and bobbing on a looping tween.
    /// </summary>
    private void AddNewIdentifierSprite()
    {
        if (NewIdentifierUnlocked != null)
        {
            NewIdentifierUnlocked.FreeSprite();
            NewIdentifierUnlocked = null;
        }
        NewIdentifierUnlocked = SpriteSet.InstanciateAnimatedSprite("tuto1_arrow_down");
        NewIdentifierUnlocked.SetSizeXY(40, 50);
        // (int)SpotEnumDLC1.Step14 + 15 is 29, so the arrow for the 29th gold is nudged 5 units
        // left.
        if (mUnlockCount == (int)SpotEnumDLC1.Step14 + 15)
            NewIdentifierUnlocked.SetCenterPosition(new Vector2(ScarabAnimGoldPos[mUnlockCount - 1].x - 5, ScarabAnimGoldPos[mUnlockCount - 1].y - 75));
        else
            NewIdentifierUnlocked.SetCenterPosition(new Vector2(ScarabAnimGoldPos[mUnlockCount - 1].x, ScarabAnimGoldPos[mUnlockCount - 1].y - 75));

        // Two scale steps and two position steps, each lasting 0.6 s with the second delayed 0.6
        // s; the position goes to the arrow's centre (y negated) and then 15 units lower at z
        // -850, and loopArray repeats the cycle.
        UnityTween tween = NewIdentifierUnlocked.GetGameObject().AddComponent<UnityTween>();
        tween.scales = new TweenScaleObject[2];
        tween.positions = new TweenPositionObject[2];

        float gameSpeedModifier = 1; 

        TweenScaleObject scaleObject = new TweenScaleObject();
        scaleObject.delay = 0;
        scaleObject.ease = Ease.EaseOutSine;
        scaleObject.totalTime = 0.6f * gameSpeedModifier;
        scaleObject.tweenValue.x = 1;
        scaleObject.tweenValue.y = 1;
        scaleObject.tweenValue.z = 0;
        tween.scales[0] = scaleObject;
        scaleObject = new TweenScaleObject();
        scaleObject.delay = 0.6f;
        scaleObject.ease = Ease.EaseOutSine;
        scaleObject.totalTime = 0.6f * gameSpeedModifier;
        scaleObject.tweenValue.x = 0.8f;
        scaleObject.tweenValue.y = 0.6f;
        scaleObject.tweenValue.z = 0;
        tween.scales[1] = scaleObject;


        TweenPositionObject positionObject = new TweenPositionObject();
        positionObject.delay = 0;
        positionObject.ease = Ease.EaseOutSine;
        positionObject.totalTime = 0.6f;
        positionObject.tweenValue.x = NewIdentifierUnlocked.GetCenterPosition().x;
        positionObject.tweenValue.y = -NewIdentifierUnlocked.GetCenterPosition().y;
        positionObject.tweenValue.z = -850;
        tween.positions[0] = positionObject;
        positionObject = new TweenPositionObject();
        positionObject.delay = 0.6f;
        positionObject.ease = Ease.EaseOutSine;
        positionObject.totalTime = 0.6f;
        positionObject.tweenValue.x = NewIdentifierUnlocked.GetCenterPosition().x;
        positionObject.tweenValue.y = -NewIdentifierUnlocked.GetCenterPosition().y - 15;
        positionObject.tweenValue.z = -850;
        tween.positions[1] = positionObject;


        tween.loopArray = true;
        tween.Start();
    }

    /// <summary>
    /// Only the base game uses identifiers. True when index is a completion count from
    /// SpecialBuildingEndStep and fewer identifiers exist than its 1-based position there, e.g.
    /// index 8 is position 3, so it is needed while at most two exist.
    /// </summary>
    bool IsIdentifierNeeded(int index)
    {
        if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0 && SpecialBuildingEndStep.Contains(index) && mIdentifierList.Count < SpecialBuildingEndStep.IndexOf(index) + 1)
            return true;
        return false;
    }

    /// <summary>
    /// Walks counts 1..mUnlockCount in order, so identifiers are created in SpecialBuildingEndStep
    /// order and ones that already exist are skipped.
    /// </summary>
    void InitIdentifier()
    {
        for (int index = 1; index <= mUnlockCount; index++)
        {
            if (IsIdentifierNeeded(index))
            {
                AddIdentifier(index);
            }
        }
    }

    /// <summary>
    /// The text comes from a localized string in which @@ becomes a line break and %% the profile
    /// name.
    /// </summary>
    void CreateCityNameLabel()
    {
        GameObject labelGameObject = new GameObject("CityNameLabel");
        labelGameObject.transform.position = new Vector3(675, -715, -830);

        mCityNameLabel = labelGameObject.AddComponent<TextLabel>();
        string CityName = string.Empty ; 

        if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
        {
        CityName = LocalizationManager.GetLocalizedText("META_GOAL_CITY_NAME").str;

        }
        else
        {
        CityName = LocalizationManager.GetLocalizedText("META_GOAL_CITY_NAME_DLC1").str;
        
        }
        CityName = CityName.Replace("@@", "\n");
        CityName = CityName.Replace("%%", SaveGameGlobals.Instance.CurrentProfile.ProfileName);
        mCityNameLabel.text = CityName;
        mCityNameLabel.characterSize = 30;
        mCityNameLabel.textFromLocal = false;

        mCityNameLabel.textMeshPrefab = "Prefabs/ButtonText";
        mCityNameLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mCityNameLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mCityNameLabel.color = GUIConstant.RED_CONTINUE;
        mCityNameLabel.WrapText = false;
        mCityNameLabel.MaxWidth = 0;
        mCityNameLabel.Recreate();
    }

    /// <summary>
    /// Draws the progress fraction: the current count on top, a bar of underscores, and the total
    /// below, plus an hourglass icon to the left. The base total is 18 + 25 = 43 and the DLC total
    /// 14 + 1 = 15, matching the unlock order lengths.
    /// </summary>
    void CreateUnlockProgressLabel()
    {
        Vector3 initPosition = new Vector3(892, -715, -830);
        GameObject labelGameObject = new GameObject("UnlockTotalLabel");
        labelGameObject.transform.position = initPosition;

        mUnlockCountBottomLabel = labelGameObject.AddComponent<TextLabel>();
        if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
            mUnlockCountBottomLabel.text = "   " + ((int)SpotEnum.KarnakTemple + 25);
        else
            mUnlockCountBottomLabel.text = "   " + ((int)SpotEnumDLC1.Step14 + 1);
        mUnlockCountBottomLabel.characterSize = 40;

        mUnlockCountBottomLabel.textFromLocal = false;
        mUnlockCountBottomLabel.textMeshPrefab = "Prefabs/ButtonText";
        mUnlockCountBottomLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mUnlockCountBottomLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mUnlockCountBottomLabel.color = GUIConstant.RED_CONTINUE;


        mUnlockCountBottomLabel.WrapText = true;
        mUnlockCountBottomLabel.MaxWidth = 20;
        mUnlockCountBottomLabel.Recreate();

        Vector3 bar2position = initPosition + new Vector3(0, 25, 0);

        labelGameObject = new GameObject("UnlockTopLabel Bar");
        labelGameObject.transform.position = bar2position;

        mUnlockCountTopLabel = labelGameObject.AddComponent<TextLabel>();
        // The top number is clamped to 0..43 for either content.
        mUnlockCountTopLabel.text = Mathf.Clamp(mUnlockCount, 0, (int)SpotEnum.KarnakTemple + 25).ToString();
        mUnlockCountTopLabel.characterSize = 40;
        mUnlockCountTopLabel.textFromLocal = false;

        mUnlockCountTopLabel.textMeshPrefab = "Prefabs/ButtonText";
        mUnlockCountTopLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mUnlockCountTopLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mUnlockCountTopLabel.color = GUIConstant.RED_CONTINUE;
        mUnlockCountTopLabel.WrapText = false;
        mUnlockCountTopLabel.MaxWidth = 0;
        mUnlockCountTopLabel.Recreate();

        Vector3 barPosition = initPosition + new Vector3(0, 10, 0);

        labelGameObject = new GameObject("Unlock Bar");
        labelGameObject.transform.position = barPosition;

        mUnlockBarCountLabel = labelGameObject.AddComponent<TextLabel>();
        mUnlockBarCountLabel.text = "__";
        mUnlockBarCountLabel.characterSize = 40;
        mUnlockBarCountLabel.textFromLocal = false;

        mUnlockBarCountLabel.textMeshPrefab = "Prefabs/ButtonText";
        mUnlockBarCountLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlack");
        mUnlockBarCountLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
        mUnlockBarCountLabel.color = GUIConstant.MY_CITY_ROCK_TEXT;
        mUnlockBarCountLabel.WrapText = false;
        mUnlockBarCountLabel.MaxWidth = 0;
        mUnlockBarCountLabel.Recreate();

        // The hourglass is made only once, so the cheat path that destroys and recreates the
        // labels does not duplicate it; sprite positions use a flipped y, hence -initPosition.y.
        if (mHourglassSprite == null)
        {
            mHourglassSprite = SpriteSet.InstanciateSprite("bar_hourglass_1");
            mHourglassSprite.hidden = false;
            mHourglassSprite.SetPosition(initPosition.x - 62, -initPosition.y - 26);
            mHourglassSprite.SetZ(initPosition.z);
            mHourglassSprite.SetSizeXY(mHourglassSprite.width * 1.3f, mHourglassSprite.height * 1.3f);
        }
    }
    void Update()
    {
        // The arrow sprite is transformed by hand each frame.
        if (NewIdentifierUnlocked != null)
        {
            NewIdentifierUnlocked.Transform();
        }
        mCurrentState.Update(this);

        // A click during the animation jumps to its end.
        if (Input.GetMouseButtonDown(0) && mCurrentState is StateProcessUnlock)
        {
            SkipUnlockProcessing();
        }

        // Debug cheats: Q resets, W adds and E removes a gold, clamped to 0..43; any change frees
        // every sprite group and rebuilds the sprites, pulse tweens and progress labels.
        if (ConfigSwitcher.IsCheatEnabled)
        {
            int prevValue = mUnlockCount;
            if (Input.GetKeyDown(KeyCode.Q))
            {
                mUnlockCount = 0;
            }
            if (Input.GetKeyDown(KeyCode.W))
            {
                mUnlockCount++;
                if (IsIdentifierNeeded(mUnlockCount))
                {
                    // W also shows the identifier arrow and marker when the new count completes a
                    // building.
                    AddNewIdentifierSprite();
                    AddIdentifier(mUnlockCount);
                }
            }
            if (Input.GetKeyDown(KeyCode.E))
            {
                mUnlockCount--;
            }
            mUnlockCount = Mathf.Clamp(mUnlockCount, 0, (int)SpotEnum.KarnakTemple + 25);

            if (prevValue != mUnlockCount)
            {
                // mUnlockedSprite and mPreviousSprite are not in mSprites, so each group is freed
                // on its own before InitSpriteArray recreates them.
                ClearSprite();

                foreach (Sprite sprite in mLockedSprites)
                {
                    sprite.FreeSprite();
                }
                mLockedSprites.Clear();
                if (mUnlockedSprite != null)
                {
                    mUnlockedSprite.FreeSprite();
                }
                mUnlockedSprite = null;
                if (mPreviousSprite != null)
                {
                    mPreviousSprite.FreeSprite();
                }
                mPreviousSprite = null;
                InitSpriteArray();
                UpdatePulse(0);
                StartLockedTween();
                // The labels are found by the names CreateUnlockProgressLabel gave them.
                Destroy(GameObject.Find("UnlockTotalLabel"));
                Destroy(GameObject.Find("UnlockTopLabel Bar"));
                Destroy(GameObject.Find("Unlock Bar"));
                CreateUnlockProgressLabel();
            }
        }
    }

    /// <summary>
    /// Skipping finishes the animation, shows the new stage at full alpha and moves on; leaving
    /// StateProcessUnlock then adds identifiers as in the normal path.
    /// </summary>
    void SkipUnlockProcessing()
    {
        MetaGoalAnimation animation = GameObject.Find("MetaGoalUnlockAnimation").GetComponent<MetaGoalAnimation>();
        if (animation != null)
        {
            animation.SkipAnimation();
            UpdateUnlockedSpriteAlpha(1.0f);
            ChangeState(new StateWaitForClickToContinueAfterUnlock());
        }
    }

    /// <summary>
    /// Only adjusts the count; callers rebuild the sprites themselves.
    /// </summary>
    public void ChangeUnlockCount(int variation)
    {
        mUnlockCount += variation;
    }
    public void ClearSprite()
    {
        foreach (Sprite sprite in mSprites)
        {
            sprite.FreeSprite();
        }
        mSprites.Clear();
    }

    /// <summary>
    /// Shifted 50 units right like the animation centre; falls back to (512, 512) when nothing is
    /// being unlocked.
    /// </summary>
    public Vector2 GetUnlockedSpriteCenterPosition()
    {
        if (mUnlockedSprite != null)
        {
            return mUnlockedSprite.GetCenterPosition() + new Vector2(50.0f, 0);
        }
        return new Vector2(512.0f, 512.0f);
    }
    /// <summary>
    /// Falls back to 128 by 128 when there is no unlocked sprite.
    /// </summary>
    Vector2 GetUnlockedSpriteSize()
    {
        if (mUnlockedSprite != null)
        {
            return new Vector2(mUnlockedSprite.width, mUnlockedSprite.height);
        }
        return new Vector2(128, 128);
    }

    /// <summary>
    /// Cross-fade: a percent of 0.25 leaves the old stage at alpha 0.75 and the new one at 0.25.
    /// </summary>
    public void UpdateUnlockedSpriteAlpha(float percent)
    {
        if (mPreviousSprite != null)
        {
            mPreviousSprite.SetColor(new Color(0, 0, 0, 1 - percent));
        }
        if (mUnlockedSprite != null)
        {
            mUnlockedSprite.SetColor(new Color(0, 0, 0, percent));
        }
    }
    /// <summary>
    /// Whatever the percent, every locked preview gets a colour with zero alpha.
    /// </summary>
    public void UpdatePulse(float percent)
    {
        Color c = new Color(0, 0, 0, 0);
        foreach (Sprite sprite in mLockedSprites)
        {
            sprite.SetColor(c);
        }
    }

    /// <summary>
    /// Each preview loops through two alpha steps: toward 0.2 over 2 s after a 2 s delay, then
    /// toward 0 over WAIT_TIME_AFTER_UNLOCK_PROCESS after a 4 s delay. A new UnityTween component
    /// is added on every call.
    /// </summary>
    public void StartLockedTween()
    {
        foreach (Sprite sprite in mLockedSprites)
        {
            UnityTween tween = sprite.GetGameObject().AddComponent<UnityTween>();
            tween.spriteAlphas = new TweenSpriteAlphaObject[2];
            TweenSpriteAlphaObject alphaObject = new TweenSpriteAlphaObject(sprite);
            alphaObject.delay = 2;
            alphaObject.ease = Ease.EaseInOutSine;
            alphaObject.totalTime = 2;
            alphaObject.tweenValue = 0.2f;
            tween.spriteAlphas[0] = alphaObject;

            alphaObject = new TweenSpriteAlphaObject(sprite);
            alphaObject.delay = 4;
            alphaObject.ease = Ease.EaseInOutSine;
            alphaObject.totalTime = WAIT_TIME_AFTER_UNLOCK_PROCESS;
            alphaObject.tweenValue = 0;
            tween.spriteAlphas[1] = alphaObject;
            tween.loopArray = true;
            tween.Start();
        }
    }

    /// <summary>
    /// Does nothing in any phase; it is the state in place before Start.
    /// </summary>
    class StateNull : State
    {
        public StateNull()
        {

        }
        public void EnterState(MetaGoalGUI eh)
        {

        }

        public void Update(MetaGoalGUI eh)
        {
        }

        public void LeaveState(MetaGoalGUI eh)
        {
        }
    }

    /// <summary>
    /// Pauses WAIT_TIME_BEFORE_UNLOCK_PROCESS seconds, then starts the unlock animation.
    /// </summary>
    class StateWait : State
    {
        Timer stateTimer = new Timer();

        public StateWait()
        {

        }
        public void EnterState(MetaGoalGUI eh)
        {
            stateTimer.resetTime();
            stateTimer.startTime();
        }

        public void Update(MetaGoalGUI eh)
        {
            stateTimer.Update();
            if (stateTimer.getTime() > WAIT_TIME_BEFORE_UNLOCK_PROCESS)
            {
                eh.ChangeState(new StateProcessUnlock());
            }
        }

        public void LeaveState(MetaGoalGUI eh)
        {
        }
    }

    /// <summary>
    /// Plays the unlock animation for WAIT_TIME_DURING_UNLOCK_PROCESS seconds, fading the beetle
    /// out and the new stage in during the final UNLOCK_FADE_TIME.
    /// </summary>
    class StateProcessUnlock : State
    {
        MetaGoalAnimation metaGoalAnimation;
        bool skipping;
        Timer stateTimer = new Timer();

        public StateProcessUnlock()
        {
        }
        public void EnterState(MetaGoalGUI eh)
        {
            stateTimer.resetTime();
            stateTimer.startTime();

            metaGoalAnimation = GameObject.Find("MetaGoalUnlockAnimation").GetComponent<MetaGoalAnimation>();
            // The animation sits at the scarab position of the newest gold, or at the list's last
            // entry for a finished game, shifted 50 units right.
            if (EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0)
            {
                if (eh.mGameFinishedUnlock)
                {
                    metaGoalAnimation.SetCenterPosition(eh.ScarabAnimGoldPos[eh.ScarabAnimGoldPos.Count - 1] + new Vector2(50, 0));
                }
                else
                {
                    metaGoalAnimation.SetCenterPosition(eh.ScarabAnimGoldPos[eh.mUnlockCount - 1] + new Vector2(50, 0));
                }
            }
            else
            {
                if (eh.mGameFinishedUnlock)
                {
                    metaGoalAnimation.SetCenterPosition(eh.ScarabAnimDLCGoldPos[eh.ScarabAnimDLCGoldPos.Count - 1] + new Vector2(50, 0));
                }
                else
                {
                    metaGoalAnimation.SetCenterPosition(eh.ScarabAnimDLCGoldPos[eh.mUnlockCount - 1] + new Vector2(50, 0));
                }
            }
            metaGoalAnimation.SetGlowSize(new Vector2(128, 128));
            metaGoalAnimation.StartAnimation();


            // On the final unlock of either content the animation's sprite is hidden.
            if ((EpisodesManager.Instance.SelectedContent.SaveGameIndex == 0 && eh.lastUnlocked == (int)SpotEnum.KarnakTemple) || (EpisodesManager.Instance.SelectedContent.SaveGameIndex != 0 && eh.lastUnlocked == (int)SpotEnumDLC1.Step14)) // Final unlock
            {
                metaGoalAnimation.HideSprite();
            }
        }

        public void Update(MetaGoalGUI eh)
        {
            stateTimer.Update();
            if (stateTimer.getTime() >= WAIT_TIME_DURING_UNLOCK_PROCESS)
            {
                eh.ChangeState(new StateWaitForClickToContinueAfterUnlock());
            }
            else if (stateTimer.getTime() >= WAIT_TIME_DURING_UNLOCK_PROCESS - UNLOCK_FADE_TIME)
            {
                // perc runs from 1 at 4 s to 0 at 5 s; at 4.25 s it is 0.75, so the beetle has
                // alpha 0.75 and the new stage 0.25.
                float perc = (WAIT_TIME_DURING_UNLOCK_PROCESS - stateTimer.getTime()) / UNLOCK_FADE_TIME;
                metaGoalAnimation.SetBeetleAlpha(perc);
                eh.UpdateUnlockedSpriteAlpha(1 - perc);
                metaGoalAnimation.StopFairyDustEmission();
            }
        }

        public void LeaveState(MetaGoalGUI eh)
        {
            // Checked before InitIdentifier, which would add the identifier and make this test
            // false, so the arrow appears for a building just completed.
            if (eh.IsIdentifierNeeded(eh.mUnlockCount))
            {
                eh.AddNewIdentifierSprite();
            }
            eh.InitIdentifier();
        }
    }

    /// <summary>
    /// Base for the post-unlock waits: once Condition holds, a new gold leads to the next scene and
    /// a finished game to the world map; otherwise nothing happens.
    /// </summary>
    abstract class StateWaitForConditionAfterUnlock : State
    {
        protected StateWaitForConditionAfterUnlock()
        {
        }

        public virtual void EnterState(MetaGoalGUI eh)
        {
        }

        protected virtual bool Condition(MetaGoalGUI eh)
        {
            return true;
        }
        public virtual void Update(MetaGoalGUI eh)
        {
            if (Condition(eh))
            {
                if (eh.lastLevelGoldJustUnlocked)
                {

                    // Requests the rating prompt when the gold count minus one is non-zero and a
                    // multiple of RATE_APP_FREQUENCY, e.g. with a frequency of 5, golds 6 and 11
                    // qualify.
                    if ((SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount() - 1) != 0 && ((SaveGameGlobals.Instance.CurrentProfile.CurrentEpisode.GetGoldCount() - 1) % GlobalConfig.GetOrCreate().GetIntValue("RATE_APP_FREQUENCY") == 0))
                    {
                        PromptLauncher.ShowPromptRatingOnNextWorldMap = true;
                    }

                    ParamsObject paramsObject = LoadLevelHelper.ParamObject;

                    // Returns to the level loader when the scene parameters ask for it, otherwise
                    // to the world map.
                    if (paramsObject.mSceneToLoad == "LevelLoader")
                    {
                        LoadLevelHelper.LoadLevel("LevelLoader", new List<LoadingScreenWaitableObject>(), true);
                    }
                    else
                    {
                        LoadLevelHelper.LoadWorldMap();
                    }


                }
                else if (eh.mGameFinishedUnlock)
                {
                    LoadLevelHelper.LoadWorldMap();
                }
            }
        }

        public virtual void LeaveState(MetaGoalGUI eh)
        {
        }
    }

    /// <summary>
    /// Enables the continue button and waits for its click; the handler is removed again in
    /// LeaveState.
    /// </summary>
    class StateWaitForClickToContinueAfterUnlock : StateWaitForConditionAfterUnlock
    {
        bool clicked;
        public StateWaitForClickToContinueAfterUnlock()
        {
        }

        public override void EnterState(MetaGoalGUI eh)
        {
            eh.continueButton.SetEnabled(true);
            eh.continueButton.OnButtonClicked += OnClicked;

            base.EnterState(eh);
        }
        protected override bool Condition(MetaGoalGUI eh)
        {
            return clicked;
        }

        public override void LeaveState(MetaGoalGUI eh)
        {
            eh.continueButton.OnButtonClicked -= OnClicked;
        }

        void OnClicked(Button button)
        {
            clicked = true;
        }
    }

    /// <summary>
    /// Exits on its own once more than WAIT_TIME_AFTER_UNLOCK_PROCESS seconds have passed.
    /// </summary>
    class StateWaitForExitAfterUnlock : StateWaitForConditionAfterUnlock
    {
        Timer stateTimer = new Timer();

        public StateWaitForExitAfterUnlock()
        {
        }

        public override void EnterState(MetaGoalGUI eh)
        {
            stateTimer.resetTime();
            stateTimer.startTime();
            base.EnterState(eh);
        }
        protected override bool Condition(MetaGoalGUI eh)
        {
            return stateTimer.getTime() > WAIT_TIME_AFTER_UNLOCK_PROCESS;
        }

        public override void Update(MetaGoalGUI eh)
        {
            // The timer is advanced before base.Update checks Condition.
            stateTimer.Update();
            base.Update(eh);
        }
    }

    /// <summary>
    /// Idle state when no unlock plays: the continue button is enabled and Escape acts as a click
    /// on it.
    /// </summary>
    class StateWaitForExit : State
    {
        public StateWaitForExit()
        {
        }

        public void EnterState(MetaGoalGUI eh)
        {
            eh.continueButton.SetEnabled(true);
            // Adds MetaGoalBackButton only if the button lacks one; CreateButton already attaches
            // it.
            if (eh.continueButton.gameObject.GetComponent<MetaGoalBackButton>() == null)
            {
                eh.continueButton.gameObject.AddComponent<MetaGoalBackButton>();
            }
        }

        public void Update(MetaGoalGUI eh)
        {
            // Arrow-key cheats shift the count by one and redraw the current stages.
            if (ConfigSwitcher.IsCheatEnabled)
            {
                if (Input.GetKeyDown(KeyCode.UpArrow))
                {
                    eh.ChangeUnlockCount(1);
                    eh.ClearSprite();
                    eh.InitSpriteArray();
                }
                else if (Input.GetKeyDown(KeyCode.DownArrow))
                {
                    eh.ChangeUnlockCount(-1);
                    eh.ClearSprite();
                    eh.InitSpriteArray();
                }
            }
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // Escape calls the same handler as clicking the continue button.
                eh.continueButton.gameObject.GetComponent<MetaGoalBackButton>().OnButtonClicked();
            }
        }

        public void LeaveState(MetaGoalGUI eh)
        {
        }
    }
}
