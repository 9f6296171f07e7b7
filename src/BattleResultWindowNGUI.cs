/*
 * Fills the result window after a battle on the map: a localized heading, and each squad's
 * formation with its dead units, promoted units and total experience gained.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Result of a battle on the map: who won, both squads with their dead and promoted units, and the experience gained.
/// </summary>
public class BattleResultWindowNGUI : BaseInterface
{
	[SerializeField] private UILabel _result;
	[SerializeField] private SquadFormationGUI _attacker;
	[SerializeField] private SquadFormationGUI _defender;

	public void Initialize(CombatInformation information, Squad attacker, Squad defender, ExpierenceData attackerExp,
		ExpierenceData defenderExp, List<UnitData> attackerDead, List<UnitData> defenderDead)
	{
		bool humanAttacks = attacker.Player.IsHuman;
		// Compares the winning side with the human's side, so a human defender wins when
		// AttackerIsWinner is false. A retreat overrides both victory and defeat in the heading.
		bool humanWon = information.VictotyInfo.AttackerIsWinner == humanAttacks;
		_result.text = GlobalSettings.Localization.LocalizeString(information.VictotyInfo.Retreated ? "battle-result-retreat"
			: humanWon ? "battle-result-victory" : "battle-result-defeat");
		Show(_attacker, attacker, attackerExp, attackerDead);
		Show(_defender, defender, defenderExp, defenderDead);
	}

	private static void Show(SquadFormationGUI formation, Squad squad, ExpierenceData exp, List<UnitData> dead)
	{
		formation.Initialize(squad, false);
		formation.ForcePushAdditionalData(dead, exp.LeveledUnits);
		formation.ShowExpIncrease(exp.OverAllXp);
		// The dead effect plays only when the number of dead reaches the squad's unit count.
		if (dead.Count >= squad.Units.Count)
		{
			formation.ShowDeadEffect();
		}
	}
}
