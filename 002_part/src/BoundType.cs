/// <summary>
/// Marks a side of a bound; Begin is 0, so it is the default value.
/// </summary>
public enum BoundType
{
	Begin	= 0,
	End		= 1
}
