/*
 * Drives one episode button through an in-app purchase flow as a state machine. The MonoBehaviour
 * receives StoreKit events, per-frame ticks and clicks, and forwards each one to the current State
 * object, which reacts and may replace itself through ChangeState. Init picks the starting state
 * from the saved purchase flag and the saved store transactions, which leads to Play, Buy or
 * Disabled. Buy moves to Purchasing on a click. Purchasing goes to ValidatingReceipt on success,
 * or back to Buy on failure or cancel, and ValidatingReceipt records the purchase in the save data
 * and calls reloadDelegate. gamecontent must be set before Init or any store event, because the
 * handlers and states read it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Button))]
public class EpisodeButtoniOS : MonoBehaviour, EpisodeButton
{
	private const bool validateReceipt = false;
	/// <summary>
	/// Which episode this button represents. Its ProductIdentifier is matched against store events,
	/// and its SaveGameIndex selects the purchase flag in the save data.
	/// </summary>
	public EpisodesManager.GameContent gamecontent { private get; set; }
	/// <summary>
	/// Set by OnButtonClicked and consumed in Update, so click handling always runs inside the
	/// frame loop, after the state's own Update.
	/// </summary>
	private bool buttonClicked = false;
	/// <summary>
	/// Extra buttons that Play, Purchasing and ValidatingReceipt enable or disable along with this
	/// one. The list is exposed only through a getter, so callers add to this same list instance.
	/// </summary>
	private List<Button> _buttons = new List<Button>();
    public List<Button> buttons
    {
        get { return _buttons; }
    }

	/// <summary>
	/// Invoked by ValidatingReceipt after the purchase flag has been saved. When it is null,
	/// nothing is called.
	/// </summary>
	public Action reloadDelegate { get; set; }
	/// <summary>
	/// The last product from a received list whose identifier matches this button's content. It
	/// stays null until such a list arrives.
	/// </summary>
	public StoreKitProduct Product { get; private set; }

	/// <summary>
	/// Each callback receives the owning button as a parameter instead of the state holding a
	/// reference to it. This lets states be created fresh on every transition.
	/// </summary>
	public interface State
	{
		void EnterState(EpisodeButtoniOS eb);
		void LeaveState(EpisodeButtoniOS eb);
		void productListReceived(EpisodeButtoniOS eb, List<StoreKitProduct> productList);
		void receiptValidationSuccessful(EpisodeButtoniOS eb);
		void receiptValidationFailed(EpisodeButtoniOS eb, string error);
		void purchaseFailed(EpisodeButtoniOS eb, string error);
		void purchaseCancelled(EpisodeButtoniOS eb, string error);
		void purchaseSuccessful(EpisodeButtoniOS eb, string productIdentifier, string receipt, int quantity);
		void Update(EpisodeButtoniOS eb);
		void OnButtonClicked(EpisodeButtoniOS eb);
	}

	/// <summary>
	/// Leaves the old state before entering the new one. mCurrentState is replaced first, so a
	/// nested ChangeState called from inside EnterState leaves the state that is being entered. For
	/// example, InitState.EnterState switches to Play, which runs InitState.LeaveState (re-enabling
	/// the button) before Play.EnterState.
	/// </summary>
	public void ChangeState(State newState)
	{
		if (mCurrentState != null)
			mCurrentState.LeaveState(this);
		mCurrentState = newState;
		if (mCurrentState != null)
			mCurrentState.EnterState(this);
	}

	/// <summary>
	/// Starts in the do-nothing state, so store events or clicks that arrive before Init are
	/// ignored.
	/// </summary>
	private void Awake()
	{
		mCurrentState = new NullState();
	}
	
	/// <summary>
	/// Subscribes to the static StoreKit events. Every started EpisodeButtoniOS receives every
	/// event and relies on its current state to ignore the ones it does not expect.
	/// </summary>
	private void Start()
	{
		StoreKitManager.purchaseSuccessful += purchaseSuccessful;
		StoreKitManager.purchaseCancelled += purchaseCancelled;
		StoreKitManager.purchaseFailed += purchaseFailed;
		StoreKitManager.receiptValidationFailed += receiptValidationFailed;
        StoreKitManager.receiptValidationSuccessful += receiptValidationSuccessful;
		StoreKitManager.productListReceived += productListReceived;
	}

	bool instantiatedFromCode = true;
	/// <summary>
	/// Calls Init only when the button was not created from code. While instantiatedFromCode stays
	/// true, whoever creates the button must call Init itself.
	/// </summary>
	void OnButtonInit()
	{
		if (!instantiatedFromCode)
		{
			Init();
		}
	}

	/// <summary>
	/// Looks the product up in ProductLoader's cache. When asked, and the product is missing, it
	/// requests the product from the store, and the reply arrives later through
	/// productListReceived. Update passes false, so only Init triggers a request.
	/// </summary>
	private void updateText(bool requestIfNecessary)
	{
		StoreKitProduct product = ProductLoader.GetProduct(gamecontent.ProductIdentifier);
		if (product != null)
		{
		}
		else
		{
			if (requestIfNecessary)
				StoreKitBinding.requestProductData(gamecontent.ProductIdentifier);
		}
	}

	/// <summary>
	/// Requests product data if it is not cached, then enters InitState, which immediately switches
	/// to the real starting state.
	/// </summary>
	public void Init()
	{
		updateText(true);
		ChangeState(new InitState());
	}

	private void OnDisable()
	{
		// Remove all event handlers
		StoreKitManager.purchaseSuccessful -= purchaseSuccessful;
		StoreKitManager.purchaseCancelled -= purchaseCancelled;
		StoreKitManager.purchaseFailed -= purchaseFailed;
		StoreKitManager.receiptValidationFailed -= receiptValidationFailed;
		StoreKitManager.receiptValidationSuccessful -= receiptValidationSuccessful;
		StoreKitManager.productListReceived -= productListReceived;
	}

	#region Event Listeners
	/// <summary>
	/// Caches the matching product before forwarding the list, so a state handling the list can
	/// already read Product. If several entries match, the last one wins.
	/// </summary>
	public void productListReceived(List<StoreKitProduct> productList)
	{
		Debug.Log("total productsReceived: " + productList.Count);
		foreach (StoreKitProduct product in productList)
		{
			if (product.productIdentifier == gamecontent.ProductIdentifier) 
			{
				Product = product;
			}
		}
		mCurrentState.productListReceived(this, productList);
	}

	/// <summary>
	/// These handlers only log and delegate. What each event actually does depends entirely on
	/// mCurrentState.
	/// </summary>
	private void receiptValidationSuccessful()
	{
		Debug.Log("receipt validation successful");
		mCurrentState.receiptValidationSuccessful(this);
	}

	private void receiptValidationFailed(string error)
	{
		Debug.Log("receipt validation failed with error: " + error);
		mCurrentState.receiptValidationFailed(this, error);
	}

	private void purchaseFailed(string error)
	{
		Debug.Log("purchase failed with error: " + error);
		mCurrentState.purchaseFailed(this, error);
	}

	private void purchaseCancelled(string error)
	{
		Debug.Log("purchase cancelled with error: " + error);
		mCurrentState.purchaseCancelled(this, error);
	}

	private void purchaseSuccessful(string productIdentifier, string receipt, int quantity)
	{
        Debug.Log("purchased product: " + productIdentifier + ", quantity: " + quantity);
		mCurrentState.purchaseSuccessful(this, productIdentifier, receipt, quantity);
	}
	#endregion

	State mCurrentState = new NullState();

	/// <summary>
	/// Base class for every state. All callbacks are no-ops, so subclasses override only the events
	/// they react to.
	/// </summary>
	class NullState : State
	{
		public virtual void EnterState(EpisodeButtoniOS eb) { }
		public virtual void LeaveState(EpisodeButtoniOS eb) { }
		public virtual void productListReceived(EpisodeButtoniOS eb, List<StoreKitProduct> productList) { }
		public virtual void receiptValidationSuccessful(EpisodeButtoniOS eb) { }
		public virtual void receiptValidationFailed(EpisodeButtoniOS eb, string error) { }
		public virtual void purchaseFailed(EpisodeButtoniOS eb, string error) { }
		public virtual void purchaseCancelled(EpisodeButtoniOS eb, string error) { }
		public virtual void purchaseSuccessful(EpisodeButtoniOS eb, string productIdentifier, string receipt, int quantity) { }
		public virtual void Update(EpisodeButtoniOS eb) { }
		public virtual void OnButtonClicked(EpisodeButtoniOS eb) { }
	}

	/// <summary>
	/// Keeps the host button disabled while this state is held and re-enables it on leave. Its
	/// overrides ignore every event and click, so only an outside ChangeState, such as a new Init,
	/// moves it elsewhere.
	/// </summary>
	class DisabledState : NullState
	{
		public override void EnterState(EpisodeButtoniOS eb)
		{
			eb.GetComponent<Button>().SetEnabled(false);
		}

		public override void LeaveState(EpisodeButtoniOS eb)
		{
			eb.GetComponent<Button>().SetEnabled(true);
		}

		public override void productListReceived(EpisodeButtoniOS eb, List<StoreKitProduct> productList) { }
		public override void receiptValidationSuccessful(EpisodeButtoniOS eb) { }
		public override void receiptValidationFailed(EpisodeButtoniOS eb, string error) { }
		public override void purchaseFailed(EpisodeButtoniOS eb, string error) { }
		public override void purchaseCancelled(EpisodeButtoniOS eb, string error) { }
		public override void purchaseSuccessful(EpisodeButtoniOS eb, string productIdentifier, string receipt, int quantity) { }
		public override void Update(EpisodeButtoniOS eb) { }
		public override void OnButtonClicked(EpisodeButtoniOS eb) { }
	}

	/// <summary>
	/// State for content that is already owned. On entry it enables all buttons and shows the
	/// localized PLAY label. A click selects this content, records it as the current episode and
	/// loads the world map.
	/// </summary>
	class Play : NullState
	{
		public override void EnterState(EpisodeButtoniOS eb)
		{
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(true);
			}
			eb.GetComponent<Button>().textLabel.textFromLocal = true;
			eb.GetComponent<Button>().textLabel.Text = "PLAY";
			eb.GetComponent<Button>().SetEnabled(true);
		}

		public override void OnButtonClicked(EpisodeButtoniOS eb)
		{
            EpisodesManager.Instance.SelectContent(eb.gamecontent);
            ProgressManager.SetCurrentEpisode(eb.gamecontent.ProductIdentifier);
            LoadLevelHelper.LoadWorldMap();
		}
	}

	class Buy : NullState
	{
		/// <summary>
		/// Logs the analytics event, then switches to Purchasing, whose EnterState starts the store
		/// purchase synchronously. The extra buttons are disabled only after that transition
		/// returns.
		/// </summary>
		public override void OnButtonClicked(EpisodeButtoniOS eb)
		{
			FlurryLibBinding.LogEvent("IAP_btn_pressed");
			
			eb.ChangeState(new Purchasing());
			
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(false);
			}
		}
		
		/// <summary>
		/// Polled every frame. Network loss is checked before payment permission, so when neither
		/// is available the button goes to WifiUnavailable.
		/// </summary>
		public override void Update(EpisodeButtoniOS eb)
		{
			if (!NetworkUtils.isNetworkAvailable()) {
				eb.ChangeState(new WifiUnavailable());
			}
			else if (!StoreKitBinding.canMakePayments()) {
				eb.ChangeState(new CantMakePayment());
			}
		}
	}

	class Purchasing : NullState
	{
		/// <summary>
		/// Shows the activity view and starts a purchase of quantity 1, but only when the real
		/// market is configured. In the editor, or without a real market, no store call is made and
		/// the state moves straight to ValidatingReceipt. That move leaves this state, hiding the
		/// view, within the same call.
		/// </summary>
		public override void EnterState(EpisodeButtoniOS eb)
		{
			EtceteraWrapper.showActivityView(LocalizationManager.GetLocalizedText("ACTIVITY_VIEW").str, false);
			if (ConfigSwitcher.PurchaseConfig.useRealMarket)
			{
				StoreKitBinding.purchaseProduct(eb.gamecontent.ProductIdentifier, 1);
			}
			eb.GetComponent<Button>().SetEnabled(false);
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(false);
			}

			if (Application.isEditor || !ConfigSwitcher.PurchaseConfig.useRealMarket)
			{
				eb.ChangeState(new ValidatingReceipt());
			}
		}

		/// <summary>
		/// Re-enables the buttons, shows the store's error text in an alert and returns to Buy.
		/// </summary>
		public override void purchaseFailed(EpisodeButtoniOS eb, string error)
		{
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(true);
			}
			EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("IN_APP_PURCHASE_FAILED_TITLE").str, error, LocalizationManager.GetLocalizedText("OK").str);
			eb.ChangeState(new Buy());
		}

		/// <summary>
		/// A cancel returns to Buy without showing an alert.
		/// </summary>
		public override void purchaseCancelled(EpisodeButtoniOS eb, string error)
		{
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(true);
			}
			eb.ChangeState(new Buy());
		}

		/// <summary>
		/// Any success event moves on, whatever its productIdentifier or quantity. The receipt is
		/// not passed along.
		/// </summary>
		public override void purchaseSuccessful(EpisodeButtoniOS eb, string productIdentifier, string receipt, int quantity)
		{
			eb.ChangeState(new ValidatingReceipt());
		}

		/// <summary>
		/// Runs on every exit from Purchasing, including the immediate editor transition, so the
		/// activity view is hidden whichever way the purchase ends.
		/// </summary>
		public override void LeaveState(EpisodeButtoniOS eb)
		{
			EtceteraWrapper.hideActivityView();
			eb.GetComponent<Button>().SetEnabled(true);
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(true);
			}
		}
	}

	class ValidatingReceipt : NullState
	{
		/// <summary>
		/// Validation completes on entry. After disabling the buttons, it calls its own success
		/// handler directly instead of waiting for a StoreKit receipt event.
		/// </summary>
		public override void EnterState(EpisodeButtoniOS eb)
		{
			eb.GetComponent<Button>().SetEnabled(false);
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(false);
			}
			EtceteraWrapper.hideActivityView();
			receiptValidationSuccessful(eb);
		}
		
		public override void LeaveState(EpisodeButtoniOS eb)
		{
			eb.GetComponent<Button>().SetEnabled(true);
			foreach (Button button in eb.buttons)
			{
				button.SetEnabled(true);
			}
		}

		/// <summary>
		/// Marks the episode as bought in the save data and saves before notifying the owner. The
		/// state does not change here, so the buttons stay disabled until reloadDelegate or other
		/// code switches state.
		/// </summary>
		public override void receiptValidationSuccessful(EpisodeButtoniOS eb)
		{
			SaveGameGlobals.Instance.DLCPurchased[eb.gamecontent.SaveGameIndex] = 1;
			SaveGameGlobals.Instance.Save();
			
			if (eb.reloadDelegate != null)
				eb.reloadDelegate();
		}
		
		/// <summary>
		/// Returns to Buy. LeaveState runs first and re-enables the buttons.
		/// </summary>
		public override void receiptValidationFailed(EpisodeButtoniOS eb, string error)
		{
			eb.ChangeState(new Buy());
		}
	}

	class InitState : NullState
	{
		/// <summary>
		/// Checks the local save flag first, and scans the store's saved transactions only if the
		/// flag is unset. A matching transaction is written back to the save data, so later checks
		/// stop at the flag.
		/// </summary>
		static bool AlreadyPurchased(EpisodeButtoniOS eb)
		{
			if (SaveGameGlobals.Instance.DLCPurchased[eb.gamecontent.SaveGameIndex] == 1)
			{
				return true;
			}
			
			List<StoreKitTransaction> transactions = StoreKitBinding.getAllSavedTransactions();
			foreach (StoreKitTransaction transaction in transactions)
			{
				if (transaction.productIdentifier == eb.gamecontent.ProductIdentifier)
				{
					SaveGameGlobals.Instance.DLCPurchased[eb.gamecontent.SaveGameIndex] = 1;
					SaveGameGlobals.Instance.Save();
					return true;
				}
			}		
			return false;
		}

		/// <summary>
		/// Content with a SaveGameIndex above 0 is disabled while the save is marked freemium, and
		/// index 0 always goes to Play or Buy. Leaving this state runs the LeaveState below, so the
		/// button is enabled before the chosen state enters.
		/// </summary>
		public override void EnterState(EpisodeButtoniOS eb)
		{
            if (eb.gamecontent.SaveGameIndex > 0 && SaveGameGlobals.Instance.isFreemium == 1)
            {
                eb.ChangeState(new DisabledState());
            }
            else
            {
                eb.ChangeState(AlreadyPurchased(eb) ? (State)new Play() : new Buy());
            }
		}
		
		public override void LeaveState(EpisodeButtoniOS eb)
		{
			eb.GetComponent<Button>().SetEnabled(true);
			base.LeaveState(eb);
		}
	}
	/// <summary>
	/// Waits for payments to be allowed again, then returns to Buy. Until then, clicks only log and
	/// show the payments-disabled alert.
	/// </summary>
	class CantMakePayment : NullState
	{
		public override void Update(EpisodeButtoniOS eb)
		{
			if (StoreKitBinding.canMakePayments())
			{
				eb.ChangeState(new Buy());
			}
		}
		
		public override void OnButtonClicked(EpisodeButtoniOS eb)
		{
			FlurryLibBinding.LogEvent("IAP_btn_pressed");
			
			EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("IN_APP_PURCHASE_DISABLED_TITLE").str,
			                                                   LocalizationManager.GetLocalizedText("IN_APP_PURCHASE_DISABLED_BODY").str,
			                                                   LocalizationManager.GetLocalizedText("IN_APP_PURCHASE_DISABLED_BUTTON").str);
			
		}
	}

	/// <summary>
	/// Update is a no-op, so once network loss has been seen the button stays here until something
	/// else changes its state. Clicks only show the network alert.
	/// </summary>
	class WifiUnavailable : NullState
	{
		public override void Update(EpisodeButtoniOS eb) { }
		
		public override void OnButtonClicked(EpisodeButtoniOS eb)
		{
			FlurryLibBinding.LogEvent("IAP_btn_pressed");
			EtceteraWrapper.showAlertWithTitleMessageAndButton(LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_TITLE").str,
			                                                   LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BODY").str,
			                                                   LocalizationManager.GetLocalizedText("NETWORK_UNAVAILABLE_BUTTON").str);
		}
	}

	/// <summary>
	/// Replaces the label with the localized product-unavailable text and leaves every event
	/// unhandled.
	/// </summary>
	class ProductUnavailable : NullState
	{
		public override void EnterState(EpisodeButtoniOS eb)
		{
			eb.GetComponent<Button>().textLabel.textFromLocal = true;
			eb.GetComponent<Button>().textLabel.Text = "PRODUCTUNAVAILABLE";
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Refreshes the cache lookup without requesting, then ticks the state, then delivers any
		// pending click. If Buy.Update switches to WifiUnavailable in the same frame as a click,
		// WifiUnavailable handles that click and shows the network alert.
		updateText(false);
		mCurrentState.Update(this);
		if (buttonClicked)
		{
            mCurrentState.OnButtonClicked(this);
			buttonClicked = false;
		}
	}

	/// <summary>
	/// Only records the click; the state sees it on the next Update.
	/// </summary>
	void OnButtonClicked()
	{
		buttonClicked = true;
	}
}
