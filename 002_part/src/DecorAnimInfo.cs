using UnityEngine;

/// <summary>
/// Settings of an animated decor, as read from a level's DECORS_ANIM section and edited in the
/// level editor. Positions are sprite positions; frequencies are seconds between two plays.
/// </summary>
public class DecorAnimInfo
{
	public string spriteName;
	public string animName;
	public string actionSoundName;
	public string loopSoundName;
	public string randomSoundName;
	public int randomSoundMinFrequency;
	public int randomSoundMaxFrequency;
	public Vector2 position;
	public Vector2 destination;
	public bool loop;
	public int minFrequency;
	public int maxFrequency;
	public int layer;
	// Travel speed from position to destination, in units per second; 0 keeps the decor still.
	public float speedVariation;
}
