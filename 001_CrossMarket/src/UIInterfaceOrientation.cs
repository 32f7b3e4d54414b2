/// <summary>
/// Declaration order differs from value: LandscapeRight is 3, LandscapeLeft 4.
/// </summary>
public enum UIInterfaceOrientation
{
	Portrait = 1,
	PortraitUpsideDown = 2,
	LandscapeLeft = 4,
	LandscapeRight = 3
}
