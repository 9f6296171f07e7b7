/*
 * Quest triggers that parse their arguments from a source string in Init and then match one kind
 * of game event each. The events are a turn count divisible by a period, a unit's death and a
 * station's capture, each compared with parsed suggestions.
 */
using System;
using Metro2033.Parser;

namespace Assets.Scripts.Core.Maps
{
    public class TurnTrigger : GlobalTrigger
    {
        private int _period;

        protected override void Init(string source)
        {
            // An empty source means period 1, which matches every turn; period 3 matches turn
            // values 3, 6, 9 and so on.
            _period = string.IsNullOrEmpty(source) ? 1 : Convert.ToInt32(source);
        }

        protected override bool MatchTurn()
        {
            return MapCore.QuestManager.DataContext.GetValue("turn") % _period == 0;
        }
    }

    public class KillUnitTrigger : GlobalTrigger
    {
        private UnitSuggestion _unit;
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            // Arguments are split on the parser's separators with empty entries dropped; the unit
            // comes first and the faction second.
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _unit = GlobalParser.ParseSuggestionUnit(arguments[0]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
        }

        protected override bool MatchUnitDeath(UnitData unit, Faction faction)
        {
            return GlobalCP.CheckUnit(unit, _unit) && GlobalCP.CheckFaction(faction, _faction);
        }
    }

    public class CaptureStationTrigger : GlobalTrigger
    {
        private FactionSuggestion _oldOwner;
        private FactionSuggestion _newOwner;

        protected override void Init(string source)
        {
            // The old owner comes first and the new owner second.
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _oldOwner = GlobalParser.ParseSuggestionFaction(arguments[0]);
            _newOwner = GlobalParser.ParseSuggestionFaction(arguments[1]);
        }

        protected override bool MatchStationCapture(Faction oldOwner, Faction newOwner)
        {
            // A capture matches only when both the losing and the gaining faction pass.
            return GlobalCP.CheckFaction(oldOwner, _oldOwner) && GlobalCP.CheckFaction(newOwner, _newOwner);
        }
    }
}
