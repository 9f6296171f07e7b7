/*
 * Plays manual battles through the battle scene and checks what the rules produce. Each test
 * boots, loads campaign 0's tables, builds both squads from short unit strings, hands GameCore a
 * CombatInformation carrying the BattleData, and loads the "battle" level, running frames until
 * the host goes idle. Turns are then played by tapping named objects through Run. The asserts read
 * unit state, turn order, hit chances, cover, auras and the VictotyInfo handed back to the map.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests : GameTest
{
	/// <summary>
	/// Grows across every Squad call in a test; xUnit builds a new instance per test, so it starts
	/// at zero each time.
	/// </summary>
	int _index;
	/// <summary>
	/// Only commands sent through Play land here, so log asserts see nothing from plain Run calls.
	/// </summary>
	string _log = "";

	BattleController Battle { get { return BattleCore.BattleController; } }

	/// <summary>A squad's units by "echelon:name[:experience]", numbered as the map numbers them.</summary>
	List<UnitXMLData> Squad(params string[] units)
	{
		return units.Select(x =>
		{
			var parts = x.Split(':');
			// For "2:medic:10" this gives echelon 2, the "medic" table entry and experience 10;
			// with no third part the experience is 0.
			var unit = new UnitXMLData(GameCore.DataBase.Units[parts[1]], parts.Length > 2 ? int.Parse(parts[2]) : 0, false);
			unit.PushIndex(++_index);
			unit.Echelon = int.Parse(parts[0]);
			return unit;
		}).ToList();
	}

	/// <summary>Opens the battle scene as the map's manual battle does (BattleManager), with barricades at "echelon:position".</summary>
	CombatInformation Fight(List<UnitXMLData> attackers, List<UnitXMLData> defenders, bool attackerIsHuman, bool defenderIsHuman, params string[] covers)
	{
		var data = new BattleData(attackers, defenders, attackerIsHuman, defenderIsHuman, SquadAiName.Basic, SquadAiName.Pack, null);
		// A cover string such as "2:1" puts a Barricade_1 at echelon 2, position 1, with
		// protection 25.
		data._cover = covers.Select(x => new BattleData.CoverData { CoverName = "Barricade_1", Echelon = int.Parse(x.Split(':')[0]), Position = int.Parse(x.Split(':')[1]), ProtectionRating = 25 }).ToList();
		var info = new CombatInformation { BattleData = data, VictotyInfo = new CombatInformation.VictotyInforamtion() };
		GameCore.AcceptCombatInfo(info);
		Persistant.LoadLevel("battle");
		// Runs at most 1200 frames by default, stopping once nothing is busy.
		Host.RunUntilIdle();
		return info;
	}

	void Begin()
	{
		Boot();
		GameCore.Create(0);
	}

	UnitCombatController Unit(string name)
	{
		return Battle.Units.First(x => x.View.name == name);
	}

	/// <summary>Gives the unit a lasting effect on one characteristic.</summary>
	static Ability Affect(UnitCombatController unit, CharacteristicType characteristic, float value)
	{
		// Each table lookup returns a new object (DataTests asserts this), so rewriting
		// armor_plates here touches only this copy. Its first primary effect is aimed at the given
		// characteristic and value, and the returned Ability lets a test take it off again.
		var data = GameCore.DataBase.Abilities["armor_plates"];
		data.SystemName = characteristic + "_test";
		data.PrimaryEffect[0].Characteristic = characteristic;
		data.PrimaryEffect[0].EffectParameter = new NumericValuePicker { NumericValue = value };
		return unit.AddAbility(new AbilityInfo(data, unit.Data), unit, false);
	}

	void Play(string command)
	{
		_log += Run(command) + "\n";
	}

	void Attack(string target)
	{
		Play("tap " + target);
		Play("tap PrimaryConfirmation(Clone)");
	}

	[Fact]
	public void ManualBattleRunsFromPlacementToTheSurvivorsTheMapGets()
	{
		Begin();
		var info = Fight(Squad("1:fighter", "0:engineer", "2:medic:10"), Squad("2:rat", "2:rat"), true, false, "2:1");
		// Attackers hold the lower half of the echelons; the rats' echelon 2 becomes battle
		// echelon 3.
		Assert.All(Battle.Units, x => Assert.Equal(x.Side == UnitBattleSide.Attacker, x.Echelon < Constants.EchelonCount / 2));
		var order = Battle.UnitOrder.Select(x => x.OrderInitiative).ToList();
		Assert.Equal(order.OrderByDescending(x => x), order);
		Assert.Equal(3, Unit("rat_d1").Echelon);

		var fighter = Battle.ActiveUnit;
		Assert.Equal("fighter_a1", fighter.View.name);
		Assert.Equal(70, fighter.Data.Accuracy);
		// The move lands the fighter on the barricade's echelon, covered, with accuracy 60 instead
		// of 70.
		Play("tap MoveForwardButton");
		Assert.Equal(2, fighter.Echelon);
		Assert.True(fighter.Covered);
		Assert.Equal(60, fighter.Data.Accuracy);
		Attack("rat_d1");
		Assert.Equal("engineer_a2", Battle.ActiveUnit.View.name);
		Attack("rat_d1");
		Assert.True(Battle.ActiveAbility.Charged);
		Play("tap AbilityButton2");
		Play("tap blockingCollider"); // a tap beside the panel keeps a spawn's confirmation
		Play("tap SpawnConfirmation(Clone)");
		Assert.Contains(Battle.Units, x => x.Data.XmlData.SystemName == "turrel" && x.Side == UnitBattleSide.Attacker);

		// Takes up to 60 steps until the map has the survivors: attack the first unit the base
		// ability would pick, else move forward if allowed, else skip.
		for (int step = 0; step < 60 && info.VictotyInfo.AttackerSurvivours == null; step++)
		{
			var unit = Battle.ActiveUnit;
			var target = unit.BaseAbility == null ? null : unit.BaseAbility.SelectUnitsForExecute().FirstOrDefault();
			if (target != null)
			{
				Attack(target.View.name);
			}
			else
			{
				Play(Battle.CanMoveAtDirection(MoveDirection.Forward, unit) ? "tap MoveForwardButton" : "tap SkipButton");
			}
		}

		Assert.Contains(": Hit", _log);
		Assert.Matches(": (Miss|Evade)", _log);
		Assert.Matches("rat_d\\d: -\\d+ health, -?\\d+ left", _log);
		Assert.True(info.VictotyInfo.AttackerIsWinner);
		Assert.Equal(new[] { "fighter", "engineer", "medic" }, info.VictotyInfo.AttackerSurvivours.Select(x => x.SystemName));
		// A rat has 25 health, so a survivor entry with -25 or less damage is a killed rat that is
		// still listed.
		Assert.All(info.VictotyInfo.DefenderSurvivours, x => Assert.True(x.Damage <= -25));
		Assert.Same(info, GameCore.CombatInformation);
		Assert.Equal("universal_map", Application.loadedLevelName);
	}

	[Fact]
	public void HitChanceTakesEvasionAndCoverAndHitsFallInTheSameBands()
	{
		Begin();
		Fight(Squad("0:fighter"), Squad("0:rat"), true, false, "2:1");
		var fighter = Unit("fighter_a1");
		// Before cover, 80 becomes 65, because evasion takes 15.
		Assert.Equal(65f, fighter.CalculateHitChance(80, false, true));
		Run("tap CoverButton");

		// Once covered, the barricade's 25 comes off too: 80 − 15 − 25 = 40. A true second
		// argument drops the cover (65), a false third one drops evasion (80 − 25 = 55), and 30 −
		// 15 − 25 = −10 is held at 0.
		Assert.Equal(40f, fighter.CalculateHitChance(80, false, true));
		Assert.Equal(65f, fighter.CalculateHitChance(80, true, true));
		Assert.Equal(55f, fighter.CalculateHitChance(80, false, false));
		Assert.Equal(0f, fighter.CalculateHitChance(30, false, true));
		Assert.Equal(35f, Unit("rat_d1").BaseAbility.PreviewEffect(fighter).MainHit.HitChance);

		// The 4000 rolls should split like the numbers above: 40% hit, 25% stopped by cover, 15%
		// evaded and the remaining 20% missed, that is about 1600, 1000, 600 and 800, each within
		// 120.
		var hits = Enumerable.Range(0, 4000).Select(x => fighter.CheckHit(80, false, true)).ToList();
		Assert.InRange(hits.Count(x => x == HitType.Hit), 1480, 1720);
		Assert.InRange(hits.Count(x => x == HitType.MissCovered), 880, 1120);
		Assert.InRange(hits.Count(x => x == HitType.Evade), 480, 720);
		Assert.InRange(hits.Count(x => x == HitType.Miss), 680, 920);
	}

	[Fact]
	public void CoverIsTakenOnceAndFreedWhenTheUnitLeavesIt()
	{
		Begin();
		Fight(Squad("1:fighter", "0:turrel"), Squad("2:rat"), true, false, "1:0", "2:1");
		var fighter = Unit("fighter_a1");
		Assert.False(Battle.CanCover(Unit("turrel_a2")));
		Run("tap CoverButton");
		var cover = fighter.Cover;
		Assert.True(cover.Occupied);
		Assert.False(Battle.CanCover(fighter));

		// A second tap neither ends the turn nor swaps the cover.
		Run("tap CoverButton");
		Assert.Same(fighter, Battle.ActiveUnit);
		Assert.Same(cover, fighter.Cover);

		// Leaving the echelon frees the barricade declared at "1:0".
		Run("tap MoveForwardButton");
		Assert.False(cover.Occupied);
		Assert.Equal(2, fighter.Echelon);
		Assert.NotSame(cover, fighter.Cover);
	}

	[Fact]
	public void MovesStopAtTheFieldsEdgesAtEnemiesAndAtFullEchelons()
	{
		Begin();
		// Four militia fill echelon 1, the medic stands on the edge at 0, and the fighter at 2
		// faces the rat placed at battle echelon 3. Both sides are human, so the active rat at 5
		// waits for taps.
		Fight(Squad("2:fighter", "1:militia", "1:militia", "1:militia", "1:militia", "0:medic"), Squad("2:rat", "0:rat"), true, true);
		var rat = Battle.ActiveUnit;
		Assert.Equal(5, rat.Echelon);
		// A rat on the far edge can't go back, so the command is refused.
		Run("BattleController SetCommand MoveBackward");
		Assert.Equal(PlayerCommands.None, Battle.ActiveCommand);
		Assert.True(Battle.CanMoveAtDirection(MoveDirection.Forward, rat));

		Assert.False(Battle.CanMoveAtDirection(MoveDirection.Backward, Unit("fighter_a1")));
		Assert.False(Battle.CanMoveAtDirection(MoveDirection.Forward, Unit("fighter_a1")));
		Assert.False(Battle.CanMoveAtDirection(MoveDirection.Forward, Unit("medic_a6")));
		Assert.False(Battle.CanMoveAtDirection(MoveDirection.Backward, Unit("medic_a6")));
		Assert.True(Battle.CanMoveAtDirection(MoveDirection.Backward, Unit("militia_a2")));

		Run("tap MoveForwardButton");
		Assert.Equal(4, rat.Echelon);
		Run("tap MoveBackwardButton");
		Assert.Equal(5, rat.Echelon);
	}

	[Fact]
	public void AnInitiativeChangeReordersOnlyTheTurnsStillToCome()
	{
		Begin();
		Fight(Squad("0:fighter", "1:medic"), Squad("2:rat"), true, true);
		var medic = Unit("medic_a2");
		Assert.Equal(new[] { "rat_d1", "fighter_a1", "medic_a2" }, Battle.GetNextUnitsInOrder(5).Select(x => x.Unit.View.name));

		// Adding 30 initiative slots an extra medic turn ahead of the fighter, with order
		// initiative 38, while his later turn stays where it was.
		var haste = Affect(medic, CharacteristicType.Initiative, 30);
		Assert.Equal(new[] { "rat_d1", "medic_a2", "fighter_a1", "medic_a2" }, Battle.GetNextUnitsInOrder(5).Select(x => x.Unit.View.name));
		Assert.Equal(38, Battle.GetNextUnitsInOrder(2)[1].OrderInitiative);

		medic.RemoveAbility(haste);
		Assert.Equal(new[] { "rat_d1", "fighter_a1", "medic_a2" }, Battle.GetNextUnitsInOrder(5).Select(x => x.Unit.View.name));
	}

	[Fact]
	public void TheBattleResolvesAsSoonAsOneSideHasNoUnitsLeft()
	{
		Begin();
		var rats = Squad("0:rat");
		// With 25 health, -24 damage leaves the rat at 1, and +100 accuracy makes the single
		// attack land, which ends the battle at once.
		rats[0].Damage = -24;
		var info = Fight(Squad("0:fighter"), rats, true, false);
		Affect(Unit("fighter_a1"), CharacteristicType.Accuracy, 100);
		Attack("rat_d1");
		Assert.True(info.VictotyInfo.AttackerIsWinner);
		Assert.Equal(new[] { "rat" }, info.VictotyInfo.DefenderSurvivours.Select(x => x.SystemName));
		Assert.Equal("universal_map", Application.loadedLevelName);

		// Here the defender is the human side, and its surrender from the battle menu hands the
		// win to the attackers.
		var surrender = Fight(Squad("0:fighter"), Squad("0:rat"), false, true);
		Run("tap MenuButton");
		Run("BattleMenuNGUI OnSurrenderClick");
		Assert.True(surrender.VictotyInfo.AttackerIsWinner);
		Assert.Single(surrender.VictotyInfo.AttackerSurvivours);
		Assert.Equal("universal_map", Application.loadedLevelName);
	}

	[Fact]
	public void AurasTakeBackAllTheirEffectsAndAHitWakesTheVictimsReactions()
	{
		Begin();
		Fight(Squad("2:medic:10", "1:fighter"), Squad("2:rat"), true, true);
		var fighter = Unit("fighter_a2");
		var aura = Unit("medic_a1").GetAbilitiesByUsageType(AbilityData.UsageType.Aura).Single();
		// With this binding at chance 100 the aura grants armor_plates as well, so two effects
		// must come and go.
		aura.Info.OriginalData.SecondaryEffects[0].Add(new AbilityBinding { EffectSystemName = "armor_plates", EffectsChance = new NumericValuePicker { NumericValue = 100 }, Parameters = new List<ValuePicker>() });
		Run("tap SkipButton");
		Run("tap SkipButton");
		Run("tap MoveForwardButton");
		Run("tap MoveBackwardButton"); // back beside the medic, the fighter gets both of the aura's effects
		// Each effect adds 10 to the 60 accuracy and 10 resistance the fighter has outside the
		// aura.
		Assert.Equal(new[] { 70f, 20f }, new[] { fighter.Data.Accuracy, fighter.Data.PhysicResistance });
		for (int i = 0; i < 4; i++)
		{
			Run("tap SkipButton");
		}
		Run("tap MoveForwardButton"); // out of its range, he loses both
		Assert.Equal(new[] { 60f, 10f }, new[] { fighter.Data.Accuracy, fighter.Data.PhysicResistance });

		Fight(Squad("0:fighter"), Squad("0:rat"), true, false);
		var rat = Unit("rat_d1");
		// a rat that licks its wounds when hit
		var licking = GameCore.DataBase.Abilities["heal"];
		licking.Type = AbilityData.UsageType.OnDamageRecieved;
		licking.Target = AbilityData.TargetType.Self;
		rat.AddAbility(new AbilityInfo(licking, rat.Data), rat, false);
		Affect(Unit("fighter_a1"), CharacteristicType.Accuracy, 100);
		Attack("rat_d1");
		// The heal gives a quarter of max health (see DataTests): 25 / 4 = 6.25, logged as +6.
		Assert.Contains("rat_d1: +6 health", _log);
	}

	[Fact]
	public void TheCameraLeavesACloseUpForTheViewItWasAskedToReturnTo()
	{
		Begin();
		Fight(Squad("0:fighter"), Squad("0:rat"), true, true);
		var camera = BattleCamera.Instance;
		camera.Initialize(new GameObject("CameraLevel").AddComponent<CameraLevelSettings>());
		var view = new Vector3(3f, 10f, -12f);
		camera.ControlledCamera.fieldOfView = 30f;
		// After the frames run out, the camera must sit exactly at the asked view with the asked
		// field of view, not partway there.
		camera.StartCoroutine(camera.UnFocus(view, 50f));
		Host.RunUntilIdle();
		Assert.Equal(view, camera.ControlledCamera.transform.position);
		Assert.Equal(50f, camera.ControlledCamera.fieldOfView);
	}
}
