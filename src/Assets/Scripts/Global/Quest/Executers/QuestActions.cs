/*
 * Quest actions that parse their arguments once in Init and change the map in InternalExecute.
 * They add buildings, place or close signs, create squads from presets, block and unblock
 * stations, end the game, post news and start side quests. Squads are created at stations or at a
 * faction's forpost. Station-targeted actions run over every station the suggestion picks, one at
 * a time.
 */
using System;
using System.Linq;
using Metro2033.Parser;

namespace Assets.Scripts.Global.Quest.Executers
{
    public class AddBuildingAction : GlobalAction
    {
        private string _building;
        private StationSuggestion _station;
        private FactionSuggestion _faction;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            // Argument order is building name, station, faction.
            _building = arguments[0];
            _station = GlobalParser.ParseSuggestionStation(arguments[1]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            // The building is looked up once by name and reused for every station.
            BuildingOriginalData building = GameCore.DataBase.Buildings[_building];

            // Only stations whose owner passes the faction suggestion are built on.
            foreach (Station station in GlobalCP.PickStations(_station).Where(x => GlobalCP.CheckStationByFaction(x, _faction)))
            {
                // Stations that already have this building or have no free slot are skipped, so
                // running the action again adds no second copy.
                if (!station.HasBuilding(building) && station.FreeSlotCount > 0)
                {
                    station.ConstructBuilding(building, false, true);
                }
            }
        }
    }

    /// <summary>
    /// Shared base for sign actions: it parses a station suggestion and a sign name, then passes
    /// each picked station's system name and the sign to ApplySign.
    /// </summary>
    public abstract class SignAction : GlobalAction
    {
        private StationSuggestion _station;
        private string _sign;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _station = GlobalParser.ParseSuggestionStation(arguments[0]);
            // The sign is kept as raw text.
            _sign = arguments[1];
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            foreach (Station station in GlobalCP.PickStations(_station))
            {
                ApplySign(station.Position.SysName, _sign);
            }
        }

        protected abstract void ApplySign(string station, string sign);
    }

    public class AddSign : SignAction
    {
        protected override void ApplySign(string station, string sign)
        {
            MapCore.QuestManager.AddSign(station, sign);
        }
    }

    public class CloseSign : SignAction
    {
        protected override void ApplySign(string station, string sign)
        {
            MapCore.QuestManager.CloseSign(station, sign);
        }
    }

    public class AddSquadAction : GlobalAction
    {
        private SquadSuggestion _squad;
        private StationSuggestion _station;
        private FactionSuggestion _faction;
        private SquadBehaviourSuggestion _behaviour;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _squad = GlobalParser.ParseSuggestionSquad(arguments[0]);
            _station = GlobalParser.ParseSuggestionStation(arguments[1]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[2]);
            // Argument order is squad, station, faction, behaviour.
            _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[3]);
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            // Only the first picked faction and behaviour are used, so a suggestion picking
            // several still creates squads for one faction; with no pick, the type's default is
            // passed on.
            Faction faction = GlobalCP.PickFactions(_faction).FirstOrDefault();
            SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour = GlobalCP.PickBehaviour(_behaviour).FirstOrDefault();

            foreach (Station station in GlobalCP.PickStations(_station))
            {
                // Every preset is created at every picked station, so two stations and three
                // presets give six squads.
                foreach (string preset in GlobalCP.PickSquadPresets(_squad))
                {
                    MapCore.Map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads[preset], faction, behaviour, station.Position);
                }
            }
        }
    }

    public class AddSquadOfFactionAction : GlobalAction
    {
        private SquadSuggestion _squad;
        private FactionSuggestion _faction;
        private SquadBehaviourSuggestion _behaviour;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _squad = GlobalParser.ParseSuggestionSquad(arguments[0]);
            _faction = GlobalParser.ParseSuggestionFaction(arguments[1]);
            _behaviour = GlobalParser.ParseSuggestionSquadBehaviour(arguments[2]);
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            // Each picked faction gets its own squads here, and only the behaviour is limited to
            // the first pick.
            SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour = GlobalCP.PickBehaviour(_behaviour).FirstOrDefault();

            foreach (Faction faction in GlobalCP.PickFactions(_faction))
            {
                Player player = MapCore.Map.GetPlayer(faction);
                // The first of the player's stations that has the faction's forpost building
                // becomes the spawn point.
                Station forpost = player.Stations.FirstOrDefault(x => x.HasBuilding(player.GetFactionForpost()));

                // A faction without such a station gets no squads, and the loop moves on to the
                // next one.
                if (forpost == null)
                {
                    continue;
                }

                foreach (string preset in GlobalCP.PickSquadPresets(_squad))
                {
                    MapCore.Map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads[preset], faction, behaviour, forpost.Position);
                }
            }
        }
    }

    public class BlockStation : GlobalAction
    {
        private StationSuggestion _station;
        private StationBlockData.BlockType _blockType;
        private string _localKey;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _station = GlobalParser.ParseSuggestionStation(arguments[0]);
            _blockType = GlobalParser.ParseEnumBlockType(arguments[1]);
            // The localization key is optional and stays empty when only two arguments are given.
            _localKey = arguments.Length > 2 ? arguments[2] : string.Empty;
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            foreach (Station station in GlobalCP.PickStations(_station))
            {
                MapCore.StationBlockManager.BlockStation(station.Position.SysName, _localKey, _blockType);
            }
        }
    }

    public class UnBlockStation : GlobalAction
    {
        private StationSuggestion _station;
        private StationBlockData.BlockType _blockType;

        protected override void Init(string source)
        {
            string[] arguments = source.Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);

            _station = GlobalParser.ParseSuggestionStation(arguments[0]);
            _blockType = GlobalParser.ParseEnumBlockType(arguments[1]);
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            foreach (Station station in GlobalCP.PickStations(_station))
            {
                // Unblocking takes no key, only the station and the block type.
                MapCore.StationBlockManager.UnBlockStation(station.Position.SysName, _blockType);
            }
        }
    }

    /// <summary>
    /// Shared end-of-game action: subclasses only choose Win, which Init also reads to pick the
    /// default message key.
    /// </summary>
    public abstract class FinishGameAction : GlobalAction
    {
        private string _localKey;

        protected abstract bool Win { get; }

        protected override void Init(string source)
        {
            // An empty source falls back to the win or lose key chosen by Win; any other source is
            // used as the key itself.
            _localKey = string.IsNullOrEmpty(source) ? (Win ? "ui-player-win" : "ui-player-lose") : source;
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            MapCore.QuestManager.FinishGame(Win, _localKey);
        }
    }

    public class PlayerWin : FinishGameAction
    {
        protected override bool Win => true;
    }

    public class PlayerLose : FinishGameAction
    {
        protected override bool Win => false;
    }

    public class ShowNews : GlobalAction
    {
        private string _news;

        protected override void Init(string source)
        {
            // The whole source, separators included, is the news text.
            _news = source;
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            MapCore.NewsManger.AddNews(_news);
        }
    }

    public class StartSideQuest : GlobalAction
    {
        private string _quest;

        protected override void Init(string source)
        {
            // The whole source is the side quest name.
            _quest = source;
        }

        protected override void InternalExecute(LocalDataContext context)
        {
            MapCore.QuestManager.StartSideQuest(_quest);
        }
    }
}
