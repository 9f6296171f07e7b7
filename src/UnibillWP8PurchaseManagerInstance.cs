/*
 * Variant of the Unibill purchase manager with its own product table: one food pack, cards and
 * bullets, but no books. Books are always treated as owned: purchasing one reports success at once
 * without contacting the store, and every ownership check returns true. Each analytics event also
 * carries the active quest name and the map turn number. Everything else, including Unibiller
 * initialisation, prices and restore, is inherited.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnibillWP8PurchaseManagerInstance : UnibillPurchaseManagerInstance
{
    /// <summary>
    /// The base constructors run first: the root base fills Products through this class's override,
    /// then the Unibill base initialises Unibiller and hooks restore.
    /// </summary>
    public UnibillWP8PurchaseManagerInstance()
    {
    }

    /// <summary>
    /// Only these six products may be passed to inherited methods that index Products, such as
    /// ExtractProductPrice; any other product throws KeyNotFoundException there.
    /// </summary>
    public override void FillDefaultProducts(Dictionary<Metro2033Product, ProductInfo> products)
    {
        products.Add(Metro2033Product.FoodSmall, new ProductInfo("metro2033wars.food.small"));
        products.Add(Metro2033Product.Cards_Random, new ProductInfo("metro2033wars.cards.random"));
        products.Add(Metro2033Product.Cards_Preset, new ProductInfo("metro2033wars.cards.preset"));
        products.Add(Metro2033Product.BulletsSmall, new ProductInfo("metro2033wars.bullets.small"));
        products.Add(Metro2033Product.BulletsBig, new ProductInfo("metro2033wars.bullets.big"));
        products.Add(Metro2033Product.BulletsHuge, new ProductInfo("metro2033wars.bullets.huge"));
    }

    public override void PurchaseProduct(Metro2033Product product, Action<bool> callback)
    {
        // Book purchases succeed immediately: no store call, no analytics event and no handlers.
        if (product == Metro2033Product.Book1_Full || product == Metro2033Product.Book1_Part2 ||
            product == Metro2033Product.Book1_Part3)
        {
            if (callback != null) { callback(true); }
            return;
        }

        PurchasableItem item = Unibiller.GetPurchasableItemById(Products[product].ProductId);

        Action onCleanDelegates = () => { };

        // The quest name and turn number are read when the event fires, not when the purchase
        // starts.
        Action<PurchaseFailedEvent> onPurchaseFailed = x =>
        {
            if (x.PurchasedItem.Id == item.Id)
            {
                    string eventName = CombineFailName(product);
                    AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>()
                {
                    {"quest", MapCore.QuestManager.ExtractActiveQuestName()},
                    {"turn", MapCore.Map.TurnNumber.ToString()}
                }
               );
                if (callback != null)
                {
                    callback(false);
                }
                onCleanDelegates();
            }

        };

        Action<PurchasableItem> onPurchaseRefunded = x =>
        {
            if (x.Id == item.Id)
            {
                    string eventName = CombineRefundName(product);
                    AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>()
                {
                    {"quest", MapCore.QuestManager.ExtractActiveQuestName()},
                    {"turn", MapCore.Map.TurnNumber.ToString()}
                }
               );
                
                if (callback != null)
                {
                    callback(true);
                }
                onCleanDelegates();
            }
        };

        Action<PurchasableItem> onPurchaseCanceled = x =>
        {
            Debug.Log("Canceled");
                PrintUnibillerErrors();
            if (x.Id == item.Id)
            {              
                    string eventName = CombineCanceledName(product);
                    AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>()
                {
                    {"quest", MapCore.QuestManager.ExtractActiveQuestName()},
                    {"turn", MapCore.Map.TurnNumber.ToString()}
                }
               );
                
                if (callback != null)
                {
                    callback(false);
                }
                onCleanDelegates();
            }
        };

        Action<PurchaseEvent> onPurchaseCompleteEvent = x =>
        {
            Debug.Log("Completed");
                PrintUnibillerErrors();

                if (x.PurchasedItem.Id == item.Id)
            {
                string eventName = CombineSuccessName(product);
                AnalyticsLogger.LogEvent(eventName, new Dictionary<string, string>()
                {
                    {"quest", MapCore.QuestManager.ExtractActiveQuestName()},
                    {"turn", MapCore.Map.TurnNumber.ToString()}
                }
                );

                if (callback != null)
                {
                    callback(true);
                }
                onCleanDelegates();
            }
        };

        onCleanDelegates = () =>
        {
            Unibiller.onPurchaseFailed -= onPurchaseFailed;
            Unibiller.onPurchaseRefunded -= onPurchaseRefunded;
            Unibiller.onPurchaseCompleteEvent -= onPurchaseCompleteEvent;
        };

        Unibiller.onPurchaseFailed += onPurchaseFailed;
        Unibiller.onPurchaseRefunded += onPurchaseRefunded;
        Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;

        Unibiller.initiatePurchase(item);
    }

    /// <summary>
    /// Every product counts as owned, so inherited GetPurchaseCount returns 1 for each book and the
    /// gift flag has no effect.
    /// </summary>
    public override bool CheckNonConsumableProductPurchased(Metro2033Product product)
    {
        return true;
    }
}
