/*
 * Quest conditions, each parsing its arguments from a source string once in Init and checking live
 * map state in InternalCheck. They test the human player's faction, squads or units present,
 * station ownership, quest state, constructed buildings, starving stations and spawns. Conditions
 * with several arguments split on the parser's argument separators with empty entries dropped, so
 * a blank argument shifts the ones after it.
 */
using System;
using System.Linq;
using Metro2033.Parser;

namespace Assets.Scripts.Global.Quest.Checkers
{
    public class IsPlayerCondition : GlobalCondition
    {
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            _faction = GlobalParser.ParseSuggestionFaction(source);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            // Only the human player's faction is tested against the parsed suggestion.
            return GlobalCP.CheckFaction(MapCore.Map.HumanPlayer.Faction, _faction);
        }
    }

    public class SquadPersistanceCondition : GlobalCondition
    {
        private StationSuggestion _station;
        private FactionSuggestion _faction;
        private SquadBehaviourSuggestion _behaviour;

        protected override void Init(string source)
        {
            // Argument order is station, faction, behaviour.
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _station = GlobalParser.ParseSuggestionStation(arguments[0]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
            _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[2]);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            // True when at least one squad passes all three filters at once.
            return GlobalCP.PickSquads().Any(x => GlobalCP.CheckSquadByFaction(x, _faction)
                && GlobalCP.CheckSquadByBehaviour(x, _behaviour) && GlobalCP.CheckSquadByStation(x, _station));
        }
    }

    public class UnitPersistanceCondition : GlobalCondition
    {
        private UnitsCountValue _count = new UnitsCountValue();

        protected override void Init(string source)
        {
            // The source is passed straight to the unit count value, so it takes that value's
            // unit, station and faction arguments.
            _count.PushSource(source);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            // Any positive count passes, and zero units fails.
            return _count.Value(context) > 0;
        }
    }

    public class OwnStationCondition : GlobalCondition
    {
        private StationSuggestion _station;
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _station = GlobalParser.ParseSuggestionStation(arguments[0]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            var stations = GlobalCP.PickStations(_station);

            // With an 'any' suggestion one station of the faction is enough. Otherwise every
            // picked station must belong to it, and an empty pick fails instead of passing as All
            // alone would.
            return _station.Any
                ? stations.Any(x => GlobalCP.CheckStationByFaction(x, _faction))
                : stations.Count > 0 && stations.All(x => GlobalCP.CheckStationByFaction(x, _faction));
        }
    }

    public class QuestCondition : GlobalCondition
    {
        private string _quest;
        private QuestState _state;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            // The quest name is kept verbatim; only the state is parsed.
            _quest = arguments[0];
            _state = GlobalParser.ParseEnumQuestState(arguments[1]);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            return MapCore.QuestManager.CheckQuestState(_quest, _state);
        }
    }

    public class BuildingCondition : GlobalCondition
    {
        private string _building;
        private StationSuggestion _station;
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _building = arguments[0];
            _station = GlobalParser.ParseSuggestionStation(arguments[1]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            return GlobalCP.PickStations(_station).Any(x => GlobalCP.CheckStationByFaction(x, _faction)
                && x.Buildings.Any(y => y.IsConstucted && string.Equals(y.Original.SysName, _building, StringComparison.OrdinalIgnoreCase)));
        }
    }

    public class HungerCondition : GlobalCondition
    {
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            _faction = GlobalParser.ParseSuggestionFaction(source);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            // Map points without a station give null and are skipped.
            return MapCore.Map.MapPoints.Select(x => x.GetStation())
                .Any(x => x != null && x.IsStarving && GlobalCP.CheckStationByFaction(x, _faction));
        }
    }

    public class SpawnCondition : GlobalCondition
    {
        private SpawnSuggestion _spawn;

        protected override void Init(string source)
        {
            _spawn = GlobalParser.ParseSuggestionSpawn(source);
        }

        protected override bool InternalCheck(LocalDataContext context)
        {
            // True when the spawn suggestion picks at least one entry.
            return GlobalCP.PickSpawn(_spawn).Count > 0;
        }
    }
}
