/// <summary>
/// Selects the property a tween animates: position, rotation, alpha, sprite alpha or scale.
/// </summary>
public enum TweenType
{
	TweenPosition,
	TweenRotation,
	TweenAlpha,
	TweenSpriteAlpha,
	TweenScale
}
