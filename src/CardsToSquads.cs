/*
 * Lists the human player's visible or garrisoned squads, one on each wired button, and disables
 * the buttons of full squads. A tap on a squad adds the card's unit to it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Gives a free card's unit to one of the player's squads that has room for it.
/// </summary>
public class CardsToSquads : BaseInterface
{
	[SerializeField] private Card _card;
	[SerializeField] private List<UIButton> _squadButtons;

	private UnitCardsCollection _unit;
	private List<Squad> _squads;

	public void Initialize(UnitCardsCollection unit)
	{
		_unit = unit;
		_card.Init(unit);
		_squads = MapCore.Map.HumanPlayer.Squads.Where(x => x.IsVisible || x.SquadType == SquadType.Garissoned).ToList();
		for (int i = 0; i < _squadButtons.Count; i++)
		{
			// Squads beyond the number of buttons get no button and can't be chosen.
			_squadButtons[i].gameObject.SetActive(i < _squads.Count);
			if (i < _squads.Count)
			{
				_squadButtons[i].GetComponentInChildren<UILabel>().text =
					GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateSquadNameKey(_squads[i].SquadName))
					+ " " + GlobalSettings.Localization.LocalizeStationName(_squads[i].CurrentPoint.SysName);
				_squadButtons[i].isEnabled = !_squads[i].IsFull;
			}
		}
	}

	public void GiveToSquad(int index)
	{
		Squad squad = _squads[index];
		// A card whose cardcondition is not 0 is not given. After a gift it is set to 1 and saved,
		// so each card goes to one squad only.
		if (squad.IsFull || _unit.cardcondition != 0)
		{
			return;
		}
		var xmlData = new UnitXMLData(GameCore.DataBase.Units[_unit.cardsys], 0, true, _unit);
		squad.AddNewUnit(new UnitData(xmlData, _unit), -1, _unit);
		_unit.cardcondition = 1;
		CardsManager.GlobalCardSave(_unit);
		OnButtonBackPush();
	}

	public override void OnButtonBackPush()
	{
		MapCore.Map.MapGui.OnBigWindowClose();
		base.OnButtonBackPush();
	}
}
