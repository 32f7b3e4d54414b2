/// <summary>
/// Directions an animation exists in, combined as bits (15 = all four, 7 = all but Bottom).
/// </summary>
[System.Flags]
public enum AnimationDirectionFlag
{
	Top		= 1,
	Left	= 2,
	Right	= 4,
	Bottom	= 8
}
