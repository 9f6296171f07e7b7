/*
 * Keeps an aura up to date. Each Execute run finds the living units in range of the owner's
 * echelon, keeping friends or enemies according to the ability's target type. It strips granted
 * abilities from units that dropped out and grants the secondary effects to units not yet covered.
 * _givenBuffes records every grant so that later runs and ClearGeivenBuffes can undo them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class AuraAbility : Ability
{
	/// <summary>
	/// Holds one entry per granted ability, so a unit appears once for each secondary effect it
	/// received.
	/// </summary>
	List<BuffInfo> _givenBuffes = new List<BuffInfo>();
	
	public AuraAbility(AbilityInfo info, UnitCombatController owner, UnitCombatController initiator) : base(info, owner, initiator)
	{
	}
	
	class BuffInfo
	{
		public UnitCombatController Unit { get; set; }
		public Ability Ability { get; set; }
	}
	
	public void ClearGeivenBuffes()
	{
		foreach (var buff in _givenBuffes)
		{
			buff.Unit.RemoveAbility(buff.Ability);
		}
		_givenBuffes.Clear();
	}
	
	public override IEnumerator Execute(UnitCombatController target, bool triggerSecondaryEffects = true, bool applyDamage = true)
	{
		if (Owner.Data.IsAlive == false)
		{
			yield break;
		}
		
		// align units, who should get buff
		var affectUnits =
			BattleController.SelectUnitsWithRange(Owner.Echelon, Info.Range).Where(x => x.Data.IsAlive).ToList();
				
		if (Info.OriginalData.Target == AbilityData.TargetType.Friend)
		{
			affectUnits = affectUnits.Where(x => x.Side == Owner.Side).ToList();
		}
		else
		{
			affectUnits = affectUnits.Where(x => x.Side != Owner.Side).ToList();
		}						
				
		// remove buff to units, who shouldn't have them now		
		var badGuys = _givenBuffes.Select(x => x.Unit).Where(x => !affectUnits.Contains(x)).ToList();
				
		// badGuys lists a unit once per entry it has, so with two entries the loop runs twice and
		// each pass removes one entry.
		foreach(var badGuy in badGuys) 
		{
			var badBuff = _givenBuffes.FirstOrDefault(x => x.Unit == badGuy);
			if(badBuff != null)
			{
				badGuy.RemoveAbility(badBuff.Ability);
			}
			
			_givenBuffes.Remove(badBuff);
		}
		
		// give buff to any unit who doensn't have it	
		var finalUnits = affectUnits.Except(_givenBuffes.Select(x => x.Unit)).ToList();
		foreach(var unit in finalUnits)
		{
			foreach (var effect in Info.SecondaryEffects)
			{
				if (effect == null || string.IsNullOrEmpty(effect.EffectSystemName))
				{
					continue;
				}

				var originalInfo = GameCore.DataBase.Abilities[effect.EffectSystemName];
				
				// Condition is evaluated against the Execute target, not against the unit
				// receiving the buff.
				if (Condition(target) == false)
				{
					continue;
				}
				
				var info = new AbilityInfo(originalInfo, unit.Data, Info.Level);
				
				info.PassRuntimeParameters(Owner.Data, RuntimeValuePicker.RuntimePickerTargetType.Self);
				info.PassRuntimeParameters(unit.Data, RuntimeValuePicker.RuntimePickerTargetType.Target);
				info.PassContextParameters(effect.Parameters, ParameterValuePicker.ParameterType.Context);

				var ability = unit.AddAbilityByAura(info, Owner, this);

				_givenBuffes.Add(new BuffInfo() { Unit = unit, Ability = ability });
			}
		}
		
		// Drops records whose unit or granted ability is null.
		_givenBuffes.RemoveAll(x => x.Unit == null || x.Ability == null);
		
		yield return null;
	}
}
