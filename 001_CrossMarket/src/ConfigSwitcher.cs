/*
 * Central static switchboard for game configuration. Most switches load lazily: the first read of
 * a guarded getter loads a text asset through AssetLoader, parses it with ConfigManager into
 * nodes, and copies recognised value nodes into private fields by name. The outer class,
 * BuildConfig and PurchaseConfig each keep their own init flag and loader, so one asset may be
 * parsed more than once. If an asset is missing, an error is logged, the defaults remain and the
 * load is retried on every later read. Other switches are compile-time constants or static
 * readonly fields fixed at type initialisation, some of them from loaded flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Entry point for modifying your configuration.
/// </summary>
public static class ConfigSwitcher
{
    /// <summary>
    /// Determines whether the game is being run from the editor.
    /// </summary>
    /// <value>
    /// <c>true</c> if the game is being run from the editor; otherwise, <c>false</c>.
    /// </value>
    public static bool IsUnityEditor
    {
        // Only the Windows and macOS editor platform values count, so any player platform gives
        // false.
        get
        {
            return Application.platform == RuntimePlatform.WindowsEditor ||
            Application.platform == RuntimePlatform.OSXEditor;
        }
    }

    #region Assets Path
    public const string GameSavePathSuffix = "";
    #endregion

    public const bool OverlayCheckerPattern = false;
    public const bool OverlayDebug = false;
    public const bool RecordAssetPreload = false;
    public const bool DisableAssetPreload = true;
    public const bool ForceResourceUnload = false;
    public const bool isMarketDealShuffled = false;

    /// <summary>
    /// IsExtraLevels and IsSplashScreenDisabled read this getter in their static initialisers, so
    /// the build config is loaded while ConfigSwitcher itself initialises.
    /// </summary>
    public static bool IsLoadFromSVN
    {
        get { if (!mIsInit) { InitCustomConfig(); } return _IsLoadFromSVN; }
    }

    public static bool IsLevelViewer
    {
        // Fixed to false and reads no config.
        get { return false; }
    }

    public static bool IsLevelEditor
    {
        get { if (!mIsInit) { InitCustomConfig(); } return _IsLevelEditor; }
    }

    public static bool IsBonusDisabled
    {
        // Level editor mode forces true whatever was set, and reading IsLevelEditor here also
        // triggers the lazy load. The setter only stores the local flag, which no config key
        // overwrites.
        get { return IsLevelEditor || _IsBonusDisabled; }
        set { _IsBonusDisabled = value; }
    }

    public static bool IsLevelBalancingLog
    {
        get { if (!mIsInit) { InitCustomConfig(); } return _IsLevelBalancingLog; }
    }

    public static bool IsCheatEnabled
    {
        get { if (!mIsInit) { InitCustomConfig(); } return _IsCheatEnabled; }
    }

    public static bool IsTutoSkipEnabled
    {
        // Follows Unity's debug-build flag, which is true in development builds and in the editor,
        // and ignores the config.
        get { return Debug.isDebugBuild; }
    }

    public static bool IsScenarioDisabled
    {
        // Level editor mode forces true. A value set before the first load is replaced on the next
        // read if the file has ISSCENARIODISABLED, because loading writes the same field.
        get { if (!mIsInit) { InitCustomConfig(); } return IsLevelEditor || _IsScenarioDisabled; }
        set { _IsScenarioDisabled = value; }
    }

    public static string VersionTag
    {
        get { if (!mIsInit) { InitCustomConfig(); } return _VersionTag; }
    }

    public static bool IsPellaRaSurvey
    {
        get { if (!mIsInit) { InitCustomConfig(); } return _IsPellaRaSurvey; }
    }


    /// <summary>
    /// This toggle and simulate_iPhoneScreenSpace have public backing fields, so writing the field
    /// or the property has the same effect. No config key sets either of them.
    /// </summary>
    public static bool isDisplayBuildingColliderBox
    {
        get { return _isDisplayBuildingColliderBox; }
        set { _isDisplayBuildingColliderBox = value; }
    }

    public static bool simulate_iPhoneScreenSpace
    {
        get { return _simulate_iPhoneScreenSpace; }
        set { _simulate_iPhoneScreenSpace = value; }
    }

    #region CustomConfig (BuildConfig)
    /// <summary>
    /// Static initialisers run in textual order, so these declarations and mIsInit must stay above
    /// IsExtraLevels and IsSplashScreenDisabled. If they moved below, the values those getters load
    /// would afterwards be reset to these defaults.
    /// </summary>
    private static bool _IsLoadFromSVN = false;
    private static bool _IsLevelEditor = false;
    private static bool _IsLevelBalancingLog = false;
    private static bool _IsBonusDisabled = false;
    /// <summary>
    /// Starts true, so a missing asset or a file without ISCHEATENABLED leaves cheats enabled.
    /// </summary>
    private static bool _IsCheatEnabled = true;
    private static bool _IsScenarioDisabled = false;
    private static bool _IsPellaRaSurvey = false;
    private static string _VersionTag = string.Empty;

    public static bool _isDisplayBuildingColliderBox = false;

    public static bool _simulate_iPhoneScreenSpace = false;


    /// <summary>
    /// Set only after an asset is found, so a missing asset makes every guarded getter try the load
    /// again and log again.
    /// </summary>
    private static bool mIsInit = false;
    /// <summary>
    /// Loads the main build config, then the version tag asset. Both pass through the same key
    /// switch, so a key present in both ends with the second file's value. The flag becomes true if
    /// either asset is found.
    /// </summary>
    private static void InitCustomConfig()
    {
        InitCustomConfig("BuildConfig/BuildConfig");
        InitCustomConfig("BuildConfig/VersionTag");
    }

    /// <summary>
    /// Non-value nodes and unknown names are skipped, and a repeated key keeps its last value.
    /// Boolean keys are read through a BoolNode cast, so such an entry must be a BoolNode or the
    /// read throws. VERSIONTAG takes the raw text.
    /// </summary>
    private static void InitCustomConfig(string configFile)
    {
        TextAsset configText = AssetLoader.Load<TextAsset>(configFile);
        List<Node> loadedNodes = null;

        if (configText != null)
        {
            loadedNodes = ConfigManager.getConfig(configText);

            foreach (Node node in loadedNodes)
            {
                if (node is ValueNode)
                {
                    switch (node.name)
                    {
                        case "ISLOADFROMSVN":
                            _IsLoadFromSVN = (node as BoolNode).boolValue;
                            break;
                        case "ISLEVELEDITOR":
                            _IsLevelEditor = (node as BoolNode).boolValue;
                            break;
                        case "ISLEVELBALANCINGLOG":
                            _IsLevelBalancingLog = (node as BoolNode).boolValue;
                            break;
                        case "ISCHEATENABLED":
                            _IsCheatEnabled = (node as BoolNode).boolValue;
                            break;
                        case "ISSCENARIODISABLED":
                            _IsScenarioDisabled = (node as BoolNode).boolValue;
                            break;
                        case "VERSIONTAG":
                            _VersionTag = (node as ValueNode).value;
                            break;
                        case "ISPELLARASURVEY":
                            _IsPellaRaSurvey = (node as BoolNode).boolValue;
                            break;

                    }
                }
            }
            mIsInit = true;
        }
        else
        {
            Debug.LogError("Unable to find the Build Config");
        }
    }
    #endregion
    /// <summary>
    /// Reads the same BuildConfig asset as the outer class, but with its own loader and flag. The
    /// two load independently, and Reset here leaves the outer switches untouched.
    /// </summary>
    public static class BuildConfig
    {
        private static Dictionary<string, string> mIdentifierToEpisodeName; // Map a Product Identifier (MarketService) to a list of levels (Episode - not to be mixed up with the Level class)

        private static bool mIsInit = false;
        private static bool _isFreemium;
        private static bool _isiPad;
        private static string _FreemiumProductIdentifier = string.Empty;
        private static string _FirstPurchasableContent = string.Empty;
        private static string _AchievementPrefix = string.Empty;
        /// <summary>
        /// Stays 0 when the asset has no APPLEAPPID key.
        /// </summary>
        private static int _AppleAppID;


        /// <summary>
        /// Same parse loop as the outer loader with different keys. APPLEAPPID goes through
        /// int.Parse, so non-numeric text throws FormatException and ends the load before mIsInit
        /// is set.
        /// </summary>
        private static void InitCustomConfig()
        {
            TextAsset configText = AssetLoader.Load<TextAsset>("BuildConfig/BuildConfig");
            List<Node> loadedNodes = null;
            if (configText != null)
            {
                loadedNodes = ConfigManager.getConfig(configText);

                foreach (Node node in loadedNodes)
                {
                    ValueNode castToValueNode = node as ValueNode;
                    if (castToValueNode != null)
                    {
                        switch (node.name)
                        {
                            case "ISFREEMIUM":
                                _isFreemium = (castToValueNode as BoolNode).boolValue;
                                break;
                            case "ISIPAD":
                                _isiPad = (castToValueNode as BoolNode).boolValue;
                                break;
                            case "FREEMIUMPRODUCTIDENTIFIER":
                                _FreemiumProductIdentifier = castToValueNode.value;
                                break;
                            case "FIRSTPURCHASABLECONTENT":
                                _FirstPurchasableContent = castToValueNode.value;
                                break;
                            case "ACHIEVEMENTPREFIX":
                                _AchievementPrefix = castToValueNode.value;
                                break;
                            case "APPLEAPPID":
                                _AppleAppID = int.Parse(castToValueNode.value);
                                break;
                        }
                    }
                }

                // The flag is set before FillDictionary because FillDictionary reads the public
                // FreemiumProductIdentifier getter. With the flag still false, that getter would
                // call InitCustomConfig again and recurse without end.
                mIsInit = true;
                FillDictionary();

            }
            else
            {
                Debug.LogError("Unable to find the Build Config");
            }
        }

        // Fill the Dictionary between products identifiers and episodes names

        private static void FillDictionary()
        {
            // A new dictionary is built on every load, so a reload after Reset drops the old
            // mapping. It holds one entry: the configured freemium identifier mapped to Default.
            mIdentifierToEpisodeName = new Dictionary<string, string>();
            mIdentifierToEpisodeName.Add(FreemiumProductIdentifier, "Default");
        }

        /// <summary>
        /// For example, with FREEMIUMPRODUCTIDENTIFIER set to pack.a, GetEpisodeName("pack.a")
        /// returns "Default", while any other identifier logs an error and returns "ERROR". The
        /// identifier must be non-null for ContainsKey.
        /// </summary>
        public static string GetEpisodeName(string identifier)
        {
            if (!mIsInit)
            {
                InitCustomConfig();
            }

            if (mIdentifierToEpisodeName.ContainsKey(identifier))
            {
                return mIdentifierToEpisodeName[identifier];
            }
            else
            {
                Debug.LogError("NO EPISODE WITH THIS ID HAS BEEN FOUND");
                return "ERROR";
            }
        }

        /// <summary>
        /// Gets a value indicating whether this is the freemium build.
        /// </summary>
        /// <value>
        /// <c>true</c> if this is the freemium build; otherwise, <c>false</c>.
        /// </value>
        public static bool isFreemium
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _isFreemium; }
        }

        /// <summary>
        /// Gets a value indicating whether this is an iPad build.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this is an iPad build; otherwise, <c>false</c>.
        /// </value>
        public static bool isiPad
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _isiPad; }
        }

        public static string FreemiumProductIdentifier
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _FreemiumProductIdentifier; }
        }

        public static string FirstPurchasableContent
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _FirstPurchasableContent; }
        }

        public static string AchievementPrefix
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _AchievementPrefix; }
        }

        public static int AppleAppID
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _AppleAppID; }
        }
        /// <summary>
        /// Clears only the flag. Fields keep their current values until the next getter reloads the
        /// asset, and keys absent from the reloaded file keep the old value rather than going back
        /// to defaults.
        /// </summary>
        public static void Reset()
        {
            mIsInit = false;
        }
    }
    /// <summary>
    /// Being nested, inside ConfigSwitcher the name PurchaseConfig refers to this class, not to the
    /// top-level MonoBehaviour of the same name. It reads the BuildConfig/PurchaseConfig asset.
    /// </summary>
    public static class PurchaseConfig
    {
        /// <summary>
        /// False when the asset or its USEREALMARKET key is missing.
        /// </summary>
        private static bool _useRealMarket;
        private static bool mIsInit = false;
        private static void InitCustomConfig()
        {
            TextAsset configText = AssetLoader.Load<TextAsset>("BuildConfig/PurchaseConfig");
            List<Node> loadedNodes = null;
            if (configText != null)
            {
                loadedNodes = ConfigManager.getConfig(configText);

                foreach (Node node in loadedNodes)
                {
                    ValueNode castToValueNode = node as ValueNode;
                    if (castToValueNode != null)
                    {
                        switch (node.name)
                        {
                            case "USEREALMARKET":
                                _useRealMarket = (castToValueNode as BoolNode).boolValue;
                                break;
                        }
                    }
                }

                mIsInit = true;
            }
            else
            {
                Debug.LogError("Unable to find the Purchase Config");
            }
        }
        public static bool useRealMarket
        {
            get { if (!mIsInit) { InitCustomConfig(); } return _useRealMarket; }
        }
        /// <summary>
        /// Works like BuildConfig.Reset: the next useRealMarket read reloads the asset.
        /// </summary>
        public static void Reset()
        {
            mIsInit = false;
        }
    }

    #region Locale

    public class Locale
    {
        [Flags]
        public enum Language
        {
            /// <summary>
            /// Each language is a separate bit so several can be combined in one value, as
            /// SupportedLanguage does with English | French = 3.
            /// </summary>
            English = 1 << 0,
            French = 1 << 1,
            Italian = 1 << 2,
            German = 1 << 3,
            Spanish = 1 << 4,
            Dutch = 1 << 5,
            Portuguese = 1 << 6,
            Swedish = 1 << 7,
            Danish = 1 << 8,
            Japanese = 1 << 9,
        }

        private const bool canChangeLanguage = false;
        public const Language SupportedLanguage = Language.English | Language.French;
        private const SelectionType defaultLanguage = SelectionType.ConfigFile;

        /// <summary>
        /// Both properties wrap constants, so CanChangeLanguage always returns false and
        /// DefaultLanguage always returns ConfigFile.
        /// </summary>
        public static bool CanChangeLanguage { get { return canChangeLanguage; } }
        public static SelectionType DefaultLanguage { get { return defaultLanguage; } }

        /// <summary>
        /// The numbers are explicit, from 0 to 11, and ConfigFile (0) is also the enum's default
        /// value.
        /// </summary>
        public enum SelectionType
        {
            ConfigFile = 0,
            DefaultOSLanguage = 1,
            DefaultEnglish = 2,
            DefaultFrench = 3,
            DefaultItalian = 4,
            DefaultGerman = 5,
            DefaultSpanish = 6,
            DefaultDutch = 7,
            DefaultPortuguese = 8,
            DefautlSwedish = 9,
            DefaultDanish = 10,
            DefaultJapanese = 11,
        };

        /// <summary>
        /// True only when every bit of language is in SupportedLanguage. English (1) gives 1 &amp;
        /// 3 = 1, so true; English | German (9) gives 3 &amp; 9 = 1, not 9, so false. A value with
        /// no bits (0) also returns true.
        /// </summary>
        public static bool IsLanguageSupported(Language language)
        {
            return ((SupportedLanguage & language) == language);
        }
    }

    #endregion

    /// <summary>
    /// Public mutable statics, so any code can change them at runtime and every reader sees the
    /// change.
    /// </summary>
    public class FeatureFlags
    {
        #region Language Kit

        public static EmbellishFeatureFlag EmbellishFlag = EmbellishFeatureFlag.Tree;

        public static bool UseThiefSkin = true;
        public static bool SpruceUpPriest = false;
        public static bool UseEgg = false;
        #endregion
    }

    public enum EmbellishFeatureFlag
    {
        Civilization,
        Tree,
    }

    /// <summary>
    /// The upper-case names and Center reuse the values of the first four members (Windowed 0,
    /// ChangeResolution 1, Stretch 2, FullScreenCenter 3), so aliases compare equal. ToString on a
    /// shared value may return any of its names.
    /// </summary>
    public enum FullScreenStrategyType
    {
        Windowed,
        ChangeResolution,
        Stretch,
        FullScreenCenter,

        Default = FullScreenCenter,

        // The names FullScreenHandler and CameraDisplayMapper use for the same strategies.
        WINDOWED = Windowed,
        CENTER_BY_FULLSCREEN = FullScreenCenter,
        RESIZE_RESOLUTION = ChangeResolution,
        STRETCH_SCREEN_TO_FULLSCREEN = Stretch,
        Center = FullScreenCenter,
    }

    /// <summary>
    /// Compile-time constant that resolves to FullScreenCenter through Default.
    /// </summary>
    public const FullScreenStrategyType FullScreenStrategy = FullScreenStrategyType.Default;

    public class WIP
    {
        // Work in Progress
        public static readonly bool IsNewWorkFlowDisabled = false;

        public static readonly int LastFreemiumLevel = 8;
        public static readonly int FreemiumRateLevel = 6;
        // Last level of the first environment playable without the first DLC (LevelEnder and MenuManager end the demo at 11).
        public static readonly int LastDemoLevelEnv0 = 11;
    }

    public static readonly bool IsTranslatedLanguageOnly = true;
    public static readonly bool IsCinematicDisabled = false;
    /// <summary>
    /// Evaluated once during static initialisation, which triggers the lazy config load. A later
    /// change to the loaded flag does not update it.
    /// </summary>
    public static readonly bool IsExtraLevels = IsLoadFromSVN;
    public static readonly bool IsLogSpriteUsage = false;
    public static readonly bool IsSerializationDisabled = false;
    public static readonly float TimeScale = 1.0f;
    /// <summary>
    /// True if level editor mode is on, loading from SVN is on, or the game runs in the Windows or
    /// macOS editor. Like IsExtraLevels, it is fixed at initialisation.
    /// </summary>
    public static readonly bool IsSplashScreenDisabled = IsLevelEditor || IsLoadFromSVN || IsUnityEditor;
    public static readonly bool IsSoundsDisabled = false;

    #region CINEMATIC - embedded cinematic editor
    public static readonly string CinematicEditor_repository = "https://203.0.113.10/svn/project/trunk/Tools/CinematicEditor/bin/Release";
    /// <summary>
    /// Built from the working directory at type initialisation, so /work gives
    /// /work/CinematicEditor on macOS. A later change of working directory does not move it.
    /// </summary>
    public static readonly string CinematicEditorDir = string.Format("{0}{1}CinematicEditor", Directory.GetCurrentDirectory(), Path.DirectorySeparatorChar);
    #endregion

    #region SVN
    public static readonly string PROJECT_NAME = "PyramidRising2";
    public static readonly string AssetServer_Address = "203.0.113.10";
    public static readonly string AssetServer_Port = "10733";
    public static readonly string AssetServer_User = "asset_account";
    public static readonly string AssetServer_Pwd = "<password>";
    public static readonly string AssetServer_Project = "pyramidrising2";
    #endregion

    #region Game Center
    public static readonly bool IsShowingGameCenterDebug = false;
    #endregion
}
