using System.Linq;
using UnityEngine;

/// <summary>
/// The cards and bullets a card pack gave: the cards join the player's collection, the bullets his stock.
/// </summary>
public class CardsAfterAll : BaseInterface
{
	[SerializeField] private UISprite _card1;
	[SerializeField] private UISprite _card2;
	[SerializeField] private UILabel _bullets;

	public void Initialize(string card1, string card2, float bullets)
	{
		_card1.spriteName = "unit-" + card1;
		_card2.spriteName = "unit-" + card2;
		_bullets.text = "+" + bullets;
		AddCard(card1);
		AddCard(card2);
		MapCore.Map.HumanPlayer.AddResourses(new ResourcesContainer { Money = bullets }, 0);
	}

	private static void AddCard(string icon)
	{
		// the icon's plain silver card unit, not a named hero's that shares its icon (scout_skadov_SILVER)
		UnitOriginalData unit = GameCore.DataBase.Units.Where(x => x.AvatarName == "unit-" + icon && x.SysName.ToLower().EndsWith("_silver"))
			.OrderBy(x => x.SysName.Length).FirstOrDefault();
		if (unit == null)
		{
			Debug.LogWarning("no unit for card " + icon);
			return;
		}
		CardsManager.GenerateNewUnit(unit.SysName, icon);
		CardsManager.AddUnits();
	}

	public override void OnButtonBackPush()
	{
		MapCore.Map.MapGui.OnBigWindowClose();
		base.OnButtonBackPush();
	}
}
