/*
 * Singleton MonoBehaviour that tracks achievements and leaderboards and passes requests to a
 * platform backend chosen in Awake: Game Center on iPhone, a logging backend in the editors, and a
 * do-nothing backend elsewhere. Awake registers the instance and picks the backend. Callers must
 * then call Init with a serializer and supply the dictionaries through SetAchievements and
 * SetLeaderboards before reporting anything. Completion and reset come back as the
 * AchievementCompleted and ResetAchievementsFinished events, which the manager subscribes to
 * itself so it can store the Completed flag and wipe local state. On Game Center, local and remote
 * progress are merged each time the achievement list is fetched, both after sign-in and after each
 * report.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using System.Text;


public class AchievementManager : MonoBehaviour, AchievementManagerInstance, DebugGUI.Element
{
    public string ResourcePath = string.Empty;
    public AchievementSerializer Serializer { get; private set; }

    /// <summary>
    /// Set by Init during Awake and cleared in OnDestroy. While it is unset, Instance returns null,
    /// so Achievement and CountAchievement members that go through Instance fail with
    /// NullReferenceException.
    /// </summary>
    static AchievementManager _instance = null;
    static AchievementManager PrivateInstance
    {
        get
        {
            if (_instance == null)
                return null;
            
            return _instance;
        }
    }

    /// <summary>
    /// Exposes the same object as PrivateInstance, typed as AchievementManagerInstance. It is null
    /// before Awake and after OnDestroy.
    /// </summary>
    public static AchievementManagerInstance Instance
    {
        get
        {
            return AchievementManager.PrivateInstance;
        }
    }
    
	/// <summary>
	/// Both maps stay null until SetAchievements and SetLeaderboards run. Members that use them
	/// index them directly, so a missing key throws KeyNotFoundException and a missing map throws
	/// NullReferenceException.
	/// </summary>
	Dictionary<string, Achievement> _achievements = null;
	Dictionary<string, Leaderboard> _leaderboards = null;

    /// <summary>
    /// Init subscribes the manager's own handlers to the first two events, so they have a listener
    /// for the whole time between Awake and OnDestroy. The editor reset path and the Game Center
    /// completion path invoke them directly and rely on that listener.
    /// </summary>
    public event Action<string> AchievementCompleted;
    public event Action ResetAchievementsFinished;
    public event Action<string> ResetAchievementsFailed;
    
    /// <summary>
    /// Backend contract. Its lifecycle hooks mirror the MonoBehaviour ones, and every call receives
    /// the owning manager as sender.
    /// </summary>
    private interface AchievementManagerImpl
    {
        void Awake(AchievementManager sender);

        void Start(AchievementManager sender);

        void Update(AchievementManager sender);

        void OnDestroy(AchievementManager sender);

        void ReportProgress(AchievementManager sender, string id, float progress);

        void ReportScore(AchievementManager sender, string id, long score);

        void ShowAchievements(AchievementManager sender);

        void ShowDefaultLeaderboard(AchievementManager sender);

        void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard);

        bool IsSupportedOnPlatform(AchievementManager sender);

        bool IsPlayerAuthenticated(AchievementManager sender);

        void AuthenticatePlayer(AchievementManager sender);

        void ResetAchievements(AchievementManager sender);
    }
    
    /// <summary>
    /// Backend for platforms without a service. Reports are dropped, and it reports no support and
    /// no signed-in player, so the Show and Reset calls end up in AuthenticatePlayer, which also
    /// does nothing.
    /// </summary>
    private class NullImpl : AchievementManagerImpl
    {
        public void Awake(AchievementManager sender) { }

        public void Start(AchievementManager sender) { }

        public void Update(AchievementManager sender) { }

        public void OnDestroy(AchievementManager sender) { }

        public void ReportProgress(AchievementManager sender, string id, float progress) { }

        public void ReportScore(AchievementManager sender, string id, long score) { }
        
        public void ShowAchievements(AchievementManager sender) { }

        public void ShowDefaultLeaderboard(AchievementManager sender) { }

        public void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard) { }

        public bool IsSupportedOnPlatform(AchievementManager sender) 
        {
            return false;
        }

        public bool IsPlayerAuthenticated(AchievementManager sender) 
        {
            return false;
        }

        public void AuthenticatePlayer(AchievementManager sender) {}

        public void ResetAchievements(AchievementManager sender) {}
    }
    
    /// <summary>
    /// Used when Init gets no serializer; every load returns the default passed, and saves are
    /// dropped.
    /// </summary>
    private class NullAchievementSerializer : AchievementSerializer
    {
        public void SaveInt(string ID, int value) {}

        public int LoadInt(string ID, int defaultValue)
        {
            return defaultValue;
        }

        public void SaveFloat(string ID, float value) {}

        public float LoadFloat(string ID, float defaultValue)
        {
            return defaultValue;
        }

        public void SaveBool(string ID, bool value) {}

        public bool LoadBool(string ID, bool defaultValue)
        {
            return defaultValue;
        }

        public void SaveLong(string ID, long value) {}

        public long LoadLong(string ID, long defaultValue)
        {
            return defaultValue;
        }
    }

    /// <summary>
    /// Editor backend. It always reports support and a signed-in player, logs instead of showing
    /// UI, and defers its callbacks by passing them to DelayedAction with 1f.
    /// </summary>
    private class EditorImpl : AchievementManagerImpl
    {
        public void Awake(AchievementManager sender) { }

        public void Start(AchievementManager sender) { }

        public void Update(AchievementManager sender) { }

        public void OnDestroy(AchievementManager sender) { }

        public void ReportProgress(AchievementManager sender, string id, float progress)
        {
            // Only an exact 100f for an achievement not yet marked complete raises
            // AchievementCompleted. OnAchievementCompleted then stores Completed = true, so later
            // reports of 100 do not raise it again. An unregistered id makes the lookup inside the
            // callback throw KeyNotFoundException.
            sender.DelayedAction(() =>
            {
                var a = sender._achievements[id];
                if (progress == 100f &&
                    a.Completed == false &&
                    sender.AchievementCompleted!= null)
                {
                    sender.AchievementCompleted(id);
                }
            }, 
            1f
            );
        }

        public void ReportScore(AchievementManager sender, string id, long score) { }

        public void ShowAchievements(AchievementManager sender)
        {
            foreach (var keyvalue in sender._achievements)
            {
                var achievenemt = keyvalue.Value;
                Debug.Log(achievenemt.ID + ": " + achievenemt.GetProgress() + " Visible: " + achievenemt.Visible);
            }        
        }

        public void ShowDefaultLeaderboard(AchievementManager sender)
        {
            // Shows only the first leaderboard in dictionary enumeration order; with no
            // leaderboards nothing happens.
            foreach (var leaderboard in sender._leaderboards.Values)
            {
                leaderboard.Show();
                break;
            }
        }

        public void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard)
        {
            Debug.Log("Score:"+leaderboard.Score);
        }

        public bool IsSupportedOnPlatform(AchievementManager sender) 
        {
            return true;
        }

        public bool IsPlayerAuthenticated(AchievementManager sender) 
        {
            return true;
        }

        public void AuthenticatePlayer(AchievementManager sender) {}

        public void ResetAchievements(AchievementManager sender)
        {
            // Invokes the finish event without a null check. Init subscribed
            // OnResetAchievementsFinished, which resets every achievement and leaderboard, so the
            // event is not null here.
            sender.DelayedAction(() =>
            {
                sender.ResetAchievementsFinished();
            }, 
            1f
            );
        }
    }

    /// <summary>
    /// Game Center backend. Awake creates the GameCenterManager object and subscribes to its static
    /// events. After sign-in the chain runs from playerAuthenticated to metadata loading to
    /// achievementsLoaded, where remote state is merged into the local achievements. Identifiers on
    /// the service carry the bundle prefix; local identifiers do not.
    /// </summary>
    private class GameCenterImpl : AchievementManagerImpl
    {
        private string prefix = string.Empty;
        
        /// <summary>
        /// One-shot callback. It is armed each time metadata loads and cleared after the next
        /// achievementsLoaded runs it.
        /// </summary>
        private Action<List<GameCenterAchievement>> reportUnreportedAchievementsAtFirstLogin;

        /// <summary>
        /// Keyed by the prefixed service identifier. It decides whether a remote completion is
        /// accepted and whether a reported identifier is known.
        /// </summary>
        private Dictionary<string, GameCenterAchievementMetadata> metadata = new Dictionary<string, GameCenterAchievementMetadata>();
        
        public void Awake(AchievementManager sender)
        {
            var type = typeof(GameCenterManager);
            // This GameObject constructor overload adds a GameCenterManager component to the new
            // object.
            var obj = new GameObject(type.ToString(), new Type[] { type });

            GameCenterManager.loadPlayerDataFailed += loadPlayerDataFailed;
            GameCenterManager.playerDataLoaded += playerDataLoaded;
            
            GameCenterManager.playerAuthenticated += playerAuthenticated;
            GameCenterManager.playerFailedToAuthenticate += playerFailedToAuthenticate;
            GameCenterManager.playerLoggedOut += playerLoggedOut;

            GameCenterManager.profilePhotoLoaded += profilePhotoLoaded;
            GameCenterManager.profilePhotoFailed += profilePhotoFailed;

            GameCenterManager.loadCategoryTitlesFailed += loadCategoryTitlesFailed;
            GameCenterManager.categoriesLoaded += categoriesLoaded;

            GameCenterManager.reportScoreFailed += reportScoreFailed;
            GameCenterManager.reportScoreFinished += reportScoreFinished;
            GameCenterManager.retrieveScoresFailed += retrieveScoresFailed;
            GameCenterManager.scoresLoaded += scoresLoaded;
            GameCenterManager.retrieveScoresForPlayerIdFailed += retrieveScoresForPlayerIdFailed;
            GameCenterManager.scoresForPlayerIdLoaded += scoresForPlayerIdLoaded;

            GameCenterManager.reportAchievementFailed += reportAchievementFailed;
            GameCenterManager.reportAchievementFinished += reportAchievementFinished;
            GameCenterManager.loadAchievementsFailed += loadAchievementsFailed;
            GameCenterManager.achievementsLoaded += achievementsLoaded;
            GameCenterManager.resetAchievementsFailed += resetAchievementsFailed;
            GameCenterManager.resetAchievementsFinished += resetAchievementsFinished;

            GameCenterManager.retrieveAchievementMetadataFailed += retrieveAchievementMetadataFailed;
            GameCenterManager.achievementMetadataLoaded += achievementMetadataLoaded;

            // The prefix is set during Awake, so it is ready before any report or service event is
            // handled.
            LoadPrefix();
        }

        private void LoadPrefix()
        {
            if (Application.isEditor)
            {
                prefix = string.Empty;
            }
            else
            {
                // The achivement identifiers need to have the bundle ID prefixed,
                // and match precisely.  For example, 
                //    bundle ID:       com.mycompany.mygame
                //    achievement ID:  QUEST00
                //    full achivement ID:  "com.mycompany.mygame.QUEST00"
                prefix = iOSUtils.GetBundleIdentifier() + ".";
            }
        }

        private string Prefix(string id)
        {
            return prefix + id;
        }

        /// <summary>
        /// Removes prefix.Length characters without checking that they match the prefix. An
        /// identifier shorter than the prefix makes Substring throw ArgumentOutOfRangeException.
        /// With the empty editor prefix the identifier comes back unchanged.
        /// </summary>
        private string UnPrefix(string achievementNameWithPrefix) 
        {
            return achievementNameWithPrefix.Substring(prefix.Length, achievementNameWithPrefix.Length - prefix.Length);
        }

        public void Start(AchievementManager sender) { }

        public void Update(AchievementManager sender) { }
        
        /// <summary>
        /// Detaches these handlers from the static GameCenterManager events so they stop calling
        /// into this instance after the manager is destroyed.
        /// </summary>
        public void OnDestroy(AchievementManager sender) 
        {
            GameCenterManager.loadPlayerDataFailed -= loadPlayerDataFailed;
            GameCenterManager.playerDataLoaded -= playerDataLoaded;

            GameCenterManager.playerAuthenticated -= playerAuthenticated;
            GameCenterManager.playerLoggedOut -= playerLoggedOut;

            GameCenterManager.profilePhotoLoaded -= profilePhotoLoaded;
            GameCenterManager.profilePhotoFailed -= profilePhotoFailed;
            
            GameCenterManager.loadCategoryTitlesFailed -= loadCategoryTitlesFailed;
            GameCenterManager.categoriesLoaded -= categoriesLoaded;

            GameCenterManager.reportScoreFailed -= reportScoreFailed;
            GameCenterManager.reportScoreFinished -= reportScoreFinished;
            GameCenterManager.retrieveScoresFailed -= retrieveScoresFailed;
            GameCenterManager.scoresLoaded -= scoresLoaded;
            GameCenterManager.retrieveScoresForPlayerIdFailed -= retrieveScoresForPlayerIdFailed;
            GameCenterManager.scoresForPlayerIdLoaded -= scoresForPlayerIdLoaded;

            GameCenterManager.reportAchievementFailed -= reportAchievementFailed;
            GameCenterManager.reportAchievementFinished -= reportAchievementFinished;
            GameCenterManager.loadAchievementsFailed -= loadAchievementsFailed;
            GameCenterManager.achievementsLoaded -= achievementsLoaded;
            GameCenterManager.resetAchievementsFailed -= resetAchievementsFailed;
            GameCenterManager.resetAchievementsFinished -= resetAchievementsFinished;

            GameCenterManager.retrieveAchievementMetadataFailed -= retrieveAchievementMetadataFailed;
            GameCenterManager.achievementMetadataLoaded -= achievementMetadataLoaded;
        }


        /// <summary>
        /// Sends nothing while signed out, and nothing for achievements already flagged Completed
        /// locally. Completion is not raised here. It arrives later: reportAchievementFinished
        /// refetches the list, and achievementsLoaded then sees the remote completed flag. Progress
        /// goes out on the same 0 to 100 scale that achievementsLoaded compares against
        /// percentComplete.
        /// </summary>
        public void ReportProgress(AchievementManager sender, string id, float progress)
        {
            if (GameCenterBinding.isPlayerAuthenticated())
            {
                var identifier = Prefix(id);

                if (!AchievementManager.PrivateInstance._achievements[id].Completed)
                {
                    GameCenterBinding.reportAchievement(identifier, progress);
                }
            }
        }

        public void ReportScore(AchievementManager sender, string id, long score)
        {
            if (GameCenterBinding.isPlayerAuthenticated())
            {
                // Leaderboard identifiers get the same bundle prefix as achievements.
                GameCenterBinding.reportScore(score, Prefix(id));
            }
        }

        public void ShowAchievements(AchievementManager sender)
        {
            GameCenterBinding.showAchievements();
        }

        public void ShowDefaultLeaderboard(AchievementManager sender)
        {
            GameCenterBinding.showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope.AllTime);
        }

        public void ShowLeaderboard(AchievementManager sender, Leaderboard leaderboard)
        {
            var identifier = Prefix(leaderboard.ID);

            GameCenterBinding.showLeaderboardWithTimeScopeAndLeaderboard(GameCenterLeaderboardTimeScope.AllTime, identifier);
        }

        public bool IsSupportedOnPlatform(AchievementManager sender) 
        {
            return GameCenterBinding.isGameCenterAvailable();
        }

        public bool IsPlayerAuthenticated(AchievementManager sender) 
        {
            return GameCenterBinding.isPlayerAuthenticated();
        }

        public void AuthenticatePlayer(AchievementManager sender) 
        {
            GameCenterBinding.authenticateLocalPlayer();
        }

        public void ResetAchievements(AchievementManager sender)
        {
            GameCenterBinding.resetAchievements();
        }


        // Events /////////////////////////////////////////

        private void playerAuthenticated()
        {
            // Starts the post-sign-in chain. Metadata must arrive before achievements are fetched,
            // because achievementsLoaded only accepts a remote completion whose identifier is in
            // metadata.
            GameCenterBinding.retrieveAchievementMetadata();
        }

        void achievementMetadataLoaded( List<GameCenterAchievementMetadata> achievementMetadata )
        {
            // Rebuilt on every load. Add throws ArgumentException if a single list contains the
            // same identifier twice.
            metadata.Clear();
            foreach( var a in achievementMetadata )
            {
                metadata.Add(a.identifier, a);
            }

            // Upon first login, we need to report our complete achievements.  
            reportUnreportedAchievementsAtFirstLogin = ReportUnreportedAchievementsAtFirstLogin;

            GameCenterBinding.getAchievements();
            GameCenterBinding.loadLeaderboardTitles();
        }

        /// <summary>
        /// Merges remote state one achievement at a time. Local progress is only raised to
        /// percentComplete, never lowered. For example, local 40 with remote 75 restores 75, while
        /// local 90 with remote 75 keeps 90.
        /// </summary>
        private void achievementsLoaded(List<GameCenterAchievement> achievements)
        {
            foreach (var a in achievements)
            {
                var key = UnPrefix(a.identifier);
                if (AchievementManager.PrivateInstance._achievements.ContainsKey(key))
                {
                    var oldCompleted = AchievementManager.PrivateInstance._achievements[key].Completed;

                    if (AchievementManager.PrivateInstance._achievements[key].GetProgress() < a.percentComplete)
                    {
                        AchievementManager.PrivateInstance._achievements[key].RestoreProgress(a.percentComplete);
                    }

                    // Inform system that achievement is complete (from some other device, presumably).
                    if (oldCompleted == false && a.completed == true)
                    {
                        // Only identifiers known from metadata count here. The
                        // AchievementCompleted handler sets Completed before progress is forced to
                        // 100.
                        if (metadata.ContainsKey(a.identifier) == true)
                        {
                            AchievementManager.PrivateInstance.AchievementCompleted(key);
                            AchievementManager.PrivateInstance._achievements[key].RestoreProgress(100);
                        }
                    }
                }
				else if( Debug.isDebugBuild )
				{
					Debug.LogError("UnknownAchievement: " + a.identifier);
				}
				}

            // Runs the first-login pass once per metadata load, after the merge above, so progress
            // restored from the service is already in place.
            if( reportUnreportedAchievementsAtFirstLogin != null )
            {
                reportUnreportedAchievementsAtFirstLogin(achievements);
                reportUnreportedAchievementsAtFirstLogin = null;
            } 
        }

        /// <summary>
        /// Pushes achievements that are at 100 locally but not completed on the service, such as
        /// ones earned while signed out, which ReportProgress skipped. a.identifier is already
        /// prefixed, so Prefix is not applied. Only achievements in the service's list are
        /// examined.
        /// </summary>
        private void ReportUnreportedAchievementsAtFirstLogin(List<GameCenterAchievement> achievements)
        {
             foreach (var a in achievements)
             {
                var key = UnPrefix(a.identifier);
                if (AchievementManager.PrivateInstance._achievements.ContainsKey(key))
                {
                    var achievement = AchievementManager.PrivateInstance._achievements[key];
                    var progress = achievement.GetProgress();

                    if (progress == 100 && a.completed == false)
                    {
                        GameCenterBinding.reportAchievement(a.identifier, progress);
                    }
                }
             }  
        }

        private void resetAchievementsFinished()
        {
            if (AchievementManager.PrivateInstance.ResetAchievementsFinished != null)
            {
                AchievementManager.PrivateInstance.ResetAchievementsFinished();
            }
        }

        private void resetAchievementsFailed(string error)
        {
            if (AchievementManager.PrivateInstance.ResetAchievementsFailed != null)
            {
                AchievementManager.PrivateInstance.ResetAchievementsFailed(error);
            }
        }

        private void reportAchievementFinished(string identifier)
        {
            // Refetching after every report lets achievementsLoaded detect newly completed
            // achievements and raise AchievementCompleted. A missing metadata entry is only logged
            // here, but achievementsLoaded will not mark that achievement complete.
            if (!metadata.ContainsKey(identifier))
            {
                Debug.Log(string.Format("Missing achievement in metadata: {0}", identifier));
            }   

            GameCenterBinding.getAchievements();
        }

        /// <summary>
        /// This handler and the ones after it only log, and only in debug builds.
        /// </summary>
        private void playerFailedToAuthenticate(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("playerFailedToAuthenticate: " + error);
        }

        private void playerLoggedOut()
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("playerLoggedOut");
        }

        private void playerDataLoaded(List<GameCenterPlayer> players)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("playerDataLoaded");
            foreach (var player in players)
            {
                Debug.Log(player);
            }
        }

        private void loadPlayerDataFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("loadPlayerDataFailed: " + error);
        }

        private void profilePhotoLoaded(string path)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("profilePhotoLoaded: " + path);
        }

        private void profilePhotoFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("profilePhotoFailed: " + error);
        }

        private void categoriesLoaded(List<GameCenterLeaderboard> leaderboards)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("categoriesLoaded");
            foreach (var leaderboard in leaderboards)
            {
                Debug.Log(leaderboard);
            }
        }

        private void loadCategoryTitlesFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("loadCategoryTitlesFailed: " + error);
        }

        private void scoresLoaded(List<GameCenterScore> scores)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("scoresLoaded");
            foreach (var score in scores)
            {
                Debug.Log(score);
            }
        }

        private void retrieveScoresFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("retrieveScoresFailed: " + error);
        }
        
        private void retrieveScoresForPlayerIdFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("retrieveScoresForPlayerIdFailed: " + error);
        }

        private void scoresForPlayerIdLoaded(List<GameCenterScore> scores)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("scoresForPlayerIdLoaded");
            foreach (var score in scores)
            {
                Debug.Log(score);
            }
        }

        private void reportScoreFinished(string category)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("reportScoreFinished for category: " + category);
        }

        private void reportScoreFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("reportScoreFailed: " + error);
        }

        private void retrieveAchievementMetadataFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("retrieveAchievementMetadataFailed: " + error);
        }

        private void loadAchievementsFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("loadAchievementsFailed: " + error);
        }

        private void reportAchievementFailed(string error)
        {
            if (!Debug.isDebugBuild)
                return;

            Debug.Log("reportAchievementFailed: " + error);
        }
    }

    AchievementManagerImpl CreateImpl()
    {
        // Only iPhone gets a live service backend. The two editors get the logging backend, and
        // every other platform, Android included, gets the do-nothing one.
        switch (Application.platform)
        {
            case RuntimePlatform.IPhonePlayer:
                return new GameCenterImpl();
            case RuntimePlatform.Android: // Android is using a plugin
                return new NullImpl();
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.WindowsEditor:
                return new EditorImpl();
            default:
                return new NullImpl();
        }
    }
    
    /// <summary>
    /// Stored under its own key and defaults to true when never saved. The Show and Reset methods
    /// set it when they have to start sign-in, and AuthenticatePlayerIfPossible reads it.
    /// </summary>
    bool UserWantsAchievements
    {
        get
        {
            return Serializer.LoadBool("UserWantsAchievements", true);    
        }

        set
        {
            Serializer.SaveBool("UserWantsAchievements", value);
        }
    }
    
    /// <summary>
    /// Must run before any Achievement is constructed or asked for Completed, because those read
    /// Serializer through Instance. A null argument selects the serializer that returns defaults
    /// and drops saves.
    /// </summary>
    public void Init(AchievementSerializer serializer)
    {
        if (serializer == null)
        {
            Serializer = new NullAchievementSerializer();
        }
        else
        {
            Serializer = serializer;
        }

        DebugGUI.Add(this, inEdit: false, behindProfiler: false, inGame: false);
    }

    /// <summary>
    /// Returns null both for an unknown id and for an achievement of another type, because of the
    /// as cast.
    /// </summary>
    public T Get<T>(string id) where T : Achievement
    {
        if (this._achievements.ContainsKey(id))
        {
            return this._achievements[id] as T;
        }

        return null;
    }

    public void SetAchievements(Dictionary<string, Achievement> achievements)
    {
        this._achievements = achievements;
    }
    
       public void SetLeaderboards( Dictionary<string, Leaderboard> leaderboards )
    {
        this._leaderboards = leaderboards;
    }

    public void ReportProgress(string id, float progress)
    {
        impl.ReportProgress(this, id, progress);
    }

    /// <summary>
    /// The leaderboard updates its own Score first, and that Score, not the raw argument, is what
    /// goes to the backend.
    /// </summary>
    public void ReportScore(string id, long score)
    {
        _leaderboards[id].ReportScore(score);
        impl.ReportScore(this, id, _leaderboards[id].Score);
    }
    
    /// <summary>
    /// Called from Awake. A second manager only logs an error and then replaces the first as the
    /// instance. The subscriptions made here are what make completion and reset events persist
    /// state. impl stays null until this runs, so backend calls made before Awake throw.
    /// </summary>
    void Init()
    {
        if (AchievementManager._instance != null)
            UnityEngine.Debug.LogError("More than one StoreManager exist");

        AchievementManager._instance = this;

        AchievementCompleted += OnAchievementCompleted;
        ResetAchievementsFinished += OnResetAchievementsFinished;

        impl = CreateImpl();
        // Keeps the manager alive across scene loads, so its dictionaries and event subscriptions
        // survive.
        DontDestroyOnLoad(gameObject);
    }

    #region MonoBehavior
    void Awake()
    {
        // Init must come first because it creates impl.
        Init();

        impl.Awake(this);
    }
    
    void Start()
    {
        impl.Start(this);
    }

	void Update()
	{
        impl.Update(this);
	}
    #endregion
    
    #region DebugGUI
    public int Order()
    {
        return 50;
    }

    /// <summary>
    /// If max is below min, it is raised to min. The empty-list call Clamp(x, 0, -1) therefore
    /// returns 0 instead of a negative index.
    /// </summary>
    int Clamp(int val, int min, int max)
    {
        max = max < min ? min : max;

        if (val < min)
        {
            return min;
        }
        else if (val > max)
        {
            return max;
        }

        return val;
    }

    int scrollPos = 0;
                
    /// <summary>
    /// Shows up to count achievements starting at scrollPos. Note that end is a length passed to
    /// GetRange, not an index. Example: 12 achievements with scrollPos 10 give start 10, end min(2,
    /// 5) = 2, and height 2*15+8 = 38, showing entries 10 and 11. With no achievements, end is 0
    /// and only an empty box is drawn.
    /// </summary>
    public void DisplayGUI(bool inMenu)
    {
        var builder = new StringBuilder();

        var achievments = _achievements.Values;
        var count = 5;
        int start = Clamp(scrollPos, 0, achievments.Count - 1);
        var end = Math.Min(achievments.Count - start, count);
        
        
        float height = Math.Min(end, count) * 15 + 8;

        var actives = new Achievement[0];
        if (end > 0)
        {
            var all = new Achievement[achievments.Count];
            _achievements.Values.CopyTo(all, 0);
            actives = new List<Achievement>(all).GetRange(start, end).ToArray();
        }

        foreach (var achievement in actives)
        {
            builder.AppendLine(achievement.ToString());
        }
        
        GUILayout.BeginVertical();
                if (inMenu && GUILayout.Button("Reset Achievements"))
                {
                    ResetAchievements();
                }

                GUILayout.BeginHorizontal();
                        GUILayout.Box(builder.ToString().TrimEnd(), 
                        GUILayout.MaxHeight(height));


                        if (inMenu)
                        {
                            // The thumb size is the visible row count (at least 1) over a range
                            // from 0 to the achievement count. The int cast truncates the returned
                            // value, so scrollPos moves in whole entries.
                            scrollPos = (int) GUILayout.VerticalScrollbar(
                                scrollPos, 
                                Clamp(end, 1, count), 0, Math.Max(1, achievments.Count), 
                                GUILayout.MaxHeight(height)
                            );
                        }   
                GUILayout.EndHorizontal();

        GUILayout.EndVertical(); 
    }

    public void UpdateGUI(bool inMenu)
    {
    }
    
    #endregion
    
    #region Events
    /// <summary>
    /// Saves before detaching the backend. Afterwards _instance is null, so Achievement members
    /// that go through Instance can no longer reach the serializer.
    /// </summary>
    void OnDestroy()
    {
        // force save achievements to profile
        if (this._achievements != null)
        {
            foreach(var element in this._achievements)
            {
                element.Value.SaveToProfile();
            }
        }

        impl.OnDestroy(this);

        AchievementCompleted -= OnAchievementCompleted;
        ResetAchievementsFinished -= OnResetAchievementsFinished;

        _instance = null;
    }
    
    /// <summary>
    /// The Show and Reset methods share this pattern. When signed in, the request goes to the
    /// backend. Otherwise nothing is queued: only UserWantsAchievements is set and sign-in is
    /// started, so the caller must ask again once authenticated.
    /// </summary>
    public void ShowAchievements()
    {
        if (!impl.IsSupportedOnPlatform(this))
        {
            UnityEngine.Debug.LogError("Tried to use ShowAchievements when not supported.");
        }

        if (impl.IsPlayerAuthenticated(this))
        {
            impl.ShowAchievements(this);
        }
        else
        {
            UserWantsAchievements = true;
            impl.AuthenticatePlayer(this);
        }
    }
    
    public void ShowDefaultLeaderboard()
    {
        if (!impl.IsSupportedOnPlatform(this))
        {
            UnityEngine.Debug.LogError("Tried to use ShowDefaultLeaderboard when not supported.");
        }

        if (impl.IsPlayerAuthenticated(this))
        {
            impl.ShowDefaultLeaderboard(this);
        }
        else
        {
            UserWantsAchievements = true;
            impl.AuthenticatePlayer(this);
        }
    }
    
    public void ShowLeaderboard(string id)
    {
        if (!impl.IsSupportedOnPlatform(this))
        {
            UnityEngine.Debug.LogError("Tried to use ShowLeaderboard when not supported.");
        }

        if (impl.IsPlayerAuthenticated(this))
        {
            impl.ShowLeaderboard(this, _leaderboards[id]);
        }
        else
        {
            UserWantsAchievements = true;
            impl.AuthenticatePlayer(this);
        }
    }
    
    public void ResetAchievements() 
    {
        if (!impl.IsSupportedOnPlatform(this))
        {
            UnityEngine.Debug.LogError("Tried to use ResetAchievements when not supported.");
        }

        if (impl.IsPlayerAuthenticated(this))
        {
            impl.ResetAchievements(this);
        }
        else
        {
            UserWantsAchievements = true;
            impl.AuthenticatePlayer(this);
        }
    }

    public bool IsPlayerAuthenticated()
    {
        return impl.IsPlayerAuthenticated(this);
    }

    public bool IsSupportedOnPlatform()
    {
        return impl.IsSupportedOnPlatform(this) == true;
    }

    /// <summary>
    /// Intended for automatic sign-in. It is skipped when the platform is unsupported, when the
    /// stored preference is false, or when the player is already signed in.
    /// </summary>
    public void AuthenticatePlayerIfPossible()
    {
        if (impl.IsSupportedOnPlatform(this) && 
            UserWantsAchievements &&
            impl.IsPlayerAuthenticated(this) == false)
        {
            impl.AuthenticatePlayer(this);
        }
    }

    /// <summary>
    /// Handler subscribed in Init. It stores the flag so that later reports for this id are
    /// suppressed by the backends' Completed checks. An unknown id throws KeyNotFoundException.
    /// </summary>
    public void OnAchievementCompleted(string id)
    {
        _achievements[id].Completed = true;
    }

    /// <summary>
    /// Runs after a backend confirms a reset. Each achievement is zeroed, unflagged and saved, then
    /// every leaderboard is reset. Both dictionaries must be set.
    /// </summary>
    public void OnResetAchievementsFinished()
    {
        foreach (var element in this._achievements)
        {
            var achievement = element.Value;
            achievement.Reset();
            achievement.Completed = false;
            achievement.SaveToProfile();
        }

        foreach (var element in this._leaderboards)
        {
            var l = element.Value;
            l.Reset();
        }
    }
    
    #endregion
    
    /// <summary>
    /// Created by Init during Awake; null before that.
    /// </summary>
    AchievementManagerImpl impl;
}
