using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The component of one sprite sheet: its material and renderer, the sub-sprites made from it,
/// and each frame the advance of their playing animations with the game's scaled time.
/// </summary>
public class SpriteManager : MonoBehaviour
{
	private int mRenderQueue = -1;
	private bool mNoBatching;
	private List<UVAnimation> mPlaying = new List<UVAnimation>();

	public SpriteManagerInfo Infos { get; set; }
	public Material material { get; private set; }

	/// <summary>
	/// A manager without batching asks SpriteSet for a manager of its own for each sprite.
	/// </summary>
	public void Init(Material mat, int allocBlockSize, bool autoUpdateBounds, bool noBatching)
	{
		material = mat;
		mNoBatching = noBatching;
		if (mRenderQueue != -1)
			material.renderQueue = mRenderQueue;
		gameObject.AddComponent<MeshRenderer>().material = material;
	}

	public void SetRenderQueue(int renderQueue)
	{
		mRenderQueue = renderQueue;
		if (material != null)
			material.renderQueue = renderQueue;
	}

	public int GetRenderQueue()
	{
		return material.renderQueue;
	}

	public void UpdateFilterMode()
	{
		Texture texture = material.mainTexture;
		if (texture != null)
			texture.filterMode = Screen.fullScreen ? Infos.FullScreenFiltering : Infos.WindowedFiltering;
	}

	public bool DuplicateOnCreateSprite()
	{
		return mNoBatching;
	}

	public SubSprite InstantiateSprite(SpriteInfo spriteInfo)
	{
		return new SubSprite(spriteInfo, this);
	}

	/// <summary>
	/// Stops every animation of this sheet.
	/// </summary>
	public void Clear()
	{
		while (mPlaying.Count > 0)
			mPlaying[0].Stop();
	}

	public void StartAnimation(UVAnimation animation)
	{
		if (!mPlaying.Contains(animation))
			mPlaying.Add(animation);
	}

	public void StopAnimation(UVAnimation animation)
	{
		mPlaying.Remove(animation);
	}

	void Update()
	{
		// A complete delegate may start or stop animations, so a copy is walked.
		foreach (UVAnimation animation in mPlaying.ToArray())
		{
			if (animation.IsPlaying)
				animation.Update(Time.deltaTime);
		}
	}
}
