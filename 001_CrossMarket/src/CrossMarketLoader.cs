/*
 * Waits until CrossMarketManager holds a banner list. It then purges stale cache files, sorts
 * unviewed banners first and adds each banner to this object's container, scaled by an optional
 * scaler component.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class CrossMarketLoader : MonoBehaviour
{
    private void Start() {
        if (CrossMarketManager.Instance != null) {
            Update();
        }
        else {
            // With no manager present at Start, the whole object is removed.
            Destroy(gameObject);
        }
    }

    private void Update() {
        IList<MetricsManagerScript.Banner> banners = CrossMarketManager.Instance.banners;

        float scale = 1f;
        CrossMarketBannerScalerInterface scaler = GetComponent<CrossMarketBannerScalerInterface>();
        if (scaler != null) {
            scale = scaler.Scale;
        }

        if (banners != null) {
            CrossMarketBanner.PurgeCacheDir(banners);
            CrossMarketBanner.Sort(ref banners);
            CrossMarketContainer container = gameObject.GetComponent<CrossMarketContainer>();
            foreach (MetricsManagerScript.Banner banner in banners) {
                container.AddBanner(banner, scale);
            }
            // Removing this component stops Update, so banners are added once; until the list
            // arrives, Update polls every frame.
            Destroy(this);
        }
    }
}
