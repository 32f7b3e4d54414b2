/*
 * A Unity component that drives an episode's buy/play button through a small state machine. Init
 * marks billing as supported in the editor and enters InitBillingState, which waits for a billing
 * answer and then hands over to InitState; that state picks Play, Buy, DisabledState,
 * WifiUnavailable or CantMakePayment. Each frame Update ticks the current state and then delivers
 * any click queued by OnButtonClicked. The billing event methods pass events to the current state,
 * filtered by product id. Ownership is read from SaveGameGlobals.DLCPurchased at
 * gamecontent.SaveGameIndex, where 1 means purchased.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[RequireComponent(typeof(Button))]
public class EpisodeButtonAndroid : MonoBehaviour, EpisodeButton
{
	/// <summary>
	/// Extra buttons that states enable or disable together with this object's own Button; callers
	/// fill the list through the buttons property.
	/// </summary>
	private List<Button> _buttons = new List<Button>();
	/// <summary>
	/// Set by OnButtonClicked and consumed in the next Update, so clicks reach the state only from
	/// Update.
	/// </summary>
	private bool buttonClicked = false;

	/// <summary>
	/// These ids count only in debug builds, through IsTestProduct.
	/// </summary>
	private class TestProducts
	{
		public const string Purchased = "android.test.purchased";
		public const string Refunded = "android.test.refunded";
		public const string Canceled = "android.test.canceled";
		public const string ItemUnavailable = "android.test.item_unavailable";
	}

	/// <summary>
	/// Because this starts true, OnButtonInit skips Init unless something sets it false, so the
	/// creator must call Init.
	/// </summary>
	bool instantiatedFromCode = true;

	/// <summary>
	/// Must be set before Init, since every state reads SaveGameIndex or ProductIdentifier from it.
	/// </summary>
	public EpisodesManager.GameContent gamecontent { private get; set; }

	/// <summary>
	/// Null means no billing answer has arrived yet; InitBillingState polls until it becomes
	/// non-null.
	/// </summary>
	private bool? isBillingSupported = null;
	private HashSet<string> testProductIds = new HashSet<string>(new string[]{ TestProducts.Purchased, TestProducts.Canceled, TestProducts.Refunded, TestProducts.ItemUnavailable });

	/// <summary>
	/// Each state gets the owning component as an argument, so state objects hold no link to it and
	/// a new instance is created on every transition.
	/// </summary>
	public interface State
	{
		void EnterState( EpisodeButtonAndroid eb );
		void LeaveState( EpisodeButtonAndroid eb );
		void Update( EpisodeButtonAndroid eb );
		void OnButtonClicked( EpisodeButtonAndroid eb );
		void billingSupportedEvent( EpisodeButtonAndroid eb, bool isSupported );
		void purchaseSignatureVerifiedEvent( EpisodeButtonAndroid eb, string signedData, string signature );
		void purchaseSucceededEvent( EpisodeButtonAndroid eb, string productId );
		void purchaseCancelledEvent( EpisodeButtonAndroid eb, string productId );
		void purchaseRefundedEvent( EpisodeButtonAndroid eb, string productId );
		void purchaseFailedEvent( EpisodeButtonAndroid eb, string productId );
		void transactionsRestoredEvent( EpisodeButtonAndroid eb );
		void transactionRestoreFailedEvent( EpisodeButtonAndroid eb, string error );
	}

	/// <summary>
	/// Starting in NullState means Update before Init does nothing.
	/// </summary>
	private State mCurrentState = new NullState();
	
	public List<Button> buttons { get { return _buttons; } }

	/// <summary>
	/// Called each frame by Buy and Purchasing while the content is marked purchased.
	/// </summary>
	public Action reloadDelegate { get; set; }

	/// <summary>
	/// The old state leaves before the new one enters. EnterState may call ChangeState again:
	/// InitState entering Buy runs InitState.LeaveState and Buy.EnterState before InitState's
	/// EnterState returns, so code after such a call must return at once. A null newState skips
	/// EnterState.
	/// </summary>
	public void ChangeState( State newState )
	{
		if( mCurrentState != null )
		{
			mCurrentState.LeaveState( this );
		}
		
		mCurrentState = newState;
		
		if( mCurrentState != null )
		{
			mCurrentState.EnterState( this );
		}
	}

	private bool AlreadyPurchased()
	{
		return ( SaveGameGlobals.Instance.DLCPurchased[ gamecontent.SaveGameIndex ] == 1 );
	}

	/// <summary>
	/// Always false outside debug builds, so test ids are ignored in release.
	/// </summary>
	private bool IsTestProduct( string productId )
	{
		return Debug.isDebugBuild && testProductIds.Contains( productId );
	}

	/// <summary>
	/// All methods are empty virtuals, so each concrete state overrides only the events it reacts
	/// to.
	/// </summary>
	private class NullState : State
	{
		public virtual void EnterState( EpisodeButtonAndroid eb ){ }
		public virtual void LeaveState( EpisodeButtonAndroid eb ){ }
		public virtual void Update( EpisodeButtonAndroid eb ) { }
		public virtual void OnButtonClicked( EpisodeButtonAndroid eb ) { }
		public virtual void billingSupportedEvent( EpisodeButtonAndroid eb, bool isSupported ){
		}
		
		public virtual void purchaseSignatureVerifiedEvent( EpisodeButtonAndroid eb, string signedData, string signature ){
		}
		public virtual void purchaseSucceededEvent( EpisodeButtonAndroid eb, string productId ){
		}
		public virtual void purchaseCancelledEvent( EpisodeButtonAndroid eb, string productId ){
		}
		public virtual void purchaseRefundedEvent( EpisodeButtonAndroid eb, string productId ){
		}
		public virtual void purchaseFailedEvent( EpisodeButtonAndroid eb, string productId ){
		}
		public virtual void transactionsRestoredEvent( EpisodeButtonAndroid eb )
		{
		}
		public virtual void transactionRestoreFailedEvent( EpisodeButtonAndroid eb, string error )
		{
		}
	}

	/// <summary>
	/// Waits for the billing answer unless the content is already owned.
	/// </summary>
	private class InitBillingState : NullState
	{
		private readonly string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

		public override void EnterState( EpisodeButtonAndroid eb )
		{
			if( !eb.AlreadyPurchased() )
			{
				// Only indices 0 and 1 get a label key; other indices keep whatever text the label
				// already has.
				eb.GetComponent<Button>().textLabel.textFromLocal = true;
				if( eb.gamecontent.SaveGameIndex == 0 )
				{
					eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW";
				}
				else if( eb.gamecontent.SaveGameIndex == 1 )
				{
					eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW_DLC1";
				}
				
				foreach( Button button in eb.buttons )
				{
					button.SetEnabled( false );
				}
			}
			else
			{
				// Owned content goes straight to Play without waiting for billing.
				eb.ChangeState( new Play() );
			}
		}

		public override void LeaveState( EpisodeButtonAndroid eb )
		{
		}
		
		/// <summary>
		/// In the editor Init has already set isBillingSupported, so the first Update moves on to
		/// InitState.
		/// </summary>
		public override void Update( EpisodeButtonAndroid eb )
		{
			if( eb.isBillingSupported != null )
			{
				eb.ChangeState( new InitState() );
			}
		}
	}

	/// <summary>
	/// The checks run in order: freemium DLC, ownership, network, billing, then Buy. Owned content
	/// therefore plays offline, while freemium DLC is disabled even if owned.
	/// </summary>
	private class InitState : NullState
	{
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			eb.GetComponent<Button>().textLabel.textFromLocal = true;
			if( eb.gamecontent.SaveGameIndex == 0 )
			{
				eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW";
			}
			else if( eb.gamecontent.SaveGameIndex == 1 )
			{
				eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW_DLC1";
			}
			
			foreach( Button button in eb.buttons )
			{
				button.SetEnabled( false );
			}

			if( eb.gamecontent.SaveGameIndex > 0 && SaveGameGlobals.Instance.isFreemium == 1 )
			{
				eb.ChangeState( new DisabledState() );
				return;
			}
			
			if( eb.AlreadyPurchased() )
			{
				eb.ChangeState( new Play() );
				return;
			}
			
			// In the editor the network check is skipped.
			if( Application.internetReachability == NetworkReachability.NotReachable && !Application.isEditor )
			{
				eb.ChangeState( new WifiUnavailable() );
				return;
			}

			// True only when billing answered an explicit false, and never in the editor.
			if( eb.isBillingSupported.GetValueOrDefault() == false && eb.isBillingSupported != null && !Application.isEditor )
			{
				eb.ChangeState( new CantMakePayment() );
				return;
			}
			
			eb.ChangeState( new Buy() );
		}
		
		/// <summary>
		/// Hides any activity view still showing while the button was being set up.
		/// </summary>
		public override void LeaveState( EpisodeButtonAndroid eb )
		{
			EtceteraWrapper.hideActivityView();
		}
	}

	private class Play : NullState
	{
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			foreach( Button button in eb.buttons )
			{
				button.SetEnabled( true );
			}
			eb.GetComponent<Button>().textLabel.textFromLocal = true;
			eb.GetComponent<Button>().textLabel.Text = "PLAY";
			eb.GetComponent<Button>().SetEnabled(true);
		}
		
		/// <summary>
		/// Selects this content, records it as the current episode, then loads the world map.
		/// </summary>
		public override void OnButtonClicked( EpisodeButtonAndroid eb )
		{
			EpisodesManager.Instance.SelectContent( eb.gamecontent );
			ProgressManager.SetCurrentEpisode( eb.gamecontent.ProductIdentifier );
			LoadLevelHelper.LoadWorldMap();
		}

		/// <summary>
		/// A cancellation for this product that arrives while in Play drops the button back to Buy.
		/// </summary>
		public override void purchaseCancelledEvent( EpisodeButtonAndroid eb, string error)
		{
			eb.ChangeState( new Buy() );
		}
	}
	
	private class CantMakePayment : NullState
	{
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			// The own button is disabled while the listed buttons are enabled.
			eb.GetComponent<Button>().SetEnabled(false);
			foreach( Button button in eb.buttons )
			{
				button.SetEnabled( true );
			}
		}
		
		public override void Update( EpisodeButtonAndroid eb )
		{	
			// Re-runs InitState once billing later reports true.
			if( eb.isBillingSupported.GetValueOrDefault() == true && eb.isBillingSupported != null )
			{
				eb.ChangeState( new InitState() );
			}
		}
	}
	
	private class WifiUnavailable : NullState
	{
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			eb.GetComponent<Button>().SetEnabled(true);
			eb.GetComponent<Button>().textLabel.textFromLocal = true;
			if( eb.gamecontent.SaveGameIndex == 0 )
			{
				eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW";
			}
			else if( eb.gamecontent.SaveGameIndex == 1 )
			{
				eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW_DLC1";
			}
			foreach( Button button in eb.buttons )
			{
				button.SetEnabled( true );
			}
		}
		
		/// <summary>
		/// The empty Update means this state never checks the network again by itself; a new
		/// ChangeState or Init is needed.
		/// </summary>
		public override void Update( EpisodeButtonAndroid eb )
		{
			
		}
		
		/// <summary>
		/// Logs the click and shows a localized network alert instead of starting a purchase.
		/// </summary>
		public override void OnButtonClicked( EpisodeButtonAndroid eb )
		{
			FlurryLibBinding.LogEvent( "BUY_BUTTON_CLICKED_NO_NETWORK") ;
			EtceteraWrapper.hideActivityView();
			EtceteraWrapper.showAlertWithTitleMessageAndButton(
				LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_TITLE").str,
				LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BODY").str,
				LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BUTTON").str );
		}
	}
	
	private class Buy : NullState
	{
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			eb.GetComponent<Button>().textLabel.textFromLocal = true;
			if( eb.gamecontent.SaveGameIndex == 0 )
			{
				eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW";
			}
			else if( eb.gamecontent.SaveGameIndex == 1 )
			{
				eb.GetComponent<Button>().textLabel.Text = "BUY_IT_NOW_DLC1";
			}
			eb.GetComponent<Button>().SetEnabled(true);
			foreach( Button button in eb.buttons )
			{
				button.SetEnabled( true );
			}
		}
		
		public override void OnButtonClicked( EpisodeButtonAndroid eb )
		{
			FlurryLibBinding.LogEvent( "BUY_BUTTON_CLICKED") ;
			eb.ChangeState( new Purchasing() );
		}

		/// <summary>
		/// This assumes reloadDelegate is set, and calls it on every frame while the purchased flag
		/// is 1.
		/// </summary>
		public override void Update( EpisodeButtonAndroid eb )
		{
			if( eb.AlreadyPurchased() )
			{
				eb.reloadDelegate();
			}
		}
	}

	private class Purchasing : NullState
	{
		/// <summary>
		/// In the editor the purchase is simulated by writing and saving the flag. The Update below
		/// then sees the flag and calls reloadDelegate.
		/// </summary>
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			if( Application.isEditor )
			{
				SaveGameGlobals.Instance.DLCPurchased[ eb.gamecontent.SaveGameIndex ] = 1;
				SaveGameGlobals.Instance.Save();
				purchaseSucceededEvent( eb, eb.gamecontent.ProductIdentifier );
			}
		}

		/// <summary>
		/// A failed or cancelled purchase for this product returns the button to Buy.
		/// </summary>
		public override void purchaseFailedEvent( EpisodeButtonAndroid eb, string error)
		{
			eb.ChangeState( new Buy() );
		}

		public override void purchaseCancelledEvent( EpisodeButtonAndroid eb, string error)
		{
			eb.ChangeState( new Buy() );
		}
		
		public override void purchaseSucceededEvent( EpisodeButtonAndroid eb, string productIdentifier )
		{
		}
		
		public override void purchaseSignatureVerifiedEvent( EpisodeButtonAndroid eb, string signedData, string signature )
		{
		}

		public override void LeaveState( EpisodeButtonAndroid eb )
		{
			EtceteraWrapper.hideActivityView();
		}

		public override void Update( EpisodeButtonAndroid eb )
		{
			if( eb.AlreadyPurchased() && eb.reloadDelegate != null )
			{
				eb.reloadDelegate();
			}
		}

		/// <summary>
		/// Another click re-enters Purchasing, which runs LeaveState and then EnterState again.
		/// </summary>
		public override void OnButtonClicked( EpisodeButtonAndroid eb ){
			eb.ChangeState( new Purchasing() );
		}
	}

	private class DisabledState : NullState
	{
		public override void EnterState( EpisodeButtonAndroid eb )
		{
			eb.GetComponent<Button>().SetEnabled(false);
		}

		/// <summary>
		/// Re-enables the own button so the next state starts from an enabled button.
		/// </summary>
		public override void LeaveState( EpisodeButtonAndroid eb )
		{
			eb.GetComponent<Button>().SetEnabled(true);
		}
	}
	
	void Awake()
	{
		mCurrentState = new NullState();
	}
	
	void Start()
	{
	}

	void OnButtonInit()
	{
		if( !instantiatedFromCode )
		{
			Init();
		}
	}

	void updateText( bool requestIfNecessary )
	{
	} 
	
	/// <summary>
	/// In the editor billing is marked supported up front, so InitBillingState can proceed without
	/// a billing callback.
	/// </summary>
	public void Init()
	{
		if( Application.isEditor )
		{
			isBillingSupported = true;
		}
		
		updateText( true );
		ChangeState( new InitBillingState() );
	}
	
	void OnDisable()
	{
	}
	
	// Update is called once per frame
	void Update()
	{
		// The state's Update runs before the queued click, so a transition made during Update
		// means the click goes to the new state.
		updateText( false );
		mCurrentState.Update(this);

		if( buttonClicked )
		{
			mCurrentState.OnButtonClicked( this );
			buttonClicked = false;
		}
	}
	
	private void OnButtonClicked()
	{
		buttonClicked = true;
	}


	/// <summary>
	/// The value is stored before it is passed on, so states that poll isBillingSupported see it on
	/// their next Update.
	/// </summary>
	void billingSupportedEvent( bool isSupported )
	{
		isBillingSupported = isSupported;
		mCurrentState.billingSupportedEvent( this, isSupported );
	}
	
	
	void purchaseSignatureVerifiedEvent( string signedData, string signature )
	{
		mCurrentState.purchaseSignatureVerifiedEvent( this, signedData, signature );
	}

	/// <summary>
	/// The two checks are independent. In a debug build a test id also tells the object named after
	/// the PurchaseWatcher type, then passes the event on under this content's own id. If
	/// ProductIdentifier were itself a test id, the state would receive the event twice.
	/// </summary>
	void purchaseSucceededEvent( string productId )
	{
		if( productId == gamecontent.ProductIdentifier )
		{
			mCurrentState.purchaseSucceededEvent( this, productId );
		}
		
		if( IsTestProduct( productId ) )
		{
			GameObject.Find( typeof( PurchaseWatcher ).ToString() ).SendMessage( "purchaseSucceededEvent", gamecontent.ProductIdentifier );
			mCurrentState.purchaseSucceededEvent( this, gamecontent.ProductIdentifier );
		}
	}

	/// <summary>
	/// Cancel, refund and failure use the same filter as success, without the PurchaseWatcher
	/// message.
	/// </summary>
	void purchaseCancelledEvent( string productId )
	{
		if( productId == gamecontent.ProductIdentifier )
		{
			mCurrentState.purchaseCancelledEvent( this, productId );
		}
		
		if( IsTestProduct( productId ) )
		{
			mCurrentState.purchaseCancelledEvent( this, gamecontent.ProductIdentifier );
		}
	}

	void purchaseRefundedEvent( string productId )
	{
		if( productId == gamecontent.ProductIdentifier )
		{
			mCurrentState.purchaseRefundedEvent( this, productId );
		}

		if( IsTestProduct( productId ) )
		{
			mCurrentState.purchaseRefundedEvent( this, gamecontent.ProductIdentifier );
		}
	}
	
	void purchaseFailedEvent( string productId )
	{
		if( productId == gamecontent.ProductIdentifier )
		{
			mCurrentState.purchaseFailedEvent( this, productId );
		}

		if( IsTestProduct( productId ) )
		{
			mCurrentState.purchaseFailedEvent( this, gamecontent.ProductIdentifier );
		}
	}
	
	/// <summary>
	/// Restore events are passed on without any product filtering.
	/// </summary>
	private void transactionsRestoredEvent()
	{
		mCurrentState.transactionsRestoredEvent( this );
	}
	
	private void transactionRestoreFailedEvent( string error )
	{
		mCurrentState.transactionRestoreFailedEvent( this, error );
	}
}
