/*
 * Shows an info panel over a meta-goal marker while the mouse hovers it, and removes the panel
 * when the hover ends. The mouse events only flip ShowText; Update compares that flag with whether
 * the middle sprite exists, then builds or frees the panel. Building runs in a fixed order: hide
 * every other marker's panel, create and size three sprites, fill and split the localized text,
 * wrap it to measure the middle height, then place the sprites and text. The middle sprite
 * reference doubles as the "panel is shown" marker, so it must be set while shown and null after
 * freeing.
 */
using UnityEngine;
using System.Collections;

public class MetaGoalIdentifier : MonoBehaviour
{
	/// <summary>
	/// Added to the wrapped text height in CalculateHeight, so the middle sprite comes out 10 units
	/// shorter than the raw text bounds before rounding.
	/// </summary>
	private const int textPadding = -10;

	public bool ShowText;
	public string TextID = string.Empty;

	private Sprite mMiddleSprite;
	private Sprite mTopSprite;
	private Sprite mBottomSprite;

	private MeshRenderer mr;
	private TextMesh tm;
	private TextMesh mTitle;

	private float StartTime;
	private float MetagoalDuration;

	void Awake()
	{
		base.name = "MetaGoalIdentifier";
		// Child 0 must carry both a MeshRenderer and a TextMesh; the renderer's bounds are what
		// CalculateHeight measures after wrapping.
		mr = transform.GetChild(0).GetComponent<MeshRenderer>();
		tm = transform.GetChild(0).GetComponent<TextMesh>();
	}

	void Start()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, -800);
	}

	void Update()
	{
		if (mMiddleSprite != null)
		{
			mMiddleSprite.Transform();
		}
		if (mTopSprite != null)
		{
			mTopSprite.Transform();
		}
		if (mBottomSprite != null)
		{
			mBottomSprite.Transform();
		}
		// Because the panel is built only at the end of the frame, this check decides on the
		// sprite's presence rather than on the flag alone, so a panel is freed only if it was
		// actually built.
		if (ShowText && mMiddleSprite == null)
		{
			StartCoroutine(ShowPanelAtEndOfFrame());
		}
		else if (!ShowText && mMiddleSprite != null)
		{
			FreeInfoPanel();
		}
	}

	/// <summary>
	/// Each step needs the one before it: InitText reads the top sprite's center, CalculateHeight
	/// wraps text to the middle sprite's width, and SetPositions uses the final heights.
	/// </summary>
	private void ShowInfoPanel()
	{
		StartTime = Time.time;
		
		ClearAllOther();
		
		// Init sprites
		InitSprites();
		
		// Init text
		InitText();
		
		// Calculate the height
		mMiddleSprite.SetSizeXY(mMiddleSprite.width, CalculateHeight());
		
		SetPositions();
	}
	
	private void SetPositions()
	{
		Vector3 offset = new Vector3(32.0f, 128.0f);
		float totalWidth = 512;
		
		// Sprites are centered on x = 512 and stacked downward. With the widths from InitSprites,
		// the top lands at 512 - 942/2 = 41 and the middle and bottom at 512 - 878/2 - 2 = 71;
		// each sprite's y is the sum of the heights above it.
		mTopSprite.SetPosition(totalWidth - mTopSprite.width / 2f, 0, offset);
		mMiddleSprite.SetPosition(totalWidth - mMiddleSprite.width / 2f - 2, mTopSprite.height, offset);
		mBottomSprite.SetPosition(totalWidth - mBottomSprite.width / 2f - 2, mMiddleSprite.height + mTopSprite.height, offset);
		
		tm.transform.position = new Vector3((mMiddleSprite.GetCenterPosition().x), -mMiddleSprite.GetCenterPosition().y, -730);
	}

	private void InitText() 
	{
		Vector3 offset = new Vector3(32.0f, -128.0f);
		
		StringSizePair pair = LocalizationManager.GetLocalizedText(TextID);
		
		tm.gameObject.transform.localScale = new Vector3(1f, 1f, 1f) * pair.FontScale();
		tm.text = pair.str.Replace("%%", SaveGameGlobals.Instance.CurrentProfile.ProfileName);
		
		tm.renderer.material.color = GUIConstant.DARK_GRAY;
		
		string[] splitArray = new string[]{"\n"};
		// The localized string must hold the title before its first newline; the text after that
		// newline, up to any second newline, becomes the body shown in tm.
		string title = tm.text.Split(splitArray, System.StringSplitOptions.None)[0];		
		tm.text = tm.text.Split(splitArray, System.StringSplitOptions.None)[1];
		
		mTitle = LocalizationManager.CreateEmptyTextMesh("TextLithosBlack", 0.28f).GetComponent<TextMesh>();
		mTitle.transform.position = new Vector3(512, - mTopSprite.GetCenterPosition().y, -800).Offset3_2(offset);
		mTitle.text = title;
		mTitle.anchor = TextAnchor.UpperCenter;
	}

	private void InitSprites()
	{
		if (mMiddleSprite == null)
		{
			mMiddleSprite = SpriteSet.InstanciateSprite("tile_metagold");
		}
		
		if (mTopSprite == null)
		{
			mTopSprite = SpriteSet.InstanciateSprite("haut_metagold");
		}
		
		if (mBottomSprite == null)
		{
			mBottomSprite = SpriteSet.InstanciateSprite("bout_scroll_metagold");
		}
		
		mTopSprite.SetSizeXY(942, mTopSprite.height);
		mMiddleSprite.SetSizeXY(878, mMiddleSprite.height);
		mBottomSprite.SetSizeXY(878, mBottomSprite.height);
	}
	
	private int CalculateHeight() 
	{
		// Wraps the body to the middle sprite width minus 100, which is 778 after InitSprites, so
		// the renderer bounds below reflect the wrapped lines.
		InsertCarriageReturn(mMiddleSprite.width - 100);
		
		int singleLineHeight = PlatformConfig.IsHiDef ? 1 : 2;
		int extents = Mathf.CeilToInt(mr.bounds.extents.y / singleLineHeight ) * singleLineHeight;
		// Rounds (text height - 10) up to a multiple of twice the line unit. Example, not hi-def
		// (unit 2): a height of 35 gives 25 / 4 = 6.25, rounded up to 7, so 28; on hi-def (unit
		// 1), 25 / 2 = 12.5 becomes 13, so 26.
		int fullHeight = Mathf.CeilToInt((mr.bounds.size.y + textPadding) / (singleLineHeight * 2)) * singleLineHeight *2;
		
		return fullHeight;
	}
	
	private void ClearAllOther()
	{
		// Turning off ShowText on every other tagged marker means those markers free their panels
		// on their next Update, so at most this panel stays up.
		GameObject[] mgoList = GameObject.FindGameObjectsWithTag("MetaGoalInfo");
		
		foreach (GameObject go in mgoList)
		{
			if (go != gameObject)
			{
				go.GetComponent<MetaGoalIdentifier>().ShowText = false;
			}
		}
	}
	
	private void FreeInfoPanel()
	{
		ClearAllOther();
		
		tm.text = string.Empty;
		DestroyImmediate(mTitle.gameObject);
		
		mTopSprite.FreeSprite();
		mTopSprite = null;
		
		mMiddleSprite.FreeSprite();
		mMiddleSprite = null;
		
		mBottomSprite.FreeSprite();
		mBottomSprite = null;
		
		gameObject.GetComponent<BoxCollider>().size = new Vector2(90, 90);	// set back the size
	}

	#region Mouse Event

	void OnMouseOver()
	{
		ShowText = true;
	}

	void OnMouseExit()
	{
		ShowText = false;
	}
	
	#endregion

	private void InsertCarriageReturn(float maxWidth)
	{
		tm.WrapText(maxWidth);
	}

	IEnumerator ShowPanelAtEndOfFrame()
    {
        // Waiting lets this frame's mouse events settle; the flag is checked again so a hover that
        // already ended builds nothing.
        yield return new WaitForEndOfFrame();
		
		if (ShowText)
		{
			ShowInfoPanel();
		}
	}
}
