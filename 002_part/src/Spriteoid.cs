using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One frame of an animation, read from a SPRITEOID section of a sheet: X, Y (top-left) and W, H
/// in sheet pixels; LOGICAL_W, LOGICAL_H, the size in game units (default W, H); OFFSET_X,
/// OFFSET_Y, from the reference point to the centre; FLIP = 1 if mirrored; DURATION, seconds shown
/// (default 1/15).
/// </summary>
public class Spriteoid
{
	private const float DefaultDuration = 1f / 15f;

	/// <summary>Lower-left corner in sheet pixels, y from the top; corner is its UV.</summary>
	public Vector2 pixelUV;
	public Vector2 corner;
	/// <summary>Size in the sheet, in pixels; size is the same in UV.</summary>
	public Vector2 spriteSize;
	public Vector2 size;
	public Vector2 logicalSize;
	public Vector2 logicalToSize;
	public Vector2 offset;
	public bool flip;
	public float duration;

	public Spriteoid(Dictionary<string, ValueNode> settings)
	{
		spriteSize = new Vector2(Get(settings, "W", 0f), Get(settings, "H", 0f));
		pixelUV = new Vector2(Get(settings, "X", 0f), Get(settings, "Y", 0f) + spriteSize.y);
		logicalSize = new Vector2(Get(settings, "LOGICAL_W", spriteSize.x), Get(settings, "LOGICAL_H", spriteSize.y));
		logicalToSize = new Vector2(spriteSize.x / logicalSize.x, spriteSize.y / logicalSize.y);
		offset = new Vector2(Get(settings, "OFFSET_X", 0f), Get(settings, "OFFSET_Y", 0f));
		flip = Get(settings, "FLIP", 0f) != 0f;
		duration = Get(settings, "DURATION", DefaultDuration);
		corner = pixelUV;
		size = spriteSize;
		OriginalSize = size;
		OriginalLogicalSize = logicalSize;
	}

	public Vector2 OriginalSize { get; private set; }
	public Vector2 OriginalLogicalSize { get; private set; }

	public Spriteoid Clone()
	{
		return (Spriteoid)MemberwiseClone();
	}

	/// <summary>
	/// Turns the pixel rectangle into UVs of the manager's texture; name is "sprite/animation".
	/// </summary>
	public void AdjustForManager(SpriteManager manager, string name)
	{
		Texture texture = manager.material.mainTexture;
		if (texture == null || texture.width == 0 || texture.height == 0)
			return;
		if (pixelUV.x + spriteSize.x > texture.width || pixelUV.y > texture.height)
			Debug.LogWarning("Frame of " + name + " lies outside its sheet texture");
		corner = new Vector2(pixelUV.x / texture.width, 1f - pixelUV.y / texture.height);
		size = new Vector2(spriteSize.x / texture.width, spriteSize.y / texture.height);
		OriginalSize = size;
	}

	private static float Get(Dictionary<string, ValueNode> settings, string key, float defaultValue)
	{
		ValueNode node;
		if (settings.TryGetValue(key, out node) && node is FloatNode)
			return ((FloatNode)node).floatValue;
		return defaultValue;
	}
}
