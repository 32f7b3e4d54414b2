/// <summary>
/// Resource kinds with explicit codes 0 to 10; here SlowEgg (9) comes before FastEgg (10).
/// </summary>
public enum ResourceType
{
	None			= 0,
	Worker			= 1,
	Priest			= 2,
	Food			= 3,
	Stone			= 4,
	SpruceFirstSet  = 5,
	SpruceSecondSet	= 6,
    FoodEgg         = 7,
    StoneEgg        = 8,

	SlowEgg         = 9,
    FastEgg         = 10,
}
