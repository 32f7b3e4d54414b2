/*
 * Turns banner descriptions into CrossMarketBanner children under this transform, using the shader
 * assigned in the inspector, and keeps them in the order they were added.
 */
using System.Collections.Generic;
using UnityEngine;

public class CrossMarketContainer : CrossMarketObject
{
    public Shader bannerShader;
    protected List<CrossMarketBanner> banners = new List<CrossMarketBanner>();

    public virtual void AddBanner(MetricsManagerScript.Banner desc, float scale) {
        CrossMarketBanner banner = CrossMarketBanner.Create(desc, scale, bannerShader);
        banner.transform.parent = transform;
        banners.Add(banner);
    }
}
