/*
 * Handles purchases on any platform not matched in PurchaseManager, without contacting a store.
 * Every purchase reports success at once. Only the three book products count as owned, every price
 * reads zero, and every purchase count is zero.
 */
using System;
using System.Collections.Generic;

public class EditorPurchaseManagerInstance : PurchaseManagerInstance {
	public EditorPurchaseManagerInstance() {}

	/// <summary>
	/// Product IDs here are short keys with no store prefix. Dictionary.Add throws
	/// ArgumentException if any of these nine keys is already present, so the caller must pass a
	/// dictionary without them.
	/// </summary>
	public override void FillDefaultProducts(Dictionary<Metro2033Product, ProductInfo> products) {
		products.Add(Metro2033Product.FoodSmall, new ProductInfo("food.small"));
		products.Add(Metro2033Product.Cards_Random, new ProductInfo("cards.random"));
		products.Add(Metro2033Product.Cards_Preset, new ProductInfo("cards.preset"));
		products.Add(Metro2033Product.BulletsSmall, new ProductInfo("bullets.small"));
		products.Add(Metro2033Product.BulletsBig, new ProductInfo("bullets.big"));
		products.Add(Metro2033Product.BulletsHuge, new ProductInfo("bullets.huge"));
		products.Add(Metro2033Product.Book1_Part2, new ProductInfo("book.first.part2"));
		products.Add(Metro2033Product.Book1_Part3, new ProductInfo("book.first.part3"));
		products.Add(Metro2033Product.Book1_Full, new ProductInfo("book.first.full"));
	}

	/// <summary>
	/// Calls back with true synchronously, before returning, and records nothing. A null callback
	/// is simply skipped.
	/// </summary>
	public override void PurchaseProduct(Metro2033Product product, Action<bool> callback) {
		if(callback != null) {
			callback(true);
		}
	}

	/// <summary>
	/// Only Book1_Full, Book1_Part2 and Book1_Part3 return true. Bullets, food and cards return
	/// false. The ad check and the plain ownership check below give identical answers.
	/// </summary>
	public override bool CheckNonConsumableProductPurchasedForAd(Metro2033Product product) {
		if(product == Metro2033Product.Book1_Full) {
			return true;
		}
		if(product == Metro2033Product.Book1_Part2) {
			return true;
		}
		if(product == Metro2033Product.Book1_Part3) {
			return true;
		}
		return false;
	}

	public override bool CheckNonConsumableProductPurchased(Metro2033Product product) {
		if(product == Metro2033Product.Book1_Full) {
			return true;
		}
		if(product == Metro2033Product.Book1_Part2) {
			return true;
		}
		if(product == Metro2033Product.Book1_Part3) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// The same fixed price text is returned for every product, whatever is passed in.
	/// </summary>
	public override string ExtractProductPrice(Metro2033Product product) {
		return "0.00$";
	}

	public override void RestorePurchases() {
	}

	public override bool IsPremium { get { return false; } }
	
	public override bool IsPolish { get { return false; } }
	
	public override bool IsSpain { get { return false; } }
	
	/// <summary>
	/// Always zero, so nothing ever appears to have been bought more than zero times here.
	/// </summary>
	public override int GetPurchaseCount(Metro2033Product product) {
		return 0;
	}
}
