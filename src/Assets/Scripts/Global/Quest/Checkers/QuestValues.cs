/*
 * Integer quest values computed on demand from map state. PlayerValue sums one per-player figure
 * over every faction its suggestion picks, and its subclasses supply money, food, their incomes,
 * and station or squad counts. ReputationValue reads one faction's relation to another, and
 * UnitsCountValue counts matching units in matching squads.
 */
using System;
using System.Linq;
using Metro2033.Parser;

namespace Assets.Scripts.Global.Quest.Checkers
{
    public abstract class PlayerValue : GlobalValue
    {
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            _faction = GlobalParser.ParseSuggestionFaction(source);
        }

        protected override int InternalValue(LocalDataContext context)
        {
            // For example, a suggestion picking two factions with 30 and 12 money gives 42.
            return GlobalCP.PickFactions(_faction).Sum(x => PlayerValueOf(MapCore.Map.GetPlayer(x)));
        }

        protected abstract int PlayerValueOf(Player player);
    }

    public class ReputationValue : GlobalValue
    {
        private Faction _first;
        private Faction _second;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _first = GlobalParser.ParseEnumFaction(arguments[0]);
            _second = GlobalParser.ParseEnumFaction(arguments[1]);
        }

        protected override int InternalValue(LocalDataContext context)
        {
            // Reads the relation held by the first faction's player toward the second and
            // truncates it to an int.
            return (int)MapCore.Map.GetPlayer(_first).GetRelation(_second);
        }
    }

    public class BulletsValue : PlayerValue
    {
        protected override int PlayerValueOf(Player player)
        {
            // The cast truncates fractional amounts, so 12.9 becomes 12; the same holds for the
            // other resource values.
            return (int)player.Resources.Money;
        }
    }

    public class BulletsIncomeValue : PlayerValue
    {
        protected override int PlayerValueOf(Player player)
        {
            return (int)player.GetIncome().Money;
        }
    }

    public class FoodValue : PlayerValue
    {
        protected override int PlayerValueOf(Player player)
        {
            return (int)player.Resources.Food;
        }
    }

    public class FoodIncomeValue : PlayerValue
    {
        protected override int PlayerValueOf(Player player)
        {
            return (int)player.GetIncome().Food;
        }
    }

    public class StationsCountValue : PlayerValue
    {
        protected override int PlayerValueOf(Player player)
        {
            return player.Stations.Count;
        }
    }

    public class SquadsCountValue : PlayerValue
    {
        protected override int PlayerValueOf(Player player)
        {
            // Garrisoned squads are left out of the count.
            return player.Squads.Count(x => x.SquadType != SquadType.Garissoned);
        }
    }

    public class UnitsCountValue : GlobalValue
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

        protected override int InternalValue(LocalDataContext context)
        {
            // Sums, over squads that match both the faction and the station, the units that match
            // the unit suggestion; two squads with 3 and 1 matching units give 4.
            return GlobalCP.PickSquads()
                .Where(x => GlobalCP.CheckSquadByFaction(x, _faction) && GlobalCP.CheckSquadByStation(x, _station))
                .Sum(x => x.Units.Count(y => GlobalCP.CheckUnit(y, _unit)));
        }
    }
}
