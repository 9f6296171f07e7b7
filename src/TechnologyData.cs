using System.Collections.Generic;

public class TechnologyData : Purchasable
{
    /// <summary>
    /// Units that get the abilities: their system names, "all", or "squad" for the squads hired at the station
    /// </summary>
    public List<string> Targets;
    public List<string> Abilities;
}
