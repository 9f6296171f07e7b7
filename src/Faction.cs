/// <summary>
/// Map factions and relation levels spaced 20 apart, from War at 0 to Ally at 80. Relation exposes
/// the same levels as constants.
/// </summary>
public enum Faction
{
    None,
    Wild,
    Hanse,
    Reich,
    Red,
    Bandit,
    Independent,
    Neutral,
    Spectator
}

public enum FactionRelation
{
    War = 0,
    Hostile = 20,
    Neutral = 40,
    Friendly = 60,
    Ally = 80
}

public static class Relation
{
    public const FactionRelation War = FactionRelation.War;
    public const FactionRelation Hostile = FactionRelation.Hostile;
    public const FactionRelation Neutral = FactionRelation.Neutral;
    public const FactionRelation Friendly = FactionRelation.Friendly;
    public const FactionRelation Ally = FactionRelation.Ally;
}
