/*
 * Runs a store window that sells a full book and two separate parts, keeping each buy button's
 * enabled state and label in step with what the player already owns. Billing becoming ready,
 * purchases being restored, a finished purchase and a focus change each only set a flag, and the
 * next Update rebuilds every button in one pass. A buy press darkens the screen, checks the
 * connection, then starts the purchase through the purchase manager, whose callback logs the
 * result, schedules a rebuild and hides the overlay. On the WP8 player one purchase panel replaces
 * the per-chapter panels.
 */
using System.Collections.Generic;
using UnityEngine;

public class BookStoreWindows : BaseInterface
{
	[SerializeField]
	private UIButton _buySecond;

	[SerializeField]
	private UIButton _buyThird;

	[SerializeField]
	private UIButton _buyFull;

	[SerializeField]
	private UILabel _labelSecond;

	[SerializeField]
	private UILabel _labelThird;

	[SerializeField]
	private UILabel _labelFull;

	[SerializeField]
	private UITweener _closeTween;
	
	[SerializeField]
	private GameObject _wpPurchases;

	[SerializeField]
	private UIButton _buyWp;

	[SerializeField]
    private UILabel _labelWp;

    [SerializeField]
    public List<GameObject> _chapterPurchases=new List<GameObject>();

	private bool _successfull;

	private bool _rearrange;

	/// <summary>
	/// Product name of the purchase last started; the result callback puts it in its log messages.
	/// </summary>
	private string currentproduct=string.Empty;

	/// <summary>
	/// The handlers are kept in fields so OnDestroy can unsubscribe the same delegate instances
	/// that Awake subscribed.
	/// </summary>
	private System.Action<Unibill.UnibillState> _onBillerReady;

	private System.Action _onPurchasesRestored;
	 
	public void Awake()
	{
		RearrangeButtons();
		// reading the purchase manager first starts the billing, so the handler waits only while billing is still pending
		if (PurchaseManager.Instance != null && !Unibiller.Initialised) {
			// Once billing is ready, prices and ownership can be read, so the buttons are redrawn.
			// The restore handler is hooked before any restore is requested, so a finished restore
			// also triggers a redraw.
			Unibiller.onBillerReady += _onBillerReady = (x) => {
				RearrangeButtons();
				PurchaseManager.Instance.OnPurchasesRestored+=_onPurchasesRestored=()=>{
					 RearrangeButtons();
				};

				// Purchases are restored automatically only outside iPhone and Samsung builds.
				if (Application.platform != RuntimePlatform.IPhonePlayer && !Constants.IsSamsung)
               {
                	PurchaseManager.Instance.RestorePurchases();
               }
			};
		}

		// Scene index 1 counts as the main menu, and every other scene counts as a quest;
		// ButtonBackPush uses the same test.
		if (Application.loadedLevel == 1) 
		{
			AnalyticsLogger.LogEvent("BookStore_MainMenu", new Dictionary<string, string>(), false);
		}
		else
		{
			AnalyticsLogger.LogEvent("BookStore_Quest", new Dictionary<string, string>(), false);
		}
	}

	/// <summary>
	/// Only sets a flag, and the rebuild runs in the next Update. Several triggers in one frame
	/// therefore cost one rebuild, and work asked for from billing callbacks is moved to Update.
	/// </summary>
	public void RearrangeButtons()
	{
		_rearrange = true;
	}

	public void Update()
	{
		if (!_rearrange)
		{
			return;
		}

		_rearrange = false;

		if (Application.platform == RuntimePlatform.WP8Player) 
		{

			foreach(GameObject g in _chapterPurchases)
			{
	            if(g==null)return;

				g.gameObject.SetActive(false);
			}

			_wpPurchases.gameObject.SetActive(true);

			// On this platform ownership depends on the full book alone. If it is owned, the
			// single button is disabled and shows the already-bought text; if not, the button
			// offers to continue the purchase.
			if (PurchaseManager.Instance.CheckNonConsumableProductPurchased(Metro2033Product.Book1_Full))
            {
                _buyWp.isEnabled = false;
                _labelWp.text = GlobalSettings.Localization["already-bought"];
				
			}
			else
			{
				_buyWp.isEnabled = true;

                _labelWp.text = GlobalSettings.Localization["continue-purchase"];
			}
		} 
		else 
		{

			foreach(GameObject g in _chapterPurchases)
			{
	            if(g==null)return;

				g.gameObject.SetActive (true);
			}

			_wpPurchases.gameObject.SetActive(false);

			// The full book covers both parts, so owning it disables all three buttons. Otherwise
			// the full button stays buyable at its price, and each part is enabled or disabled by
			// its own ownership. Example: if only part 2 is owned, full is enabled, second is
			// disabled and third is enabled.
			if (PurchaseManager.Instance.CheckNonConsumableProductPurchased(Metro2033Product.Book1_Full))
            {
                DisableButton(_buyFull, _labelFull);
                DisableButton(_buySecond, _labelSecond);
                DisableButton(_buyThird, _labelThird);
            }
            else
            {
                EnableButton(_buyFull, _labelFull, PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Book1_Full));
                if (PurchaseManager.Instance.CheckNonConsumableProductPurchased(Metro2033Product.Book1_Part2))
                {
                    DisableButton(_buySecond, _labelSecond);
                }
                else
                {
                    EnableButton(_buySecond, _labelSecond, PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Book1_Part2));
                }

				if (PurchaseManager.Instance.CheckNonConsumableProductPurchased(Metro2033Product.Book1_Part3))
                {
                    DisableButton(_buyThird, _labelThird);
                }
                else
                {
                    EnableButton(_buyThird, _labelThird, PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Book1_Part3));
                }
            }
		}
	}

    /// <summary>
    /// The label is the localized buy word, a space, then the price string exactly as the purchase
    /// manager returns it.
    /// </summary>
    private void EnableButton(UIButton button, UILabel label, string price)
    {
        button.isEnabled = true;
        label.text = GlobalSettings.Localization["buy-label"] + " " + price;
    }

    private void DisableButton(UIButton button, UILabel label)
    {
        button.isEnabled = false;
        label.text = GlobalSettings.Localization["already-bought"];
    }
    
	/// <summary>
	/// Each buy handler darkens the screen first. The overlay is hidden later, either by a dialog
	/// button or by OnPurchaseFinished.
	/// </summary>
	public void OnBuySecondPush()
	{
		Persistant.Splash.ShowDark();
		Persistant.Splash.CheckInternet (x => OnConnectionCheck ("BookStore_Buy_Book1_Part2_Push", Metro2033Product.Book1_Part2, x));
	}

	public void OnBuyThirdPush()
	{
		Persistant.Splash.ShowDark();
		Persistant.Splash.CheckInternet (x => OnConnectionCheck ("BookStore_Buy_Book1_Part3_Push", Metro2033Product.Book1_Part3, x));
	}

	public void OnBuyFullPush()
	{
		Persistant.Splash.ShowDark();
	    Persistant.Splash.CheckInternet (x => OnConnectionCheck ("BookStore_Buy_Book1_Full_Push", Metro2033Product.Book1_Full, x));
	}

	/// <summary>
	/// Receives the result of the internet check. A purchase starts only when there is a connection
	/// and billing is initialised; in any other case a dialog explains why, and its button hides
	/// the overlay.
	/// </summary>
	private void OnConnectionCheck(string eventName, Metro2033Product product, bool hasConnection)
	{
		_successfull = false;

		if (hasConnection)
        {
			
			if(Unibiller.Initialised)
			{
				AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>(), false);
				currentproduct=product.ToString();
				PurchaseManager.Instance.PurchaseProduct(product, OnPurchaseFinished);
			}
			else if(!Unibiller.Initialised)
			{
				Persistant.Splash.ShowDialog(
				GlobalSettings.Localization.LocalizeString("ui-buy-bullets-wait-title"), 
				GlobalSettings.Localization.LocalizeString("ui-buy-bullets-wait-text"), 
				GlobalSettings.Localization.LocalizeString("ui-buy-bullets-wait-button"), 
				() => Persistant.Splash.HideDark(),
				"problem"
				);
			}
		}
		else
		{
			Persistant.Splash.ShowDialog(GlobalSettings.Localization["ui-errordialog-header"], GlobalSettings.Localization["ui-errordialog-label-something"], GlobalSettings.Localization["ui-errordialog-okbutton"], () => Persistant.Splash.HideDark(), "problem");
		}
	}
	
	/// <summary>
	/// A failure is logged with the product name and shows an error dialog. A success is only
	/// logged. Both paths then schedule a rebuild, so a bought item shows as owned, and hide the
	/// overlay.
	/// </summary>
	public void OnPurchaseFinished(bool succeeded)
	{
		if (!succeeded)
		{
			if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent(
                    "User with id: " + GoogleAnalytics.id,
                    "Purchase error! He is trying to buy product: " + currentproduct,
                    "temp",
                    0);
            }
            
            AppsFlyer.trackEvent("Not successfull, User with id: " + GoogleAnalytics.id + "trying to buy product " + currentproduct, "temp");

			_successfull = false;
			Persistant.Splash.ShowDialog(GlobalSettings.Localization["ui-errordialog-header"], GlobalSettings.Localization["ui-errordialog-label-something"], GlobalSettings.Localization["ui-errordialog-okbutton"], () => Persistant.Splash.HideDark(), "problem");
		}

		if (succeeded)
		{
			if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent(
                    "User with id: " + GoogleAnalytics.id,
                    "Successfully buy product: " + currentproduct,
                    "temp",
                    0);
            }
                
            AppsFlyer.trackEvent("Successfull buy " + currentproduct, "temp");
            
            
			_successfull = true;
		}

		RearrangeButtons();
        Persistant.Splash.HideDark();
	}

	public void ButtonBackPush()
	{
		// In the main-menu scene the window closes by playing its tween backwards; in other scenes
		// the base interface's back handling runs.
		if (Application.loadedLevel == 1) 
		{
			_closeTween.PlayReverse ();
		}
		else
		{
			OnButtonBackPush();
		}
	}

	public void OnApplicationFocus()
	{
		RearrangeButtons ();
	}

	/// <summary>
	/// Removes the handler instances that Awake stored, so billing events no longer reach this
	/// window once it is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		Unibiller.onBillerReady -= _onBillerReady;
		PurchaseManager.Instance.OnPurchasesRestored -= _onPurchasesRestored;
	}
}
