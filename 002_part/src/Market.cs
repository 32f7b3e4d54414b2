/*
 * Runs a market screen that shows purchasable bundles as a horizontal strip that can be scrolled
 * by dragging. The static LoadBundles fills BundleCollection from config: it keeps only bundles
 * for the current platform and sorts them by ascending price. Start must run after that, because
 * it builds one item per bundle plus an unlisted dummy at each end. Each frame, Update counts the
 * displayed soft-cash total toward the profile balance and handles dragging. When the pointer is
 * released, the strip keeps moving with a fixed speed toward a target dock and snaps onto it.
 * MarketBundle holds one bundle's data, and its discounts are measured against the cheapest
 * bundle.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public class Market : MonoBehaviour
{
	#region InspectorFields
	#endregion
	
	
	#region Constants
	private const float SWIPE_THRESHOLD = 1f;
	/// <summary>
	/// Fixed speed, in units per frame, given to every fling and snap, whatever the drag speed was.
	/// </summary>
	private const float SWIPE_VELOCITY  = 30f;
	private const float MIN_DISTANCE 	= 20f;
	private const float MIN_DISPLACEMENT_BEFORE_PAN = 1f;
	
	#endregion
	
	
	#region Private Members
	public GameObject mBackground;
	private List<GameObject> ItemsList = new List<GameObject>();
	private int CurrentPosisitonIndex;
	
	private bool Ismoving;
	private int mTargetDock;
	private float mRemainingVelocity;
	
	private float mDecelarationFactor = 0.3f;
	
	/// <summary>
	/// Horizontal spacing between items, and also the distance between neighbouring dock positions.
	/// </summary>
	private float DockSize = 239f;
	private int PosY = -330;
	
	private Vector2 StartingPos = Vector2.zero;
	private Vector2 PreviousPos = Vector2.zero;
	
	/// <summary>
	/// mMinPosX is the rightmost allowed x of the container. Start computes mMaxPosX so that the
	/// container x is kept within [-mMaxPosX, mMinPosX].
	/// </summary>
	public float mMinPosX;
	public float mMaxPosX;
	
	public float MaxVelocity = 50f;
	
	private float mBannerStartXpos;
	
	/// <summary>
	/// Static, so it outlives the scene. Start reads it, and LoadBundles replaces its contents.
	/// </summary>
	public static List<MarketBundle> BundleCollection = new List<MarketBundle>();
	
	private int ZoneCount;
	
	private bool mHasMoved;
	
	private Vector2 mCurrentDelta;

	private GameObject ItemsContainer;

	private Button BackButton;
	
	public static int OnScreenLimitLeft = 200;
	
	public static int OnScreenLimitRight = 826;
	
	public static int ComeFromLevel = 0;
	
	private TextMesh SoftCashTotalTextMesh;
	
	private int mCurrentTotal;
	
	private Vector2 SoftCashTotalPosition  = new Vector2(530,-600);
	
	private float mDifference;
	
	private int mIncrement;
	
	private float mAnimationTime = 1.5f;
	
	/// <summary>
	/// Set while no count animation is running, so that the step size is computed only once, on the
	/// first frame that sees a new balance.
	/// </summary>
	private bool NeedToCalculateDiff = true;
	#endregion
	
	
	
	#region Public Members
	public static float ReferenceUnitPrice
	{
		// Index 0 is the cheapest bundle after sorting in LoadBundles. Reading this throws if the
		// collection is empty.
		get{ return BundleCollection[0].UnitPrice;}
	}
	
	#endregion
	
	#region Methods
	private void Start()
	{
		// Starting from the current balance means the counter only animates changes that happen
		// while the screen is open.
		mCurrentTotal = SaveGameGlobals.Instance.CurrentProfile.InGameMoney; 
		
		mBackground = AssetLoader.Instantiate<GameObject>("Prefabs/MarketBackground");
		mBackground.renderer.material.renderQueue = 7000;
		
		CreateTotalLabel();
		
		ItemsContainer = new GameObject("ItemsContainer");

		ItemsContainer.transform.position = new Vector3(mMinPosX,PosY);
		

		for(int i = 0; i < BundleCollection.Count;i++)
		{
			// Items sit DockSize apart from mMinPosX, 10 units behind the background, as children
			// of the container so that moving it scrolls them all.
			ItemsList.Add(MarketItem.CreateItem(new Vector3(mMinPosX +(DockSize*i),PosY,mBackground.transform.position.z+10),BundleCollection[i],ItemsContainer));
		}
		
		// Needs at least one bundle, because it reads the first and last entries of ItemsList. The
		// dummies are not added to the list, so ZoneCount counts only real bundles.
		CreateDummy();
		if(ItemsList.Count > 3)
			ItemsContainer.transform.localPosition = new Vector3(ItemsContainer.transform.localPosition.x - 200, ItemsContainer.transform.localPosition.y,ItemsContainer.transform.localPosition.z);

		ZoneCount = ItemsList.Count;
		
		// Example: with 5 bundles and mMinPosX 0, this gives 2 * 239 = 478, so the strip can
		// scroll left by two docks past the first three visible items.
		mMaxPosX = ((ItemsList.Count - 3) * DockSize) - mMinPosX; 
		// Captured after the optional 200-unit shift. Dock targets and FindNextDock measure from
		// this value.
		mBannerStartXpos = ItemsContainer.transform.localPosition.x;

		CreateBackButton();
		
	}
	
	private void CreateTotalLabel()
	{
		GameObject txt = Instantiate(AssetLoader.Load<GameObject>("GUI/MarketTotalTextMesh")) as GameObject;
		SoftCashTotalTextMesh = txt.GetComponent<TextMesh>();
		SoftCashTotalTextMesh.characterSize = 6;
		txt.transform.position = new Vector3(SoftCashTotalPosition.x, SoftCashTotalPosition.y, -850);
		SoftCashTotalTextMesh.text = mCurrentTotal.ToString();
		txt.renderer.material.renderQueue = 7001;
	}
	
	private void CreateBackButton()
	{
		GameObject go = Instantiate(AssetLoader.Load<GameObject>("GUI/Button"))	as GameObject;	
		go.AddComponent<MarketBackButtonScript>();
		BackButton = go.GetComponent<Button>();
		BackButton.Init("market_bouton_back_normal", "market_bouton_back_down", "market_bouton_back_rollover","market_bouton_back_normal", new Vector2(33, 575), string.Empty, 0, true, false, false, string.Empty, string.Empty);
		BackButton.SetZ(-850f);
		BackButton.DoesItsOwnRaycasting = true;	
	}
	
	private void CreateDummy()
	{
		MarketItem.CreateItem(ItemsList[0].transform.position - new Vector3(DockSize,0,0),null,ItemsContainer,true);
		MarketItem.CreateItem(ItemsList[ItemsList.Count-1].transform.position + new Vector3(DockSize,0,0),null,ItemsContainer,true);
	}
	
	private void Update()
	{
		UpdateSoftCashCount();
		PCControls();
	}
	
	private void UpdateSoftCashCount()
	{
		if(mCurrentTotal != SaveGameGlobals.Instance.CurrentProfile.InGameMoney)
		{
			if(NeedToCalculateDiff)
			{
				mDifference = SaveGameGlobals.Instance.CurrentProfile.InGameMoney - mCurrentTotal;
				// The step is based on the first frame's deltaTime so that the count takes about
				// mAnimationTime seconds. Example: a gain of 900 at 0.02 s per frame gives a step
				// of 12, about 75 frames.
				mIncrement = Mathf.FloorToInt((mDifference / mAnimationTime) * Time.deltaTime);
				
				// For a decrease, the difference is negative and the step becomes 1. The clamp
				// below then drops the count straight to the new balance.
				if(mIncrement <= 0)
					mIncrement = 1;
				
				NeedToCalculateDiff = false;
			}
			
			mCurrentTotal += mIncrement;
			// The clamp stops the last step from overshooting the balance.
			mCurrentTotal = Mathf.Clamp(mCurrentTotal, 0, SaveGameGlobals.Instance.CurrentProfile.InGameMoney);
			
			SoftCashTotalTextMesh.text = mCurrentTotal.ToString();
		}
		else
		{
			NeedToCalculateDiff = true;	
		}
	}
	
	
	#region MarketControl
	
	private void PCControls()
	{
		// Input.GetMouseButton stays true while the button is held, so the Ismoving flag limits
		// OnInputDown to the first frame of a press.
		if(Input.GetMouseButton(0) && !Ismoving)
		{
			Ismoving = true;
			OnInputDown();
		}
		else if(Input.GetMouseButtonUp(0))
		{
			Ismoving = false;
			OnInputRelease();
		}
		
		if(Ismoving)
		{
			OnInputMove();
		}
		else if(mRemainingVelocity != 0)
		{
			ApplyRemainingVelocity();
		}
	}
	
	/// <summary>
	/// The touch counterpart of PCControls, mapping the phases of a single touch to the same
	/// handlers. Two or more touches are treated like no touch.
	/// </summary>
	private void MobileControls()
	{
		if(Input.touchCount == 1)
		{
			Touch touch = Input.touches[0];
			
			switch(touch.phase)
			{
			case TouchPhase.Began:
				OnInputDown();
				break;
			case TouchPhase.Moved:
				OnInputMove();
				break;
			case TouchPhase.Ended:
				OnInputRelease();
				break;
			}
		}
		else if(mRemainingVelocity != 0)
		{
			ApplyRemainingVelocity();
		}
	}
	
	private void OnInputDown()
	{
		StartingPos = GetInputPosition();
		
		PreviousPos = StartingPos;
		
		mCurrentDelta = new Vector2(0,0);
		
		mHasMoved = false;
		
	}
	
	private void OnInputMove()
	{
		// Scales pixels to a 1024-wide reference. Example: a 10-pixel move on a 2048-pixel-wide
		// screen gives 5.
		float displacement = ((GetInputPosition().x - PreviousPos.x)*1024/Screen.width);
		// PreviousPos only advances when a pan happens, so slow movement below 1 unit per frame
		// builds up until it passes the threshold.
		if(PreviousPos.x != GetInputPosition().x && Mathf.Abs(displacement) > MIN_DISPLACEMENT_BEFORE_PAN)
		{
			mHasMoved = true;
			mCurrentDelta.x = displacement;
			mCurrentDelta.y = 0;
			// Cancels any leftover fling so that it does not fight the drag.
			mRemainingVelocity = 0;
			ItemsContainer.transform.Translate(mCurrentDelta);
			
			PreviousPos = GetInputPosition();
			
			ClampItemsPosition();
		}
	}
	
	private void OnInputRelease()
	{
		if(mHasMoved)
		{
			// The last pan step becomes the release speed. Since each pan step is more than 1
			// unit, one of the two swipe branches below is taken whenever MaxVelocity is above 1.
			mRemainingVelocity = Mathf.Clamp(mCurrentDelta.x,-MaxVelocity,MaxVelocity);
			
			if(mRemainingVelocity > SWIPE_THRESHOLD)
			{
				mRemainingVelocity = SWIPE_VELOCITY;
				mTargetDock = FindPreviousDock();
			}
			else if( mRemainingVelocity < -SWIPE_THRESHOLD)
			{
				mRemainingVelocity = -SWIPE_VELOCITY;
				mTargetDock = FindNextDock();
			}
			else if(StartingPos.x != GetInputPosition().x)
			{			
				mTargetDock = FindClosestDock();
			}
		
		// FindPreviousDock can return -1, which this clamp raises to 0.
		mTargetDock = Mathf.Clamp(mTargetDock,0,ZoneCount);
		}
	}
	
	private void ApplyRemainingVelocity()
	{
		// Dock i corresponds to a container x of mBannerStartXpos - i*DockSize. Example: with a
		// start x of -200, dock 2 gives a Target of 678, so the container snaps to x = -678.
		float Target = -mBannerStartXpos + (mTargetDock*DockSize);
		
		ItemsContainer.transform.Translate(new Vector2(mRemainingVelocity,0));
		
		float dist = 0f;
		
		// Compares magnitudes, so the distance is measured as if the container x and the target
		// had opposite signs.
		dist = Mathf.Abs(Target) - Mathf.Abs(ItemsContainer.transform.localPosition.x);
		dist = Mathf.Abs(dist);


		// Near the target, the speed decays by 30% per frame. Farther away, it is held between 0.5
		// and SWIPE_VELOCITY with its sign kept, so the strip never stalls before arriving.
		if (dist < 60f)
		{
		if(mRemainingVelocity > 0)
		{
			mRemainingVelocity -=  mRemainingVelocity * mDecelarationFactor;
		}
		else
		{
			mRemainingVelocity -= mRemainingVelocity * mDecelarationFactor;
		}
		}
		else
		{
			
			if(mRemainingVelocity > 0)
			{
				mRemainingVelocity = Mathf.Clamp(mRemainingVelocity,0.5f,SWIPE_VELOCITY);
			}
			else
			{
				mRemainingVelocity = Mathf.Clamp(mRemainingVelocity,-SWIPE_VELOCITY,-0.5f);
			}
			
		}
		// Within 20 units, motion stops and the container is placed exactly on the dock.
		if(dist < MIN_DISTANCE)
		{
			mRemainingVelocity  = 0;
			ItemsContainer.transform.localPosition = new Vector3(-Target, ItemsContainer.transform.localPosition.y,ItemsContainer.transform.localPosition.z);
		}
		
		ClampItemsPosition();
	}
	
	private void ClampItemsPosition()
	{
		// The container is a root object, so its world x and local x are the same value. Hitting
		// either end also cancels any remaining fling.
		if(ItemsContainer.transform.position.x < -(mMaxPosX))
		{
			mRemainingVelocity = 0;
			ItemsContainer.transform.localPosition = new Vector3((-mMaxPosX),ItemsContainer.transform.localPosition.y,ItemsContainer.transform.localPosition.z);
		}
		else if(ItemsContainer.transform.position.x > mMinPosX)
		{
			mRemainingVelocity = 0;
			ItemsContainer.transform.localPosition = new Vector3(mMinPosX,ItemsContainer.transform.localPosition.y,ItemsContainer.transform.localPosition.z);
		}
	}
	
	private int FindClosestDock()
	{
		// Returns ZoneCount if neither pass finds a dock. Besides returning the dock, it sets the
		// fling direction toward it.
		int ReturnVal = ZoneCount;
		float dist = float.MaxValue;
		
		for(int i = 0; i < ZoneCount;i++)
		{
			float diff = (i * DockSize) - Mathf.Abs(ItemsContainer.transform.localPosition.x);
			
			// First pass: docks beyond the current offset from mMinPosX. The nearest one is chosen
			// and the strip is set moving left.
			if(Mathf.Abs(ItemsContainer.transform.localPosition.x - mMinPosX) < (i * DockSize) && diff < dist)
			{
				mRemainingVelocity = -SWIPE_VELOCITY;
				ReturnVal = i;
				dist =  diff;
			}
		}
		
		for(int i = ZoneCount; i >=0;i--)
		{
			// Second pass: docks behind the offset. One wins if it is closer. Example: with
			// mMinPosX 0 and x -300, the first pass picks dock 2 at 178 away, and this pass
			// replaces it with dock 1 at 61 away, moving right.
			if(Mathf.Abs(ItemsContainer.transform.localPosition.x - mMinPosX) > (i * DockSize ))
			{
				if(dist > Mathf.Abs(ItemsContainer.transform.localPosition.x) - (i * DockSize))
				{
					mRemainingVelocity = SWIPE_VELOCITY;
					ReturnVal = i;
					dist =  Mathf.Abs(ItemsContainer.transform.localPosition.x) - ((i * DockSize ) );
				}
			}
		}	
		return ReturnVal;	
	}
	
	private int FindNextDock()
	{
		for(int i = 0; i < ZoneCount;i++)
		{
			// Returns the first dock past the current offset from the start x. Example: with a
			// start of -200 and x of -500, the offset is 300, so the result is dock 2.
			if(Mathf.Abs(ItemsContainer.transform.localPosition.x - mBannerStartXpos) < i * DockSize)
			{
				return i;
			}
		}
		return ZoneCount;
	}
	
	private int FindPreviousDock()
	{
		for(int i = ZoneCount; i >=0;i--)
		{
			// Scanning downward, the first dock whose offset is already passed is found, and the
			// one below it is returned. An offset of exactly 0 matches nothing and yields 0.
			if(Mathf.Abs(ItemsContainer.transform.localPosition.x - mMinPosX) > i * DockSize )
			{
				return i-1;
			}
		}
		return 0;	
	}
	
	
	
	private Vector3 GetInputPosition()
	{
		// Only x is used by the callers. Assigning the result to a Vector2 drops z.
		return Input.mousePosition;
	}
	
	#endregion MarketControl
	
	#region StaticFunctions
	public static void LoadBundles() {
		Debug.Log ("Loading bundles for market");
		int index = 0;
		// Without the config key, the collection is left empty, and Start and ReferenceUnitPrice
		// then fail on the missing first bundle.
		BundleCollection.Clear();
		if(ConfigService.HasConfig("registry.marketbundles.bundle"))
        {
            List<JSONNode> bundleBlock = ConfigService.GetConfigList("registry.marketbundles.bundle");
            foreach(JSONNode bundle in bundleBlock)
            {
                String tmpBundle = bundle.GetValue<string>("bundle");
			    // Bundles whose platform tag does not match the running platform are skipped.
			    if(CheckIfBundleIsForCurrentPlatform(tmpBundle))
			    {
				    BundleCollection.Add(new MarketBundle(bundle.GetValue<string>("spriteName"),bundle.GetValue<string>("title"),bundle.GetValue<float>("itemPrice"),bundle.GetValue<int>("itemAmount"),bundle.GetValue<float>("specialDiscount"),bundle.GetValue<string>("specialEndDate")));
			    }
            }
            
            // The ascending price order puts the cheapest bundle first, which ReferenceUnitPrice
            // and IsDiscount depend on.
            BundleCollection.Sort(CompareByPrice);
        }
	}
	
	public static bool CheckIfBundleIsForCurrentPlatform(string bundle)
	{
		// The comparison ignores case. Android accepts only the tag "android", the two iPhone
		// platforms accept only "ios", and any other platform accepts none.
		return (PlatformConfig.CurrentPlatform == Platform.Android && bundle.ToLower() == "android") || ((PlatformConfig.CurrentPlatform == Platform.iPhone_LD || PlatformConfig.CurrentPlatform == Platform.iPhone_HD) && bundle.ToLower() == "ios");
	}
	
	private static int CompareByPrice(MarketBundle a, MarketBundle b)  {
		return a.Price.CompareTo(b.Price);
    }
	#endregion
	
	#region Unity Functions
	private void OnDestroy()
	{
		ComeFromLevel = 0;
	}
	
	/// <summary>
	/// Reloads the bundles on every config delivery, whether the config came from cache or not.
	/// </summary>
	public static void OnClientConfigReceived(bool cached) {
		LoadBundles();
	}
	#endregion	
	#endregion
}





public class MarketBundle
{
	public MarketBundle (string spritename, string bundleTitle, float price, int itemAmount,float specialDiscount, string specialEndDate)
	{
		SpriteName = spritename.Trim();
		BundleTitle = bundleTitle;
		Price = price;
		ItemAmount = itemAmount;
		SpecialDiscount = specialDiscount;
		// Only the part before the first 'T' is read and split on '-' into year, month and day. A
		// value with fewer than three parts or non-numeric parts throws here.
		string[] tmpArray = specialEndDate.Split('T')[0].Split('-');
		SpecialEndDate = new System.DateTime(int.Parse(tmpArray[0]),int.Parse(tmpArray[1]),int.Parse(tmpArray[2]));
	}
	
	
	/// <summary>
	/// DefaultValue is metadata only and assigns nothing. The constructor sets every property.
	/// </summary>
	[DefaultValue("")]
	public string SpriteName { get; private set;  }
	
	[DefaultValue("")]
	public string BundleTitle { get; private set; }
	
	[DefaultValue(0.0f)]
	public float Price { get; private set;  }
	
	[DefaultValue(0)]
	public int ItemAmount { get; private set; }
	
	[DefaultValue(0)]
	public float SpecialDiscount { get; private set; }
	
	public DateTime SpecialEndDate {get; private set;}
	
	public float UnitPrice
	{
		// This is float division, so an ItemAmount of 0 gives infinity or NaN instead of throwing.
		get{ return (Price/ItemAmount);}
	}
	
	public bool IsInSpecial
	{
		get{ return SpecialDiscount != 0;}
	}
	
	public bool IsDiscount
	{
		// Exact float comparison with the cheapest bundle's unit price, so only that bundle and
		// any with the very same ratio count as not discounted.
		get{return Market.ReferenceUnitPrice != UnitPrice;}
	}
	
	
	public float GetPackageDiscount(float referenceUnitPrice)
	{
		// The result is the whole-percent saving against the reference, floored before
		// subtracting. Example: a reference of 2 and a unit price of 1.5 give 150 / 2 = 75, so 25.
		return (100 - Mathf.FloorToInt(UnitPrice * 100f / referenceUnitPrice));
	}
}
