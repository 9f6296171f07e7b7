/*
 * Implements the purchase manager on the Unibiller billing API. PurchaseProduct attaches per-call
 * handlers to Unibiller's global purchase events, filters them by item ID, logs an analytics event
 * named after the product and outcome, reports to the caller's callback, then detaches. Book
 * ownership is derived from the full book and its two parts, and a saved gift flag can override
 * it. Prices come from the store when available, else from the last value cached in PlayerPrefs,
 * else from a fixed fallback string. Restore completion is forwarded to OnPurchasesRestored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnibillPurchaseManagerInstance : PurchaseManagerInstance
{
    /// <summary>
    /// By the time this body runs, the base constructor has already filled Products. The restore
    /// event's argument is discarded and only the parameterless OnPurchasesRestored is raised.
    /// </summary>
    public UnibillPurchaseManagerInstance()
    {
        Unibiller.Initialise(null);

        Unibiller.onTransactionsRestored += x => RaisePurchasesRestored();
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so this must run once per dictionary. Food
    /// products are not mapped here, so indexing Products with them throws KeyNotFoundException.
    /// </summary>
    public override void FillDefaultProducts(Dictionary<Metro2033Product, ProductInfo> products)
    {
        products.Add(Metro2033Product.Cards_Random, new ProductInfo("metro2033wars.cards.random"));
        products.Add(Metro2033Product.Cards_Preset, new ProductInfo("metro2033wars.cards.preset"));
        products.Add(Metro2033Product.BulletsSmall, new ProductInfo("metro2033wars.bullets.small"));
        products.Add(Metro2033Product.BulletsBig, new ProductInfo("metro2033wars.bullets.big"));
        products.Add(Metro2033Product.BulletsHuge, new ProductInfo("metro2033wars.bullets.huge"));
        products.Add(Metro2033Product.Book1_Part2, new ProductInfo("metro2033wars.book1.chapter2"));
        products.Add(Metro2033Product.Book1_Part3, new ProductInfo("metro2033wars.book1.chapter3"));
        products.Add(Metro2033Product.Book1_Full, new ProductInfo("metro2033wars.book1.full"));
    }

    public override void PurchaseProduct(Metro2033Product product, Action<bool> callback)
    {
        // The handlers below capture this item and compare their event's item ID against it.
        PurchasableItem item = Unibiller.GetPurchasableItemById(Products[product].ProductId);
        
        // The variable is declared first so the handlers can capture it. They read it only when
        // they run, so they call the unsubscribe body assigned below rather than this empty one.
        Action onCleanDelegates = () => {};

        // Unibiller events are shared by every pending purchase, so each handler checks the item
        // ID and ignores outcomes that belong to other items.
        Action<PurchaseFailedEvent> onPurchaseFailed = x =>
        {
            PrintUnibillerErrors();

            if (x.PurchasedItem.Id == item.Id)
            {
                string eventName = CombineFailName(product);
                AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>());
                if (callback != null) { callback(false); }
                onCleanDelegates();
            }
        };

        // A refund of this item is logged under its Refund event name and reported to the callback
        // as true.
        Action<PurchasableItem> onPurchaseRefunded = x =>
        {
            PrintUnibillerErrors();


            if (x.Id == item.Id)
            {
                string eventName = CombineRefundName(product);
                AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>());
                if (callback != null) { callback(true); }
                onCleanDelegates();
            }
        };

        Action<PurchasableItem> onPurchaseCanceled = x =>
        {
            PrintUnibillerErrors();

            if (x.Id == item.Id)
            {
                string eventName = CombineCanceledName(product);
                AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>());
                if (callback != null) { callback(false); }
                onCleanDelegates();
            }
        };

        Action<PurchaseEvent> onPurchaseCompleteEvent = x =>
        {
            PrintUnibillerErrors();

            if (x.PurchasedItem.Id == item.Id)
            {
                string eventName = CombineSuccessName(product);
                AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>());
                if (callback != null) { callback(true); }
                onCleanDelegates();
            }
        };

        // Removes the three handlers attached below so that they stop reacting to later purchases
        // once one outcome has been handled.
        onCleanDelegates = () =>
        {
            Unibiller.onPurchaseFailed -= onPurchaseFailed;
            Unibiller.onPurchaseRefunded -= onPurchaseRefunded;
            Unibiller.onPurchaseCompleteEvent -= onPurchaseCompleteEvent;
        };

        // The handlers are attached before initiatePurchase, so an outcome raised while that call
        // is still running is not missed.
        Unibiller.onPurchaseFailed += onPurchaseFailed;
        Unibiller.onPurchaseRefunded += onPurchaseRefunded;
        Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;

        Unibiller.initiatePurchase(item);
    }

    #region Properties

    /// <summary>
    /// This implementation reports false for the premium, Polish and Spain flags regardless of
    /// store state.
    /// </summary>
    public override bool IsPremium
    {
        get
        {
            return false;
        }
    }

    public override bool IsPolish
    {
        get
        {
            return false;
        }
    }

    public override bool IsSpain
    {
        get
        {
            return false;
        }
    }

    #endregion


    /// <summary>
    /// Books are counted as 0 or 1 through the ownership rules, gift flag included, so with
    /// booksgift set to 1, Book1_Part2 counts 1 even if never bought. Other products return
    /// Unibiller's stored count.
    /// </summary>
    public override int GetPurchaseCount(Metro2033Product product)
    {
        if (product == Metro2033Product.Book1_Full || product == Metro2033Product.Book1_Part2 ||
            product == Metro2033Product.Book1_Part3)
        {
            return CheckNonConsumableProductPurchased(product) ? 1 : 0;
        }

        PurchasableItem item = Unibiller.GetPurchasableItemById(Products[product].ProductId);
        return Unibiller.GetPurchaseCount(item);
    }

    public void PrintUnibillerErrors()
    {
    }

    /// <summary>
    /// Maps a product to its analytics event name and returns an empty string for unlisted
    /// products. The Canceled, Refund and Fail builders below use the same cases with a different
    /// suffix, so a new product needs a case in all four.
    /// </summary>
    protected string CombineSuccessName(Metro2033Product product)
    {
        switch (product)
        {
            case Metro2033Product.Book1_Full: return "BookStore_Buy_Book1_Full_Success";
            case Metro2033Product.Book1_Part2: return "BookStore_Buy_Book1_Part2_Success";
            case Metro2033Product.Book1_Part3: return "BookStore_Buy_Book1_Part3_Success";

            case Metro2033Product.BulletsBig: return "ResourceStore_Buy_Bullets_Big_Success";
            case Metro2033Product.BulletsHuge: return "ResourceStore_Buy_Bullets_Huge_Success";
            case Metro2033Product.BulletsSmall: return "ResourceStore_Buy_Bullets_Small_Success";

            case Metro2033Product.FoodBig: return "ResourceStore_Buy_Food_Big_Success";
            case Metro2033Product.FoodHuge: return "ResourceStore_Buy_Food_Huge_Success";
            case Metro2033Product.FoodSmall: return "ResourceStore_Buy_Food_Small_Success";

            case Metro2033Product.Cards_Random: return "ResourceStore_Buy_Cards_Random_Success";
            case Metro2033Product.Cards_Preset: return "ResourceStore_Buy_Cards_Preset_Success";
        }

        return String.Empty;
    }

    protected string CombineCanceledName(Metro2033Product product)
    {
        switch (product)
        {
            case Metro2033Product.Book1_Full: return "BookStore_Buy_Book1_Full_Canceled";
            case Metro2033Product.Book1_Part2: return "BookStore_Buy_Book1_Part2_Canceled";
            case Metro2033Product.Book1_Part3: return "BookStore_Buy_Book1_Part3_Canceled";

            case Metro2033Product.BulletsBig: return "ResourceStore_Buy_Bullets_Big_Canceled";
            case Metro2033Product.BulletsHuge: return "ResourceStore_Buy_Bullets_Huge_Canceled";
            case Metro2033Product.BulletsSmall: return "ResourceStore_Buy_Bullets_Small_Canceled";

            case Metro2033Product.FoodBig: return "ResourceStore_Buy_Food_Big_Canceled";
            case Metro2033Product.FoodHuge: return "ResourceStore_Buy_Food_Huge_Canceled";
            case Metro2033Product.FoodSmall: return "ResourceStore_Buy_Food_Small_Canceled";

            case Metro2033Product.Cards_Random: return "ResourceStore_Buy_Cards_Random_Canceled";
            case Metro2033Product.Cards_Preset: return "ResourceStore_Buy_Cards_Preset_Canceled";
        }

        return String.Empty;
    }

    protected string CombineRefundName(Metro2033Product product)
    {
        switch (product)
        {
            case Metro2033Product.Book1_Full: return "BookStore_Buy_Book1_Full_Refund";
            case Metro2033Product.Book1_Part2: return "BookStore_Buy_Book1_Part2_Refund";
            case Metro2033Product.Book1_Part3: return "BookStore_Buy_Book1_Part3_Refund";

            case Metro2033Product.BulletsBig: return "ResourceStore_Buy_Bullets_Big_Refund";
            case Metro2033Product.BulletsHuge: return "ResourceStore_Buy_Bullets_Huge_Refund";
            case Metro2033Product.BulletsSmall: return "ResourceStore_Buy_Bullets_Small_Refund";

            case Metro2033Product.FoodBig: return "ResourceStore_Buy_Food_Big_Refund";
            case Metro2033Product.FoodHuge: return "ResourceStore_Buy_Food_Huge_Refund";
            case Metro2033Product.FoodSmall: return "ResourceStore_Buy_Food_Small_Refund";

            case Metro2033Product.Cards_Random: return "ResourceStore_Buy_Cards_Random_Refund";
            case Metro2033Product.Cards_Preset: return "ResourceStore_Buy_Cards_Preset_Refund";
        }

        return String.Empty;
    }

    protected string CombineFailName(Metro2033Product product)
    {
        switch (product)
        {
            case Metro2033Product.Book1_Full: return "BookStore_Buy_Book1_Full_Fail";
            case Metro2033Product.Book1_Part2: return "BookStore_Buy_Book1_Part2_Fail";
            case Metro2033Product.Book1_Part3: return "BookStore_Buy_Book1_Part3_Fail";

            case Metro2033Product.BulletsBig: return "ResourceStore_Buy_Bullets_Big_Fail";
            case Metro2033Product.BulletsHuge: return "ResourceStore_Buy_Bullets_Huge_Fail";
            case Metro2033Product.BulletsSmall: return "ResourceStore_Buy_Bullets_Small_Fail";

            case Metro2033Product.FoodBig: return "ResourceStore_Buy_Food_Big_Fail";
            case Metro2033Product.FoodHuge: return "ResourceStore_Buy_Food_Huge_Fail";
            case Metro2033Product.FoodSmall: return "ResourceStore_Buy_Food_Small_Fail";

            case Metro2033Product.Cards_Random: return "ResourceStore_Buy_Cards_Random_Fail";
            case Metro2033Product.Cards_Preset: return "ResourceStore_Buy_Cards_Preset_Fail";
        }

        return String.Empty;
    }

    /// <summary>
    /// Applies the same book rules as CheckNonConsumableProductPurchased, but ignores the gift
    /// flag. A part counts as owned if the full book or that part was bought. The full book counts
    /// if it was bought, or if both parts were. Example: only Part2 bought gives Part2 true and
    /// Full false.
    /// </summary>
    public override bool CheckNonConsumableProductPurchasedForAd(Metro2033Product product)
    {
        if (product == Metro2033Product.Book1_Part2 || product == Metro2033Product.Book1_Part3)
        {
            var full = CheckSingleProductPurchased(Metro2033Product.Book1_Full);
            if (full)
                return true;
            var part = CheckSingleProductPurchased(product);
            return part;
        }
        if (product == Metro2033Product.Book1_Full)
        {
            var full = CheckSingleProductPurchased(Metro2033Product.Book1_Full);
            if (full)
                return true;
            var part2 = CheckSingleProductPurchased(Metro2033Product.Book1_Part2);
            var part3 = CheckSingleProductPurchased(Metro2033Product.Book1_Part3);
            return part2 && part3;
        }

        return false;
    }

    /// <summary>
    /// A saved booksgift value of 1 makes every product, including consumables, report as purchased
    /// before any store lookup happens.
    /// </summary>
    public override bool CheckNonConsumableProductPurchased(Metro2033Product product)
    {
        if (PlayerPrefs.HasKey("booksgift") && PlayerPrefs.GetInt("booksgift") == 1)
        {
            return true;
        }
        if (product == Metro2033Product.Book1_Part2 || product == Metro2033Product.Book1_Part3)
        {
            var full = CheckSingleProductPurchased(Metro2033Product.Book1_Full);
            if (full)
                return true;
            var part = CheckSingleProductPurchased(product);
            return part;
        }
        if (product == Metro2033Product.Book1_Full)
        {
            var full = CheckSingleProductPurchased(Metro2033Product.Book1_Full);
            if (full)
                return true;
            var part2 = CheckSingleProductPurchased(Metro2033Product.Book1_Part2);
            var part3 = CheckSingleProductPurchased(Metro2033Product.Book1_Part3);
            return part2 && part3;
        }

        return false;
    }

    /// <summary>
    /// Only NonConsumable items can report true; a consumable returns false however often it was
    /// bought. The product must be mapped in Products.
    /// </summary>
    private bool CheckSingleProductPurchased(Metro2033Product product)
    {
        string id = Products[product].ProductId;
        PurchasableItem item = Unibiller.GetPurchasableItemById(id);
        if (item.PurchaseType == PurchaseType.NonConsumable)
        {
            return Unibiller.GetPurchaseCount(item) > 0;
        }
        return false;
    }

    /// <summary>
    /// A non-empty live store price is cached under a key such as "BulletsBig_Price" and returned.
    /// An empty live price falls back to that cached value, and if there is no cached value either,
    /// "0.00$" is returned.
    /// </summary>
    public override string ExtractProductPrice(Metro2033Product product)
    {
        string id = Products[product].ProductId;
        PurchasableItem item = Unibiller.GetPurchasableItemById(id);

        string output = item.localizedPriceString;
        string key = product.ToString() + "_Price";
        if (!string.IsNullOrEmpty(output))
        {
            PlayerPrefs.SetString(key, output);
            return output;
        }

        if (PlayerPrefs.HasKey(key))
        {
            output = PlayerPrefs.GetString(key);
        }

        if (!string.IsNullOrEmpty(output))
        {
            return output;
        }

        return "0.00$";
    }

    /// <summary>
    /// Completion arrives through the onTransactionsRestored subscription made in the constructor,
    /// which raises OnPurchasesRestored.
    /// </summary>
    public override void RestorePurchases()
    {
        Unibiller.restoreTransactions();
    }
}
