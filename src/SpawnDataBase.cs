/*
 * Reads spawn table rows into SpawnOriginalData for the campaign index passed to the base, keyed
 * by system name. Condition and behaviour columns go through GlobalParser, and Delay, Period and
 * Charges are read as integers.
 */
using Metro2033.Parser;

/// <summary>
/// SystemName;Tag;Place;OpenCondition;CloseCondition;Behaviour;Delay;Period;Charges;Squad;Icon
/// Conditions and behaviour are written as the quests write them (GlobalParser).
/// </summary>
public class SpawnDataBase : TableDataBase<SpawnOriginalData>
{
    public SpawnDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.Spawns;

    protected override string KeyOf(SpawnOriginalData item) => item.SystemName;

    /// <summary>
    /// A row with fewer than eleven columns throws IndexOutOfRangeException, and a non-integer
    /// Delay, Period or Charges throws FormatException. A Charges value of zero or less later makes
    /// the spawn infinite.
    /// </summary>
    protected override SpawnOriginalData Parse(string[] columns)
    {
        return new SpawnOriginalData
        {
            SystemName = columns[0],
            Tag = columns[1],
            Place = columns[2],
            OpenCondition = GlobalParser.ParseCondition(columns[3]),
            CloseCondition = GlobalParser.ParseCondition(columns[4]),
            Behaviour = GlobalParser.ParseSquadBehaviour(columns[5]),
            Delay = int.Parse(columns[6]),
            Period = int.Parse(columns[7]),
            Charges = int.Parse(columns[8]),
            Squad = columns[9],
            Incon = columns[10]
        };
    }
}
