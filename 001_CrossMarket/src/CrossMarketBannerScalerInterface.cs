/*
 * Abstract component supplying the scale factor that CrossMarketLoader applies to banners.
 */
using UnityEngine;
using LitJson;

public abstract class CrossMarketBannerScalerInterface : MonoBehaviour
{
    public abstract float Scale { get; }
}
