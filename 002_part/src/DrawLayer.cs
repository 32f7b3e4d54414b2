/// <summary>
/// Sprite draw layers by role, for Sprite.SetDrawLayer.
/// </summary>
public static class DrawLayer
{
	// Buildings draw on the base layer; their effects and markers go above it.
	public const int Building = 0;
}
