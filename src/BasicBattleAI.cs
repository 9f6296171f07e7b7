/*
 * Picks a battle action for a bot's unit by trying every manual ability on every target it can
 * select. Each try is scored by its expected health effect, or a flat worth for spawns, and the
 * best positive score wins. Otherwise GetMoveCommand falls back to moving forward, then taking
 * cover, then waiting.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bot side's choice for its active unit: the ability and target worth most, else a move.
/// </summary>
public class BasicBattleAI
{
    private const float OtherEffectWorth = 1f;
    private const float SpawnWorth = 5f;

    public class AbilitySuggestion
    {
        public AbilitySuggestion(Ability ability, UnitCombatController target)
        {
            Ability = ability;
            Target = target;
        }

        public Ability Ability { get; private set; }
        public UnitCombatController Target { get; private set; }
    }

    protected BattleController Controller
    {
        get { return BattleCore.BattleController; }
    }

    public AbilitySuggestion GetAbilityForUnit(UnitCombatController unit)
    {
        AbilitySuggestion best = null;
        // Starting at zero means only a positive score makes a suggestion; when nothing scores
        // above zero the method returns null.
        float bestScore = 0f;
        foreach (Ability ability in unit.GetAbilitiesByUsageType(AbilityData.UsageType.Manual, true))
        {
            foreach (UnitCombatController target in ability.SelectUnitsForExecute())
            {
                // A spawn scores 5 only when the controller lets this unit spawn; other abilities
                // are scored from a preview on this target.
                float score = ability is SpawnAbility ? (Controller.CanSpawn(unit) ? SpawnWorth : 0f) : Score(ability, ability.PreviewEffect(target));
                // The strict comparison keeps the first of equal scores.
                if (score > bestScore)
                {
                    bestScore = score;
                    best = new AbilitySuggestion(ability, target);
                }
            }
        }
        if (best != null)
        {
            // an ability reads its target's values from the last preview
            best.Ability.PreviewEffect(best.Target);
        }
        return best;
    }

    /// <summary>
    /// Expected health taken from an enemy or given to a wounded friend; other effects are worth a little.
    /// </summary>
    protected virtual float Score(Ability ability, AbilityHitDefinition preview)
    {
        return ExpectedEffect(ability, preview);
    }

    protected float ExpectedEffect(Ability ability, AbilityHitDefinition preview)
    {
        SingleHitDefinition hit = preview.MainHit;
        // HitChance is a percentage: 80 becomes 0.8, and values above 100 are capped at 1.
        float chance = Mathf.Clamp01(hit.HitChance / 100f);
        // The mean of minimum and maximum, taken as a magnitude and times the number of hits; a
        // minimum of -6, a maximum of -10 and 2 hits give 16.
        float effect = Mathf.Abs(hit.MinimumEffect + hit.MaximumEffect) / 2f * preview.Hits;
        UnitData target = hit.Target.Data;
        // Zero effects and effects on other characteristics are worth 1 times the chance.
        if (effect <= 0f || ability.Info.PrimaryEffect.Characteristic != CharacteristicType.Health)
        {
            return OtherEffectWorth * chance;
        }
        if (preview.Positive)
        {
            // Healing counts only missing health, so 16 healing on a unit at 45 of 50 with chance
            // 0.8 scores 4.
            return Mathf.Min(effect, target.MaxHealth - target.Health) * chance;
        }
        // Damage counts at most the health left, so overkill adds nothing.
        return Mathf.Min(effect, target.Health) * chance;
    }

    public virtual PlayerCommands GetMoveCommand(UnitCombatController unit)
    {
        if (Controller.CanMoveAtDirection(MoveDirection.Forward, unit))
        {
            return PlayerCommands.MoveForward;
        }
        if (Controller.CanCover(unit))
        {
            return PlayerCommands.GetInCover;
        }
        return PlayerCommands.Whait;
    }
}
