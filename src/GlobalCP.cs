/*
 * Helpers that match map data against suggestion filters. Check methods test one station, squad,
 * unit, spawn or faction, and Pick methods gather candidates from the map, the spawn manager or
 * the unit database. Names, behaviour targets and station names match without regard to case. A
 * filter with Any set and an empty list matches everything; an empty list without Any matches
 * nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class GlobalCP
{
    public static List<string> TakeRandom(List<string> names, int count)
    {
        // Returns the same list object, not a copy, when count is zero or less or covers the whole
        // list. Otherwise it returns count names in random order.
        if (count <= 0 || names.Count <= count)
        {
            return names;
        }

        return names.OrderBy(x => UnityEngine.Random.value).Take(count).ToList();
    }

    public static bool CheckName(string name, IAnySuggestion suggestion)
    {
        return (suggestion.Any && suggestion.Names.Count == 0)
            || suggestion.Names.Any(x => string.Equals(x, name, StringComparison.OrdinalIgnoreCase));
    }

    public static bool CheckFaction(Faction faction, FactionSuggestion suggestion)
    {
        return (suggestion.Any && suggestion.Factions.Count == 0) || suggestion.Factions.Contains(faction);
    }

    public static List<Faction> PickFactions(FactionSuggestion suggestion)
    {
        return MapCore.Map.Players.Select(x => x.Faction).Where(x => CheckFaction(x, suggestion)).ToList();
    }

    public static List<Station> PickStations(StationSuggestion suggestion)
    {
        List<Station> stations = MapCore.Map.MapPoints.Select(x => x.GetStation()).Where(x => x != null).ToList();

        // Without Closest, stations are filtered only by name.
        if (!suggestion.Closest)
        {
            return stations.Where(x => CheckName(x.Position.SysName, suggestion)).ToList();
        }

        // With Closest, at most one station owned by FactionTo is picked: the one with the
        // shortest way from any FactionFrom station, counting the points the path finder returns.
        // With no FactionFrom station the result is empty.
        List<Station> from = stations.Where(x => x.Owner.Faction == suggestion.FactionFrom).ToList();

        return stations.Where(x => x.Owner.Faction == suggestion.FactionTo && from.Count > 0)
            .OrderBy(x => from.Min(y => MapCore.Map.PathFinder.FindWay(y.Position, x.Position, null, false).Count))
            .Take(1).ToList();
    }

    public static bool CheckStationByFaction(Station station, FactionSuggestion suggestion)
    {
        return CheckFaction(station.Owner.Faction, suggestion);
    }

    public static List<Squad> PickSquads()
    {
        return MapCore.Map.Squads.Where(x => x.Alive).ToList();
    }

    public static bool CheckSquadByFaction(Squad squad, FactionSuggestion suggestion)
    {
        return CheckFaction(squad.Player.Faction, suggestion);
    }

    public static bool CheckSquadByStation(Squad squad, StationSuggestion suggestion)
    {
        // Each check runs the full station pick again, including the path searches when Closest is
        // set.
        return PickStations(suggestion).Any(x => x.Position == squad.CurrentPoint);
    }

    public static bool CheckSquadByBehaviour(Squad squad, SquadBehaviourSuggestion suggestion)
    {
        return CheckBehaviour(squad.SquadBehaviour, suggestion);
    }

    public static List<SquadBehaviourSuggestion.SquadBehaviourDefinition> PickBehaviour(SquadBehaviourSuggestion suggestion)
    {
        return suggestion.Behaviours;
    }

    public static List<string> PickSquadPresets(SquadSuggestion suggestion)
    {
        return suggestion.Names;
    }

    public static List<UnitOriginalData> PickUnits(UnitSuggestion suggestion)
    {
        // Names whose database lookup yields null are dropped.
        return suggestion.Names.Select(x => GameCore.DataBase.Units[x]).Where(x => x != null).ToList();
    }

    public static bool CheckUnit(UnitData unit, UnitSuggestion suggestion)
    {
        return CheckName(unit.UnitOriginalData.SysName, suggestion);
    }

    public static List<Spawn> PickSpawn(SpawnSuggestion suggestion)
    {
        return MapCore.SpawnManager.Spawns.Where(x => CheckName(x.Name, suggestion)).ToList();
    }

    public static bool CheckSpawnByFaction(Spawn spawn, FactionSuggestion suggestion)
    {
        return CheckFaction(spawn.Faction, suggestion);
    }

    public static bool CheckSpawnByBehaviour(Spawn spawn, SquadBehaviourSuggestion suggestion)
    {
        // Builds a save of the spawn only to read its behaviour.
        return CheckBehaviour(spawn.GenerateSave().Behaviour, suggestion);
    }

    private static bool CheckBehaviour(SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour, SquadBehaviourSuggestion suggestion)
    {
        // A behaviour entry with an empty target matches any target; otherwise both targets must
        // match, ignoring case.
        return (suggestion.Any && suggestion.Behaviours.Count == 0)
            || suggestion.Behaviours.Any(x => x.Behaviour == behaviour.Behaviour
                && (string.IsNullOrEmpty(x.Target) || string.Equals(x.Target, behaviour.Target, StringComparison.OrdinalIgnoreCase)));
    }
}
