/*
 * Parses quest conditions, values, actions and triggers with GlobalParser and checks them against
 * a local context in which a is 1 and b and c are 0. QuestGameTests then start a new campaign and
 * run the first story quest, a quest block with its spawn, and the station and unit suggestions
 * through turn ends and typed commands. CloseWindows runs before each end of turn, so windows left
 * open by a quest do not block the command.
 */
using System;
using System.Linq;
using Metro2033.Parser;
using Xunit;

public class QuestTests
{
    private static LocalDataContext Context()
    {
        // The values that the condition cases below are traced against: a is 1, while b and c are
        // 0.
        var context = new LocalDataContext();
        context.SetValue("a", 1);
        context.SetValue("b", 0);
        context.SetValue("c", 0);
        return context;
    }

    /// <summary>
    /// The cases show that &amp; splits before |, so a|b&amp;c reads as (a|b)&amp;c: with a=1 and
    /// c=0 that is false. Brackets keep their part whole, so a|[b&amp;c] is true. A leading !
    /// inverts all that follows, so !a==1&amp;b==1 is !(true&amp;false), which is true. The source
    /// "none" parses to null.
    /// </summary>
    [Theory]
    [InlineData("local:a==1", true)]
    [InlineData("!local:a==1", false)]
    [InlineData("local:a==1|local:b==1&local:c==1", false)]
    [InlineData("local:c==1&local:b==1|local:a==1", false)]
    [InlineData("local:a==1|[local:b==1&local:c==1]", true)]
    [InlineData("[local:a==1|local:b==1]&![local:c==1|local:b==1]", true)]
    [InlineData("!local:a==1&local:b==1", true)]
    [InlineData("local:b!=0|local:a<1", false)]
    [InlineData("none", null)]
    public void ConditionsSplitAtAndBeforeOrOutsideBracketsAndInvertAllThatFollows(string source, bool? expected)
    {
        var condition = GlobalParser.ParseCondition(source);

        Assert.Equal(expected, condition == null ? (bool?)null : condition.Check(Context()));
    }

    /// <summary>
    /// Splitting 2+3^4 at the plus gives 2 and 3^4, and the case expects 14. In local:a+7%2, a is 1
    /// and the case expects 4. An unset local reads as 0. Braces hold plain numbers.
    /// </summary>
    [Theory]
    [InlineData("2+3^4", 14)]
    [InlineData("10-2-3", 5)]
    [InlineData("local:a+7%2", 4)]
    [InlineData("reputation:Friendly-local:a", 59)]
    [InlineData("local:missing", 0)]
    [InlineData("{10}-{2}", 8)]
    public void ValuesSplitAtTheirFirstOperatorInOrderPlusMinusTimesDivide(string source, int expected)
    {
        Assert.Equal(expected, GlobalParser.ParseValue(source).Value(Context()));
    }

    [Fact]
    public void UnknownFunctionNamesAreRejected()
    {
        // Unknown names in conditions, actions and triggers throw Exception with a message naming
        // the kind. In a value they throw FormatException instead.
        Assert.Contains("Unknown condition", Assert.Throws<Exception>(() => GlobalParser.ParseCondition("_Nope(1)")).Message);
        Assert.Contains("Unknown Action", Assert.Throws<Exception>(() => GlobalParser.ParseGlobalActions("_ShowNews(x)&_Nope(1)")).Message);
        Assert.Contains("Unknown trigger", Assert.Throws<Exception>(() => GlobalParser.ParseTriggers("_Nope(1)>_ShowNews(x)")).Message);
        Assert.Throws<FormatException>(() => GlobalParser.ParseValue("_Nope(1)"));
    }
}

public class QuestGameTests : GameTest
{
    private void EndTurn()
    {
        CloseWindows();
        Run("MapGUI EndTurn");
    }

    [Fact]
    public void StoryQuestStartsFiresOnTheTurnRunsItsActionsAndShowsItsNewState()
    {
        Boot();
        Run("MenuLoader NewGame");
        var quests = MapCore.QuestManager;
        var hanse = MapCore.Map.HumanPlayer;

        // At the start the rescue quest is active, its sign stands on Paveletskaya and its news is
        // current.
        Assert.True(quests.CheckQuestState("help_bauman", QuestState.Active));
        Assert.Contains(quests.Signs, x => x.Station == "paveletskaya");
        Assert.Contains(MapCore.NewsManger.GetActualNews(), x => x.SystemName == "news_bauman");
        int units = StationAt("kurskaya").GetGarrison().Units.Count;

        // After one turn and the next-day window is closed, the quest has succeeded. Its actions
        // have run: Paveletskaya belongs to the player, Kurskaya's garrison has one more unit and
        // a storage, the next quest and side quest are open, and the sign is gone.
        EndTurn();
        Run("NextDayWindowNGUI OnButtonBackPush");

        Assert.True(quests.CheckQuestState("help_bauman", QuestState.Succeeded));
        Assert.True(quests.CheckQuestState("boss3_bandit", QuestState.Active));
        Assert.Equal("help_most", quests.SideQuests.Single().SystemName);
        Assert.Equal(hanse, StationAt("paveletskaya").Owner);
        Assert.Empty(quests.Signs);
        Assert.Equal(units + 1, StationAt("kurskaya").GetGarrison().Units.Count);
        Assert.Contains(StationAt("kurskaya").Buildings, x => x.Original.SysName == "storage");
        Assert.Contains(MapCore.NewsManger.GetActualNews(), x => x.SystemName == "news_bandits");
        Assert.Contains(GlobalSettings.Localization.LocalizeString("quest-succeeded-help_bauman"), Run("labels QuestInfoPanelNGUI"));
        Assert.Equal(SquadAiName.Coordinated, MapCore.Map.GetPlayer(Faction.Reich).Squads.Single(x => x.Tag == "reich_patrol").SquadAiName);

        // the bandits' raid is beaten, then Park Kultury is taken and settled: the boss quest's capture fires
        EndTurn();
        Run("DialogWindowNGUI OnButtonPressed 1");
        Run("BattleResolveWindowNGUI AutoResolve");
        CloseWindows();
        Run("MapGUI OnSquadClick Light");
        Run("tap park_kultury");
        Run("tap park_kultury");
        Run("BattleResolveWindowNGUI AutoResolve");
        CloseWindows();
        // Food is read before settling Park Kultury, and settling must add 20 and complete the
        // boss quest's capture.
        float food = hanse.Resources.Food;
        Run("tap park_kultury");
        Run("StationFrameGui OnActionButtonClick");
        Assert.Equal(food + 20, hanse.Resources.Food);
        Assert.True(quests.CheckQuestState("boss3_bandit", QuestState.Succeeded));
    }

    [Fact]
    public void QuestBlocksAStationAndOpensASpawnUntilItsTurnTriggerUnblocks()
    {
        Boot();
        Run("MenuLoader NewGame");
        EndTurn();
        var park = StationAt("park_kultury").Position;
        var patrol = MapCore.Map.HumanPlayer.Squads.Single(x => x.Tag == "hanse_patrol");

        // After the first turn the quest blocks Park Kultury and opens the bandit spawn, whose
        // gang already stands there.
        Assert.False(patrol.SetNewCommand(park));
        Assert.Contains(MapCore.SpawnManager.Spawns, x => x.Name == "spawn_bandits");
        Assert.Contains(park.Squads, x => x.Tag == "bandit_gang");

        EndTurn();
        Run("DialogWindowNGUI OnButtonPressed 1");
        // the gang raids Kurskaya: the human defender chooses, its patrol retreats, the garrison holds
        Assert.Contains("attacker.factionTitle: Bandits", Run("labels BattleResolveWindowNGUI"));
        // The human defender retreats its patrol from the raid. The battle still ends in victory,
        // the patrol leaves Kurskaya and the station stays the player's.
        Run("BattleResolveWindowNGUI Retreat");
        Assert.Contains("BattleResultWindowNGUI.result: Victory", Run("labels BattleResultWindowNGUI"));
        CloseWindows();
        Assert.NotSame(StationAt("kurskaya").Position, patrol.CurrentPoint);
        Assert.Same(MapCore.Map.HumanPlayer, StationAt("kurskaya").Owner);

        // By this turn the quest's trigger has lifted the block, so the patrol's order to Park
        // Kultury goes through.
        Assert.False(MapCore.StationBlockManager.BlockCheck("park_kultury", StationBlockData.BlockType.MovementBlock));
        Assert.True(patrol.SetNewCommand(park));
    }

    [Fact]
    public void SuggestionsPickByListAnyRandomTagAndClosest()
    {
        Boot();
        Run("MenuLoader NewGame");
        // Parses a station suggestion, picks its stations and returns their names sorted, so list
        // order in the source does not matter.
        Func<string, string[]> stations = x => GlobalCP.PickStations(GlobalParser.ParseSuggestionStation(x)).Select(y => y.Position.SysName).OrderBy(y => y).ToArray();

        // Names in a list are separated by *. @any alone picks every station. @random with 1 picks
        // one name from the list. A # tag matches six stations, and @closest between Hanse and
        // Reich gives Dobryninskaya. @human picks the player's faction, and a unit tag matches
        // both militia units.
        Assert.Equal(new[] { "kurskaya", "taganskaya" }, stations("[taganskaya*kurskaya]"));
        Assert.Equal(MapCore.Map.Stations.Count, stations("@any").Length);
        Assert.Equal(new[] { "kurskaya", "oktyabrskaya" }, stations("@any[kurskaya*oktyabrskaya]"));
        Assert.Contains(Assert.Single(stations("@random[1*kurskaya*taganskaya*paveletskaya]")), new[] { "kurskaya", "taganskaya", "paveletskaya" });
        Assert.Equal(6, stations("#ring").Length);
        Assert.Equal(new[] { "dobryninskaya" }, stations("@closest[hanse*reich]"));
        Assert.Equal(new[] { Faction.Hanse }, GlobalCP.PickFactions(GlobalParser.ParseSuggestionFaction("@human")));
        Assert.Equal(new[] { "militia", "militia_SILVER" }, GlobalParser.ParseSuggestionUnit("#mili").Names);
    }
}
