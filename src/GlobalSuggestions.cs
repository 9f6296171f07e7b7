/*
 * Suggestion types describe which stations, units, spawns, squads, factions or behaviours a parsed
 * entry refers to. Their Init methods turn tags, Any flags, Playable and random counts into
 * concrete lists drawn from station tags, the game database or the current map.
 */
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;

public interface IListSuggestion
{
    List<string> Names { get; set; }
}

public interface IAnySuggestion : IListSuggestion
{
    bool Any { get; set; }
}

public interface IRandomSuggestion : IListSuggestion
{
    int RandomCount { get; set; }
}

public interface ITagSuggestion
{
    string Tag { get; set; }
}

public class StationSuggestion : IAnySuggestion, IRandomSuggestion, ITagSuggestion
{
    public List<string> Names { get; set; }
    public bool Any { get; set; }
    public int RandomCount { get; set; }
    public string Tag { get; set; }
    public bool Closest { get; set; }
    public Faction FactionFrom { get; set; }
    public Faction FactionTo { get; set; }

    public void Init()
    {
        if (Tag != null)
        {
            // The tag is lowercased and given the parser's tag prefix before the lookup, and the
            // result replaces any listed Names.
            Names = GlobalSettings.StationTags.StationsByTag(GlobalParser.PrefixTag + Tag.ToLower());
        }

        // A random pick with no names to choose from draws on every map point that holds a
        // station.
        if (RandomCount > 0 && Names.Count == 0)
        {
            Names = MapCore.Map.MapPoints.Where(x => x.GetStation() != null).Select(x => x.SysName).ToList();
        }

        Names = GlobalCP.TakeRandom(Names, RandomCount);
    }
}

public class UnitSuggestion : IAnySuggestion, IRandomSuggestion, ITagSuggestion
{
    public List<string> Names { get; set; }
    public bool Any { get; set; }
    public int RandomCount { get; set; }
    public string Tag { get; set; }

    public void Init()
    {
        if (Tag != null)
        {
            // The tag is a case-insensitive prefix of unit system names, so rat matches both rat1
            // and RAT2.
            Names = GameCore.DataBase.Units.Select(x => x.SysName).Where(x => x.StartsWith(Tag, System.StringComparison.OrdinalIgnoreCase)).ToList();
        }

        Names = GlobalCP.TakeRandom(Names, RandomCount);
    }
}

public class SpawnSuggestion : IAnySuggestion, ITagSuggestion
{
    public List<string> Names { get; set; }
    public bool Any { get; set; }
    public string Tag { get; set; }

    public void Init()
    {
        if (Tag != null)
        {
            // Spawns match the tag exactly, case included, unlike units.
            Names = GameCore.DataBase.Spawns.Where(x => x.Tag == Tag).Select(x => x.SystemName).ToList();
        }
    }
}

public class SquadSuggestion : IAnySuggestion
{
    public List<string> Names { get; set; }
    public bool Any { get; set; }

    public void Init()
    {
        // Any with no listed names widens to every squad in the database.
        if (Any && Names.Count == 0)
        {
            Names = GameCore.DataBase.Squads.Select(x => x.SysName).ToList();
        }
    }
}

public class FactionSuggestion
{
    public List<Faction> Factions { get; set; }
    public bool Any { get; set; }
    public bool Playable { get; set; }

    public void Init()
    {
        if (Playable)
        {
            // Playable replaces the listed factions with those of the human players on the map.
            Factions = MapCore.Map.Players.Where(x => x.IsHuman).Select(x => x.Faction).ToList();
        }
    }
}

public class SquadBehaviourSuggestion
{
    public List<SquadBehaviourDefinition> Behaviours { get; set; }
    public bool Any { get; set; }

    public void Init()
    {
        // Null targets become empty strings, and targets already set are kept.
        foreach (SquadBehaviourDefinition behaviour in Behaviours.Where(x => x.Target == null))
        {
            behaviour.Target = string.Empty;
        }
    }

    public class SquadBehaviourDefinition
    {
        public SquadBehaviour Behaviour { get; set; }
        public string Target { get; set; }
    }
}
