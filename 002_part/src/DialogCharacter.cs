/// <summary>
/// Dialog participants by number: None 0, Character1 to Character5 as 1 to 5, Wait 6.
/// </summary>
public enum DialogCharacter
{
	None		= 0,
	Character1	= 1,
	Character2	= 2,
	Character3	= 3,
	Character4	= 4,
	Character5	= 5,
	Wait		= 6
}
