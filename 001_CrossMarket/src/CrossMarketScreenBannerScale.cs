/*
 * Scaler whose factor is set in the inspector, defaulting to one.
 */
using UnityEngine;

public class CrossMarketScreenBannerScale : CrossMarketBannerScalerInterface
{
    public float bannerScale = 1.0f;

    public override float Scale { get { return bannerScale; } }
}
