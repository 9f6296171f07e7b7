/// <summary>
/// Small battle enums: a unit's side, a player's command, a move direction and unit animation
/// states.
/// </summary>
public enum UnitBattleSide
{
    Attacker,
    Defender
}

public enum PlayerCommands
{
    None,
    MoveForward,
    MoveBackward,
    GetInCover,
    UseAbility,
    Whait
}

public enum MoveDirection
{
    Forward,
    Backward
}

public enum UnitAnimationType
{
    None,
    Idle,
    Move,
    Attack,
    Shoot,
    Cast,
    Hit,
    Death,
    Cover,
    Uncover,
    Spawn
}
