/*
 * Keeps the map's list of squads and creates, registers, looks up and removes squads in it. The
 * list is the same object as the map's Squads, so every add and remove here changes the map's
 * collection directly. New squads go through RegisterSquad, which (unless loading) runs
 * PostionRegistration to fire point and station enter actions, check station bonuses and refresh
 * the squad GUI; after a load, AfterLoadStuff runs that registration for the whole list. Dead
 * squads stay listed until SquadCleanUp purges them, but dead garrisoned squads survive that purge
 * and leave through DeleteGarrison.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SquadManager
{
    public event Action<Squad> SquadListChanged;

    /// <summary>
    /// Set in the constructor to the map's own list instance, not a copy.
    /// </summary>
    private List<Squad> _squads;

    private Map _map;

    /// <summary>
    /// Removes any squad passed; for a non-garrison squad it only logs a note and still proceeds.
    /// DieHard runs before removal, then the GUI refresh goes through the static MapCore.Map rather
    /// than _map.
    /// </summary>
    public void DeleteGarrison(Squad squad)
    {
        if (squad.SquadType != SquadType.Garissoned)
        {
            Debug.Log("Delete squad throuth DieHardInstead!");
        }
        squad.DieHard();
        _squads.Remove(squad);
        MapCore.Map.MapGui.RefreshSquads();
    }

    public SquadManager(Map map)
    {
        _map = map;
        _squads = map.Squads;
    }

    /// <summary>
    /// With loadMode true the squad is only added; enter actions and bonuses wait for
    /// AfterLoadStuff, which CreateSquadFromData relies on.
    /// </summary>
    public void RegisterSquad(Squad squad, bool loadMode=false)
    {
        _squads.Add(squad);
        if (!loadMode) { PostionRegistration(squad); }
    }

    /// <summary>
    /// Runs point enter actions, then the station enter action, then the station bonus check, and
    /// refreshes the GUI last.
    /// </summary>
    public void PostionRegistration(Squad squad)
    {
        squad.MakeMapPointEnterActions();
        squad.MakeStationEnterAction();
        squad.CheckStationBonusues();
        MapCore.Map.MapGui.RefreshSquads();
    }

    public void AfterLoadStuff()
    {
        // Iterates a copy because if the enter actions add or remove squads, enumerating _squads
        // itself would throw.
        List<Squad> squadsCopy = new List<Squad>();

        squadsCopy.AddRange(_squads);

        foreach (Squad squad in squadsCopy)
        {
            PostionRegistration(squad);
        }
    }

    public List<Squad> GetPlayerSquadsAtPoint(Player player, MapPoint mapPoint, SquadType squadType)
    {
        // Matches by faction, not player object, so squads of any player sharing the faction
        // count. Dead squads are included only when asking for garrisons, since dead garrisons
        // stay in the list.
        return _squads.Where(x => x.Player.Faction == player.Faction && (x.Alive || squadType == SquadType.Garissoned) && x.CurrentPoint == mapPoint && x.SquadType == squadType).ToList();
    }

    public List<Squad> GetSquads(Player player)
    {
        // With a player, returns a new list of that player's living squads; with null, returns the
        // internal list itself, dead squads included, so changes to it change the manager's state.
        if (player != null)
        {
            return _squads.Where(x => x.Player == player && x.Alive).ToList();
        }
        return _squads;
    }

    public List<Squad> GetHostileSquads(Squad squad, MapPoint position = null)
    {
        
        if (position == null)
        {
            position = squad.CurrentPoint;
        }

        // A dead squad gets an empty list.
        if (!squad.Alive)
        {
            return new List<Squad>();
        }
        List<Squad> squads = new List<Squad>();
        // Pre-filters to visible squads of other factions on the same point; the loop then keeps
        // those whose enum relation toward this squad's faction is Hostile or lower.
        List<Squad> selectedSquads = _squads.Where(x => x.Player.Faction != squad.Player.Faction
            && x.CurrentPoint == position && x.IsVisible).ToList(); 

            
        foreach (Squad sq in selectedSquads)
        {
            if (sq.Player.GetRelation(squad.Player.Faction) <= Relation.Hostile)
            {
                squads.Add(sq);
            }
        }
        return squads;

    }

    public Squad GetSquadWithUnit(UnitData unit)
    {
        // Compares units by Index; returns null when no squad holds a matching unit.
        return _squads.FirstOrDefault(x => x.Units.Any(y => y.Index == unit.Index));
    }

    public void SquadCleanUp()
    {
        // Dead squads are gathered first so a selected one can be deselected before it leaves the
        // list.
        List<Squad> squadsToClear = _squads.Where(x => !x.Alive).ToList();

        foreach(var squad in squadsToClear)
        {
            if (_map.SelectedSquad == squad)
            {
                _map.DeselectSquad();
            }
        }

        // Also drops null entries; dead garrisons are kept.
        _squads.RemoveAll(x => x == null || (!x.Alive && !(x.SquadType == SquadType.Garissoned)));

        // squadsToClear counts dead garrisons too, so the refresh can run even when nothing was
        // removed.
        if (squadsToClear.Count > 0)
        {
            MapCore.Map.MapGui.RefreshSquads();
        }
    }

    public Squad GetSquadById(int squadId)
    {
        return _squads.FirstOrDefault(x => x.Index == squadId);
    }

    public Squad NewSquadForMegaBoss(Player player, MapPoint mapPoint, SquadType squadType, Squad motherSquad, SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour = null)
    {
        // A garrison is never used as a mother squad; it is replaced by null.
        if (motherSquad != null && motherSquad.SquadType == SquadType.Garissoned)
        {
            motherSquad = null;
        }

        if (behaviour == null)
        {
            behaviour = new SquadBehaviourSuggestion.SquadBehaviourDefinition
            {
                Behaviour = SquadBehaviour.None,
                Target = string.Empty,
            };
        }

        // Only human players' assault squads get a name; all others get None.
        SquadName squadName = squadType == SquadType.Assault && player.IsHuman ? GetUnusedName() : SquadName.None;
        // The squad starts at the spawn point for current, destination and previous point, with
        // one move and no units.
        var squadData = new SquadData
        {
            CurrentPoint = mapPoint.Index,
            DestanationPoint = mapPoint.Index,
            PreviousPoint = mapPoint.Index,
            Index = MapCore.IndexGenerator.GenerateSquadIndex(),
            MovesLeft = 1,
            Owner = player.Faction,
            SquadType = squadType,
            Behaviour = behaviour,
            SquadName = squadName,
            Units = new List<UnitXMLData>(),
            Tag = "",
            SquadAiName = SquadAiName.Basic
        };

        Squad squad = new Squad(squadData, motherSquad);

        RegisterSquad(squad);

        return squad;
    }

    /// <summary>
    /// Same steps as NewSquadForMegaBoss, except motherSquad here is optional.
    /// </summary>
    public Squad GenerateNewSquad(Player player, MapPoint mapPoint, SquadType squadType, Squad motherSquad = null, SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour = null)
    {
        if (motherSquad != null && motherSquad.SquadType == SquadType.Garissoned)
        {
            motherSquad = null;
        }

        if (behaviour == null)
        {
            behaviour = new SquadBehaviourSuggestion.SquadBehaviourDefinition
            {
                Behaviour = SquadBehaviour.None,
                Target = string.Empty,
            };
        }

        SquadName squadName = squadType == SquadType.Assault && player.IsHuman ? GetUnusedName() : SquadName.None;
        var squadData = new SquadData
        {
            CurrentPoint = mapPoint.Index,
            DestanationPoint = mapPoint.Index,
            PreviousPoint = mapPoint.Index,
            Index = MapCore.IndexGenerator.GenerateSquadIndex(),
            MovesLeft = 1,
            Owner = player.Faction,
            SquadType = squadType,
            Behaviour = behaviour,
            SquadName = squadName,
            Units = new List<UnitXMLData>(),
            Tag = "",
            SquadAiName = SquadAiName.Basic
        };

        Squad squad = new Squad(squadData, motherSquad);

        RegisterSquad(squad);

        return squad;
    }

    public Squad CreateSquadFromData(SquadData data)
    {
        Squad squad = new Squad(data, null);

        // loadMode defers enter actions to AfterLoadStuff.
        RegisterSquad(squad, true);

        return squad;
    }

    public Squad CreateSquadFromPreset(SquadPreset preset, Faction faction, SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour, MapPoint position)
    {
        // Naming depends only on the faction being the human player's, not on squad type.
        SquadName squadName = MapCore.Map.HumanPlayer.Faction == faction ? GetUnusedName() : SquadName.None;
        return CreateSquadFromPreset(preset, faction, behaviour, position, squadName);
    }

    public Squad CreateSquadFromPreset(SquadPreset preset, Faction faction, SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour, MapPoint position, SquadName squadName)
    {
        var squadData = new SquadData
        {
            CurrentPoint = position.Index,
            DestanationPoint = position.Index,
            PreviousPoint = position.Index,
            Index = MapCore.IndexGenerator.GenerateSquadIndex(),
            MovesLeft = 1,
            Owner = faction,
            SquadType = SquadType.Assault,
            Behaviour = behaviour,
            SquadName = squadName,
            Units = new List<UnitXMLData>(),
            Tag = preset.SysName,
            SquadAiName = preset.SquadAiName
        };
        Squad squad = new Squad(squadData, null);

        // Each preset entry becomes a unit built from the database entry and its experience,
        // placed in the given echelon.
        foreach (var pair in preset.Units)
        {
            UnitXMLData unit = new UnitXMLData(GameCore.DataBase.Units[pair.UnitName], pair.Exp, true, null);
            UnitData unitData = new UnitData(unit, null);
            squad.AddNewUnit(unitData, pair.Echelon);
        }

        // Registered after the units are added, so the enter actions and station bonus check see
        // the full roster.
        RegisterSquad(squad);

        if (MenuLoader.CampaignIndex == 0)
        {
            CardsManager.GenerateScadow();
        }

        return squad;
    }

    public List<SquadName> GetUnusedNames()
	{
		List<SquadName> allNames = Enum.GetValues(typeof(SquadName)).Cast<SquadName>().ToList();
        // A name is free when no living squad carries it; dead squads release their names.
        return allNames.Where(x => x!=SquadName.None &&  _squads.All(y => !y.Alive || y.SquadName != x)).ToList();
	}

    public SquadName GetUnusedName()
    {

        var allNames = Enum.GetValues(typeof(SquadName)).Cast<SquadName>().ToList();
        // Returns the first free name in Enum.GetValues order; when every name is taken,
        // FirstOrDefault gives the enum's default value.
        SquadName unusedName = allNames.FirstOrDefault(x => x != SquadName.None && _squads.All(y => !y.Alive || y.SquadName != x));

        return unusedName;
    }

    public void DepartSquads(Player departFrom, Player departTo)
    {
        // Selects departTo's squads standing on stations owned by departFrom, kills each while
        // logging DieHard's result, then purges dead squads.
        List<Squad> departingSquads = departTo.Squads.Where(x => x.CurrentStation != null && x.CurrentStation.Owner == departFrom).ToList();
        if (departingSquads.Count > 0)
        {
            foreach (Squad depSquad in departingSquads)
            {
                Debug.Log(depSquad.DieHard());
            }
        }

        SquadCleanUp();
    }

}
