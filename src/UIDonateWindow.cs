/*
 * Runs the in-game resource store. Awake logs that the store was shown, and each of the six button
 * handlers logs its own push event tagged with the active quest name before calling
 * PurchaseProduct. PurchaseProduct hands the product to PurchaseManager and waits for its
 * callback. On success it credits the human player with a fixed amount of money or food, then
 * autosaves.
 */
using UnityEngine;
using System.Collections.Generic;


public class UIDonateWindow : BaseInterface
{
	/// <summary>
	/// Fires once per window instance, with the active quest name as the event's only parameter.
	/// </summary>
	public void Awake()
	{
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Show", new Dictionary<string, string>{ {"quest", questName} });
	}

    /// <summary>
    /// The grant happens inside the callback, not when this method returns. The lambda captures
    /// product, so the switch sees the value that was requested. When the callback reports false,
    /// nothing is granted and nothing is saved.
    /// </summary>
    public void PurchaseProduct(Metro2033Product product)
    {
        PurchaseManager.Instance.PurchaseProduct(product, delegate(bool x)
        {
            if (!x)
                return;

            // Bullets products add Money and Food products add Food, in tiers of 1000, 5000 and
            // 10000. For example, FoodBig adds a container with only Food set to 5000.
            switch (product)
            {
                case Metro2033Product.BulletsSmall:
                    MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer() { Money = 1000.0f });
                    break;
                case Metro2033Product.BulletsBig:
                    MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer() { Money = 5000.0f });
                    break;
                case Metro2033Product.BulletsHuge:
                    MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer() { Money = 10000.0f });
                    break;
                case Metro2033Product.FoodSmall:
                    MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer() { Food = 1000.0f });
                    break;
                case Metro2033Product.FoodBig:
                    MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer() { Food = 5000.0f });
                    break;
                case Metro2033Product.FoodHuge:
                    MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer() { Food = 10000.0f });
                    break;
            }

            // Runs after every successful callback, even for an enum value outside the six cases,
            // which grants nothing but still writes the autosave slot.
            GameCore.SaveToFile(Constants.AutoSaveSlot);
        });
    }

    /// <summary>
    /// The push event is logged before the purchase starts, so it records the tap whether or not
    /// the purchase later succeeds.
    /// </summary>
    public void PurchaseBulletsSmall()
    {
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Buy_Bullets_Small_Push", new Dictionary<string, string>{ {"quest", questName} });
        this.PurchaseProduct(Metro2033Product.BulletsSmall);
    }

    public void PurchaseBulletsBig()
    {
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Buy_Bullets_Big_Push", new Dictionary<string, string>{ {"quest", questName} });
        this.PurchaseProduct(Metro2033Product.BulletsBig);
    }

    public void PurchaseBulletsHuge()
    {
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Buy_Bullets_Huge_Push", new Dictionary<string, string>{ {"quest", questName} });
        this.PurchaseProduct(Metro2033Product.BulletsHuge);
    }

    public void PurchaseFoodSmall()
    {
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Buy_Food_Small_Push", new Dictionary<string, string>{ {"quest", questName} });
        this.PurchaseProduct(Metro2033Product.FoodSmall);
    }

    public void PurchaseFoodBig()
    {
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Buy_Food_Big_Push", new Dictionary<string, string>{ {"quest", questName} });
        this.PurchaseProduct(Metro2033Product.FoodBig);
    }

    public void PurchaseFoodHuge()
    {
		string questName = MapCore.QuestManager.ExtractActiveQuestName ();
		AnalyticsLogger.LogEvent ("ResourceStore_Buy_Food_Huge_Push", new Dictionary<string, string>{ {"quest", questName} });
        this.PurchaseProduct(Metro2033Product.FoodHuge);
    }
}
