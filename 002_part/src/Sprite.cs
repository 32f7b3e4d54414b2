using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A sprite on screen: one GameObject showing one frame of its sub-sprites (the definition and its
/// alternates). Positions are in screen space (y down); the GameObject sits at the centre, at
/// (x, -y, z) in world space. Animations are advanced by the sprite managers.
/// </summary>
public class Sprite
{
	public delegate void AnimCompleteDelegate();

	private List<SubSprite> mSubSprites = new List<SubSprite>();
	private SubSprite mCurrent;
	private UVAnimation mAnim;
	private int mStaticFrame;
	private int mDrawLayer;
	private bool mDrawLayerAsZOrder;
	private AnimCompleteDelegate mAnimCompleteDelegate;
	private Vector3[] mVertices = new Vector3[4];

	public Sprite()
	{
		client = new GameObject("Sprite");
		color = Color.white;
	}

	public GameObject client { get; private set; }
	public Transform clientTransform { get { return client.transform; } }
	public IList<SubSprite> SubSprites { get { return mSubSprites; } }
	public SpriteInfo Infos { get { return mSubSprites[0].Infos; } }
	public SpriteManager manager { get { return mSubSprites[0].manager; } }
	public string Name { get { return Infos.name; } }
	public bool hidden { get; set; }
	public Color color { get; private set; }
	public float width { get; private set; }
	public float height { get; private set; }
	public Spriteoid CurrentSpriteoid { get; set; }
	/// <summary>From the reference point (e.g. the feet) to the centre, for the current frame.</summary>
	public Vector2 ReferencePointOffset { get; private set; }

	public Vector2 uvDimensions
	{
		get { return CurrentSpriteoid.size; }
		set { CurrentSpriteoid.size = value; }
	}

	public int drawLayer
	{
		get { return mDrawLayer; }
		set { SetDrawLayer(value); }
	}

	public string GetName()
	{
		return Name;
	}

	public GameObject GetGameObject()
	{
		return client;
	}

	/// <summary>
	/// The first sub-sprite is the main one: it names the sprite and shows its default frame.
	/// </summary>
	public void AddSubSprite(SubSprite subSprite)
	{
		subSprite.sprite = this;
		mSubSprites.Add(subSprite);
		if (mCurrent != null)
			return;
		mCurrent = subSprite;
		client.name = subSprite.Infos.name;
		mDrawLayerAsZOrder = subSprite.Infos.ManagerInfo.UseDrawLayerAsZOrder;
		if (subSprite.Infos.DefaultAnim != null)
			ShowFrame(subSprite, subSprite.Infos.DefaultAnim.Spriteoids[0]);
	}

	/// <summary>
	/// Called on each frame change: the sprite takes the frame's logical size and reference offset.
	/// </summary>
	internal void ShowFrame(SubSprite subSprite, Spriteoid frame)
	{
		float scale = subSprite.Infos.ManagerInfo.Scale;
		CurrentSpriteoid = frame;
		width = frame.logicalSize.x * scale;
		height = frame.logicalSize.y * scale;
		ReferencePointOffset = frame.offset * scale;
	}

	#region Position
	private Vector2 HalfSize
	{
		get { return new Vector2(width, height) * 0.5f; }
	}

	public Vector2 GetCenterPosition()
	{
		Vector3 position = clientTransform.position;
		return new Vector2(position.x, -position.y);
	}

	public void SetCenterPosition(Vector2 center)
	{
		SetCenterPosition(new Vector3(center.x, center.y, GetZ()));
	}

	public void SetCenterPosition(float x, float y)
	{
		SetCenterPosition(new Vector2(x, y));
	}

	public void SetCenterPosition(Vector3 center)
	{
		clientTransform.position = new Vector3(center.x, -center.y, center.z);
		ZManager.OnTransformChanged(clientTransform);
	}

	/// <summary>
	/// The top-left corner.
	/// </summary>
	public Vector2 GetPosition()
	{
		return GetCenterPosition() - HalfSize;
	}

	public void SetPosition(Vector2 position)
	{
		SetCenterPosition(position + HalfSize);
	}

	public void SetPosition(float x, float y)
	{
		SetPosition(new Vector2(x, y));
	}

	public void SetPosition(float x, float y, Vector2 offset3_2)
	{
		SetPosition(new Vector2(x, y).Offset3_2(offset3_2));
	}

	/// <summary>
	/// Relative to the parent of clientTransform: the top-left corner, or the centre when centered.
	/// </summary>
	public void SetLocalPosition(Vector2 position, bool centered = false)
	{
		if (!centered)
			position += HalfSize;
		clientTransform.localPosition = new Vector3(position.x, -position.y, clientTransform.localPosition.z);
		ZManager.OnTransformChanged(clientTransform);
	}

	public void SetLocalPosition(Vector3 position)
	{
		Vector2 center = (Vector2)position + HalfSize;
		clientTransform.localPosition = new Vector3(center.x, -center.y, position.z);
		ZManager.OnTransformChanged(clientTransform);
	}

	public float GetZ()
	{
		return clientTransform.position.z;
	}

	public void SetZ(float z)
	{
		Vector3 position = clientTransform.position;
		clientTransform.position = new Vector3(position.x, position.y, z);
	}

	/// <summary>
	/// With the draw layer as z order, the layer also sets z (layer * -0.1, as the background bake does).
	/// </summary>
	public void SetDrawLayer(int layer)
	{
		mDrawLayer = layer;
		if (mDrawLayerAsZOrder)
			SetZ(layer * -0.1f);
	}

	public void SetDrawLayerAsZOrder(bool drawLayerAsZOrder)
	{
		mDrawLayerAsZOrder = drawLayerAsZOrder;
	}

	public void SetSizeXY(float w, float h)
	{
		width = w;
		height = h;
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	/// <summary>
	/// Applies the client transform to the quad that would be drawn (corners in world space).
	/// </summary>
	public void Transform()
	{
		Vector2 half = HalfSize;
		mVertices[0] = clientTransform.TransformPoint(new Vector3(-half.x, half.y, 0f));
		mVertices[1] = clientTransform.TransformPoint(new Vector3(-half.x, -half.y, 0f));
		mVertices[2] = clientTransform.TransformPoint(new Vector3(half.x, -half.y, 0f));
		mVertices[3] = clientTransform.TransformPoint(new Vector3(half.x, half.y, 0f));
	}

	public void FreeSprite()
	{
		StopAnim();
		ZManager.RemoveObject(client);
		Object.Destroy(client);
	}
	#endregion

	#region Animation
	public string CurrentAnimPlayed
	{
		get { return mAnim == null ? string.Empty : mAnim.name; }
	}

	public bool IsLooping
	{
		get { return mAnim != null && mAnim.loop; }
	}

	public int CurrentFrame
	{
		get { return mAnim == null ? mStaticFrame : mAnim.CurrentFrame; }
	}

	public void PlayAnim(string name, bool loop)
	{
		Play(name, loop, false);
	}

	/// <summary>
	/// Loops the animation from a random frame, so that sprites sharing it do not move in step.
	/// </summary>
	public void PlayAnimRandom(string name)
	{
		Play(name, true, true);
	}

	/// <summary>
	/// Own animations are searched before the alternates'; the sub-sprite holding it becomes current.
	/// </summary>
	private void Play(string name, bool loop, bool randomStart)
	{
		UVAnimation anim = null;
		foreach (SubSprite subSprite in mSubSprites)
		{
			anim = subSprite.GetAnimation(name);
			if (anim != null)
				break;
		}
		if (anim == null)
		{
			Debug.LogWarning("Animation " + name + " not found in sprite " + Name);
			return;
		}
		StopAnim();
		mAnim = anim;
		mCurrent = anim.owner;
		anim.Play(loop, randomStart ? Random.Range(0, anim.frames.Count) : 0);
	}

	/// <summary>
	/// Stays on the current frame.
	/// </summary>
	public void StopAnim()
	{
		if (mAnim != null)
			mAnim.Stop();
	}

	public bool IsAnimPlaying(string name)
	{
		return mAnim != null && mAnim.IsPlaying && mAnim.name == name;
	}

	public int GetLoopCount()
	{
		return mAnim == null ? 0 : mAnim.LoopCount;
	}

	public float GetAnimRatio()
	{
		return mAnim == null ? 0f : mAnim.Ratio;
	}

	public void SetAnimRatio(float ratio)
	{
		if (mAnim != null)
			mAnim.Ratio = ratio;
	}

	/// <summary>
	/// Shows the next frame of the current animation, or of the default one when none was played.
	/// </summary>
	public void StepFrame()
	{
		if (mAnim != null)
		{
			mAnim.StepFrame();
			return;
		}
		IList<Spriteoid> frames = mCurrent.Infos.DefaultAnim.Spriteoids;
		mStaticFrame = (mStaticFrame + 1) % frames.Count;
		ShowFrame(mCurrent, frames[mStaticFrame]);
	}

	/// <summary>
	/// The delegate stays set until replaced; it is called at the end of each play and of each loop.
	/// </summary>
	public void SetAnimCompleteDelegate(AnimCompleteDelegate animCompleteDelegate)
	{
		mAnimCompleteDelegate = animCompleteDelegate;
	}

	internal void OnAnimationComplete()
	{
		if (mAnimCompleteDelegate != null)
			mAnimCompleteDelegate();
	}
	#endregion
}
