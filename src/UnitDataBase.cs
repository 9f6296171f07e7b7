/*
 * Reads the unit table of a campaign; each row becomes a UnitOriginalData stored under its
 * SysName, with columns in the order the class summary gives. The list columns are split by the
 * shared parsers, and each ability entry is parsed by ParseAbility.
 */
using System;
using System.Linq;
using Metro2033.Parser;

/// <summary>
/// SysName;LocalizationKey;AvatarName;ModelName;Health;Initiative;ActionPoints;Accuracy;Evasion;
/// Resistance (physic,fire,electric,poison);Salary;HireCost by level;XpLvls;KillXp;
/// Abilities (name:unitLevel:abilityLevel[:voice] separated by *)
/// </summary>
public class UnitDataBase : TableDataBase<UnitOriginalData>
{
    public UnitDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.Units;

    protected override string KeyOf(UnitOriginalData item) => item.SysName;

    /// <summary>
    /// A row needs at least 15 columns (0 to 14). A shorter row throws IndexOutOfRangeException,
    /// and a number column that is not an integer throws FormatException from int.Parse.
    /// </summary>
    protected override UnitOriginalData Parse(string[] columns)
    {
        return new UnitOriginalData
        {
            SysName = columns[0],
            LocalizationKey = columns[1],
            AvatarName = columns[2],
            ModelName = columns[3],
            Health = int.Parse(columns[4]),
            Initiative = int.Parse(columns[5]),
            ActionPoints = int.Parse(columns[6]),
            Accuracy = int.Parse(columns[7]),
            Evasion = int.Parse(columns[8]),
            Resistance = ParseInts(columns[9]),
            Salary = int.Parse(columns[10]),
            HireCost = ParseInts(columns[11]),
            XpLvls = ParseInts(columns[12]),
            KillXp = ParseInts(columns[13]),
            Abilities = ParseList(columns[14], GlobalParser.SeparatorList).Select(ParseAbility).ToList()
        };
    }

    /// <summary>
    /// An entry in the form name:unitLevel:abilityLevel:voice, such as "x:2:1:Hit", gives UnitLevel
    /// 2, StartLevel 1 and VoiceSound Hit. Without a fourth value the voice is None. The voice name
    /// is matched ignoring case, an unknown name throws, and values after the fourth are ignored.
    /// </summary>
    private static UnitAbility ParseAbility(string source)
    {
        string[] values = source.Split(GlobalParser.SeparatorConcrete);
        return new UnitAbility
        {
            SysName = values[0],
            UnitLevel = int.Parse(values[1]),
            StartLevel = int.Parse(values[2]),
            VoiceSound = values.Length > 3 ? (UnitSounds)Enum.Parse(typeof(UnitSounds), values[3], true) : UnitSounds.None
        };
    }
}
