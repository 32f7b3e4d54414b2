/// <summary>
/// Implicit values 0 to 7 place every End before every Begin, with Begins mirroring Ends
/// (WrapperEnd 0, WrapperBegin 7).
/// </summary>
public enum BoundPriority
{
	WrapperEnd,
	VisibilityEnd,
	GenericEnd,
	ActionEnd,
	
	ActionBegin,
	GenericBegin,
	VisibilityBegin,
	WrapperBegin
}
