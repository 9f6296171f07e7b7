/*
 * Shows the player's money and food, and trades a fixed lot of food for bullets at set prices.
 * Both trades need a built market and enough funds. Each trade re-runs Initalize, which checks the
 * market again and refreshes the labels and buttons.
 */
using UnityEngine;

/// <summary>
/// The market: food bought and sold for bullets once the player has built a market; else the way to the store.
/// </summary>
public class MarketPlaceWindowNGUI : BaseInterface
{
	[SerializeField] private UILabel _resources;
	[SerializeField] private UILabel _prices;
	[SerializeField] private UIButton _buyButton;
	[SerializeField] private UIButton _sellButton;
	[SerializeField] private int _foodLot = 10;
	[SerializeField] private int _buyPrice = 20;
	[SerializeField] private int _sellPrice = 10;

	public void Initalize()
	{
		Player player = MapCore.Map.HumanPlayer;
		player.CheckMarket();
		_resources.text = player.Resources.Money + " / " + player.Resources.Food;
		_prices.text = Station.isMarketEnabled
			? string.Format(GlobalSettings.Localization.LocalizeString("market-prices"), _foodLot, _buyPrice, _sellPrice)
			: GlobalSettings.Localization.LocalizeString("market-not-built");
		_buyButton.isEnabled = Station.isMarketEnabled && player.Resources.Money >= _buyPrice;
		_sellButton.isEnabled = Station.isMarketEnabled && player.Resources.Food >= _foodLot;
	}

	public void BuyFood()
	{
		// With the defaults, buying gives +10 food for −20 money.
		Trade(_foodLot, -_buyPrice, _buyButton);
	}

	public void SellFood()
	{
		Trade(-_foodLot, _sellPrice, _sellButton);
	}

	/// <summary>
	/// The button's enabled state, set by Initalize, is the only check here against trading without
	/// a market or funds. The food gained may still be capped by storage in AddResourses.
	/// </summary>
	private void Trade(float food, float money, UIButton button)
	{
		if (!button.isEnabled)
		{
			return;
		}
		MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer { Food = food, Money = money });
		Initalize();
	}

	public void OpenStore()
	{
		MapCore.InterfaceManager.ShowInterface<UIDonateWindow>();
	}
}
