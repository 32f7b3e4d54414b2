/*
 * Shows one banner image on a plane and opens the banner's target link when a press both starts
 * and ends on it. On creation the banner gets a one-pixel transparent texture. A coroutine then
 * loads the image from a disk cache under the persistent data path, or downloads it from the URL
 * and writes the bytes back to the cache. An empty marker file named by the banner's checksum
 * records that the banner was viewed. Sort uses those markers to put unviewed banners first, and
 * PurgeCacheDir deletes cache files that no current banner owns.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;

public class CrossMarketBanner : CrossMarketObject
{
    public bool WasViewedOnLoad { get; private set; }
    public bool IsLoaded { get; private set; }
    /// <summary>
    /// Checks for the checksum marker on every read, so this turns true as soon as OnView writes
    /// the marker.
    /// </summary>
    public bool IsViewed { get { return File.Exists(CacheConfigPath(desc)); } }
    
    private MetricsManagerScript.Banner desc;
    private bool downOnSelf;

    public static CrossMarketBanner Create(MetricsManagerScript.Banner desc, float scale, Shader shader) {
        CrossMarketBanner banner = Create<CrossMarketBanner>();
        banner.desc = desc;
        banner.name = Path.GetFileName(desc.imageUrl);
        // The plane mesh is a one-unit square, so its size in units is the banner's width and
        // height times scale, with both axes negated; for example, 200 by 100 at scale 0.5 gives
        // 100 by 50.
        banner.transform.localScale = new Vector3(-desc.width * scale, -desc.height * scale, 0);
        
        // A transparent placeholder, so the banner draws nothing until LoadTexture replaces it.
        Texture2D texture = new Texture2D(1, 1, TextureFormat.RGBA32, false, true);
        texture.SetPixel(0, 0, new Color(1, 1, 1, 0));
        texture.Apply(false, true);

        Material material = new Material(shader);
        banner.renderer.material = material;
        banner.renderer.material.mainTexture = texture;
        // Read before any OnView call, so this keeps the load-time state even after the marker is
        // written.
        banner.WasViewedOnLoad = banner.IsViewed;
        banner.StartCoroutine(banner.LoadTexture());
        return banner;
    }

    protected override void OnDown(bool onSelf) {
        downOnSelf = onSelf;
    }

    public void OnView() {
        if (!Directory.Exists(cacheDir)) {
            Directory.CreateDirectory(cacheDir);
        }
        // The file is empty because only its existence matters.
        File.WriteAllBytes(CacheConfigPath(desc), new byte[0]);
    }

    protected override void OnRelease(bool onSelf) {
        // The link opens only if the same banner was hit on both press and release.
        if (onSelf && downOnSelf) {
            Application.OpenURL(desc.targetUrl);
        }
    }

    IEnumerator LoadTexture() {
        bool needDownload = false;
        if (File.Exists(cacheImagePath)) {
            WWW www = new WWW("file://" + cacheImagePath);
            yield return www;
            // A cached copy that fails to read is deleted together with the viewed marker, so the
            // image is downloaded again and the banner counts as unviewed.
            if (string.IsNullOrEmpty(www.error) && www.texture != null && www.bytes.Length > 0) {
                Texture2D texture = www.texture;
                texture.wrapMode = TextureWrapMode.Clamp;
                renderer.material.mainTexture = texture;
                IsLoaded = true;
            }
            else {
                File.Delete(cacheImagePath);
                File.Delete(cacheConfigPath);
                needDownload = true;
            }
        }
        else {
            needDownload = true;
        }

        if (needDownload) {
            WWW www = new WWW(desc.imageUrl);
            yield return www;
            if (string.IsNullOrEmpty(www.error)) {
                Texture2D texture = www.texture;
                texture.wrapMode = TextureWrapMode.Clamp;
                renderer.material.mainTexture = texture;
                if (!Directory.Exists(cacheDir)) {
                    Directory.CreateDirectory(cacheDir);
                }
                File.WriteAllBytes(cacheImagePath, www.bytes);
                IsLoaded = true;
            }
            else {
                // On failure the placeholder stays and IsLoaded stays false.
                Debug.Log(www.error);
            }
        }
    }

    string cacheImagePath { get { return CacheImagePath(desc); } }
    string cacheConfigPath { get { return CacheConfigPath(desc); } }

    /// <summary>
    /// The cache name is the URL's file name without its extension; for example, an image URL
    /// ending in promo.png is cached as banners/promo.
    /// </summary>
    static string CacheImagePath(MetricsManagerScript.Banner desc) { return cacheDir + "/" + Path.GetFileNameWithoutExtension(desc.imageUrl); }
    static string CacheConfigPath(MetricsManagerScript.Banner desc) { return cacheDir + "/" + desc.checksum; }
    static string cacheDir { get { return (UnityEngine.Application.persistentDataPath + "/banners"); } }

    /// <summary>
    /// A stable split with unviewed banners first, each group in input order; the caller's
    /// reference is replaced by a new list.
    /// </summary>
    public static void Sort(ref IList<MetricsManagerScript.Banner> banners) {
        var viewed = new List<MetricsManagerScript.Banner>();
        var notViewed = new List<MetricsManagerScript.Banner>();
        foreach (MetricsManagerScript.Banner banner in banners) {
            if (File.Exists(CacheConfigPath(banner))) {
                viewed.Add(banner);
            }
            else {
                notViewed.Add(banner);
            }
        }
        var newBanners = new List<MetricsManagerScript.Banner>();
        newBanners.AddRange(notViewed);
        newBanners.AddRange(viewed);
        banners = newBanners;
    }

    /// <summary>
    /// Keeps each listed banner's image, and its marker only when that image is present; every
    /// other file in the directory is deleted.
    /// </summary>
    public static void PurgeCacheDir(IList<MetricsManagerScript.Banner> banners) {
        if (!Directory.Exists(CrossMarketBanner.cacheDir)) {
            return;
        }
        var cacheFiles = new HashSet<string>(Directory.GetFiles(CrossMarketBanner.cacheDir));
        foreach (MetricsManagerScript.Banner banner in banners) {
            string imagePath = CrossMarketBanner.CacheImagePath(banner);
            if (cacheFiles.Contains(imagePath)) {
                cacheFiles.Remove(imagePath);
                string configPath = CrossMarketBanner.CacheConfigPath(banner);
                if (cacheFiles.Contains(configPath)) {
                    cacheFiles.Remove(configPath);
                }
            }
        }
        foreach (string removePath in cacheFiles) {
            File.Delete(removePath);
        }
    }

}
