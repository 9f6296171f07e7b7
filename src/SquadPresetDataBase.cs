/*
 * Reads squad preset rows keyed by SysName. The AI name parses case-insensitively, and each unit
 * entry splits by GlobalParser's separators into echelon, unit name and experience.
 */
using System;
using System.Linq;
using Metro2033.Parser;

/// <summary>
/// SysName;SquadAiName;Units (echelon:unit:exp separated by *)
/// </summary>
public class SquadPresetDataBase : TableDataBase<SquadPreset>
{
    public SquadPresetDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.SquadPresets;

    protected override string KeyOf(SquadPreset item) => item.SysName;

    protected override SquadPreset Parse(string[] columns)
    {
        return new SquadPreset
        {
            SysName = columns[0],
            SquadAiName = (SquadAiName)Enum.Parse(typeof(SquadAiName), columns[1], true),
            Units = ParseList(columns[2], GlobalParser.SeparatorList).Select(ParseUnit).ToList()
        };
    }

    private static SquadPresetUnit ParseUnit(string source)
    {
        string[] values = source.Split(GlobalParser.SeparatorConcrete);
        // An entry with fewer than three fields throws IndexOutOfRangeException, and a non-numeric
        // echelon or experience throws FormatException.
        return new SquadPresetUnit { Echelon = int.Parse(values[0]), UnitName = values[1], Exp = int.Parse(values[2]) };
    }
}
