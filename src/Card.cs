/*
 * Shows one premium unit card: its icon, level, gold or silver badge, and an overlay for its
 * state, either busy in a human squad or dead with minutes left. UnitCardsCollection is the plain
 * record for one card that CardsManager builds and passes in. Refresh redraws the card from that
 * record, and a click opens squad assignment or healing depending on the state.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System;

public class Card: MonoBehaviour
{
	public GameObject Gold;
	public GameObject Silver;

	public UISprite MainIcon;
	public UILabel CardLevel;
	public GameObject CardBusy;
	public GameObject CardDead;
	public UILabel DeadTimeLabel;
	public UISprite SquadSprite;
	public UnitCardsCollection unit;

	public void Init(UnitCardsCollection _unit)
	{
		unit = _unit;
		MainIcon.spriteName = "unit-" + unit.cardicon;
		CardLevel.text = unit.cardlvl.ToString();

		// Badges are chosen by a substring of the system name, so a name containing both words
		// shows both badges.
		if (unit.cardsys.Contains("GOLD"))
		{
			Gold.SetActive(true);
		}
		if (unit.cardsys.Contains("SILVER"))
		{
			Silver.SetActive(true);
		}
		Refresh(unit);
	}

	/// <summary>
	/// Writes the minutes left, waits 20 seconds, then starts itself again, so the label keeps
	/// updating while the object stays active.
	/// </summary>
	IEnumerator CheckDeathTime()
	{
		Debug.Log("Check death");
		if (DeadTimeLabel != null) {
			DeadTimeLabel.text = CardsManager.CheckDeathTime(unit).ToString();
		}
		yield return new WaitForSeconds(20);
		StartCoroutine(CheckDeathTime());
	}

	public void Refresh(UnitCardsCollection currentunit)
	{
		unit = currentunit;
		if (unit.cardcondition == 2)
		{
			CardDead.SetActive(true);
			CardBusy.SetActive(false);

			if(gameObject.activeInHierarchy)
			StartCoroutine(CheckDeathTime());
		}
		
		if (unit.cardcondition == 1)
		{
			CardBusy.SetActive(true);
			// A busy card shows the icon of the last visible human squad that holds it. If none
			// matched and the sprite still has the none name, the guard icon is used.
			var squads = MapCore.Map.Squads.Where(x => x.IsVisible && x.Player.IsHuman);
			for (int z=0; z<squads.ToArray().Length;z++)
			{
				if (squads.ToArray()[z].HavePremiumCard(unit))
				{
					SquadSprite.spriteName = "icon-player-squad-" + squads.ToArray()[z].SquadName.ToString().ToLower();
				}
			}

			if (SquadSprite.spriteName == "icon-player-squad-none")
			{
				SquadSprite.spriteName = "icon-player-squad-guard";

			}
		}
		
		if (unit.cardcondition == 0)
		{
			CardBusy.SetActive(false);
			CardDead.SetActive(false);
		}
		
	}
	public void OpenCardsToSquadsInterface()
	{
		
		// An idle card opens squad assignment, a dead card opens healing, and a busy card does
		// nothing.
		if (unit.cardcondition == 0)
		{
		MapCore.Map.MapGui.OpenCardsToSquads(unit.cardid, unit);
		}
		
		if (unit.cardcondition == 2)
		{
			MapCore.Map.MapGui.OpenHealUnit(unit);
		}
	}
}

public class UnitCardsCollection
{
	public string cardsys=string.Empty;
	public string cardicon=string.Empty;
	public int cardid;
	public int cardlvl;
	public int cardcondition;//IDLE 0 BUSY 1 DEAD 2
	public string deathtime = string.Empty;

	public UnitCardsCollection(string _cardsys, string _cardicon, int _cardid, int _cardlvl, int _condition, string _deathtime)
	{
		cardsys = _cardsys;
		cardicon = _cardicon;
		cardid = _cardid;
		cardlvl = _cardlvl;
		cardcondition = _condition;
		deathtime = _deathtime;
	}
}
