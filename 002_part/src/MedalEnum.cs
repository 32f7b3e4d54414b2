/// <summary>
/// Medals in rising order, None 0 through Gold 3, so integer comparison follows that order.
/// </summary>
public enum MedalEnum
{
	None = 0,
	Bronze = 1,
	Silver = 2,
	Gold = 3
}
