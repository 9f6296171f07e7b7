/*
 * Picks one purchase implementation in the static constructor, which runs before the class is
 * first used, and exposes it through Instance for the rest of the game. On iPhone and Android,
 * build flags choose the variant. Other listed platforms get fixed classes.
 */
using Unibill;
using UnityEngine;

public static class PurchaseManager {
	static PurchaseManager() {
		// The flag checks run in order, so Spain beats Polish and Polish beats Premium. A build
		// with several flags set gets the first match. Any platform not listed, including the
		// editor, falls to the editor class.
		switch(Application.platform) {
		case RuntimePlatform.IPhonePlayer:
			if(Constants.IsSpainVersion) {
				Instance = new UnibillSpainPurchaseManager();
			} else if(Constants.IsPolishVersion) {
				Instance = new UnibillPolishPurchaseManager();
			} else if(Constants.IsPremium) {
				Instance = new UnibillPremiumPurchaseManager();
			} else {
				Instance = new UnibillPurchaseManagerInstance();
			}
			break;
		case RuntimePlatform.MetroPlayerX86:
		case RuntimePlatform.MetroPlayerX64:
		case RuntimePlatform.MetroPlayerARM:
		case RuntimePlatform.OSXPlayer:
			Instance = new UnibillPurchaseManagerInstance();
			break;
		case RuntimePlatform.WP8Player:
			Instance = new UnibillWP8PurchaseManagerInstance();
			break;
		case RuntimePlatform.Android:
			if(Constants.IsSpainVersion) {
				Instance = new UnibillSpainPurchaseManager();
			} else if(Constants.IsPolishVersion) {
				Instance = new UnibillPolishPurchaseManager();
			} else if(Constants.IsPremium) {
				Instance = new UnibillPremiumPurchaseManager();
			} else {
				Instance = new UnibillPurchaseManagerInstance();
			}
			break;
		default:
			Instance = new EditorPurchaseManagerInstance();
			break;
		}
	}

	/// <summary>
	/// Assigned only by the static constructor, through the private setter.
	/// </summary>
	public static PurchaseManagerInstance Instance { get; private set; }

	public static void Invalidate() {
	}
}
