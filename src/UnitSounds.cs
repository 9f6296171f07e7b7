/// <summary>
/// Voice sounds a unit can play; None, the parser's default, means no voice.
/// </summary>
public enum UnitSounds
{
    None,
    Selected,
    Move,
    Cover,
    Ability1,
    Hit,
    Miss,
    Kill,
    Cookies
}
