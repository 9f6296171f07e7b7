/*
 * Adds a unit or a cover to the owner's own echelon. PreviewEffect reports one certain, positive
 * hit carrying the spawn name. Execute runs the spawn the battle allows: a unit when the spawn
 * object names a unit in the database, and a cover otherwise. Execute waits for that spawn to
 * finish and only then sets the cooldown and spends a charge.
 */
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An ability that calls a unit, or a barricade where its spawn object is no unit, onto the owner's echelon.
/// </summary>
public class SpawnAbility : Ability
{
    public SpawnAbility(AbilityInfo info, UnitCombatController owner, UnitCombatController initiator) : base(info, owner, initiator)
    {
    }

    public override AbilityHitDefinition PreviewEffect(UnitCombatController target)
    {
        return new AbilityHitDefinition
        {
            IsSpawn = true,
            Positive = true,
            Hits = 1,
            AbilityName = Info.OriginalData.LocalizationKey,
            SpawnName = Info.SpawnObjects.SpawnObject,
            HitType = AbilityHitType.Single,
            MainHit = new SingleHitDefinition { Target = target, HitChance = 100f },
            AdditionalHits = new List<SingleHitDefinition>()
        };
    }

    public override IEnumerator Execute(UnitCombatController target, bool triggerSecondaryEffects = true, bool applyDamage = true)
    {
        // If any check fails, Execute ends without starting a cooldown or using a charge.
        if (!Charged || !Owner.Data.IsAlive || !BattleController.CanSpawn(Owner))
        {
            yield break;
        }
        SpawnObjectData spawn = Info.SpawnObjects;
        if (GameCore.DataBase.Units[spawn.SpawnObject] != null)
        {
            // The spawn runs as a coroutine on the owner's view, and this ability waits for it to
            // finish.
            yield return Owner.View.StartCoroutine(BattleController.SpawnUnit(Owner, spawn.SpawnObject, Owner.Side, Owner.Echelon,
                Info.ActionAnimation, Info.OriginalData.MoveToSpawn, spawn.Level));
        }
        else
        {
            yield return Owner.View.StartCoroutine(BattleController.SpawnCover(Owner.Echelon));
        }
        // A recharge of zero or less leaves Cooldown as it was.
        if (Info.Recharge > 0)
        {
            Cooldown = Info.Recharge;
        }
        DecreaseCharges();
    }
}
