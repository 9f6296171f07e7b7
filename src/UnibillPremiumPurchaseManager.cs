/*
 * Handles purchases for the premium build. The three book products count as owned and are granted
 * at once without the store, while bullets and cards go through Unibill. Each store purchase
 * subscribes handlers to Unibiller's static events. A handler checks that the event concerns the
 * requested item, logs an analytics event with the active quest and turn number, calls back, and
 * then unsubscribes the handlers.
 */
using System;
using System.Collections.Generic;
using Unibill;
using UnityEngine;

public class UnibillPremiumPurchaseManager : UnibillPurchaseManagerInstance {

	public UnibillPremiumPurchaseManager() {}

	public override bool IsPremium { get { return true; } }
	
	public override bool IsSpain { get { return false; } }
	
	public override bool IsPolish { get { return false; } }

	/// <summary>
	/// Only five consumables get full store IDs and the books get no entry. PurchaseProduct
	/// therefore returns for the books before it reads Products[product].
	/// </summary>
	public override void FillDefaultProducts(Dictionary<Metro2033Product, ProductInfo> products) {
		products.Add(Metro2033Product.BulletsSmall, new ProductInfo("metro2033wars.dark.bullets.small"));
		products.Add(Metro2033Product.BulletsBig, new ProductInfo("metro2033wars.dark.bullets.big"));
		products.Add(Metro2033Product.BulletsHuge, new ProductInfo("metro2033wars.dark.bullets.huge"));
		products.Add(Metro2033Product.Cards_Random, new ProductInfo("metro2033wars.dark.cards.random"));
		products.Add(Metro2033Product.Cards_Preset, new ProductInfo("metro2033wars.dark.cards.preset"));
	}

	/// <summary>
	/// Returns true for every product, consumables included, so no ad check ever finds anything
	/// missing in this build.
	/// </summary>
	public override bool CheckNonConsumableProductPurchasedForAd(Metro2033Product product) {
		return true;
	}

	public override bool CheckNonConsumableProductPurchased(Metro2033Product product) {
		return true;
	}
	
	public override void PurchaseProduct(Metro2033Product product, Action<bool> callback) {
		// The books are reported bought immediately, with no store call and no analytics event.
		if(product == Metro2033Product.Book1_Full || product == Metro2033Product.Book1_Part2 || product == Metro2033Product.Book1_Part3) {
			if(callback != null) {
				callback(true);
			}
			return;
		}
		var purchasableItem = Unibiller.GetPurchasableItemById(Products[product].ProductId);
		// Starts as an empty action so the handlers below can capture the variable. It is
		// reassigned before the purchase starts, and because the lambdas read the variable when
		// they run, they call the real unsubscribe code.
		Action onCleanDelegates = () => {};
		Action<PurchaseFailedEvent> onPurchaseFailed = x => { 
			// The events are global, so a result for another item, such as a concurrent
			// bullets.big purchase while buying bullets.small, is ignored and does not trigger
			// this callback.
			if(x.PurchasedItem.Id == purchasableItem.Id) {
				var item = CombineFailName(product);
				AnalyticsLogger.LogEvent(item, new Dictionary<string, string> {
					{ "quest", MapCore.QuestManager.ExtractActiveQuestName() },
					{ "turn", MapCore.Map.TurnNumber.ToString() }
				}, true, false);
				if(callback != null) {
					callback(false);
				}
				onCleanDelegates();
			}
		};
		Action<PurchasableItem> onPurchaseRefunded = x => { 
			if(x.Id == purchasableItem.Id) {
				var item = CombineRefundName(product);
				AnalyticsLogger.LogEvent(item, new Dictionary<string, string> {
					{ "quest", MapCore.QuestManager.ExtractActiveQuestName() },
					{ "turn", MapCore.Map.TurnNumber.ToString() }
				}, true, false);
				if(callback != null) {
					callback(false);
				}
				onCleanDelegates();
			}	
		};
		Action<PurchasableItem> onPurchaseCanceled = x => {
			Debug.Log("Canceled");
			PrintUnibillerErrors();
			if(x.Id == purchasableItem.Id) {
				var item = CombineCanceledName(product);
				AnalyticsLogger.LogEvent(item, new Dictionary<string, string> {
					{ "quest", MapCore.QuestManager.ExtractActiveQuestName() },
					{ "turn", MapCore.Map.TurnNumber.ToString() }
				}, true, false);
				if(callback != null) {
					callback(false);
				}
				onCleanDelegates();
			}
		};
		Action<PurchaseEvent> onPurchaseCompleteEvent = x => {
			Debug.Log("Completed");
			PrintUnibillerErrors();
			if(x.PurchasedItem.Id == purchasableItem.Id) {
				var item = CombineSuccessName(product);
				AnalyticsLogger.LogEvent(item, new Dictionary<string, string> {
					{ "quest", MapCore.QuestManager.ExtractActiveQuestName() },
					{ "turn", MapCore.Map.TurnNumber.ToString() }
				}, true, false);
				if(callback != null) {
					callback(true);
				}
				onCleanDelegates();
			}
		};
		// Removes the three handlers subscribed below, so later purchases do not invoke this
		// request's callback again.
		onCleanDelegates = () => {
			Unibiller.onPurchaseFailed -= onPurchaseFailed;
			Unibiller.onPurchaseRefunded -= onPurchaseRefunded;
			Unibiller.onPurchaseCompleteEvent -= onPurchaseCompleteEvent;
		};
		Unibiller.onPurchaseFailed += onPurchaseFailed;
		Unibiller.onPurchaseRefunded += onPurchaseRefunded;
		Unibiller.onPurchaseCompleteEvent += onPurchaseCompleteEvent;
		// The purchase starts only after subscribing, so no result event raised during initiation
		// is missed.
		Unibiller.initiatePurchase(purchasableItem, string.Empty);
	}
}
