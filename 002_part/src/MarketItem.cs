/*
 * Shows one purchasable bundle as a market tile, built from sprites plus world-space TextMesh
 * labels placed by fixed offsets from the object's position. Start builds the visuals and adds a
 * collider so raycast input can reach it. Each Update keeps the lock overlay in step with IsEnable
 * and tears down and rebuilds every visual when the transform moves. A tap is a two-step
 * handshake, OnHitByRayCast then OnHitRelease, and the purchase runs on the next Update unless a
 * one-finger drag cancels it. With no bundle the tile shows only an empty background.
 */
using System;
using UnityEngine;

public class MarketItem : MonoBehaviour
{
	private bool _IsEnable = true;

	private Sprite mBackgroundSprite;

	private Sprite mPackageSprite;

	private Sprite mPackageNameSprite;

	private Sprite mPriceTagSprite;

	private Sprite mLockSprite;

	private Sprite mEffectOverPrice;

	private Sprite mDiscountSprite;

	private Sprite mSpecialSprite;

	private GameObject mPackageNameLabel;

	private GameObject mPriceLabel;

	private GameObject mAmountLabel;

	private GameObject mDiscountLabel;

	private GameObject mNewPrice;

	private GameObject mTimeRemainingLabel;

	private Button mbutton;

	/// <summary>
	/// Starts at the origin, so an item placed anywhere else is rebuilt once on its first Update.
	/// </summary>
	private Vector3 PreviousPos = Vector2.zero;

	/// <summary>
	/// Sprite positions use the negated transform y while labels use the transform y as is, so
	/// paired offsets carry opposite signs: an item at (100, 200) puts the price tag sprite at
	/// (100, -50) and the price label at (100, 50).
	/// </summary>
	private Vector2 offsetPriceTag = new Vector2(0f, 150f);

	private Vector2 offsetPriceLabel = new Vector2(0f, -150f);

	private Vector2 offsetLock = new Vector2(-5f, 0f);

	private Vector2 offsetSpecialDeal = new Vector2(30f, 130f);

	private Vector2 offsetNewPrice = new Vector2(70f, -130f);

	private Vector2 offsetDiscountLabel = new Vector2(65f, 95f);

	private Vector2 offsetDiscountSprite = new Vector2(55f, -85f);

	private Vector2 offsetPackageNameSprite = new Vector2(0f, -150f);

	private Vector2 offsetPackageNameLabel = new Vector2(0f, 150f);

	public MarketBundle mCurrentBundle;

	public Vector2 StartingPos;

	private Vector2 CenterPosition = Vector2.zero;

	private Vector2 CenterPositionLabel = Vector2.zero;

	/// <summary>
	/// Set by a raycast hit and cleared on release, on a drag, or on a move; released is raised
	/// only when a release follows a hit.
	/// </summary>
	private bool hit;

	private bool released;

	public bool IsEnable
	{
		get
		{
			return _IsEnable;
		}
		private set
		{
			_IsEnable = value;
		}
	}

	private void Start()
	{
		// Unity runs Start after CreateItem has returned, so mCurrentBundle is already assigned
		// when it is read here.
		StartingPos = base.transform.position;
		InitBaseSprite();
		CreateLabels();
		base.gameObject.AddComponent<MarketBuyButtonScript>();
		// The collider matches the background sprite's size so raycasts can hit anywhere on the
		// tile.
		base.gameObject.AddComponent<BoxCollider>().size = new Vector3(mBackgroundSprite.width, mBackgroundSprite.height, 1f);
	}

	private void Update()
	{
		// FreeItems also frees the lock sprite, so after a rebuild this check adds the lock again
		// on the next frame.
		if (!IsEnable && mLockSprite == null)
		{
			LockItem();
		}
		else if (IsEnable && mLockSprite != null)
		{
			UnlockItem();
		}
		if (base.transform.position != PreviousPos)
		{
			MoveItem(base.transform.position);
		}
		PreviousPos = base.transform.position;
		// A single-finger drag clears a pending tap, so scrolling the list does not buy anything.
		if (Input.touchCount == 1 && Input.touches[0].phase == TouchPhase.Moved)
		{
			hit = false;
			released = false;
		}
		if (released)
		{
			hit = false;
			released = false;
			BuyItem();
		}
	}

	private void InitBaseSprite()
	{
		string spriteName;
		if (mCurrentBundle == null)
		{
			spriteName = "market_item_background_empty";
		}
		else
		{
			spriteName = "market_item_background";
		}
		mBackgroundSprite = SpriteSet.InstanciateSprite(spriteName);
		mBackgroundSprite.SetCenterPosition(new Vector3(base.transform.position.x, 0f - base.transform.position.y));
		mBackgroundSprite.SetZ(base.transform.position.z);
		mBackgroundSprite.SetDrawLayer(0);
		// Sprite space takes the negated y; the label centre keeps the transform y.
		CenterPosition = new Vector3(base.transform.position.x, 0f - base.transform.position.y);
		CenterPositionLabel = (Vector2)new Vector3(base.transform.position.x, base.transform.position.y);
		if (mCurrentBundle != null)
		{
			mPriceTagSprite = SpriteSet.InstanciateSprite("market_price_tag");
			mPriceTagSprite.SetCenterPosition(CenterPosition + offsetPriceTag);
			// Subtracting 5, 10 or 15 from the background z sets the stacking order of the parts
			// laid on the tile.
			mPriceTagSprite.SetZ(mBackgroundSprite.GetZ() - 5f);
			mPriceTagSprite.SetDrawLayer(1);
			mPackageNameSprite = SpriteSet.InstanciateSprite("market_title_label");
			mPackageNameSprite.SetCenterPosition(CenterPosition + offsetPackageNameSprite);
			mPackageNameSprite.SetZ(mBackgroundSprite.GetZ() - 15f);
			mPackageSprite = SpriteSet.InstanciateSprite(mCurrentBundle.SpriteName);
			mPackageSprite.SetCenterPosition(CenterPosition + new Vector2(0f, -20f));
			mPackageSprite.SetZ(mBackgroundSprite.GetZ() - 5f);
		}
	}

	private void CreateLabels()
	{
		if (mCurrentBundle == null)
		{
			return;
		}
		// The price label comes first because CreateSpecialEffects reads its z.
		mPriceLabel = CreateText(mCurrentBundle.Price.ToString(), new Vector2(base.transform.position.x, base.transform.position.y) + offsetPriceLabel, 6f, Color.white);
		mPackageNameLabel = CreateText(mCurrentBundle.BundleTitle, CenterPositionLabel + offsetPackageNameLabel, 4f, Color.white);
		mAmountLabel = CreateText(mCurrentBundle.ItemAmount.ToString(), CenterPositionLabel + new Vector2(20f, -75f), 7f, new Color32(73, 64, 7, byte.MaxValue));
		// The special banner needs at least one whole day left; a missing clock gives -1, and the
		// tile falls back to the normal discount label.
		if (mCurrentBundle.IsInSpecial && GetReaminingDays() > 0)
		{
			CreateSpecialEffects();
		}
		else
		{
			CreateDiscountLabel();
		}
	}

	private void CreateDiscountLabel()
	{
		if (mCurrentBundle.IsDiscount && SaveGameGlobals.Instance.ShowDiscountInMarket)
		{
			// Shown only when the bundle is discounted and the save-game setting allows it; the
			// percentage is computed against Market.ReferenceUnitPrice.
			mDiscountLabel = CreateText("-" + mCurrentBundle.GetPackageDiscount(Market.ReferenceUnitPrice) + "%", new Vector2(base.transform.position.x, base.transform.position.y) + offsetDiscountLabel, 4f, Color.white);
			// Tilts the text by -45 degrees about z to match the corner discount sprite.
			mDiscountLabel.transform.localRotation = Quaternion.AngleAxis(-45f, new Vector3(0f, 0f, 1f));
			mDiscountSprite = SpriteSet.InstanciateSprite("market_discount_label");
			mDiscountSprite.SetCenterPosition(CenterPosition + offsetDiscountSprite);
			mDiscountSprite.SetZ(mBackgroundSprite.GetZ() - 10f);
		}
	}

	private void CreateSpecialEffects()
	{
		mEffectOverPrice = SpriteSet.InstanciateSprite("market_price_cross");
		mEffectOverPrice.SetCenterPosition(CenterPosition + offsetSpecialDeal);
		mEffectOverPrice.SetZ(mPriceLabel.transform.position.z - 15f);
		mEffectOverPrice.SetDrawLayer(5);
		mSpecialSprite = SpriteSet.InstanciateSprite("market_special");
		mSpecialSprite.SetCenterPosition(CenterPosition + offsetDiscountSprite + new Vector2(25f, -10f));
		mSpecialSprite.SetZ(mPriceLabel.transform.position.z - 15f);
		mSpecialSprite.SetDrawLayer(5);
		// The struck price stays visible under the cross sprite; the new price is Price minus
		// SpecialDiscount, so 100 and 20 show "80".
		mNewPrice = CreateText((mCurrentBundle.Price - mCurrentBundle.SpecialDiscount).ToString(), CenterPositionLabel + offsetNewPrice, 4f, Color.black);
		mNewPrice.transform.position = new Vector3(mNewPrice.transform.position.x, mNewPrice.transform.position.y, mSpecialSprite.GetZ() - 5f);
		mTimeRemainingLabel = CreateTextFromLocal("MARKET_REMAINING_DAYS", CenterPositionLabel + new Vector2(80f, 95f), Color.white);
		TextMesh component = mTimeRemainingLabel.GetComponent<TextMesh>();
		component.alignment = TextAlignment.Center;
		// The localized string holds "%%" as the place for the day count.
		component.text = component.text.Replace("%%", GetReaminingDays().ToString());
		mTimeRemainingLabel.transform.position = new Vector3(mTimeRemainingLabel.transform.position.x, mTimeRemainingLabel.transform.position.y, mSpecialSprite.GetZ() - 5f);
	}

	/// <summary>
	/// Reads the server time from the "now" config value, keeps the part before 'T', and splits it
	/// on '-' into year, month and day. TimeSpan.Days counts whole days only, so an end date three
	/// days after the parsed day gives 3.
	/// </summary>
	private int GetReaminingDays()
	{
		if (MetricsManagerScript.GetConfig<string>("now") != null)
		{
			string text = MetricsManagerScript.GetConfig<string>("now").Split('T')[0];
			string[] array = text.Split('-');
			int year = int.Parse(array[0]);
			int month = int.Parse(array[1]);
			int day = int.Parse(array[2]);
			DateTime dateTime = new DateTime(year, month, day);
			return (mCurrentBundle.SpecialEndDate - dateTime).Days;
		}
		return -1;
	}

	private GameObject CreateText(string Text, Vector2 Position, float CharacterSize, Color color)
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(AssetLoader.Load<GameObject>("GUI/MarketTextMesh")) as GameObject;
		TextMesh component = gameObject.GetComponent<TextMesh>();
		component.characterSize = CharacterSize;
		component.text = Text;
		// z of -800 puts the text apart from the sprites' own z values.
		gameObject.transform.position = new Vector3(Position.x, Position.y, -800f);
		// Sharing the sprite manager's render queue keeps the text drawing together with the
		// sprites.
		gameObject.renderer.material.renderQueue = mBackgroundSprite.manager.GetRenderQueue();
		gameObject.renderer.material.color = color;
		return gameObject;
	}

	private GameObject CreateTextFromLocal(string Text, Vector2 Position, Color color)
	{
		GameObject gameObject = LocalizationManager.CreateTextMeshFromLocale(Text, "MarketTextMesh");
		gameObject.transform.position = new Vector3(Position.x, Position.y, -800f);
		// One queue step above plain text, so localized labels draw after the other parts.
		gameObject.renderer.material.renderQueue = mBackgroundSprite.manager.GetRenderQueue() + 1;
		gameObject.renderer.material.color = color;
		gameObject.GetComponent<TextMesh>().anchor = TextAnchor.MiddleCenter;
		return gameObject;
	}

	private static Button.TextLabel CreateTextLabelForButton()
	{
		Button.TextLabel textLabel = new Button.TextLabel();
		textLabel.characterSize = 28;
		textLabel.color = new Color(0.5686275f, 0.0627451f, 0.0627451f);
		textLabel.font = AssetLoader.Load<Font>("GUI/LithosPro-Black");
		textLabel.material = AssetLoader.Load<Material>("GUI/RedLithosFontBlackPauseMenu");
		textLabel.position = new Vector2(0f, 0f);
		textLabel.color = Color.white;
		return textLabel;
	}

	private void UnlockItem()
	{
		mLockSprite.FreeSprite();
		mLockSprite = null;
		mbutton.SetEnabled(IsEnable);
	}

	private void LockItem()
	{
		mLockSprite = SpriteSet.InstanciateSprite("market_lock");
		mLockSprite.SetCenterPosition(mBackgroundSprite.GetCenterPosition() + offsetLock);
		mLockSprite.SetZ(mBackgroundSprite.GetZ() - 10f);
		mbutton.SetEnabled(IsEnable);
	}

	/// <summary>
	/// Releases every sprite and label the item created; each free checks for null, so calling it
	/// twice is harmless.
	/// </summary>
	public void FreeItems()
	{
		FreeSprites();
		FreeLables();
		if (mbutton != null)
		{
			mbutton.FreeButton();
			UnityEngine.Object.Destroy(mbutton.gameObject);
			mbutton = null;
		}
	}

	private void FreeLables()
	{
		if (mPriceLabel != null)
		{
			UnityEngine.Object.Destroy(mPriceLabel);
			mPriceLabel = null;
		}
		if (mDiscountLabel != null)
		{
			UnityEngine.Object.Destroy(mDiscountLabel);
			mDiscountLabel = null;
		}
		if (mNewPrice != null)
		{
			UnityEngine.Object.Destroy(mNewPrice);
			mNewPrice = null;
		}
		if (mPackageNameLabel != null)
		{
			UnityEngine.Object.Destroy(mPackageNameLabel);
			mPackageNameLabel = null;
		}
		if (mAmountLabel != null)
		{
			UnityEngine.Object.Destroy(mAmountLabel);
			mAmountLabel = null;
		}
		if (mTimeRemainingLabel != null)
		{
			UnityEngine.Object.Destroy(mTimeRemainingLabel);
			mTimeRemainingLabel = null;
		}
	}

	private void FreeSprites()
	{
		if (mBackgroundSprite != null)
		{
			mBackgroundSprite.FreeSprite();
			mBackgroundSprite = null;
		}
		if (mEffectOverPrice != null)
		{
			mEffectOverPrice.FreeSprite();
			mEffectOverPrice = null;
		}
		if (mPriceTagSprite != null)
		{
			mPriceTagSprite.FreeSprite();
			mPriceTagSprite = null;
		}
		if (mLockSprite != null)
		{
			mLockSprite.FreeSprite();
			mLockSprite = null;
		}
		if (mPackageSprite != null)
		{
			mPackageSprite.FreeSprite();
			mPackageSprite = null;
		}
		if (mDiscountSprite != null)
		{
			mDiscountSprite.FreeSprite();
			mDiscountSprite = null;
		}
		if (mPackageNameSprite != null)
		{
			mPackageNameSprite.FreeSprite();
			mPackageNameSprite = null;
		}
		if (mSpecialSprite != null)
		{
			mSpecialSprite.FreeSprite();
			mSpecialSprite = null;
		}
	}

	/// <summary>
	/// Rather than shifting each part, this rebuilds every visual at the new spot and cancels any
	/// pending tap. Because the parameter is a Vector2, the transform's z becomes 0.
	/// </summary>
	public void MoveItem(Vector2 newPosition)
	{
		if (hit)
		{
			hit = false;
		}
		FreeItems();
		base.transform.position = newPosition;
		InitBaseSprite();
		CreateLabels();
	}

	public void SetVisibility(bool newVisibility)
	{
		if (mbutton != null)
		{
			mbutton.SetVisible(newVisibility);
			mbutton.SetEnabled(newVisibility);
		}
	}

	public static GameObject CreateItem(Vector3 position, MarketBundle bundle, GameObject itemsContainer)
	{
		return CreateItem(position, bundle, itemsContainer, false);
	}

	/// <summary>
	/// When IsEmpty is true the bundle is never stored, so the item builds only the empty
	/// background and no labels.
	/// </summary>
	public static GameObject CreateItem(Vector3 position, MarketBundle bundle, GameObject itemsContainer, bool IsEmpty)
	{
		GameObject gameObject = new GameObject("MarketItem");
		gameObject.transform.position = position;
		MarketItem marketItem = gameObject.AddComponent<MarketItem>();
		gameObject.transform.parent = itemsContainer.transform;
		if (!IsEmpty)
		{
			marketItem.mCurrentBundle = bundle;
		}
		return gameObject;
	}

	public void OnHitByRayCast()
	{
		hit = true;
		released = false;
	}

	/// <summary>
	/// A release without a prior hit does nothing; the purchase itself waits for the next Update.
	/// </summary>
	public void OnHitRelease()
	{
		if (hit)
		{
			hit = false;
			released = true;
		}
	}

	/// <summary>
	/// Adds the bundle's ItemAmount to the profile's money and to the soft-cash total, then saves
	/// the profile and the global save data.
	/// </summary>
	private void BuyItem()
	{
		SaveGameGlobals.Instance.CurrentProfile.InGameMoney += mCurrentBundle.ItemAmount;
		SaveGameGlobals.Instance.CurrentProfile.Save();
		SaveGameGlobals.Instance.TotalSoftCashBought += mCurrentBundle.ItemAmount;
		SaveGameGlobals.Instance.Save();
	}
}
