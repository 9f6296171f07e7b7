using System.Collections.Generic;
using System.Linq;

public class UnitOriginalData
{
    public string SysName;
    public string LocalizationKey;
    public string AvatarName;
    public string ModelName;

    public int Health;
    public int Initiative;
    public int ActionPoints;
    public int Accuracy;
    public int Evasion;
    /// <summary>
    /// Physic, fire, electric, poison
    /// </summary>
    public List<int> Resistance;

    public int Salary;
    /// <summary>
    /// Cost to hire at each level, indexed by level
    /// </summary>
    public List<int> HireCost;
    /// <summary>
    /// Experience needed for level 2, 3, ...
    /// </summary>
    public List<int> XpLvls;
    /// <summary>
    /// Experience for killing the unit at level 1, 2, ...
    /// </summary>
    public List<int> KillXp;

    public List<UnitAbility> Abilities;

    /// <summary>
    /// Counts the thresholds reached, so their order does not matter. With XpLvls 100 and 250, 0
    /// exp gives level 1, 100 gives level 2 and 300 gives level 3.
    /// </summary>
    public int GetLevel(int exp)
    {
        return XpLvls.Count(x => exp >= x) + 1;
    }

    /// <summary>
    /// Shallow copy: the lists are shared with this instance, so editing a list in one copy edits
    /// it in the other.
    /// </summary>
    public UnitOriginalData GetCopy()
    {
        return (UnitOriginalData)MemberwiseClone();
    }
}

/// <summary>
/// Ability that a unit gains on reaching UnitLevel, at ability level StartLevel.
/// </summary>
public class UnitAbility
{
    public string SysName;
    public int UnitLevel;
    public int StartLevel;
    public UnitSounds VoiceSound;

    public bool Check(UnitOriginalData unit, int level)
    {
        return level >= UnitLevel;
    }
}
