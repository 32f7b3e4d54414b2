/// <summary>
/// Facing directions 0 to 3 with Notdefined at -1, so the default value is Left, not Notdefined.
/// </summary>
public enum CharacterDirection
{
	Notdefined	= -1,
	Left 		= 0,
	Bottom 		= 1,
	Right 		= 2,
	Top 		= 3
}
