/*
 * Loads sprite-sheet configuration into static registries and builds sprite objects from it.
 * SpriteSet.Init reads a list of sheets, and each sheet becomes a SpriteManagerInfo. Index-walking
 * helpers parse that sheet's node list into SpriteInfo, AnimationInfo and Spriteoid objects. A
 * sprite registered under a name already taken becomes an alternate of the first one. Each
 * SpriteManager is created lazily on the first read of ManagerInstance, which then adjusts every
 * sprite of that sheet for it. The instantiate methods call Init on demand and build one SubSprite
 * per SpriteInfo and per alternate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
/// <summary>
/// Describes one named sprite of one sheet: its animations keyed by name, the animation used by
/// default, its sheet, and any same-named sprites from later registrations.
/// </summary>
public class SpriteInfo
{
    /// <summary>
    /// An animation with this name takes over as default, both in the constructor and in
    /// AddAlternate.
    /// </summary>
    private const string DefaultName = "_default";
    public SpriteInfo(IDictionary<string, string> settings, IEnumerable<AnimationInfo> animInfos, SpriteManagerInfo mgrInf)
    {
        // The first animation becomes the default, and a later one named "_default" replaces it.
        // For [walk, _default, run], walk is picked first, then _default, and run is not picked.
        // With no animations, DefaultAnim stays null.
        bool defaultAnimSet = false;
        this.Animations = new Dictionary<string, AnimationInfo>();
        foreach (var animationInfo in animInfos)
        {
            if (!defaultAnimSet || animationInfo.Name == DefaultName)
            {
                this.DefaultAnim = animationInfo;
                defaultAnimSet = true;
            }
			// Animations with the same name overwrite each other here, so the last one wins in the
			// map.
			this.Animations[animationInfo.Name] = animationInfo;
        }
		this.ManagerInfo = mgrInf;
		// NAME is required; a missing key makes the dictionary indexer throw.
		this.name = settings["NAME"];
        // SpriteSet overwrites this on each instantiate call, just before it reads the value.
        this.UseZManager = false;
		this.Alternate = new List<SpriteInfo>();
    }
	public string name { get; private set; }
    public bool UseZManager { get; set; }
	public AnimationInfo DefaultAnim { get; private set; }
	public IDictionary<string, AnimationInfo> Animations { get; private set; }
	public SpriteManagerInfo ManagerInfo { get; private set; }
	public IList<SpriteInfo> Alternate { get; private set; }
	/// <summary>
	/// Only this sprite's own animations are adjusted. Alternates carry their own ManagerInfo and
	/// are adjusted when that sheet's manager is built.
	/// </summary>
	public void AdjustForManager(SpriteManager manager)
	{
		foreach (var animationInfo in this.Animations.Values)
		{
			animationInfo.AdjustForManager(manager, this.name);
		}
	}

	/// <summary>
	/// The alternate's animations are not merged into Animations. Only a "_default" animation in
	/// the alternate moves DefaultAnim, so the last alternate added with "_default" wins.
	/// </summary>
	public void AddAlternate( SpriteInfo si )
	{
		foreach( var name in si.Animations.Keys )
		{
			if (name == DefaultName)
				this.DefaultAnim = si.Animations[name];
		}
		this.Alternate.Add( si );
	}

    /// <summary>
    /// Searches this sprite's animations first, then each alternate in the order added. If the name
    /// is not found, the current default is kept and a warning is logged.
    /// </summary>
    public void SetDefaultAnim(string animName)
    {
        if(Animations.ContainsKey(animName))
        {
            DefaultAnim = Animations[animName];
            return;
        }
        foreach (var anim in Alternate)
        {
            if (anim.Animations.ContainsKey(animName))
            {
                DefaultAnim = anim.Animations[animName];
                return;
            }
        }
        Debug.LogWarning("Default anim " + animName + "not found in " + name);
    }

    /// <summary>
    /// Only the reference changes; AdjustForManager is not run again for the new info.
    /// </summary>
    public void __SetManagerInfo(SpriteManagerInfo info)
    {
        this.ManagerInfo = info;
    }
}

/// <summary>
/// Holds the settings of one sprite sheet, its sprites, and the SpriteManager built from them on
/// first use.
/// </summary>
public class SpriteManagerInfo
{
    /// <summary>
    /// Keyed by sprite name; Add overwrites an entry with the same name.
    /// </summary>
    private IDictionary<string, SpriteInfo> spriteInfos = new Dictionary<string, SpriteInfo>();
    /// <summary>
    /// NAME, MATERIAL, RENDER_QUEUE, NO_BATCHING, USE_DRAWLAYER_AS_ZORDER, AFFECTED_BY_ECLIPSE and
    /// both filtering keys must all be present. int.Parse throws on any value that is not an
    /// integer. Any nonzero integer counts as true, so "2" enables NoBatching.
    /// </summary>
    public SpriteManagerInfo(IDictionary<string, string> settings)
    {
        this.manager = null;
        this.Scale = 1;
        this.name = settings["NAME"];
        this.materialName = settings["MATERIAL"];
        this.renderQueue = int.Parse(settings["RENDER_QUEUE"], System.Globalization.CultureInfo.InvariantCulture);
        // Fixed at 5 and passed to SpriteManager.Init when the shared manager is built.
        this.blockSize = 5;
        this.NoBatching = int.Parse(settings["NO_BATCHING"], System.Globalization.CultureInfo.InvariantCulture) != 0;
        this.UseDrawLayerAsZOrder = int.Parse(settings["USE_DRAWLAYER_AS_ZORDER"], System.Globalization.CultureInfo.InvariantCulture) != 0;
        this.AffectedByEclipse = int.Parse(settings["AFFECTED_BY_ECLIPSE"], System.Globalization.CultureInfo.InvariantCulture) != 0;
        
        
        // Only the exact text "BILINEAR" selects bilinear filtering; any other value, including
        // lowercase, falls back to Point.
        if( settings["WINDOWED_FILTERING"] == "BILINEAR" )
            this.WindowedFiltering = FilterMode.Bilinear;
        else
            this.WindowedFiltering = FilterMode.Point;

        if (settings["FULLSCREEN_FILTERING"] == "BILINEAR")
            this.FullScreenFiltering = FilterMode.Bilinear;
        else
            this.FullScreenFiltering = FilterMode.Point;

        // Registration happens here, before SpriteSet checks for a duplicate sheet name. The
        // name-based comparer in the preload set keeps whichever instance was added first.
        if (settings.ContainsKey("PRELOAD_IN_GAME"))
        {
            bool preload = int.Parse(settings["PRELOAD_IN_GAME"], System.Globalization.CultureInfo.InvariantCulture) != 0;
            if (preload)
                SpriteSet.AddPreloadInGame(this);
        }
    }
    
    //For unit test only.
	private SpriteManagerInfo() {

	}

	/// <summary>
	/// Starts at 1 and is replaced by the SCALE value of a SETTINGS section in the sheet data.
	/// </summary>
	public float Scale
	{
		get;
		set;	// temporary hack	

	}

	public string name
	{
		get;
		private set;
	}
	
    public string materialName
	{
		get;
		private set;
	}

	public int renderQueue
	{
		get;
		private set;
	}

	public int blockSize
	{
		get;
		private set;
	}

	public bool NoBatching
	{
		get;
		private set;
	}
	
	public bool UseDrawLayerAsZOrder
	{
		get;
		private set;
	}

    public bool AffectedByEclipse
    {
        get;
        private set;
    }

	public FilterMode WindowedFiltering
	{
		get;
		private set;
	}
	public FilterMode FullScreenFiltering
	{
		get;
		private set;
	}
	

	/// <summary>
	/// Null until ManagerInstance is first read. SpriteSet.Clear sets it back to null, so the next
	/// read builds a fresh manager.
	/// </summary>
	public SpriteManager manager
	{
		get;
		set;
	}

    public IEnumerable<SpriteInfo> SpriteInfos
    {
        get
        {
            return this.spriteInfos.Values;
        }
    }
    public void Add(SpriteInfo spriteInfo)
    {
        this.spriteInfos[spriteInfo.name] = spriteInfo;
    }
    /// <summary>
    /// Builds the manager once and returns the cached one afterwards. Infos and the render queue
    /// are set before Init, and filtering is applied after Init. Last, every sprite of this sheet,
    /// alternates included, is adjusted for the new manager.
    /// </summary>
    public SpriteManager ManagerInstance
    {
		get
		{
            if (this.manager != null)
                return this.manager;
            GameObject go = new GameObject();
            go.name = this.name;
			this.manager = go.AddComponent<SpriteManager>();
			go.AddComponent<DontDestroyOnLoadBehavior>();
			this.manager.Infos = this;
			Material mat = this.CreateMaterial();
			// A render queue of -1 leaves the material's own queue unchanged.
			if (this.renderQueue != -1)
			{
				this.manager.SetRenderQueue(this.renderQueue);
			}

			this.manager.Init(mat, this.blockSize, true, this.NoBatching);
            this.UpdateFilterMode();

            foreach (var spriteInfo in this.spriteInfos.Values)
            {
                spriteInfo.AdjustForManager(this.manager);
            }

            return this.manager;
        }
    }

	/// <summary>
	/// Has no effect until ManagerInstance has built a manager.
	/// </summary>
	public void UpdateFilterMode()
	{
		if (this.manager == null)
			return;

		this.manager.UpdateFilterMode();
	}

    public Material CreateMaterial()
    {
		// Object.Instantiate clones the loaded material, so each manager gets its own copy rather
		// than the shared asset.
		Material material  = UnityEngine.Object.Instantiate(AssetLoader.Load<Material>(this.materialName)) as Material;
        return material;
    }
	/// <summary>
	/// Skips the settings constructor: only the name is set, and Scale stays 0 instead of 1.
	/// </summary>
	public static SpriteManagerInfo __CreateDummy(string name)
	{
		var smi = new SpriteManagerInfo();
		smi.name = name;
		return smi;
	}
	/// <summary>
	/// Treats two infos as equal when their names match; this is what the preload set in SpriteSet
	/// relies on.
	/// </summary>
	public class Comparer : IEqualityComparer<SpriteManagerInfo>
	{

		public bool Equals(SpriteManagerInfo smi1, SpriteManagerInfo smi2)
		{
			return smi1.name == smi2.name;
		}
		public int GetHashCode(SpriteManagerInfo smi)
		{
			return smi.name.GetHashCode();
		}
	}
}

public static class SpriteSet
{
    /// <summary>
    /// Set only in level-editor mode, and only when a GameObject named "SpriteUpdater" exists;
    /// otherwise editor registration is skipped.
    /// </summary>
    private static SpriteUpdater mSpriteUpdater = null;

    /// <summary>
    /// Names of the GameObjects made by CreateNoBatchingManager. The ID counter is never reset, so
    /// names keep rising across resets.
    /// </summary>
    public static List<string> mBakedElement = new List<string>();
    private static int mBakedElementID = 0;

    /// <summary>
    /// Maps a sprite name to the first SpriteInfo registered under it; later ones hang off it as
    /// alternates.
    /// </summary>
    private static Dictionary<string, SpriteInfo> mSprites = new Dictionary<string, SpriteInfo>();
    private static Dictionary<string, SpriteManagerInfo> mSpriteManagers = new Dictionary<string, SpriteManagerInfo>();
    private static HashSet<SpriteManagerInfo> mPreloadInGame = new HashSet<SpriteManagerInfo>(new SpriteManagerInfo.Comparer());
    private static bool mInitialized = false;

	private static Dictionary<SpriteManagerInfo, List<SpriteInfo>> managerSprite = new Dictionary<SpriteManagerInfo, List<SpriteInfo>>();

    private static void InitLevelEditor()
    {
        GameObject spriteLoader = GameObject.Find("SpriteUpdater");
        if (spriteLoader == null)
        {
            return;
        }
        mSpriteUpdater = spriteLoader.GetComponent<SpriteUpdater>();
    }
    private static void LevelEditorAddSprite(Sprite sprite)
    {
        if(mSpriteUpdater == null)
        {
            return;
        }
        mSpriteUpdater.AddSprite(sprite);
    }

    /// <summary>
    /// Returns null for an unknown sheet name instead of throwing.
    /// </summary>
    public static SpriteManagerInfo GetManagerInfo(string name)
    {
        if (!SpriteSet.mSpriteManagers.ContainsKey(name))
        {
            return null;
        }
        return SpriteSet.mSpriteManagers[name];
    }

    public static IEnumerable<string> SpriteNames
    {
        get
        {
            return SpriteSet.mSprites.Keys;
        }
    }
    public static IEnumerable<SpriteInfo> SpriteInfos
    {
        get
        {
            return SpriteSet.mSprites.Values;
        }
    }

    /// <summary>
    /// Destroys the built managers but keeps all infos, so sprites can be instantiated again and
    /// managers are rebuilt lazily.
    /// </summary>
    public static void Clear()
    {
        foreach (var spriteManagerInfo in mSpriteManagers.Values)
        {
            if (spriteManagerInfo.manager != null)
            {
                spriteManagerInfo.manager.Clear();
                UnityEngine.Object.Destroy(spriteManagerInfo.manager.renderer);
                UnityEngine.Object.Destroy(spriteManagerInfo.manager.material);
                UnityEngine.Object.Destroy(spriteManagerInfo.manager.gameObject);
                spriteManagerInfo.manager = null;
            }
        }
    }

	public static void OnLevelWasLoaded(int level)
	{
	}

    /// <summary>
    /// Empties the registries and the flag so the next Init reloads everything. It does not destroy
    /// manager objects; call Clear first if they should go, since afterwards the infos holding them
    /// are no longer reachable.
    /// </summary>
    public static void ResetSpriteSet()
    {
        mInitialized = false;
        mBakedElement.Clear();
        mSprites.Clear();
        mSpriteManagers.Clear();
        mPreloadInGame.Clear();
    }

    /// <summary>
    /// The flag is set before loading, so a missing config is not retried. Init then stays a no-op
    /// until ResetSpriteSet runs.
    /// </summary>
    public static void Init()
    {
        if (SpriteSet.mInitialized)
        {
            return;
        }
        mInitialized = true;
		
        mBakedElement.Clear();
        mSprites.Clear();
        mSpriteManagers.Clear();

		if(ConfigSwitcher.IsLevelEditor)
		{
            InitLevelEditor();
		}
      
		UnityEngine.TextAsset configData = AssetLoader.Load<UnityEngine.TextAsset>("Configs/SpriteSetList");
		
        if (configData == null)
        {
            return;
        }
        AddSpriteSheetList(configData);
        // Runs after every sheet is loaded, so a stored default can name an animation found on an
        // alternate from any sheet.
        RestoreDefaultAnim();
        if (ConfigSwitcher.IsLogSpriteUsage)
        {
            WriteSpriteSpriteList();
        }
    }

    private static void RestoreDefaultAnim()
    {
        // DefaultAnims.Get supplies pairs of sprite name and animation name. Sprite names that are
        // not registered are skipped.
        foreach (var item in DefaultAnims.Get)
        {
            if (!mSprites.ContainsKey(item.Key))
                continue;

            mSprites[item.Key].SetDefaultAnim(item.Value);
        }
    }

    /// <summary>
    /// The list is flat: value nodes collect into settings until an EndSectionNode, which creates
    /// one sheet and clears the settings. Values after the last EndSectionNode are ignored, and a
    /// repeated key keeps its last value.
    /// </summary>
    private static void AddSpriteSheetList(TextAsset configData)
    {
        List<Node> configArray = ConfigManager.getConfig( configData );

        Dictionary<string, string> settings = new Dictionary<string, string>();
        foreach (var node in configArray)
        {
            if (node is EndSectionNode)
            {
                AddSpriteSet(settings);
                settings.Clear();
            }
            else if (node is ValueNode)
            {
                settings[node.name] = (node as ValueNode).value;
            }
        }
    }

    private static void AddSpriteSet(IDictionary<string, string> settings)
    {
        SpriteManagerInfo mgr = new SpriteManagerInfo(settings);
        // A sheet name seen before is dropped, but its constructor may already have queued it for
        // preloading.
        if (mSpriteManagers.ContainsKey(mgr.name))
            return;
        AddSpriteSet(mgr);
    }

    private static void AddSpriteSet(SpriteManagerInfo managerInfo)
    {
		// The sheet data asset is loaded by the sheet name. If it is missing, the sheet is still
		// registered, just with no sprites.
		TextAsset sheetData = AssetLoader.Load<TextAsset>(managerInfo.name);
        
        List<Node> configArray = new List<Node>();
        if (sheetData != null)
            configArray = ConfigManager.getConfig(sheetData);
        else
            Debug.LogWarning("Missing spritesheet data for \"" + managerInfo.name + "\"");

        List<SpriteInfo> spriteInfos = new List<SpriteInfo>();
        // This check runs only in the editor and only warns; the material is loaded again when the
        // manager is built.
        if(UnityEngine.Application.isEditor)
        {
            Material mat = AssetLoader.Load<Material>( managerInfo.materialName );
            if( mat == null )
                Debug.LogWarning("Missing material for \"" + managerInfo.name + "\" with material name \"" + managerInfo.materialName + "\"");
        }
        int switchIndex = 0;

        // Only SPRITE and SETTINGS sections are parsed here; every other node is stepped over.
        // Those two helpers stop on their own EndSectionNode without consuming it, so the next
        // turn of this loop reads and ignores it.
        while (switchIndex < configArray.Count)
        {
            Node curNode = configArray[switchIndex++];
            if (curNode is BeginSectionNode && curNode.name == "SPRITE")
            {
                spriteInfos.Add(CreateSpriteInfo(ref switchIndex, configArray, managerInfo));
            }
            else if (curNode is BeginSectionNode && curNode.name == "SETTINGS")
            {
                SetSpriteSetSettings(ref switchIndex, configArray, managerInfo);
            }

        }
        // Each sprite goes into the global registry, possibly as an alternate, and always into
        // this sheet's own map.
        foreach (var spriteInfo in spriteInfos)
        {
            AddSpriteInfo(spriteInfo);
            managerInfo.Add(spriteInfo);
        }
        mSpriteManagers[managerInfo.name] = managerInfo;
    }
    
    /// <summary>
    /// Only SCALE is read, and it must be a FloatNode or the cast yields null and the access
    /// throws. The list must hold an EndSectionNode, or indexing runs past its end.
    /// </summary>
    private static void SetSpriteSetSettings(ref int nodeIndex, List<Node> config_array, SpriteManagerInfo managerInfo)
    {
        while (!(config_array[nodeIndex] is EndSectionNode))
        {
            Node child = config_array[nodeIndex++];
            switch (child.name)
            {
                case "SCALE":
                {
                    managerInfo.Scale = (child as FloatNode).floatValue;
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Nested sections become animations and value nodes become settings. For [Begin SPRITE, NAME,
    /// Begin ANIM, NAME, End, End], the caller passes index 1. The animation helper returns at 5,
    /// and this loop stops at 5 for the caller to step past.
    /// </summary>
    private static SpriteInfo CreateSpriteInfo(ref int nodeIndex, List<Node> config_array, SpriteManagerInfo managerInfo)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>(); 
        List<AnimationInfo> animInfos = new List<AnimationInfo>();
        while (!(config_array[nodeIndex] is EndSectionNode))
        {
            Node child = config_array[nodeIndex++];
            if (child is BeginSectionNode)
            {
                animInfos.Add(CreateAnimationInfo(ref nodeIndex, config_array));
            }
            else if (child is ValueNode)
            {
                settings[child.name] = (child as ValueNode).value;
            }
        }
        return new SpriteInfo(settings, animInfos, managerInfo);
    }

    /// <summary>
    /// Adding alternates here keeps the first registered SpriteInfo as the one looked up by name.
    /// </summary>
    private static void AddSpriteInfo(SpriteInfo spriteInfo)
    {
        if (mSprites.ContainsKey(spriteInfo.name))
        {
            mSprites[spriteInfo.name].AddAlternate( spriteInfo );
            return;
        }
        mSprites[spriteInfo.name] = spriteInfo;
    }

    /// <summary>
    /// An unknown name is logged, and then the dictionary indexer still throws.
    /// </summary>
    public static SpriteInfo GetSpriteInfo(string name)
    {
        if (!mSprites.ContainsKey(name))
        {
            Debug.LogError("Failed to get sprite infos for " + name);
        }
        return mSprites[name];
    }

    /// <summary>
    /// Nested sections become spriteoids. Unlike the sprite and settings helpers, this one also
    /// consumes its own EndSectionNode.
    /// </summary>
    private static AnimationInfo CreateAnimationInfo(ref int nodeIndex, List<Node> config_array)
    {
        Dictionary<string, string> settings = new Dictionary<string, string>();
        List<Spriteoid> spriteoids = new List<Spriteoid>();
        while (!(config_array[nodeIndex] is EndSectionNode))
        {
            Node child = config_array[nodeIndex++];
            if (child is BeginSectionNode)
            {
                spriteoids.Add(CreateSpriteoidInfo(ref nodeIndex, config_array));
            }
            else if (child is ValueNode)
            {
                settings[child.name] = (child as ValueNode).value;
            }
        }
        nodeIndex++;
        return new AnimationInfo(settings, spriteoids);
    }

    /// <summary>
    /// Every child is stored via "as ValueNode", so a child of any other node type is stored as
    /// null.
    /// </summary>
    private static Spriteoid CreateSpriteoidInfo(ref int nodeIndex, List<Node> config_array)
    {
		Dictionary<string, ValueNode> settings = new Dictionary<string, ValueNode>();
        while (!(config_array[nodeIndex] is EndSectionNode))
        {
            Node child = config_array[nodeIndex++];
			settings[child.name] = child as ValueNode;
        }
        nodeIndex++;
		return new Spriteoid(settings);
    }

    public static Sprite InstanciateSprite(string spriteName)
    {
        return InstanciateSprite(spriteName, false);
    }
    /// <summary>
    /// Calls Init on first use. An unknown name falls back to "missing_asset" once; if that is also
    /// missing, null is returned, which ends the recursion.
    /// </summary>
    public static Sprite InstanciateSprite(string spriteName, bool useZManager)
    {
        if (!mInitialized)
            Init();
        if (!SpriteSet.mSprites.ContainsKey(spriteName))
        {
            if (spriteName == "missing_asset")
            {
                Debug.LogError("Missing asset not found!");
                return null;
            }
            Debug.LogWarning("(Error) Sprite Not Found : " + spriteName);
            return InstanciateSprite("missing_asset", useZManager);
        }

        // The flag is stored on the shared SpriteInfo and read right away by InstantiateSprite. It
        // stays until the next instantiate call for this name.
        SpriteSet.mSprites[spriteName].UseZManager = useZManager;

        return InstantiateSprite(SpriteSet.mSprites[spriteName]);
    }

    /// <summary>
    /// The primary sub-sprite comes first, then the alternates in registration order. Each one is
    /// built by its own sheet's manager.
    /// </summary>
    private static Sprite InstantiateSprite(SpriteInfo spriteInfo)
    {
        Sprite sprite = new Sprite();

        sprite.AddSubSprite(InstanciateSubSprite(spriteInfo));
        foreach (SpriteInfo alternateSprite in spriteInfo.Alternate )
        {
            sprite.AddSubSprite(InstanciateSubSprite(alternateSprite) );
        }

        // Handle use z manager
        if (spriteInfo.UseZManager)
        {
            ZManager.AddGameObject( sprite.GetGameObject(), sprite );
        }

        if (ConfigSwitcher.IsLogSpriteUsage)
        {
            LogSpriteUsage(sprite);
        }
        if (ConfigSwitcher.IsLevelEditor)
        {
            LevelEditorAddSprite(sprite);
        }
        return sprite;
       
    }
    private static SubSprite InstanciateSubSprite(SpriteInfo spriteInfo)
    {
        var managerInfo = spriteInfo.ManagerInfo;
        var manager = managerInfo.ManagerInstance;
        // When the shared manager asks for duplication, each sub-sprite gets a new dedicated
        // manager built from it.
        if (manager.DuplicateOnCreateSprite())
        {
            manager = CreateNoBatchingManager(manager);
        }

        var ret = manager.InstantiateSprite(spriteInfo);
        return ret;
    }

    /// <summary>
    /// Overwrites SpriteList.txt in the working directory with every sprite of every sheet and each
    /// non-default animation.
    /// </summary>
    private static void WriteSpriteSpriteList()
    {
        TextWriter writer = new StreamWriter("SpriteList.txt", false);
        foreach (var managerInfo in mSpriteManagers.Values)
        {
            foreach (var spriteInfo in managerInfo.SpriteInfos)
            {
                writer.WriteLine("SPRITE : " + managerInfo.name + "/" + spriteInfo.name);
                foreach (var animInfo in spriteInfo.Animations.Values)
                {
                    if (animInfo.Name != "_default")
                    {
                        writer.WriteLine("ANIMATION : " + managerInfo.name + "/" + spriteInfo.name + " => " + animInfo.Name);
                    }
                }
            }
        }
        writer.Close();
    }
    /// <summary>
    /// Appends one line per instantiation, opening and closing the file each time.
    /// </summary>
    private static void LogSpriteUsage(Sprite spriteToLog)
    {
        TextWriter writer = new StreamWriter("SpriteUsage.txt", true);
        writer.WriteLine("SPRITE : " + spriteToLog.manager.name + "/" + spriteToLog.Name);
        writer.Close();
    }

    /// <summary>
    /// Produces names "Baked_0", "Baked_1", and so on, with block size 1, the source manager's
    /// material and render queue, and batching left on. Unlike ManagerInstance, it adds no
    /// DontDestroyOnLoadBehavior component and runs no AdjustForManager pass.
    /// </summary>
    private static SpriteManager CreateNoBatchingManager(SpriteManager manager)
    {
        GameObject go = new GameObject();
        go.name = "Baked_" + mBakedElementID++;
        mBakedElement.Add(go.name);
        SpriteManager newManager = go.AddComponent<SpriteManager>();
        newManager.Infos = manager.Infos;
        newManager.SetRenderQueue(manager.Infos.renderQueue);
        newManager.Init(manager.material, 1, true, false);

        return newManager;
    }

    /// <summary>
    /// Only managers that have already been built react; the rest are skipped inside the info.
    /// </summary>
    public static void UpdateFilterMode()
    {
        foreach (var managerInfo in mSpriteManagers.Values)
        {
            managerInfo.UpdateFilterMode();
        }
    }

    public static Sprite InstanciateAnimatedSprite(string spriteName)
    {
        return InstanciateAnimatedSprite(spriteName, false);
    }

    /// <summary>
    /// Unlike InstanciateSprite, an unknown name returns null right away with no fallback to
    /// "missing_asset".
    /// </summary>
    public static Sprite InstanciateAnimatedSprite(string spriteName, bool useZManager)
    {
        if (!mInitialized)
            Init();
        if (!mSprites.ContainsKey(spriteName))
        {
            Debug.Log("(Error) Sprite Not Found : " + spriteName);
            return null;
        }

        mSprites[spriteName].UseZManager = useZManager;

        return InstantiateAnimatedSprite(mSprites[spriteName]);
    }

    private static Sprite InstantiateAnimatedSprite(SpriteInfo spriteInfo)
    {
		Sprite sprite = InstantiateSprite(spriteInfo);
        foreach (var subSprite in sprite.SubSprites)
        {
            // Uses each sub-sprite's own SpriteInfo, so alternates animate with their own
            // animation sets.
            foreach (var animInfo in subSprite.Infos.Animations.Values)
            {
                UVAnimation uvAnim = new UVAnimation(subSprite, animInfo);
                subSprite.AddAnimation(uvAnim);
            }
        }
        return sprite;
    }

	static public void AddPreloadInGame(SpriteManagerInfo smi)
	{
		mPreloadInGame.Add(smi);
	}

	/// <summary>
	/// Reading ManagerInstance forces each queued manager to be built, but only when the platform
	/// keeps unused textures.
	/// </summary>
	static public void DoPreloadInGame ()
	{
		// force load preloading manager when keeping unused textures
		if( !PlatformConfig.KeepUnusedTextures )
			return;

		foreach (var smi in mPreloadInGame)
		{
			SpriteManager manager = smi.ManagerInstance;
		}
	}
}

public class AnimationInfo
{
    public AnimationInfo(IDictionary<string, string> settings, IList<Spriteoid> spriteoids)
    {
        this.Spriteoids = spriteoids;
		// NAME is required; a missing key makes the dictionary indexer throw.
		this.Name = settings["NAME"];
    }
	public string Name { get; private set; }
	public IList<Spriteoid> Spriteoids { get; private set; }

	/// <summary>
	/// Each spriteoid gets the path "sprite/animation", for example "hero/walk".
	/// </summary>
	public void AdjustForManager( SpriteManager manager, string spriteName )
	{
		foreach (var spriteoid in this.Spriteoids)
		{
			spriteoid.AdjustForManager(manager, spriteName + "/" + this.Name);
		}
	}
}
