// Stands in for the Unibill store plug-in (Unibiller and its item/event types): products and their prices from unibillInventory.csv, every purchase fails, nothing is ever paid.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Unibill
{
	public enum UnibillState { SUCCESS, CRITICAL_ERROR }
}

public enum PurchaseType { Consumable, NonConsumable }

public class PurchasableItem
{
	public PurchasableItem(string id, PurchaseType purchaseType, string price)
	{
		Id = id;
		PurchaseType = purchaseType;
		localizedPriceString = price;
	}

	public string Id { get; private set; }
	public PurchaseType PurchaseType { get; private set; }
	public string localizedPriceString { get; private set; }
}

public class PurchaseEvent
{
	public PurchaseEvent(PurchasableItem item) { PurchasedItem = item; }
	public PurchasableItem PurchasedItem { get; private set; }
}

public class PurchaseFailedEvent
{
	public PurchaseFailedEvent(PurchasableItem item) { PurchasedItem = item; }
	public PurchasableItem PurchasedItem { get; private set; }
}

public static class Unibiller
{
	private static readonly Dictionary<string, PurchasableItem> _items = new Dictionary<string, PurchasableItem>();
	private static readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

	public static event Action<Unibill.UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseRefunded;
	public static event Action<bool> onTransactionsRestored;

	public static bool Initialised { get; private set; }

	public static void Initialise(IEnumerable<PurchasableItem> runtimeProducts)
	{
		string path = Path.Combine(Path.GetDirectoryName(typeof(Unibiller).Assembly.Location), "Unibill", "unibillInventory.csv");
		if (!File.Exists(path))
		{
			Debug.LogError("Unibill: no inventory at " + path);
			Initialised = false;
			if (onBillerReady != null) { onBillerReady(Unibill.UnibillState.CRITICAL_ERROR); }
			return;
		}
		_items.Clear();
		foreach (string line in File.ReadAllLines(path))
		{
			string[] columns = line.Split(';');
			if (columns.Length >= 3 && !line.StartsWith("#"))
			{
				_items[columns[0].Trim()] = new PurchasableItem(columns[0].Trim(), (PurchaseType)Enum.Parse(typeof(PurchaseType), columns[1].Trim()), columns[2].Trim());
			}
		}
		foreach (PurchasableItem item in runtimeProducts ?? new PurchasableItem[0])
		{
			_items[item.Id] = item;
		}
		Initialised = true;
		Debug.Log("Unibill: initialised with " + _items.Count + " products");
		if (onBillerReady != null) { onBillerReady(Unibill.UnibillState.SUCCESS); }
	}

	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		if (_items.TryGetValue(id, out item)) { return item; }
		Debug.LogError("Unibill: unknown product " + id);
		return null;
	}

	/// <summary>
	/// Counts change only through MarkPurchasedForTest, because initiatePurchase always fails here,
	/// so the game reads 0 for every product. In Unibill the count grows with each completed
	/// purchase.
	/// </summary>
	public static int GetPurchaseCount(PurchasableItem item)
	{
		int count;
		return _counts.TryGetValue(item.Id, out count) ? count : 0;
	}

	public static void initiatePurchase(PurchasableItem item, string developerPayload = "")
	{
		Debug.Log("Unibill: purchase of " + item.Id + " failed: no payment in this build");
		if (onPurchaseFailed != null) { onPurchaseFailed(new PurchaseFailedEvent(item)); }
	}

	public static void restoreTransactions()
	{
		Debug.Log("Unibill: restore found no transactions");
		if (onTransactionsRestored != null) { onTransactionsRestored(true); }
	}

	/// <summary>Test-only: records a purchase of the product as if the store had been paid. The game never calls it.</summary>
	public static void MarkPurchasedForTest(string id)
	{
		_counts[id] = (_counts.ContainsKey(id) ? _counts[id] : 0) + 1;
	}

	/// <summary>Test-only: forgets every purchase that MarkPurchasedForTest recorded.</summary>
	public static void ClearPurchasesForTest()
	{
		_counts.Clear();
	}
}
