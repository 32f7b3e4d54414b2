/// <summary>
/// Character kinds numbered 0 to 4 implicitly; CharacterType_NotDefined, at 0, is the default
/// value.
/// </summary>
public enum CharacterType
{
	CharacterType_NotDefined,
	CharacterType_Worker,
	CharacterType_Priest,
	CharacterType_Thief,
	CharacterType_Mummy,

}
