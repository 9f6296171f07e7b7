/// <summary>
/// Enums for battle data: unit characteristics, how an ability spreads and hits, hit outcomes,
/// ability behaviours and comparison signs, plus kinds of originals, constructions and building
/// bonuses. DamageSource.Unknown gives AbilityData.Source.None a name.
/// </summary>
public enum CharacteristicType
{
    Health,
    MaxHealth,
    Initiative,
    ActionPoints,
    Evasion,
    Accuracy,
    PhysicResistance,
    FireResistance,
    ElectricResistance,
    PoisonResistance,
    Level,
    Movement
}

public enum SpreadingType
{
    Point,
    Line,
    Splash
}

public enum EffectType
{
    Attack,
    Hits,
    Projectiles
}

public enum HitType
{
    Hit,
    Miss,
    MissCovered,
    Evade
}

public enum AbilityHitType
{
    Single,
    LineFading,
    LineNoFading,
    SplashFading,
    SplashNoFading,
    FullEchelon,
    FullField
}

public enum AbilityBehavior
{
    Attack,
    Support,
    Summon
}

public enum ConditionSignType
{
    Bigger,
    BiggerOrEqual,
    Equal,
    Unequal,
    Less,
    LessOrEqual
}

public static class DamageSource
{
    public const AbilityData.Source Unknown = AbilityData.Source.None;
}

public enum OriginalType
{
    Stations,
    Barricades,
    MapObjects
}

public enum ConstructionType
{
    independent,
    upgrade
}

public enum OtherBonusType
{
    addCover,
    addTurrel,
    healthRegen
}
