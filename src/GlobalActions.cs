/*
 * Implements script actions that a GlobalAction runs against the game state. Each action's Init
 * splits its source text into positional arguments and parses them into fields, and
 * InternalExecute later reads those fields to change quest variables, faction relations, squads,
 * units, stations, resources or spawns. Target sets are chosen through GlobalCP: a broad pick is
 * narrowed by successive faction, station or behaviour checks, and the action returns early as
 * soon as a filter leaves nothing. Variable actions write either to the quest manager's shared
 * DataContext or to the LocalDataContext passed in, depending on the prefix of the variable name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;

using UnityEngine;

using Object = UnityEngine.Object;

/// <summary>
/// Assigns a fixed integer to a quest variable. The source is "variable, value".
/// </summary>
public class SetVariableAction : GlobalAction
{
    private string _variable = string.Empty;
    private VariablesType _variableType;
    private int _value;

    protected override void Init(string source)
    {
        // RemoveEmptyEntries drops empty arguments, so an empty slot shifts every later argument
        // down by one index.
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        // A name with the global prefix is stored in the quest manager's shared context. Any other
        // name has the local prefix cut off and is stored in the context passed to
        // InternalExecute.
        if (arguments[0].StartsWith(GlobalParser.PrefixGlobal))
        {
            _variableType = VariablesType.Global;
            _variable = GlobalParser.Cut(GlobalParser.PrefixGlobal, arguments[0]);
        }
        else
        {
            _variableType = VariablesType.Local;
            _variable = GlobalParser.Cut(GlobalParser.PrefixLocal, arguments[0]);
        }

        // Convert.ToInt32 throws when the second argument is not an integer.
        _value = Convert.ToInt32(arguments[1]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        if (_variableType == VariablesType.Global)
        {
            MapCore.QuestManager.DataContext.SetValue(_variable, _value);
        }
        else
        {
            context.SetValue(_variable, _value);
        }
    }
}

/// <summary>
/// Adds a signed delta to a quest variable, with the same argument layout and prefix rules as
/// SetVariableAction.
/// </summary>
public class ChangeVariableAction : GlobalAction
{
    private string _variable = string.Empty;
    private VariablesType _variableType;
    private int _value;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        if (arguments[0].StartsWith(GlobalParser.PrefixGlobal))
        {
            _variableType = VariablesType.Global;
            _variable = GlobalParser.Cut(GlobalParser.PrefixGlobal, arguments[0]);
        }
        else
        {
            _variableType = VariablesType.Local;
            _variable = GlobalParser.Cut(GlobalParser.PrefixLocal, arguments[0]);
        }

        _value = Convert.ToInt32(arguments[1]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        int current = 0;

        // The new value is the current value plus the delta. For example, a current value of 5
        // with a value of -2 stores 3.
        if (_variableType == VariablesType.Global)
        {
            current = MapCore.QuestManager.DataContext.GetValue(_variable);
            MapCore.QuestManager.DataContext.SetValue(_variable, _value + current);
        }
        else
        {
            current = context.GetValue(_variable);
            context.SetValue(_variable, _value + current);
        }
    }
}

/// <summary>
/// Sets the relation between two factions to the same value in both directions. The source is
/// "faction, faction, value".
/// </summary>
public class SetReputationAction : GlobalAction
{
    private Faction _firstFaction;
    private Faction _secondFaction;
    private int _value;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _firstFaction = GlobalParser.ParseEnumFaction(arguments[0]);
        _secondFaction = GlobalParser.ParseEnumFaction(arguments[1]);
        _value = Convert.ToInt32(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        Player first = MapCore.Map.GetPlayer(_firstFaction);
        Player second = MapCore.Map.GetPlayer(_secondFaction);

        // Nothing happens if either faction has no player on the map, or if both resolve to the
        // same player.
        if (first == null || second == null || first == second)
        {
            return;
        }

        first.SetRelations(_secondFaction, _value);
        second.SetRelations(_firstFaction, _value);
    }
}

/// <summary>
/// Like SetReputationAction, but adds the value to the existing relation on both sides instead of
/// replacing it.
/// </summary>
public class ChangeReputationAction : GlobalAction
{
    private Faction _firstFaction;
    private Faction _secondFaction;
    private int _value;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _firstFaction = GlobalParser.ParseEnumFaction(arguments[0]);
        _secondFaction = GlobalParser.ParseEnumFaction(arguments[1]);
        _value = Convert.ToInt32(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        Player first = MapCore.Map.GetPlayer(_firstFaction);
        Player second = MapCore.Map.GetPlayer(_secondFaction);

        if (first == null || second == null || first == second)
        {
            return;
        }

        first.IncreaseRelation(_secondFaction, _value);
        second.IncreaseRelation(_firstFaction, _value);
    }
}

/// <summary>
/// Adds newly created units to squads. The source is "units, station, faction".
/// </summary>
public class AddUnitAction : GlobalAction
{
    private UnitSuggestion _unit;
    private StationSuggestion _station;
    private FactionSuggestion _faction;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _unit = GlobalParser.ParseSuggestionUnit(arguments[0]);
        _station = GlobalParser.ParseSuggestionStation(arguments[1]);
        _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        // Candidates are visible or garrisoned squads that are not full and belong to the faction.
        // The station filter is applied in a second step.
        List<Squad> squads = MapCore.Map.Squads.Where(x => x.IsVisible || x.SquadType == SquadType.Garissoned).ToList();
        squads = squads.Where(x => !x.IsFull && GlobalCP.CheckSquadByFaction(x, _faction)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        squads = squads.Where(x => GlobalCP.CheckSquadByStation(x, _station)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        // Each picked entry becomes one new UnitData placed into a squad.
        List<UnitOriginalData> originalDatas = GlobalCP.PickUnits(_unit);

        if (originalDatas.Count < 1)
        {
            return;
        }

        // Squads are grouped by faction and then by map point, so every faction/point group
        // receives its own full set of picked units.
        foreach (IGrouping<Faction, Squad> faction in squads.GroupBy(x => x.Player.Faction))
        {
            foreach (IGrouping<MapPoint, Squad> currentPoint in faction.GroupBy(x => x.CurrentPoint))
            {
                for (int i = 0; i < originalDatas.Count; i++)
                {
                    // The first non-full squad is looked up again for every unit, so when one
                    // squad fills up the next one in the group takes over. For example, with two
                    // units picked and a single squad that has one free slot, the first unit is
                    // added and the loop then breaks.
                    Squad currentSquad = currentPoint.FirstOrDefault(x => !x.IsFull);

                    if (currentSquad != null)
                    {
                        currentSquad.AddNewUnit(new UnitData(originalDatas[i]), -1);
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
    }
}

/// <summary>
/// Removes units from squads. The source is "units, station, faction".
/// </summary>
public class KillUnitAction : GlobalAction
{
    private UnitSuggestion _unit;
    private StationSuggestion _station;
    private FactionSuggestion _faction;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _unit = GlobalParser.ParseSuggestionUnit(arguments[0]);
        _station = GlobalParser.ParseSuggestionStation(arguments[1]);
        _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        List<Squad> squads = GlobalCP.PickSquads();
        squads = squads.Where(x => GlobalCP.CheckSquadByFaction(x, _faction)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        squads = squads.Where(x => GlobalCP.CheckSquadByStation(x, _station)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        // This tracks how many units of each system name have been removed so far, across every
        // squad and group in this run.
        List<string> attached = new List<string>();

        foreach (IGrouping<Faction, Squad> faction in squads.GroupBy(x => x.Player.Faction))
        {
            foreach (IGrouping<MapPoint, Squad> currentPoint in faction.GroupBy(x => x.CurrentPoint))
            {
                foreach (Squad squad in currentPoint)
                {
                    // The matching units are copied into a list first, so that removing them from
                    // squad.Units does not disturb the loop over them.
                    List<UnitData> units = squad.Units.Where(unit => GlobalCP.CheckUnit(unit, _unit)).ToList();

                    foreach (UnitData unit in units)
                    {
                        // When the suggestion accepts any unit, every matching unit in every
                        // selected squad is removed.
                        if (_unit.Any)
                        {
                            squad.RemoveUnit(unit);
                        }
                        else
                        {
                            // Otherwise each name is removed at most as many times as it appears
                            // in the suggestion. With Names = [a, a, b], at most two "a" units and
                            // one "b" unit are removed in total.
                            if (attached.Count(x => x == unit.UnitOriginalData.SysName) < _unit.Names.Count(x => x == unit.UnitOriginalData.SysName))
                            {
                                attached.Add(unit.UnitOriginalData.SysName);

                                squad.RemoveUnit(unit);
                            }
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// Gives stations to a new owner. The source is "station, previous owner, new owner".
/// </summary>
public class AddStationAction : GlobalAction
{
    private StationSuggestion _station;
    private FactionSuggestion _previousOwner;
    private Faction _nextOwner;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _station = GlobalParser.ParseSuggestionStation(arguments[0]);
        _previousOwner = GlobalParser.ParseSuggestionFaction(arguments[1]);
        _nextOwner = GlobalParser.ParseEnumFaction(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        List<Station> stations = GlobalCP.PickStations(_station);
        // Only stations whose current owner matches the previous-owner suggestion are kept.
        stations = stations.Where(x => GlobalCP.CheckStationByFaction(x, _previousOwner)).ToList();

        if (stations.Count < 1)
        {
            return;
        }

        // The first player whose faction is the new owner is used for every selected station.
        Player nextPlayer = MapCore.Map.Players.FirstOrDefault(x => x.Faction == _nextOwner);

        foreach (Station station in stations)
        {
            // Stations already owned by that player are left untouched.
            if (station.Owner == nextPlayer)
            {
                continue;
            }

            // A settled station changes hands, and an unsettled one is settled for the new owner.
            if (station.IsSettled())
            {
                station.ChangeOwner(nextPlayer);
            }
            else
            {
                station.SettleStation(nextPlayer);
            }
        }
    }
}

/// <summary>
/// Grants experience to units. The source is "units, station, faction, amount". Unit selection and
/// per-name quotas work as in KillUnitAction.
/// </summary>
public class AddExpAction : GlobalAction
{
    private FactionSuggestion _faction;
    private UnitSuggestion _unit;
    private StationSuggestion _station;
    private int _value;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _unit = GlobalParser.ParseSuggestionUnit(arguments[0]);
        _station = GlobalParser.ParseSuggestionStation(arguments[1]);
        _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
        _value = int.Parse(arguments[3]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        List<Squad> squads = GlobalCP.PickSquads();
        squads = squads.Where(x => GlobalCP.CheckSquadByFaction(x, _faction)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        squads = squads.Where(x => GlobalCP.CheckSquadByStation(x, _station)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        List<string> attached = new List<string>();

        foreach (IGrouping<Faction, Squad> faction in squads.GroupBy(x => x.Player.Faction))
        {
            foreach (IGrouping<MapPoint, Squad> currentPoint in faction.GroupBy(x => x.CurrentPoint))
            {
                foreach (Squad squad in currentPoint)
                {
                    List<UnitData> units = squad.Units.Where(unit => GlobalCP.CheckUnit(unit, _unit)).ToList();

                    foreach (UnitData unit in units)
                    {
                        if (_unit.Any)
                        {
                            // CreateAbilities runs only when AddExp returns true.
                            if (unit.AddExp(_value))
                            {
                                unit.CreateAbilities();
                            }
                        }
                        else
                        {
                            if (attached.Count(x => x == unit.UnitOriginalData.SysName) < _unit.Names.Count(x => x == unit.UnitOriginalData.SysName))
                            {
                                attached.Add(unit.UnitOriginalData.SysName);

                                if (unit.AddExp(_value))
                                {
                                    unit.CreateAbilities();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}

/// <summary>
/// Adds the given amount to the Money resource of each player whose faction is picked from the
/// suggestion. The source is "faction, amount".
/// </summary>
public class ChangeBulletsAction : GlobalAction
{
    private FactionSuggestion _faction;
    private int _value;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _faction = GlobalParser.ParseSuggestionFaction(arguments[0]);
        _value = int.Parse(arguments[1]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        List<Faction> factions = GlobalCP.PickFactions(_faction);

        foreach (Faction faction in factions)
        {
            Player player = MapCore.Map.GetPlayer(faction);

            if (player != null)
            {
                // Food is passed as 0, so only money changes. The amount is passed on as given,
                // including negative values.
                player.AddResourses(new ResourcesContainer()
                {
                    Food = 0,
                    Money = _value
                });
            }
        }
    }
}

/// <summary>
/// Counterpart of ChangeBulletsAction that passes the amount as Food and 0 as Money.
/// </summary>
public class ChangeFoodAction : GlobalAction
{
    private FactionSuggestion _faction;
    private int _value;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _faction = GlobalParser.ParseSuggestionFaction(arguments[0]);
        _value = int.Parse(arguments[1]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        List<Faction> factions = GlobalCP.PickFactions(_faction);

        foreach (Faction faction in factions)
        {
            Player player = MapCore.Map.GetPlayer(faction);

            if (player != null)
            {
                player.AddResourses(new ResourcesContainer()
                {
                    Food = _value,
                    Money = 0
                });
            }
        }
    }
}

/// <summary>
/// Opens spawns at chosen map points. The source is "spawn, faction, points, behaviour, count".
/// </summary>
public class OpenSpawnAction : GlobalAction
{
    private SpawnSuggestion _spawn;
    private FactionSuggestion _faction;
    private List<MapPoint> _mapPoints;
    private int _count;
    SquadBehaviourSuggestion _behaviour;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _spawn = GlobalParser.ParseSuggestionSpawn(arguments[0]);
        _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
        // The arguments are read by index, not in order: 0 is the spawn, 1 the faction, 2 the map
        // points, 3 the behaviour and 4 the count.
        _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[3]);
        _count = int.Parse(arguments[4]);
        _mapPoints = GlobalParser.ParseMapPoints(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        if (_spawn.Names == null || _spawn.Names.Count < 1)
        {
            return;
        }

        List<MapPoint> mapPoints = new List<MapPoint>(_mapPoints.Count);

        foreach (MapPoint mapPoint in _mapPoints)
        {
            Station st = mapPoint.GetStation();

            // A point with a station is kept only when the station matches the faction. Points
            // without a station are always kept.
            if (st != null && !GlobalCP.CheckStationByFaction(st, _faction))
            {
                continue;
            }

            mapPoints.Add(mapPoint);
        }

        if (mapPoints.Count < 1)
        {
            return;
        }

        int pointIndex = 0;
        // Only the first faction, the first spawn name and the first behaviour of the suggestions
        // are used.
        Faction faction = _faction.Factions[0];

        // Spawns are spread round-robin over the kept points. A count of 5 over two points opens
        // spawns at P0, P1, P0, P1, P0.
        for (int i = 0; i < _count; i++)
        {   
            MapPoint point = mapPoints[pointIndex];

            MapCore.SpawnManager.OpenSpawn(_spawn.Names[0], faction, point, _behaviour.Behaviours[0]);

            pointIndex++;

            if (pointIndex >= mapPoints.Count)
            {
                pointIndex = 0;
            }
        }
    }
}

/// <summary>
/// Closes existing spawns. The arguments are in the same order as for OpenSpawnAction.
/// </summary>
public class CloseSpawnAction : GlobalAction
{
    private SpawnSuggestion _spawn;
    private FactionSuggestion _faction;
    private List<MapPoint> _mapPoints;
    private SquadBehaviourSuggestion _behaviour;
    private int _count;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _spawn = GlobalParser.ParseSuggestionSpawn(arguments[0]);
        _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
        _mapPoints = GlobalParser.ParseMapPoints(arguments[2]);
        _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[3]);
        _count = int.Parse(arguments[4]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        // Spawns are narrowed step by step by name, faction, place and behaviour. A spawn's Place
        // must equal the SysName of one of the given points.
        List<Spawn> spawns = GlobalCP.PickSpawn(_spawn);

        if (spawns.Count < 1)
        {
            return;
        }

        spawns = spawns.Where(x => GlobalCP.CheckSpawnByFaction(x, _faction)).ToList();

        if (spawns.Count < 1)
        {
            return;
        }

        spawns = spawns.Where(x => _mapPoints.Any(y => y.SysName == x.Place)).ToList();

        if (spawns.Count < 1)
        {
            return;
        }

        spawns = spawns.Where(x => GlobalCP.CheckSpawnByBehaviour(x, _behaviour)).ToList();

        if (spawns.Count < 1)
        {
            return;
        }

        // A count of 0 means close every matching spawn.
        if (_count == 0)
        {
            foreach (Spawn spawn in spawns)
            {
                MapCore.SpawnManager.CloseSpawn(spawn);
            }
        }
        else
        {
            // The count is capped at the number of matches, so a count of 5 with 3 matches closes
            // 3. A negative count closes none.
            _count = spawns.Count < _count ? spawns.Count : _count;

            for (int i = 0; i < _count; i++)
            {
                MapCore.SpawnManager.CloseSpawn(spawns[i]);
            }
        }
    }
}

/// <summary>
/// Destroys whole squads. The source is "station, faction, behaviour".
/// </summary>
public class KillSquadAction : GlobalAction
{
    private FactionSuggestion _faction;
    private SquadBehaviourSuggestion _behaviour;
    private StationSuggestion _station;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

        _station = GlobalParser.ParseSuggestionStation(arguments[0]);
        _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
        _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[2]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        // Squads are kept only if they pass the faction, behaviour and station checks, in that
        // order.
        List<Squad> squads = GlobalCP.PickSquads();
        squads = squads.Where(x => GlobalCP.CheckSquadByFaction(x, _faction)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        squads = squads.Where(x => GlobalCP.CheckSquadByBehaviour(x, _behaviour)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        squads = squads.Where(x => GlobalCP.CheckSquadByStation(x, _station)).ToList();

        if (squads.Count < 1)
        {
            return;
        }

        foreach (Squad squad in squads)
        {
            // DieHard is called on every squad that survived all three filters.
            squad.DieHard();
        }
    }
}

/// <summary>
/// Creates squads from presets at one named map point. The source is "squads, point name, faction,
/// behaviour".
/// </summary>
public class AddSquadAtHiddenPointAction : GlobalAction
{
    private SquadSuggestion _squad;
    private FactionSuggestion _faction;
    private SquadBehaviourSuggestion _behaviour;
    private string _pointName;

    protected override void Init(string source)
    {
        string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);
        _squad = GlobalParser.ParseSuggestionSquad(arguments[0]);
        _pointName = arguments[1];
        _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
        _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[3]);
    }

    protected override void InternalExecute(LocalDataContext context)
    {
        Debug.LogWarning("!_pointName " + _pointName);
        // The point name must match a map point's SysName exactly, or nothing is created.
        var point = MapCore.Map.MapPoints.FirstOrDefault(x => x.SysName == _pointName);
        if(point == null)
        {
            return;
        }
        Debug.LogWarning(point.SysName + "_pointName " + _pointName);
        var squadPresets = GlobalCP.PickSquadPresets(_squad);
        // Only the first behaviour picked from the suggestion is used, and every created squad
        // gets it.
        var behaviour = GlobalCP.PickBehaviour(_behaviour).FirstOrDefault();
        if(behaviour == null)
        {
            return;
        }
        foreach(var preset in squadPresets)
        {
            var squadPreset = GameCore.DataBase.Squads[preset];
            // A null preset entry ends the whole action, so presets after it are not created.
            if (squadPreset == null)
            {
                return;
            }
            // Every squad is created for the first faction of the suggestion.
            MapCore.Map.SquadManager.CreateSquadFromPreset(squadPreset, _faction.Factions.First(),behaviour, point);
        }
    }
}
