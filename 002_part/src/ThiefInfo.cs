/*
 * Plain data holder with no behavior: public fields for speed, frequency bounds, steal time, gold,
 * an enable flag and hideout sprite and position.
 */
using UnityEngine;

public class ThiefInfo
{
    public float Speed;
    public int MinimumFrequencyInSeconds;
    public int MaximumFrequencyInSeconds;
    public int TimeToStealInSeconds;

    public int GoldPossesed;
    public bool ThiefEnable;

    public string HideOutSpriteName;
    public int HideOutPosX;
    public int HideOutPosY;
    public int HideOutPosZ;
}
