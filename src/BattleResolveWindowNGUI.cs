/*
 * Shows the attacker and one defending squad at a time, and reports the player's choice through
 * OnBattleResolve together with the defender currently shown. Initialize must come first and needs
 * a non-empty defender list; NextDefender cycles through that list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum BattleResolveCommand
{
	None,
	AutoResolve,
	ManualBattle,
	Retreat
}

/// <summary>
/// Offers the human side of a battle on the map its choice: auto resolve, fight it out, or retreat.
/// </summary>
public class BattleResolveWindowNGUI : BaseInterface
{
	[SerializeField] private SquadFormationGUI _attacker;
	[SerializeField] private SquadFormationGUI _defender;
	[SerializeField] private UIButton _retreatButton;

	private List<Squad> _defenders;
	private int _defenderIndex;

	public event Action<BattleResolveCommand, Squad> OnBattleResolve;

	public void Initialize(Squad attacker, List<Squad> defenders, bool retreatBlocked)
	{
		// Drops handlers left from any earlier use of this window, so callers must subscribe after
		// calling Initialize.
		OnBattleResolve = null;
		_defenders = defenders;
		_defenderIndex = 0;
		_attacker.Initialize(attacker, false);
		_defender.Initialize(defenders[0], false);
		_retreatButton.isEnabled = !retreatBlocked;
	}

	public void NextDefender()
	{
		// Wraps around: with three defenders the index goes 0, 1, 2, 0.
		_defenderIndex = (_defenderIndex + 1) % _defenders.Count;
		_defender.Initialize(_defenders[_defenderIndex], false);
	}

	public void AutoResolve()
	{
		Resolve(BattleResolveCommand.AutoResolve);
	}

	public void ManualBattle()
	{
		Resolve(BattleResolveCommand.ManualBattle);
	}

	public void Retreat()
	{
		// Ignores the call while retreat is blocked, even when it comes from somewhere other than
		// the button.
		if (_retreatButton.isEnabled)
		{
			Resolve(BattleResolveCommand.Retreat);
		}
	}

	private void Resolve(BattleResolveCommand command)
	{
		StartCoroutine(Close());
		if (OnBattleResolve != null)
		{
			OnBattleResolve(command, _defenders[_defenderIndex]);
		}
	}
}
