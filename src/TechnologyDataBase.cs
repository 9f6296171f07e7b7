/*
 * Loads technology entries from the technologies table, keyed by SysName, and maps the six columns
 * in order onto a TechnologyData. The cost goes through the money,food resource parser, and the
 * three list columns are split with the list separator.
 */
using Metro2033.Parser;

/// <summary>
/// SysName;LocalKey;Cost (money,food);ConstructionReq;Targets;Abilities
/// Lists are separated by *.
/// </summary>
public class TechnologyDataBase : TableDataBase<TechnologyData>
{
    public TechnologyDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.Technologies;

    protected override string KeyOf(TechnologyData item) => item.SysName;

    /// <summary>
    /// Rows with fewer than six columns throw.
    /// </summary>
    protected override TechnologyData Parse(string[] columns)
    {
        return new TechnologyData
        {
            SysName = columns[0],
            LocalKey = columns[1],
            ResourceReq = ParseResources(columns[2]),
            ConstructionReq = ParseList(columns[3], GlobalParser.SeparatorList),
            Targets = ParseList(columns[4], GlobalParser.SeparatorList),
            Abilities = ParseList(columns[5], GlobalParser.SeparatorList)
        };
    }
}
