/*
 * Gives TableDataBase the path of the buildings table, the key of each item and a row parser that
 * turns 15 columns into a BuildingOriginalData. List columns are split with the list separator,
 * and each bonus entry is split again into a bonus name and a value.
 */
using System;
using System.Linq;
using Metro2033.Parser;

/// <summary>
/// SysName;LocalKey;ConstructionType;ConstructionReq;Cost (money,food);BuildTime;Workers;MaxPerStation;MaxPerPlayer;
/// StorageCapacity;Income (money,food);UnitsToHire;Technologies;OtherBonuses (bonus:value);UnConstructableByPlayer
/// Lists are separated by *.
/// </summary>
public class BuildingDataBase : TableDataBase<BuildingOriginalData>
{
    public BuildingDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.Buildings;

    protected override string KeyOf(BuildingOriginalData item) => item.SysName;

    /// <summary>
    /// Reads columns by fixed index from 0 to 14, so a short row throws. Enum, number and bool
    /// columns throw on text they can't parse, and enum names match without regard to case.
    /// </summary>
    protected override BuildingOriginalData Parse(string[] columns)
    {
        return new BuildingOriginalData
        {
            SysName = columns[0],
            LocalKey = columns[1],
            ConstructionType = (ConstructionType)Enum.Parse(typeof(ConstructionType), columns[2], true),
            ConstructionReq = ParseList(columns[3], GlobalParser.SeparatorList),
            ResourceReq = ParseResources(columns[4]),
            BuildTime = int.Parse(columns[5]),
            Workers = int.Parse(columns[6]),
            MaxPerStation = int.Parse(columns[7]),
            MaxPerPlayer = int.Parse(columns[8]),
            StorageCapacity = int.Parse(columns[9]),
            ProductionAdditions = ParseResources(columns[10]),
            UnitsToHire = ParseList(columns[11], GlobalParser.SeparatorList).Select(UnitToHire.Parse).ToList(),
            Technologies = ParseList(columns[12], GlobalParser.SeparatorList),
            OtherBonusPairs = ParseList(columns[13], GlobalParser.SeparatorList).Select(ParseBonus).ToList(),
            UnConstructableByPlayer = bool.Parse(columns[14])
        };
    }

    /// <summary>
    /// The part before the concrete separator must name an OtherBonusType member, ignoring case. An
    /// entry with no second part throws.
    /// </summary>
    private static OtherBonusPair ParseBonus(string source)
    {
        string[] values = source.Split(GlobalParser.SeparatorConcrete);
        return new OtherBonusPair
        {
            Bonus = (OtherBonusType)Enum.Parse(typeof(OtherBonusType), values[0], true),
            Value = ParseFloat(values[1])
        };
    }
}
