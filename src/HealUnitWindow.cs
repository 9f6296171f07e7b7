using UnityEngine;

/// <summary>
/// A dead card's unit: minutes left until it revives by itself, and healing it now for bullets.
/// </summary>
public class HealUnitWindow : BaseInterface
{
	[SerializeField] private Card _card;
	[SerializeField] private UILabel _minutesLeft;
	[SerializeField] private UILabel _cost;
	[SerializeField] private UIButton _healButton;

	private UnitCardsCollection _unit;
	private int _price;

	public void Initialize(UnitCardsCollection unit)
	{
		_unit = unit;
		_card.Init(unit);
		int minutes = CardsManager.CheckDeathTime(unit);
		_price = CardsManager.SetBulletsForHeal(minutes);
		_minutesLeft.text = minutes.ToString();
		_cost.text = _price.ToString();
		_healButton.isEnabled = _price <= MapCore.Map.HumanPlayer.Resources.Money;
	}

	public void Heal()
	{
		if (!_healButton.isEnabled)
		{
			return;
		}
		CardsManager.HealCurrentCard(_unit);
		OnButtonBackPush();
	}

	public override void OnButtonBackPush()
	{
		MapCore.Map.MapGui.OnBigWindowClose();
		base.OnButtonBackPush();
	}
}
