/*
 * Runs the card-pack shop window. It turns a per-icon weight table into a cumulative distribution,
 * then draws two different card icons and a coin amount for a pack. Free benefit packs hand these
 * straight to the map GUI's card reveal; paid packs first pass an internet check and a store
 * purchase. Initialize must run before any weighted pack-1 draw, because it rewrites commons in
 * place. The benefit and purchase flows share the card1, card2, card3 and packname fields, which
 * every attempt overwrites, while a self-restarting coroutine cycles the pack preview sprites.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Extends BaseInterface; OnButtonBackPush chains into that base class's back-button handling.
/// </summary>
public class CardsMarket : BaseInterface
{
    /// <summary>
    /// Benefit and paid buttons come in pairs, one pair per pack; CheckBenefit swaps the pair named
    /// by the benefit state.
    /// </summary>
    public GameObject BenefitButton;
    public GameObject BenefitButtonPack2;
    public GameObject BenefitButtonPack3;
    public GameObject BenefitButtonPack4;
    public GameObject NormalPurchaiseButton;
    public GameObject NormalPurchaiseButtonPack2;
    public GameObject NormalPurchaiseButtonPack3;
    public GameObject NormalPurchaiseButtonPack4;
    /// <summary>
    /// Indexed by pack number minus one in RandomCardIcon; the animation reaches packs 2 to 4, so
    /// at least four entries are needed.
    /// </summary>
    public UISprite[] GoldCards;

    private int numeratorcount;
    /// <summary>
    /// Pack number the preview animation used last; it starts at 1, which the coroutine never
    /// draws, so the first tick always accepts its draw.
    /// </summary>
    private int iconcount = 1;
    /// <summary>
    /// With max, these are the bounds for UnityEngine.Random.Range(float, float), which can return
    /// either end, so each score lies in 0 to 1 inclusive.
    /// </summary>
    private float min = 0.0f;
    /// <summary>
    /// Scales the scores for card types 5 to 8; multiplying every score by the same positive factor
    /// never changes which index wins.
    /// </summary>
    private int mainvar = 20;
    private float max = 1.0f;
    /// <summary>
    /// Relative weights, one per entry of cards_iconNames at the same index; they sum to 100, so
    /// after CommonsToRealMassive each icon's pack-1 chance equals its weight in percent, e.g. wolf
    /// 4 percent.
    /// </summary>
    private double[] commons = new double[] {4d,2d,5d,2d,6d,5d,5d,3d,3d,3d,5d,3d,6d,3d,5d,4d,4d,6d,6d,5d,6d,6d,3d};
    /// <summary>
    /// 23 names, matching the 23 weights; sprite names are "unit-" plus an entry, and index ranges
    /// in GenerateCards and RandomCardIcon pick each pack's subset.
    /// </summary>
    private string[] cards_iconNames = new string[] {"wolf","mutant","cockroach","librarian","rat","syringe","botanist","beastmaster","sniper","poison","shocker","moro","dog","flamethrower","knife","engineer","machinegunner","shotgunner","fog","mage","plant","fighter","spy"};
    /// <summary>
    /// card1, card2 and card3 hold the latest draw for the benefit and purchase flows; card3 is the
    /// coin amount from GenerateMoney.
    /// </summary>
    private string card1 = "goldcard";
    private string card2 = "silvercard1";
    private int card3;
    private string card1sys = "goldcard";
    private string card2sys = "silvercard1";
    private string card3sys = "silvercard2";
    public UILabel BenefitLabel,BenefitLabelPack2,BenefitLabelPack3,BenefitLabelPack4,pack1,pack2,pack3,pack4,PackDefinition;
    public GameObject InformationMenu;
    /// <summary>
    /// Appended to analytics event names; BuyItem1 to BuyItem5 set it, while BuyItem6 to BuyItem8
    /// and GetBenefit leave the previous value.
    /// </summary>
    private string packname = "no info";

    public List<string> iconAndName = new List<string>();

    private void Awake()
    {
    }
    /// <summary>
    /// With a benefit, shows the free button and hides the paid one only for the pack in
    /// GlobalBenefits.benefitcardspack, leaving the other packs as they are; a pack number outside
    /// 1 to 4 changes nothing. Without a benefit, all four paid buttons are restored.
    /// </summary>
    private void CheckBenefit()
    {
        if (GlobalBenefits.havecardbenefit == true)
        {
            switch(GlobalBenefits.benefitcardspack)
            {
                case 1:
                    BenefitButton.SetActive(true);
                    NormalPurchaiseButton.SetActive(false);
                    break;
                case 2:
                    BenefitButtonPack2.SetActive(true);
                    NormalPurchaiseButtonPack2.SetActive(false);
                    break;
                case 3:
                    BenefitButtonPack3.SetActive(true);
                    NormalPurchaiseButtonPack3.SetActive(false);
                    break;
                case 4:
                    BenefitButtonPack4.SetActive(true);
                    NormalPurchaiseButtonPack4.SetActive(false);
                    break;
            }
        }
        else
        {
            BenefitButton.SetActive(false);
            BenefitButtonPack2.SetActive(false);
            BenefitButtonPack3.SetActive(false);
            BenefitButtonPack4.SetActive(false);
            NormalPurchaiseButton.SetActive(true);
            NormalPurchaiseButtonPack2.SetActive(true);
            NormalPurchaiseButtonPack3.SetActive(true);
            NormalPurchaiseButtonPack4.SetActive(true);
        }
    }
    /// <summary>
    /// Rewrites commons in place as a running sum divided by the total: the weights 4, 2, 5 become
    /// 0.04, 0.06, 0.11, the bounds that GenerateCards(1) compares with a uniform draw.
    /// </summary>
    private void CommonsToRealMassive()
    {
        double total = 0;
        for (int i = 0; i < commons.Length; i++) 
        {
            total += commons[i];
        }
        commons[0] /= total;
        for (int i = 1; i < commons.Length; i++)
        {
            commons[i] = (commons[i] / total + commons[i - 1]);
        }
        // Pins the last bound to exactly 1, so rounding in the running sum cannot leave a draw
        // below 1 above every bound.
        commons[commons.Length - 1] = 1;
    }
    /// <summary>
    /// Opens the shared information panel with the localized text for pack A; the next three
    /// handlers differ only in the key.
    /// </summary>
    public void onPack1Click()
    {
        InformationMenu.SetActive(true);
        PackDefinition.text = GlobalSettings.Localization.LocalizeString("market_cards_setA_text");
    }
    public void onPack2Click()
    {
        InformationMenu.SetActive(true);
        PackDefinition.text = GlobalSettings.Localization.LocalizeString("market_cards_setB_text");
    }
    public void onPack3Click()
    {
        InformationMenu.SetActive(true);
        PackDefinition.text = GlobalSettings.Localization.LocalizeString("market_cards_setC_text");
    }
    public void onPack4Click()
    {
        InformationMenu.SetActive(true);
        PackDefinition.text = GlobalSettings.Localization.LocalizeString("market_cards_setD_text");
    }
    public void CloseInformation()
    {
        InformationMenu.SetActive(false);
    }
    /// <summary>
    /// Weights must be converted before any pack-1 draw, and CheckBenefit reads the benefit state
    /// in GlobalBenefits at this moment.
    /// </summary>
    public virtual void Initialize()
    {
        Debug.Log("InitCardsMarket");
        CommonsToRealMassive();
        CheckBenefit();
        // Pack 1 shows the random-cards product price; packs 2 to 4 all show the same preset
        // product price.
        pack1.text = GlobalSettings.Localization["ui-buy-for"] + " " + PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Cards_Random);
        pack2.text = GlobalSettings.Localization["ui-buy-for"] + " " + PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Cards_Preset);
        pack3.text = GlobalSettings.Localization["ui-buy-for"] + " " + PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Cards_Preset);
        pack4.text = GlobalSettings.Localization["ui-buy-for"] + " " + PurchaseManager.Instance.ExtractProductPrice(Metro2033Product.Cards_Preset);
        // Starts the preview cycle, which keeps rescheduling itself.
        StartCoroutine(StartCardAnimation());
    }

	/// <summary>
	/// Tells the map GUI the large window is closing before the base class handles the back press.
	/// </summary>
	public override void OnButtonBackPush()
	{
        MapCore.Map.MapGui.OnBigWindowClose();
		base.OnButtonBackPush();
	}

	/// <summary>
	/// Range(int, int) excludes its upper bound, so steps runs from 1 to 17 and the result from
	/// 1500 to 9500 in steps of 500; steps 3 gives 1000 + 500 * 3 = 2500.
	/// </summary>
	public int GenerateMoney()
	{
        int percent = 18;
        int basePrice = 500;
        int steps = UnityEngine.Random.Range(1, percent);
        int minMoney = 1000;
        return minMoney + basePrice * steps;
        
	}

    /// <summary>
    /// Returns one icon name for a card type. Type 1 samples the cumulative table; types 2 to 8
    /// give each candidate index a random score and keep the highest, so each candidate wins with
    /// about equal chance. Any other type returns an empty string.
    /// </summary>
    public string GenerateCards(int cardtype)
    {
        float highest = 0;
        float newvalue;
        string finalsprite = String.Empty;
        // Only card type 1 uses this generator; the other types draw from UnityEngine.Random.
        System.Random random = new System.Random();
        double val = random.NextDouble();
    if (cardtype == 1)
    {
        // Takes the first bound above val: with val 0.05, bound 0.04 fails and 0.06 passes, giving
        // "mutant".
        for (int i = 0; i < commons.Length; i++)
        {
            if (commons[i] > val)
            {
                finalsprite = cards_iconNames[i];
                break;
            }
        }
    }
    if (cardtype == 2)
    {
        // Candidates are indices 0 to 4; the best score starts at 0 and a score must exceed it, so
        // only a positive score can claim the result.
        for (int i = 0; i < 5; i++)
        {
            newvalue = UnityEngine.Random.Range(min, max);
            if (newvalue > highest)
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    if (cardtype == 3)
    {
        // Same scheme over indices 5 to 9.
        for (int i = 5; i < 10; i++)
        {
            newvalue = UnityEngine.Random.Range(min, max);
            if (newvalue > highest)
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    if (cardtype == 4)
    {
        // Same scheme over indices 10 to 14.
        for (int i = 10; i < 15; i++)
        {
            newvalue = UnityEngine.Random.Range(min, max);
            if (newvalue > highest)
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    if (cardtype == 5)
    {
        for (int i = 15; i < 20; i++)
        {
            // Indices 15 to 19; the factor 20 does not change which index wins.
            newvalue = UnityEngine.Random.Range(min, max) * mainvar;
            if (newvalue > highest)
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    if (cardtype == 6)
    {
        // Only indices in choices can win; scores drawn for the other indices in the loop range do
        // not affect the outcome.
        int[] choices = { 5, 6, 10, 15, 20 };
        for (int i = 5; i < 21; i++)
        {
            newvalue = UnityEngine.Random.Range(min, max) * mainvar;
            if (newvalue > highest && choices.Contains(i))
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    if (cardtype == 7)
    {
        // Candidates 0, 1, 7, 11 and 21 within the loop range 0 to 21.
        int[] choices = { 0, 1, 7, 11, 21 };
        for (int i = 0; i < 22; i++)
        {
            newvalue = UnityEngine.Random.Range(min, max) * mainvar;
            if (newvalue > highest && choices.Contains(i))
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    if (cardtype == 8)
    {
        // Candidates 8, 12, 16, 17 and 22; 22 is the last icon index.
        int[] choices = { 8, 12, 16, 17, 22 };
        for (int i = 8; i < 23; i++)
        {
            newvalue = UnityEngine.Random.Range(min, max) * mainvar;
            if (newvalue > highest && choices.Contains(i))
            {
                highest = newvalue;
                finalsprite = cards_iconNames[i];
            }
        }
    }
    return finalsprite;
    }
    /// <summary>
    /// Only writes a log line; the BuyItem methods call it when the version check fails.
    /// </summary>
    public void ClearCards()
    {
        Debug.Log("Strange");
    }
    /// <summary>
    /// Grants the free pack named in GlobalBenefits.benefitcardspack without a store purchase. It
    /// counts the claim in PlayerPrefs, draws two different cards of that pack's type plus coins,
    /// and opens the card reveal.
    /// </summary>
    public void GetBenefit()
    {
        // Cleared first, so the CheckBenefit call in each case takes its no-benefit branch and
        // restores every paid button; for a pack number outside 1 to 4, only this flag changes.
        GlobalBenefits.havecardbenefit = false;
        switch (GlobalBenefits.benefitcardspack)
        {
            case 1:
                // GetInt yields 0 for a key that was never set, so the first claim stores 1.
                int npay = PlayerPrefs.GetInt("Benefits_cards_local");
                PlayerPrefs.SetInt("Benefits_cards_local", npay + 1);
                PlayerPrefs.Save();
                CheckBenefit();
                card1 = GenerateCards(1);
                card2 = GenerateCards(1);
                card3 = GenerateMoney();
                if (GoogleAnalyticsV4.instance)
                {
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Get benefit card PACK1", "none", 0);
                }
                // Redraws only the second card until it differs from the first, so the reveal
                // never shows a matching pair.
                while (card1 == card2)
                {
                    card2 = GenerateCards(1);
                }
			    MapCore.Map.MapGui.OpenCardAfterAll(card1,card2,card3);
                break;
            case 2:
                npay = PlayerPrefs.GetInt("Benefits_cardspack2_local");
                PlayerPrefs.SetInt("Benefits_cardspack2_local", npay + 1);
                PlayerPrefs.Save();
                CheckBenefit();
                card1 = GenerateCards(2);
                card2 = GenerateCards(2);
                card3 = GenerateMoney();
                if (GoogleAnalyticsV4.instance)
                {
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Get benefit card PACK2", "none", 0);
                }
                while (card1 == card2)
                {
                    card2 = GenerateCards(2);
                }
                MapCore.Map.MapGui.OpenCardAfterAll(card1, card2, card3);
                break;
            case 3:
                npay = PlayerPrefs.GetInt("Benefits_cardspack3_local");
                PlayerPrefs.SetInt("Benefits_cardspack3_local", npay + 1);
                PlayerPrefs.Save();
                CheckBenefit();
                card1 = GenerateCards(3);
                card2 = GenerateCards(3);
                card3 = GenerateMoney();
                if (GoogleAnalyticsV4.instance)
                {
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Get benefit card PACK3", "none", 0);
                }
                while (card1 == card2)
                {
                    card2 = GenerateCards(3);
                }
                MapCore.Map.MapGui.OpenCardAfterAll(card1, card2, card3);
                break;
            case 4:
                npay = PlayerPrefs.GetInt("Benefits_cardspack4_local");
                PlayerPrefs.SetInt("Benefits_cardspack4_local", npay + 1);
                PlayerPrefs.Save();
                CheckBenefit();
                card1 = GenerateCards(4);
                card2 = GenerateCards(4);
                card3 = GenerateMoney();
                if (GoogleAnalyticsV4.instance)
                {
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Get benefit card PACK4", "none", 0);
                }
                while (card1 == card2)
                {
                    card2 = GenerateCards(4);
                }
                MapCore.Map.MapGui.OpenCardAfterAll(card1, card2, card3);
                break;
        }
    }
	/// <summary>
	/// Draws the pack's contents before payment; they reach the reveal only if the store reports
	/// success.
	/// </summary>
	public void BuyItem1()
	{
        // When the version check fails, the device id is written to PlayerPrefs and the purchase
        // still goes ahead.
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(1);
        card2 = GenerateCards(1);
        card3 = GenerateMoney();
        packname = "Pack1";
        while (card1 == card2)
        {
            card2 = GenerateCards(1);
        }
        // Pack 1 is sold as the random-cards product; every other BuyItem uses the preset product.
        PurchaseProduct(Metro2033Product.Cards_Random, card1, card2, card3);
	}
    /// <summary>
    /// Same flow as BuyItem1, with card type 2 and the preset product.
    /// </summary>
    public void BuyItem2()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(2);
        card2 = GenerateCards(2);
        card3 = GenerateMoney();
        packname = "Pack2";
        while (card1 == card2)
        {
            card2 = GenerateCards(2);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Advances one pack's preview sprite to the next icon in that pack's index range, wrapping to
    /// the pack's default after the last. For pack 2 (indices 0 to 4), "unit-rat" wraps to
    /// "unit-cockroach", which then advances to "unit-librarian". A name outside the range is left
    /// unchanged, and pack 1's range is empty.
    /// </summary>
    private void RandomCardIcon(int pack)
    {
        int firstIcon = 0, endIcon = 0;
        string defaultIcon = String.Empty;
        if (pack == 1)
        {
            defaultIcon = "unit-unknown";
            firstIcon = 0;
            endIcon = 0;
        }
        if (pack == 2)
        {
            defaultIcon = "unit-cockroach";
            firstIcon = 0;
            endIcon = 5;
        }
        if (pack == 3)
        {
            defaultIcon = "unit-syringe";
            firstIcon = 5;
            endIcon = 10;
        }
        if (pack == 4)
        {
            defaultIcon = "unit-dog";
            firstIcon = 10;
            endIcon = 15;
        }
        for (int k = firstIcon; k < endIcon; k++)
        {
            if (GoldCards[pack - 1].spriteName == "unit-" + cards_iconNames[k])
            {
                if (k < endIcon - 1)
                {
                    GoldCards[pack - 1].spriteName = "unit-" + cards_iconNames[k + 1];
                    // Returns at once; otherwise the next iteration would match the name just
                    // written and advance it again.
                    return;
                }
                else
                {
                    GoldCards[pack - 1].spriteName = defaultIcon;
                }
            }
        }
    }
    /// <summary>
    /// Every 1.4 seconds picks pack 2, 3 or 4 (Range excludes 5), advances its preview, then starts
    /// a fresh copy of itself.
    /// </summary>
    private IEnumerator StartCardAnimation()
    {
        yield return new WaitForSeconds(1.4f);
        int iconnew = UnityEngine.Random.Range(2, 5);
        if (iconnew != iconcount)
        {
            iconcount = iconnew;
        }
        else
        {
            // On a repeat, redraws from 2 or 3 only, which can still return the same pack.
            iconcount = UnityEngine.Random.Range(2, 4);
        }
        RandomCardIcon(iconcount);
        StartCoroutine(StartCardAnimation());
    }
    /// <summary>
    /// Same flow as BuyItem1, with card type 3 and the preset product.
    /// </summary>
    public void BuyItem3()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(3);
        card2 = GenerateCards(3);
        card3 = GenerateMoney();
        packname = "Pack3";
        while (card1 == card2)
        {
            card2 = GenerateCards(3);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Same flow as BuyItem1, with card type 4 and the preset product.
    /// </summary>
    public void BuyItem4()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(4);
        card2 = GenerateCards(4);
        card3 = GenerateMoney();
        packname = "Pack4";
        while (card1 == card2)
        {
            card2 = GenerateCards(4);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Card type 5 draws from indices 15 to 19.
    /// </summary>
    public void BuyItem5()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(5);
        card2 = GenerateCards(5);
        card3 = GenerateMoney();
        packname = "Pack5";
        while (card1 == card2)
        {
            card2 = GenerateCards(5);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Card type 6; packname is not set here, so analytics carry the value left by an earlier call,
    /// or "no info".
    /// </summary>
    public void BuyItem6()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(6);
        card2 = GenerateCards(6);
        card3 = GenerateMoney();
        while (card1 == card2)
        {
            card2 = GenerateCards(6);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Card type 7; packname is left as it was.
    /// </summary>
    public void BuyItem7()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(7);
        card2 = GenerateCards(7);
        card3 = GenerateMoney();
        while (card1 == card2)
        {
            card2 = GenerateCards(7);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Card type 8; packname is left as it was.
    /// </summary>
    public void BuyItem8()
    {
        if (!PersistentStuffBehaviour.IsVersionLegal())
        {
            ClearCards();
            PlayerPrefs.SetString("UniqueDeviceId", PersistentStuffBehaviour.UniqueDeviceId);
        }
        card1 = GenerateCards(8);
        card2 = GenerateCards(8);
        card3 = GenerateMoney();
        while (card1 == card2)
        {
            card2 = GenerateCards(8);
        }
        PurchaseProduct(Metro2033Product.Cards_Preset, card1, card2, card3);
    }
    /// <summary>
    /// Dims the screen, then checks connectivity asynchronously. When offline, or when online
    /// before the billing library is initialised, it shows a dialog whose button removes the dim;
    /// otherwise it continues to the store. The int coin amount converts implicitly to _card3.
    /// </summary>
    public void PurchaseProduct(Metro2033Product product, string _card1, string _card2, float _card3)
    {
        Persistant.Splash.ShowDark();
        Persistant.Splash.CheckInternet(hasItternet =>
        {
            Debug.Log("Has Intenet: " + hasItternet);
            if (hasItternet)
            {
                if (!Unibiller.Initialised)
                {
                    Persistant.Splash.ShowDialog(
                        GlobalSettings.Localization.LocalizeString("ui-buy-bullets-wait-title"),
                        GlobalSettings.Localization.LocalizeString("ui-buy-bullets-wait-text"),
                        GlobalSettings.Localization.LocalizeString("ui-buy-bullets-wait-button"),
                        () => Persistant.Splash.HideDark(),
                        "problem");
                }
                else if (Unibiller.Initialised)
                {
                    ContinuePurchase(product, _card1, _card2, _card3);
                }
            }
            else
            {
                Persistant.Splash.ShowDialog(
                    GlobalSettings.Localization["ui-errordialog-header"],
                    GlobalSettings.Localization["ui-errordialog-label"],
                    GlobalSettings.Localization["ui-errordialog-okbutton"],
                    () => {
                        Persistant.Splash.HideDark();
                    } ,
                    "problem");
            }
        }
        );
    }
    /// <summary>
    /// Asks PurchaseManager to buy the product and handles the outcome in the callback. Success
    /// records that the player has bought something, logs analytics, opens the reveal with the
    /// cards drawn before payment and removes the dim; failure logs the error and shows a dialog
    /// that removes the dim when dismissed.
    /// </summary>
    private void ContinuePurchase(Metro2033Product product, string _card1, string _card2, float _card3)
    {
        Debug.Log("Continue Purchase");
        PurchaseManager.Instance.PurchaseProduct(product, succeeded =>
        {
            if (succeeded) {
                PlayerPrefs.SetInt("PlayerBuySomething", 1);
                if (GoogleAnalyticsV4.instance)
                {
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Successfully buy product: " + product.ToString() + " " + packname, "Price was: " + PurchaseManager.Instance.ExtractProductPrice(product), GoogleAnalytics.purchasecount);
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Day when player buy cards", "Day " + MapCore.QuestManager.DataContext.GetValue("turn"), 0);
                }
                Debug.Log("Purchased");
                OnProductPurchased(product, _card1, _card2, _card3);
                AppsFlyer.trackEvent("Successfull buy " + product.ToString() + " " + packname, PurchaseManager.Instance.ExtractProductPrice(product).ToString());
                Persistant.Splash.HideDark();
            } else {
                Debug.Log("Error");
                if (GoogleAnalyticsV4.instance)
                {
                    GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Purchase error! He is trying to buy product " + product.ToString() + " " + packname, "Price was: " + PurchaseManager.Instance.ExtractProductPrice(product), GoogleAnalytics.purchaseerrorcount);
                }
                AppsFlyer.trackEvent("Not successfull buy " + product.ToString(), PurchaseManager.Instance.ExtractProductPrice(product).ToString());
                Persistant.Splash.ShowDialog(
                    GlobalSettings.Localization["ui-errordialog-header"],
                    GlobalSettings.Localization["ui-errordialog-label-something"],
                    GlobalSettings.Localization["ui-errordialog-okbutton"],
                    () => {
                        Persistant.Splash.HideDark();
                        
                    },
                    "problem");
            }
        }
        );
    }
    /// <summary>
    /// Passes the cards and coin amount drawn before payment to the map GUI's reveal.
    /// </summary>
    private void OnProductPurchased(Metro2033Product product, string _card1, string _card2, float _card3)
    {
        MapCore.Map.MapGui.OpenCardAfterAll(_card1, _card2, _card3);
    }

    
}
