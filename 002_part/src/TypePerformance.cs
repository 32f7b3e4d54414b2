/// <summary>
/// Ranks performance levels in ascending order, from Worst at 0 up to Best at 3.
/// </summary>
public enum TypePerformance
{
	Worst,
	Bad,
	Middle,
	Best
}
