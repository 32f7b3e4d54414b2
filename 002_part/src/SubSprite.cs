using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One sprite definition of one sheet inside a Sprite (the main one or an alternate), with the
/// animations built for it. It shares the GameObject of its sprite.
/// </summary>
public class SubSprite
{
	private Dictionary<string, UVAnimation> mAnimations = new Dictionary<string, UVAnimation>();

	public SubSprite(SpriteInfo infos, SpriteManager manager)
	{
		Infos = infos;
		this.manager = manager;
	}

	public SpriteInfo Infos { get; private set; }
	public SpriteManager manager { get; private set; }
	public Sprite sprite { get; set; }

	public GameObject GetGameObject()
	{
		return sprite.GetGameObject();
	}

	public void AddAnimation(UVAnimation animation)
	{
		mAnimations[animation.name] = animation;
	}

	public UVAnimation GetAnimation(string name)
	{
		UVAnimation animation;
		mAnimations.TryGetValue(name, out animation);
		return animation;
	}
}
