/// <summary>
/// Spruce states with explicit values: none at 0, then first and second sets.
/// </summary>
public enum SpruceType
{
	SpruceType_None = 0,
	SpruceType_FirstSet = 1,
	SpruceType_SecondSet = 2
}
