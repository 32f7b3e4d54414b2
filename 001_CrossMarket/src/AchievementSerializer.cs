/// <summary>
/// Declares typed save and load pairs keyed by a string ID; each load takes a caller-supplied
/// default of the same type.
/// </summary>
public interface AchievementSerializer
{
	void SaveLong( string ID , long value );
	long LoadLong( string ID , long defaultValue );

	void SaveInt( string ID , int value );
	int LoadInt( string ID , int defaultValue );

	void SaveFloat( string ID , float value );
	float LoadFloat( string ID , float defaultValue );

	void SaveBool( string ID , bool value );
	bool LoadBool( string ID , bool defaultValue );
}
