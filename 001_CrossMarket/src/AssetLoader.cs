/*
 * Loads Unity resources by relative path, trying each prefix in PlatformConfig.AssetPrefix through
 * Resources.Load, and keeps successful loads in a static path-keyed cache when CacheEnabled is
 * set. Preload lists are text assets under Configs/PreLoad with one path per line. PreLoad loads
 * each listed path through the cache and hands the result to a per-type hook. All state is static
 * and shared, so CacheEnabled must be set before loading for results to be kept, and ClearCache
 * drops every entry.
 */
using UnityEngine;
using System.Collections.Generic;

public static class AssetLoader
{
	#region Private constants

	private delegate void ForceReadDelegate(Object obj, string assetpath);

	#endregion

	#region Private variables
	private static List<AssetBundle> assetBundles = new List<AssetBundle>();
	/// <summary>
	/// Lookup uses the asset's exact runtime type, so subclasses of these types are skipped. Every
	/// listed entry maps to ForceReadNone, which does nothing.
	/// </summary>
	private static readonly Dictionary<System.Type, ForceReadDelegate> mObjectTypesToConsider = 
		new Dictionary<System.Type, ForceReadDelegate> {
			{typeof(GameObject), ForceReadNone},
			{typeof(Texture2D), ForceReadNone},
			{typeof(Texture), ForceReadNone},
			{typeof(Material), ForceReadNone},
			{typeof(AudioClip), ForceReadNone},
			{typeof(TextAsset), ForceReadNone},
			{typeof(Font), ForceReadNone},
			{typeof(RenderTexture), ForceReadNone}
		};
	private static Dictionary<string, Object> mResourceCache = new Dictionary<string, Object>();

	#endregion

	/// <summary>
	/// Bundles are deduplicated by name: a later bundle whose name matches a stored one is ignored
	/// rather than replacing it.
	/// </summary>
	public static void AddBundle (AssetBundle bundle)
	{
		foreach (AssetBundle assetBundle in assetBundles) {
			if (assetBundle.name == bundle.name)
				return;
		}
		assetBundles.Add (bundle);
	}

	#region Property getters & setters

	public static IEnumerable<string> CachedList
	{
		get
		{
			return mResourceCache.Keys;
		}
	}

	public static bool CacheEnabled
	{
		get;
		set;
	}

	#endregion

	public static void PreLoadCommon()
	{
		// Loaded uncached, so the list file itself never enters the cache.
		TextAsset textAsset = LoadUncached<TextAsset> ("Configs/PreLoad/Common", true);
		if (textAsset == null) {
			return;
		}
		// Splitting on both characters turns each CRLF into an empty entry, which PreLoad drops
		// after trimming.
		PreLoad (textAsset.text.Split (new char[] { '\n', '\r' }));
	}

	public static void PreLoad (int level)
	{
		TextAsset textAsset = LoadUncached<TextAsset> ("Configs/PreLoad/" + level, true);
		if (textAsset == null) {
			return;
		}
		PreLoad (textAsset.text.Split (new char[] { '\n', '\r' }));
	}

	public static void PreLoad (IEnumerable<string> assets)
	{
		// Only warns; the assets still load but are not kept.
		if (!CacheEnabled)
		{
			Debug.LogWarning("Trying to preload assets but caching is disabled!");
		}
		foreach (string item in assets) {
			string assetpath = item.Trim();
			if (assetpath.Length > 0) {
				Object asset = Load<Object>(assetpath);
				// A failed load gives null, which ForceRead ignores.
				ForceRead(asset, assetpath);
			}
		}
	}

	/// <summary>
	/// Clears the cache.
	/// </summary>
	public static void ClearCache ()
	{
		mResourceCache.Clear ();
	}

	/// <summary>
	/// Instantiate the specified asset.
	/// </summary>
	/// <param name="assetpath">Assetpath.</param>
	/// <typeparam name="T">The 1st type parameter.</typeparam>
	public static T Instantiate<T> (string assetpath) where T : Object
	{
		return Object.Instantiate (Load<T>(assetpath)) as T;
	}

	/// <summary>
	/// Load the specified asset and warns when loading fails
	/// </summary>
	/// <param name="assetpath">Assetpath.</param>
	public static T Load<T> (string assetpath) where T : Object
	{
		return Load<T> (assetpath, true);
	}

	/// <summary>
	/// Load the specified asset and optionally warns when loading fails
	/// </summary>
	/// <param name="assetpath">Assetpath.</param>
	/// <param name="showError">If set to <c>true</c> show error.</param>
	public static T Load<T> (string assetpath, bool showError) where T : Object
	{
		// A cache hit is cast with "as", so a path cached as a Texture2D but requested as a
		// Material returns null instead of reloading.
		if (mResourceCache.ContainsKey (assetpath)) {
			return mResourceCache [assetpath] as T;
		}
		T ret = LoadUncached<T> (assetpath, showError);
		// Failures are not cached, so a later call tries again.
		if (ret == null) {
			return null;
		}
		if (CacheEnabled) {
			mResourceCache [assetpath] = ret;
		}
		return ret;
	}

	private static T LoadUncached<T> (string assetpath, bool showWarning) where T : Object
	{
		T obj = null;
		// Prefixes are tried in order and the first hit wins. With prefixes "A" and "B", path "X"
		// tries "A/X" and then "B/X".
		foreach (string prefix in PlatformConfig.AssetPrefix) {
			string prefixed = prefix + "/" + assetpath;
			if (obj == null) {
				obj = Resources.Load (prefixed, typeof(T)) as T;
			}
			if (obj != null) {
				return obj;
			}
		}
		// Reached only after every prefix failed, or when there are no prefixes.
		if (obj == null && showWarning) {
			Debug.LogWarning ("Failed to load " + assetpath);
		}
		return obj;
	}

	private static void ForceRead (Object asset, string assetpath)
	{
		if (asset == null) {
			return;
		}
		ForceReadDelegate forceRead;
		if (mObjectTypesToConsider.TryGetValue (asset.GetType (), out forceRead)) {
			forceRead (asset, assetpath);
		}
	}

	private static void ForceReadNone(Object obj, string assetpath){}
}
