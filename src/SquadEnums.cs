/// <summary>
/// Enums for squad type, name, behaviour and AI kind. In SquadName, NONE is an alias of None, both
/// equal to zero, and SquadNames.NONE exposes that value as a constant.
/// </summary>
public enum SquadType
{
    Garissoned,
    Assault,
    Anchor
}

public enum SquadName
{
    None = 0,
    NONE = None,
    Light,
    WayFinders,
    Assassins,
    Maradeur,
    TunnelCrazy,
    Anchor
}

public static class SquadNames
{
    public const SquadName NONE = SquadName.NONE;
}

public enum SquadBehaviour
{
    None,
    Attack,
    Patrol,
    Hunt
}

public enum SquadAiName
{
    Basic,
    Pack,
    Coordinated
}
