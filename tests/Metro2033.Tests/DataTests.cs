/*
 * Checks the data tables each campaign loads and the value arithmetic built on them, without
 * booting the game. Load sets MenuLoader.CampaignIndex before GameCore.Create builds the tables,
 * and every test then reads GameCore.DataBase. Dispose puts the static index back to 0 so later
 * tests start from campaign 0. The tests resolve every cross-reference between units, abilities,
 * squads, buildings and technologies, compute value pickers with worked numbers, and read
 * abilities and buildings back with their effects, conditions and requirements.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : IDisposable
{
	public void Dispose()
	{
		MenuLoader.CampaignIndex = 0;
	}

	private static DataBase Load(int campaign)
	{
		MenuLoader.CampaignIndex = campaign;
		GameCore.Create(campaign);
		return GameCore.DataBase;
	}

	private static ValuePicker N(float value)
	{
		return new NumericValuePicker { NumericValue = value };
	}

	[Theory]
	[InlineData(0)]
	[InlineData(1)]
	public void EachCampaignLoadsItsTablesAndEveryNameTheyUseResolves(int campaign)
	{
		DataBase db = Load(campaign);

		Assert.Equal("unit-machinegun", db.Units["turrel"].AvatarName);
		Assert.True(db.Units["turrel"].XpLvls.Count > 5);
		// Unknown names give null rather than throwing, which the NotNull checks below rely on.
		Assert.Null(db.Units["nobody"]);
		Assert.Null(db.Abilities["nothing"]);
		Assert.Null(db.Squads["no_preset"]);
		Assert.Contains(db.Buildings, x => x.SysName == "bigmart");
		// Building lookup ignores case and returns the same object for both spellings.
		Assert.Same(db.Buildings["forpost"], db.Buildings["FORPOST"]);

		// Every ability named by a unit or a technology, and every ability their secondary effects
		// bind to, must exist.
		var abilities = db.Units.SelectMany(x => x.Abilities.Select(y => y.SysName))
			.Concat(db.Technologies.SelectMany(x => x.Abilities)).ToList();
		Assert.All(abilities, x => Assert.NotNull(db.Abilities[x]));
		Assert.All(abilities.SelectMany(x => db.Abilities[x].SecondaryEffects.SelectMany(y => y)), x => Assert.NotNull(db.Abilities[x.EffectSystemName]));

		var units = db.Squads.SelectMany(x => x.Units.Select(y => y.UnitName))
			.Concat(db.Buildings.SelectMany(x => x.UnitsToHire.Select(y => y.SysName)))
			.Concat(abilities.SelectMany(x => db.Abilities[x].SpawnObjects.Select(y => y.SpawnObject)));
		Assert.All(units, x => Assert.NotNull(db.Units[x]));

		// Each technology or construction requirement of a building names either a technology or
		// another building; the name itself is the failure message.
		Assert.All(db.Buildings.SelectMany(x => x.Technologies.Concat(x.ConstructionReq)), x => Assert.True(db.Technologies[x] != null || db.Buildings[x] != null, x));
		Assert.All(db.Spawns, x => Assert.NotNull(db.Squads[x.Squad]));
		// ToDictionary throws on a repeated SystemName, so a duplicate spawn name fails here.
		Assert.Equal(db.Spawns.Count(), db.Spawns.ToDictionary(x => x.SystemName, y => y).Count);
		Assert.Contains("#hidden", new StationTags().TagsByStation("bunker")); // the station in a row's last column, with no tags column after it

		string firstSave = ((TextAsset)Resources.Load(string.Format(Constants.Paths.FirstSave, campaign))).text;
		// Entries, split on commas, semicolons and newlines, read like "kind@name@name". Building
		// names are lowercased before lookup, and a units entry names one squad preset.
		foreach (string entry in firstSave.Split(',', ';', '\n').Select(x => x.Trim()))
		{
			string[] values = entry.Split('@');
			if (values[0] == "buildings")
				Assert.All(values.Skip(1), x => Assert.NotNull(db.Buildings[x.ToLower()]));
			if (values[0] == "units")
				Assert.NotNull(db.Squads[values[1]]);
		}
	}

	[Fact]
	public void PickersComputeValueAndRangeFromNumbersParametersAndUnits()
	{
		DataBase db = Load(0);
		// 2 plus a random 1..3 gives 3 to 5. 10 divided by a random between 5 and 2 gives 10/5 = 2
		// to 10/2 = 5, whichever side holds the larger bound.
		var summ = new SummValuePicker { Left = N(2), Right = new RandomValuePicker { Left = N(1), Right = N(3) } };
		var divide = new DivideValuePicker { Left = N(10), Right = new RandomValuePicker { Left = N(5), Right = N(2) } };
		var multiply = new MultiplyValuePicker { Left = N(-3), Right = N(4) };

		Assert.Equal(new[] { 3f, 5f }, new[] { summ.MinimumValue, summ.MaximumValue });
		Assert.InRange(summ.Value, 3f, 5f);
		Assert.Equal(new[] { 2f, 5f }, new[] { divide.MinimumValue, divide.MaximumValue });
		Assert.InRange(divide.Value, 2f, 5f);
		Assert.Equal(-12f, multiply.Value);

		var sniper = new UnitData(db.Units["sniper"]);
		var target = new UnitData(db.Units["fighter"]);
		var veteran = new UnitData(new UnitXMLData(db.Units["fighter"], db.Units["fighter"].XpLvls[1]));
		Assert.Equal(3, veteran.Level);
		// The third argument replaces the max health: 200 instead of a rat's 25.
		Assert.Equal(200, new UnitData(new UnitXMLData(db.Units["rat"]), null, 200).MaxHealth);
		Assert.Equal(25, new UnitData(db.Units["rat"]).MaxHealth);

		var shot = new AbilityInfo(db.Abilities["sniper_shot"], sniper);
		// The shot's value stays 0 until a target is passed, then becomes minus half that target's
		// max health.
		Assert.Equal(0f, shot.PrimaryEffect.EffectParameter.Value);
		shot.PassRuntimeParameters(target, RuntimeValuePicker.RuntimePickerTargetType.Target);
		Assert.Equal(-target.MaxHealth / 2f, shot.PrimaryEffect.EffectParameter.Value);
		AbilityData aimed = db.Abilities["sniper_shot"];
		// PreCharge reads the caster's Level, which is 3 for the veteran. TriggerChances reads the
		// context parameter at Index 1, the only value passed, 40.
		aimed.PreCharge = new List<ValuePicker> { new RuntimeValuePicker { Target = RuntimeValuePicker.RuntimePickerTargetType.Self, Characteristic = CharacteristicType.Level } };
		aimed.TrigerChances = new List<ValuePicker> { new ParameterValuePicker { Index = 1, Type = ParameterValuePicker.ParameterType.Context } };
		var veteranShot = new AbilityInfo(aimed, veteran);
		veteranShot.PassContextParameters(new List<ValuePicker> { N(40) }, ParameterValuePicker.ParameterType.Context);
		Assert.Equal(new[] { 3, 40 }, new[] { veteranShot.PreCharge, veteranShot.TriggerChances });

		var rookieStrike = target.Abilities.First(x => x.OriginalData.SystemName == "knife_strike");
		var veteranStrike = veteran.Abilities.First(x => x.OriginalData.SystemName == "knife_strike");
		// A veteran's knife strike, at ability level 1, reaches 8 further at both ends: −12..−8
		// becomes −20..−16.
		Assert.Equal(new[] { -12f, -8f }, new[] { rookieStrike.PrimaryEffect.EffectParameter.MinimumValue, rookieStrike.PrimaryEffect.EffectParameter.MaximumValue });
		Assert.Equal(1, veteranStrike.Level);
		Assert.Equal(new[] { -20f, -16f }, new[] { veteranStrike.PrimaryEffect.EffectParameter.MinimumValue, veteranStrike.PrimaryEffect.EffectParameter.MaximumValue });

		AbilityBinding binding = db.Abilities["inspire_aura"].SecondaryEffects[0].Single();
		var inspired = new AbilityInfo(db.Abilities[binding.EffectSystemName], target);
		Assert.Equal(0f, inspired.PrimaryEffect.EffectParameter.Value);
		// The aura's effect is 0 until the binding's parameters are passed, then gives 10
		// accuracy.
		inspired.PassContextParameters(binding.Parameters, ParameterValuePicker.ParameterType.Context);
		Assert.Equal(10f, inspired.PrimaryEffect.EffectParameter.Value);
		Assert.Equal(CharacteristicType.Accuracy, inspired.PrimaryEffect.Characteristic);
	}

	[Fact]
	public void AbilitiesAndBuildingsReadBackWithEffectsConditionsAndRequirements()
	{
		DataBase db = Load(0);
		var medic = new UnitData(db.Units["medic"]);
		var patient = new UnitData(db.Units["fighter"]);
		AbilityInfo heal = medic.Abilities.Single(x => x.OriginalData.SystemName == "heal");
		Assert.Equal(AbilityData.TargetType.Friend, heal.OriginalData.Target);
		Assert.Equal(2, heal.Charges);
		heal.PassRuntimeParameters(patient, RuntimeValuePicker.RuntimePickerTargetType.Target);
		// Heal's condition fails at full health and holds once 20 damage is taken; its value is a
		// quarter of max health.
		Assert.False(heal.CheckCondition());
		patient.TakeDamage(-20, AbilityData.Source.None);
		Assert.True(heal.CheckCondition());
		Assert.Equal(patient.MaxHealth - 20, patient.GetParameter(CharacteristicType.Health, true));
		Assert.Equal(patient.MaxHealth / 4f, heal.PrimaryEffect.EffectParameter.Value);

		Assert.Equal(SpreadingType.Line, db.Abilities["shotgun_blast"].PrimaryEffect[0].Spreading);
		Assert.Equal(4f, db.Abilities["shotgun_blast"].PrimaryEffect[0].SpreadingParameter.Value);
		Assert.Equal(AbilityData.UsageType.Aura, db.Abilities["inspire_aura"].Type);
		Assert.Equal(AbilityBehavior.Summon, db.Abilities["build_turrel"].Behaviour);
		Assert.Equal("turrel", new AbilityInfo(db.Abilities["build_turrel"], patient).SpawnObjects.SpawnObject);
		Assert.Equal(AbilityData.MovementType.Covered, patient.MovementType);
		// A bonus ability added through a copy of the XML data stays off the original, so only
		// armor_plates is listed.
		patient.AddBonusAbility(db.Abilities["armor_plates"], false);
		new UnitData(patient.GetXmlDataCopy()).AddBonusAbility(db.Abilities["field_rations"], false);
		Assert.Equal(new List<string> { "armor_plates" }, patient.XmlData.BonusAbilities);
		// Each lookup builds a new object, so callers may change what they get.
		Assert.NotSame(db.Abilities["heal"], db.Abilities["heal"]);

		BuildingOriginalData barracks = db.Buildings["barracks"];
		UnitToHire sniper = barracks.UnitsToHire.Single(x => x.SysName == "sniper");
		Assert.Equal(2, sniper.Level);
		Assert.Equal(FactionRelation.Friendly, sniper.RelationRequirement.FactionRelation);
		Assert.Equal(new List<string> { "armor_plates", "field_rations" }, barracks.Technologies);
		Assert.Equal(60f, barracks.ResourceReq.Money);

		BuildingOriginalData upgrade = db.Buildings["barracks_2"];
		Assert.Equal(ConstructionType.upgrade, upgrade.ConstructionType);
		Assert.Equal(new List<string> { "barracks" }, upgrade.GetUpgradeDependences());
		Assert.Equal(new[] { OtherBonusType.addCover, OtherBonusType.addTurrel }, db.Buildings["barricade"].OtherBonusPairs.Select(x => x.Bonus));
		Assert.True(db.Buildings["forpost_hanse"].IsForpost());
		Assert.Equal(new List<string> { "all" }, db.Technologies["armor_plates"].Targets);
	}
}
