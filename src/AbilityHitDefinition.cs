/*
 * Plain data holders describing an ability's outcome: one SingleHitDefinition per target with its
 * hit chance and effect range, and an AbilityHitDefinition grouping the hits with ability, source,
 * hit type and spawn details.
 */
using System.Collections.Generic;

public class SingleHitDefinition
{
    public float HitChance { get; set; }

    public UnitCombatController Target { get; set; }

    public float MinimumEffect { get; set; }

    public float MaximumEffect { get; set; }
}

public class AbilityHitDefinition
{
    public int Hits { get; set; }

    public bool Positive { get; set; }

    public string AbilityName { get; set; }

    public AbilityData.Source Source { get; set; }

    public AbilityHitType HitType { get; set; }

    public bool IsSpawn { get; set; }

    public string SpawnName { get; set; }

    /// <summary>
    /// MainHit and AdditionalHits share the SingleHitDefinition type, so each hit carries its own
    /// target, chance and effect range.
    /// </summary>
    public SingleHitDefinition MainHit { get; set; }

    public List<SingleHitDefinition> AdditionalHits  { get; set; }
}
