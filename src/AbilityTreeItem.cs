/// <summary>
/// Ability that a unit has at its current level.
/// </summary>
public class AbilityTreeItem
{
    public string abilityName;

    public int Level;

    public UnitSounds VoiceSound;
}
