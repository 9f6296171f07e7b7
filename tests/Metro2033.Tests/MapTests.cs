/*
 * Drives the campaign map through the typed commands of GameTest and through direct calls on the
 * map, its stations, squads and managers. Every test starts a new campaign from scene 0, so each
 * one begins from the same starting map in a data folder of its own. Point and NewSquad look
 * things up on MapCore.Map, so they work only after NewCampaign or a load has built a map.
 * Commands that open windows leave them open, so several tests call CloseWindows before the next
 * command that must reach the map.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests : GameTest
{
    /// <summary>
    /// Boots the menu scene and presses new game, then returns MapCore.Map as it stands after that
    /// command, which is the map the new game built.
    /// </summary>
    private Map NewCampaign()
    {
        Boot();
        Run("MenuLoader NewGame");
        return MapCore.Map;
    }

    /// <summary>
    /// First throws InvalidOperationException when no point has that system name, so a mistyped
    /// name fails the test at once.
    /// </summary>
    private static MapPoint Point(string name)
    {
        return MapCore.Map.MapPoints.First(x => x.SysName == name);
    }

    /// <summary>
    /// Passes null as the squad's behaviour, the argument the AI tests fill with a parsed order,
    /// and puts the new squad at the named point.
    /// </summary>
    private static Squad NewSquad(string at, Faction faction, string preset)
    {
        return MapCore.Map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads[preset], faction, null, Point(at));
    }

    [Fact]
    public void NewCampaignBuildsTheMapFromTheFirstSave()
    {
        var map = NewCampaign();

        Assert.Same(map.HumanPlayer, map.CurrentPlayer);
        Assert.Equal(Faction.Hanse, map.HumanPlayer.Faction);
        // Assert.Equal compares sequences in order, so the player's stations must also be listed
        // Kurskaya first.
        Assert.Equal(new[] { "kurskaya", "taganskaya" }, map.HumanPlayer.Stations.Select(x => x.Position.SysName));
        Assert.Equal(3, Point("kurskaya").GetStation().GetGarrison().Units.Count);
        Assert.Equal(Relation.War, map.GetPlayer(Faction.Reich).GetRelation(Faction.Hanse));
        Assert.NotNull(GameObject.Find("paveletskaya"));
        // The resource frame shows 500, the same money the loaded save is expected to hold below.
        Assert.Contains("500", Run("labels ResourseInfoFrame"));
    }

    [Fact]
    public void SavedGamesLoadBackTheSameMapAndEmptySlotsDoNot()
    {
        NewCampaign();
        // The squad is selected and ordered to Taganskaya before the save, so the save must carry
        // both its current point and its destination.
        NewSquad("kurskaya", Faction.Hanse, "hanse_patrol");
        Run("MapGUI OnSquadClick Light");
        Run("tap taganskaya");
        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI SaveSlot1");
        // The storage is built after the save and before leaving, so the loaded station must not
        // show it: three buildings and one free slot.
        Point("kurskaya").GetStation().ConstructBuilding(GameCore.DataBase.Buildings["storage"]);
        Run("MapMenuNGUI ExitToMainMenu");

        Run("LoadMenuFromMain LoadSlot1");
        var kurskaya = Point("kurskaya").GetStation();
        Assert.Equal(new[] { "forpost_hanse", "farm", "barracks" }, kurskaya.Buildings.Select(x => x.Original.SysName));
        Assert.Equal(1, kurskaya.FreeSlotCount);
        Assert.Equal(500, MapCore.Map.HumanPlayer.Resources.Money);
        var light = MapCore.Map.HumanPlayer.Squads.Single(x => x.SquadName == SquadName.Light);
        Assert.Same(Point("kurskaya"), light.CurrentPoint);
        Assert.Same(Point("taganskaya"), light.Destination);

        // Two turns pass before the autosave is loaded back; by then the squad has reached
        // Taganskaya and has no move left.
        Run("MapGUI EndTurn");
        Run("MapGUI EndTurn");
        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI ExitToMainMenu");
        Run("LoadMenuFromMain LoadAutoSlot");
        Assert.Equal(2, MapCore.Map.TurnNumber);
        light = MapCore.Map.HumanPlayer.Squads.Single(x => x.SquadName == SquadName.Light);
        Assert.Same(Point("taganskaya"), light.CurrentPoint);
        Assert.False(light.CanMove);

        // Index 3 has never been written at this point, so it must not exist and loading it must
        // throw.
        Assert.False(GameCore.CheckSaveExistance(3));
        Assert.Throws<Exception>(() => GameCore.Load(3));

        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI ExitToMainMenu");
        // The fourth tutorial starts another campaign, and its end of turn leaves a save that
        // LoadSlot4 brings back with campaign index 1 and turn 2.
        Run("tap Tutorial4Button");
        Run("MapGUI EndTurn");
        Run("BattleResolveWindowNGUI AutoResolve");
        CloseWindows();
        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI ExitToMainMenu");
        Run("tap LoadSlot4");
        Assert.Equal(1, MenuLoader.CampaignIndex);
        Assert.Equal(2, MapCore.Map.TurnNumber);
        Run("tap MapGUI.QuestButton");
        Assert.Contains("Hire a Fighter", Run("labels UIPaperQuestsList"));
        Assert.NotNull(MapCore.Map.GetPoint(83).GetStation());

        // a squad whose previous point is no longer on the map loads, and the game still saves
        var save = PersistXMLSerializer.Load<SaveData>(2);
        save.SquadDatas.Single(x => x.SquadName == SquadName.Light).PreviousPoint = 999;
        // The edited save is written back at index 2, the index that LoadSlot1 reads on the next
        // load, so loading must cope with the unknown previous point.
        PersistXMLSerializer.Save(save, 2);
        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI ExitToMainMenu");
        Run("LoadMenuFromMain LoadSlot1");
        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI SaveSlot2");
        // Saving into menu slot 2 must create index 3, the index that was checked as empty
        // earlier.
        Assert.True(GameCore.CheckSaveExistance(3));
    }

    [Fact]
    public void EndTurnPlaysTheAiAndStartsTheNextDay()
    {
        var map = NewCampaign();
        var human = map.HumanPlayer;
        // Income is read before the turn ends, so it can be compared with the upkeep log that the
        // end of the turn writes.
        var income = human.GetIncome();

        Run("MapGUI EndTurn");

        Assert.Equal(2, map.TurnNumber);
        Assert.Same(human, map.CurrentPlayer);
        Assert.Equal(income.Money, human.UpkeepLog.Income.Money);
        Assert.Equal(income.Food, human.UpkeepLog.Income.Food);
        // The upkeep log holds one entry per station, and the player starts with two.
        Assert.Equal(2, human.UpkeepLog.StationUpkeepLogs.Count);
        Assert.Equal(2, PersistXMLSerializer.Load<SaveData>(Constants.AutoSaveSlot).TurnNumber);

        // The second end of turn starts a dialog, and its first button leads to the battle window
        // for the raid.
        Run("MapGUI EndTurn");
        Run("tap DialogWindowNGUI.buttons1");
        Run("BattleResolveWindowNGUI AutoResolve"); // the bandits' raid on Kurskaya
        CloseWindows();
        Assert.Equal(3, map.TurnNumber);
        Assert.Contains("EndTurnLabel: Day 2", Run("labels MapGUI"));

        // the day begins with an ordered attack fought by hand: after the battle the day is saved and reported
        NewSquad("kurskaya", Faction.Hanse, "hanse_patrol");
        // Light is ordered to Park Kultury and two turns end. The attack is fought by hand and
        // lost by surrendering from the battle menu, and closing the result must still bring up
        // the next-day report and write turn 4 to the next-day slot.
        Run("MapGUI OnSquadClick Light");
        Run("tap park_kultury");
        Run("MapGUI EndTurn");
        Run("MapGUI EndTurn");
        Run("tap DialogWindowNGUI.buttons1");
        Run("BattleResolveWindowNGUI ManualBattle");
        Run("tap MenuButton");
        Run("BattleMenuNGUI OnSurrenderClick");
        Run("BattleResultWindowNGUI OnButtonBackPush");
        Assert.Contains("NextDayWindowNGUI.turn: Day 4", Run("labels NextDayWindowNGUI"));
        Assert.Equal(4, PersistXMLSerializer.Load<SaveData>(Constants.NextDaySlot).TurnNumber);
    }

    [Fact]
    public void StationsBuildSwitchDemolishLearnAndSettle()
    {
        var map = NewCampaign();
        var human = map.HumanPlayer;
        var kurskaya = Point("kurskaya").GetStation();

        var pavelets = Point("paveletskaya").GetStation();
        NewSquad("paveletskaya", Faction.Hanse, "hanse_patrol");
        // Ten money is not enough to settle, so the first press of the action button must leave
        // Paveletskaya wild. With 100 the second press settles it and 50 is left, so settling
        // costs 50.
        human.Resources = new ResourcesContainer { Money = 10, Food = 100 };
        Run("tap paveletskaya");
        Run("tap tunnel_ring"); // after a station to settle, a tunnel says it has no station, with no settle marker
        Assert.Contains("StationFrameGui.actionLabel: Destroyed", Run("labels StationFrameGui"));
        Assert.Null(GameObject.Find("MapGUI.StationFrameGui.settlego"));
        Run("tap paveletskaya");
        Run("StationFrameGui OnActionButtonClick");
        Assert.Equal(Faction.Wild, pavelets.Owner.Faction);
        human.Resources = new ResourcesContainer { Money = 100, Food = 100 };
        Run("StationFrameGui OnActionButtonClick");
        Assert.Same(human, pavelets.Owner);
        Assert.Equal(50, human.Resources.Money);

        human.Resources = new ResourcesContainer { Money = 500, Food = 100 };
        // The storage costs 30 (500 to 470) and stays unbuilt until the end of the turn.
        var storage = kurskaya.ConstructBuilding(GameCore.DataBase.Buildings["storage"]);
        Assert.Equal(470, human.Resources.Money);
        Assert.False(storage.IsConstucted);
        Run("MapGUI EndTurn");
        Assert.True(storage.IsConstucted);

        var barracks = kurskaya.Buildings.First(x => x.Original.SysName == "barracks");
        // The row name is built from the barracks' index in the station's Buildings list, so the
        // page's rows must follow that list's order.
        string barracksRow = "tap UIPaperStationBuildings.buildings" + kurskaya.Buildings.IndexOf(barracks);
        CloseWindows();
        Run("tap kurskaya");
        // On an owned station the action button opens the buildings page that the taps below use.
        Run("StationFrameGui OnActionButtonClick");
        Run(barracksRow);
        // The stop button switches the shown building off and, when pressed again, on. While the
        // barracks are off, the sniper must drop out of the station's hire list.
        Run("tap UIPaperStationBuildings.buildingInfo.stopButton");
        Assert.False(barracks.IsActive);
        Assert.DoesNotContain(kurskaya.GetUnitsForHire(), x => x.Unit.UnitOriginalData.SysName == "sniper");
        Run(barracksRow);
        Run("tap UIPaperStationBuildings.buildingInfo.stopButton");
        Assert.True(barracks.IsActive);

        Run("tap UIPaperStationBuildings.constructions0");
        Assert.DoesNotContain("Exception", Run("tap UIPaperStationBuildings.buildingInfo.stopButton")); // a preview has nothing to stop
        Assert.True(barracks.IsActive);

        // The first technology entry is expected to be armor plates, and tapping it must give
        // Kurskaya that technology.
        Run("tap UIPaperStationBuildings.technologies0");
        Assert.True(kurskaya.HasTechnology(GameCore.DataBase.Technologies["armor_plates"]));

        // Selling is done directly, and the sold storage must leave the building list.
        kurskaya.SellBuilding(storage);
        Assert.DoesNotContain(storage, kurskaya.Buildings);
    }

    [Fact]
    public void UnitsAreHiredByBuildingsAndRelationsAndFormSquads()
    {
        var map = NewCampaign();
        var human = map.HumanPlayer;
        var kurskaya = Point("kurskaya").GetStation();

        var hire = kurskaya.GetUnitsForHire();
        Assert.Contains(hire, x => x.Unit.UnitOriginalData.SysName == "fighter");
        var sniper = hire.First(x => x.Unit.UnitOriginalData.SysName == "sniper");
        // The sniper's hire needs a relation with a faction other than the player's, and the
        // player starts below it.
        var needed = sniper.HireInfo.RelationRequirement;
        Assert.NotEqual(human.Faction, needed.Faction);
        Assert.True(human.GetRelation(needed.Faction) < needed.FactionRelation);
        Run("MapGUI ShowFaction " + needed.Faction);
        // Ten presses of improve on that faction's diplomacy tab must bring the relation exactly
        // to the required level.
        for (int i = 0; i < 10; i++)
        {
            Run("TabDiplomacy OnImproveClick");
        }
        Assert.Equal(needed.FactionRelation, human.GetRelation(needed.Faction));
        human.Resources = new ResourcesContainer { Money = 500, Food = 100 };

        var squad = map.SquadManager.GenerateNewSquad(human, kurskaya.Position, SquadType.Assault);
        Assert.Equal(SquadName.Light, squad.SquadName);
        // Hiring the sniper into the new squad costs 60, taking money from 500 to 440.
        kurskaya.HireUnit(sniper.Unit, squad);
        Assert.Equal(500 - 60, human.Resources.Money);
        Assert.Single(squad.Units);

        // Militia are added at echelon 1 until the squad is full. The groups ordered by echelon
        // must then hold 2 and 4 units, which makes six, the capacity checked below.
        while (!squad.IsFull)
        {
            squad.AddNewUnit(new UnitData(new UnitXMLData(GameCore.DataBase.Units["militia"])), 1);
        }
        Assert.Equal(new[] { 2, 4 }, squad.Units.GroupBy(x => x.XmlData.Echelon).OrderBy(x => x.Key).Select(x => x.Count()));
        NewSquad("paveletskaya", Faction.Bandit, "bandit_gang"); // a preset squad brings the Skadov card, which finds Light full
        Assert.Equal(Constants.MaxSquadCapacity, squad.Units.Count);

        squad.RemoveUnit(squad.Units[0]);
        Assert.Equal(5, squad.Units.Count);
        Assert.True(squad.Alive);

        // the station's pages: the squad's units, then its squads, where a garrison unit is dragged into a new squad and one of the squad's into the garrison
        Run("tap kurskaya");
        // The squads page starts with the garrison of 3 and Light with 5. Dragging a garrison unit
        // to the third place makes a new squad, WayFinders, with one unit, and dragging one of
        // Light's units to the garrison leaves Light with 4 and the garrison back at 3.
        Run("StationFrameGui OnSquadButtonClick");
        Run("tap UIPageStationUnits.nextSquad");
        Assert.Contains("squadName: Light", Run("labels UIPageStationUnits"));
        Run("UIPaperStationUnits ShowSquads");
        Run("tap UIPageStationSquads.portaitPrefab(Clone)1");
        Assert.Contains("actionButtonText: Dismiss", Run("labels UIPaperUnitInfo"));
        Run("drag UIPageStationSquads.portaitPrefab(Clone)0 UIPageStationSquads.squadViews2");
        Run("drag UIPageStationSquads.portaitPrefab(Clone)3 UIPageStationSquads.squadViews0");
        CloseWindows();
        Assert.Single(human.Squads.Single(x => x.SquadName == SquadName.WayFinders).Units);
        Assert.Equal(4, squad.Units.Count);
        Assert.Equal(3, kurskaya.GetGarrison().Units.Count);

        // at a station with no squad of the player's, the new squads fill the page from its first place
        Run("tap paveletskaya");
        Run("StationFrameGui OnSquadButtonClick");
        Run("UIPaperStationUnits ShowSquads");
        Assert.NotNull(GameObject.Find("UIPageStationSquads.squadViews0"));
        CloseWindows();

        // the exchange window with no other squad at the station stays on its squad
        var exchange = MapCore.InterfaceManager.ShowInterface<Assets.Scripts.UI._2D.NGUI.Scripts.Scripts.StationSquadExchange>();
        // The only squad in the list is the garrison itself, so NextSquad has no other squad to
        // move to.
        exchange.Initialize(kurskaya.GetGarrison(), new System.Collections.Generic.List<Squad> { kurskaya.GetGarrison() });
        Assert.DoesNotContain("Exception", Run("StationSquadExchange NextSquad"));
        CloseWindows();

        // a long press on the squad's cell shows it, a tap opens its formation, where a unit is dragged to the back echelon
        Run("tap SquadCell0"); // the selector frames the tapped cell
        Assert.Equal(GameObject.Find("SquadCell0").transform.position, GameObject.Find("SquadMenu.selector").transform.position);
        // The long press opens the squad menu, and its squad view opens the formation. There,
        // dragging the first avatar to the third echelon slot moves that unit from echelon 1 to 2.
        Run("hold SquadCell0");
        Run("tap SquadMenu.squadView");
        Assert.Equal(1, squad.Units[0].XmlData.Echelon);
        Run("drag SquadOverviewWindowNGUI.formation.unitAvatarPrefab(Clone)0 SquadOverviewWindowNGUI.formation.echelons2");
        CloseWindows();
        Assert.Equal(2, squad.Units[0].XmlData.Echelon);
    }

    [Fact]
    public void SquadsMoveOverConnectionsAvoidingBlocksAndPlayerOnlyLinksForAi()
    {
        var map = NewCampaign();
        var squad = NewSquad("kurskaya", Faction.Hanse, "hanse_patrol");

        Run("MapGUI OnSquadClick Light");
        Assert.Same(squad, map.SelectedSquad);
        // Thirty frames give the blocker time to appear once the squad is selected.
        Run("frames 30");
        var blocker = UnityEngine.Object.FindObjectOfType<UISquadBlocker>();
        Assert.True(blocker.Active); // the reachable points are lit
        blocker.Hide();
        blocker.Show(); // shown again while it fades out, it stays
        Run("frames 30");
        Assert.True(blocker.Active);
        // Entering and leaving the eye view must bring the selected squad back.
        Run("tap MapGUI.EyeButton");
        Run("tap MapGUI.EyeButtonExit");
        Assert.Same(squad, map.SelectedSquad);

        // a point's sign scales in before it goes, and the block sign shows before it scales in
        var indicator = UnityEngine.Object.FindObjectsOfType<PointInidicator>().First(x => x.MapPoint != null);
        // Five frames after the squad is deselected, the point's sign is still active because it
        // scales out before it goes.
        map.DeselectSquad();
        Host.RunFrames(5);
        Assert.True(indicator.gameObject.activeSelf);
        var block = GameObject.Find("BlockIndicator").GetComponent<PointInidicator>();
        // ShowThenHide is run as a coroutine, so five frames later the block sign must be playing
        // its scale-out animation.
        block.StartCoroutine(block.ShowThenHide());
        Host.RunFrames(5);
        Assert.True(block.GetComponent<Animation>().IsPlaying("IndicatorScaleOut"));
        Run("MapGUI OnSquadClick Light");

        // Tapping the point twice sends the squad there. It arrives in the same turn, has no move
        // left and is no longer selected.
        Run("tap taganskaya");
        Run("tap taganskaya");
        Assert.Same(Point("taganskaya"), squad.CurrentPoint);
        Assert.False(squad.CanMove);
        Assert.Null(map.SelectedSquad);
        Run("tap MapGUI.EyeButton");
        Run("tap MapGUI.EyeButtonExit");
        Assert.Null(map.SelectedSquad); // leaving the eye view brings back no squad chosen before an earlier one

        // The path finder finds a single direct connection from Taganskaya to Paveletskaya. The
        // wild squad does not take that link and goes through tunnel_ring instead.
        Assert.Single(map.PathFinder.FindWay(Point("taganskaya"), Point("paveletskaya")));
        var rats = NewSquad("oktyabrskaya", Faction.Wild, "wild_rats");
        Assert.Equal(new[] { "tunnel_ring", "paveletskaya" }, rats.FindWay(Point("taganskaya"), Point("paveletskaya")).Select(x => x.End.SysName));
        Assert.Same(Point("taganskaya"), map.SelectedMapPoint);
        Assert.False(rats.CheckVisibility()); // no human station or squad next to Oktyabrskaya, whatever point is selected

        // A movement block on the target makes the order fail, and unblocking it lets the same
        // order through.
        MapCore.StationBlockManager.BlockStation("paveletskaya", "quest_block", StationBlockData.BlockType.MovementBlock);
        Assert.False(squad.SetNewCommand(Point("paveletskaya")));
        MapCore.StationBlockManager.UnBlockStation("paveletskaya", StationBlockData.BlockType.MovementBlock);
        Assert.True(squad.SetNewCommand(Point("paveletskaya")));
    }

    [Fact]
    public void ASquadKeepsItsOrderThroughASaveAndNoBonusOfTheStationItLeft()
    {
        NewCampaign();
        var squad = NewSquad("kurskaya", Faction.Hanse, "hanse_patrol");
        Run("MapGUI OnSquadClick Light");
        // Light moves out of Kurskaya to the bunker before the storage is built there, so the
        // station's bonus must not change its units' maximum health.
        Run("tap bunker");
        Run("tap bunker");
        var health = squad.Units.Select(x => x.MaxHealth).ToList();
        Point("kurskaya").GetStation().ConstructBuilding(GameCore.DataBase.Buildings["storage"]);
        Assert.Equal(health, squad.Units.Select(x => x.MaxHealth));

        // The order is given before the save. After the load and two turns the squad must be at
        // Kurskaya, so it is still moving on the order it had before the save.
        Assert.True(squad.SetNewCommand(Point("taganskaya")));
        Run("MapGUI OpenMenu");
        Run("MapMenuNGUI SaveSlot1");
        Run("MapMenuNGUI ExitToMainMenu");
        Run("LoadMenuFromMain LoadSlot1");
        Run("MapGUI EndTurn");
        Run("MapGUI EndTurn");
        Assert.Same(Point("kurskaya"), MapCore.Map.HumanPlayer.Squads.Single(x => x.SquadName == SquadName.Light).CurrentPoint);
    }

    [Fact]
    public void SquadCapturesAHostileStationAfterAnAutoResolvedBattle()
    {
        var map = NewCampaign();
        var squad = NewSquad("paveletskaya", Faction.Hanse, "hanse_patrol");
        var station = Point("dobryninskaya").GetStation();
        // Two buildings are added to Dobryninskaya before the attack, so the battle is fought
        // against the stronger station.
        station.ConstructBuilding(GameCore.DataBase.Buildings["barracks_2"], false, true);
        station.ConstructBuilding(GameCore.DataBase.Buildings["barricade"], false, true);
        int units = squad.Units.Count;

        Run("MapGUI OnSquadClick Light");
        Run("tap dobryninskaya");
        Run("tap dobryninskaya");
        Run("BattleResolveWindowNGUI AutoResolve");
        // The result window must show the defenders down to zero health and no negative health.
        string results = Run("labels BattleResultWindowNGUI");
        Assert.Contains("defender.unitAvatarPrefab.health: 0/", results);
        Assert.DoesNotContain("health: -", results);
        Run("BattleResultWindowNGUI OnButtonBackPush");

        // After the won battle the squad stands on the station with all its units and experience
        // above zero on each. The station has gone wild, so the Reich is left with no stations.
        Assert.Same(Point("dobryninskaya"), squad.CurrentPoint);
        Assert.Equal(units, squad.Units.Count);
        Assert.True(squad.Units.All(x => x.XmlData.Exp > 0));
        Assert.Equal(Faction.Wild, station.Owner.Faction);
        Assert.Empty(map.GetPlayer(Faction.Reich).Stations);

        // a raid fought by hand: the garrison keeps its station bonus in battle, and the raiders who win by a surrender burn the station
        var garrison = Point("kurskaya").GetStation().GetGarrison().Units.Select(x => x.MaxHealth).ToList();
        // The gang is given an order to attack Kurskaya from Park Kultury, and after two turns the
        // raid reaches it.
        map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads["bandit_gang"], Faction.Bandit,
            Metro2033.Parser.GlobalParser.ParseSquadBehaviour("Attack:kurskaya"), Point("park_kultury"));
        Run("MapGUI EndTurn");
        Run("MapGUI EndTurn");
        Run("BattleResolveWindowNGUI ManualBattle");
        Assert.Equal(garrison, BattleCore.BattleController.Units.Where(x => x.Side == UnitBattleSide.Defender).Select(x => x.Data.MaxHealth));
        Run("tap MenuButton");
        Run("BattleMenuNGUI OnSurrenderClick");
        Run("BattleResultWindowNGUI OnButtonBackPush");
        Assert.Equal(Faction.Wild, Point("kurskaya").GetStation().Owner.Faction);

        // an owner change that leaves no forpost hands the burnt station and its garrison to the wild
        var burnt = Point("kurskaya").GetStation();
        // Handing the burnt station to the player must leave it wild, with the garrison belonging
        // to the same owner as the station.
        burnt.ChangeOwner(MapCore.Map.HumanPlayer);
        Assert.Equal(Faction.Wild, burnt.Owner.Faction);
        Assert.Same(burnt.Owner, burnt.GetGarrison().Player);
    }

    [Fact]
    public void SpawnsCreateSquadsByDelayAndPeriodUntilTheirChargesEnd()
    {
        var map = NewCampaign();
        var spawns = MapCore.SpawnManager;
        // Counts only the bandits' assault squads, so squads of other types do not affect the
        // count.
        Func<int> gangs = () => map.GetPlayer(Faction.Bandit).Squads.Count(x => x.SquadType == SquadType.Assault);

        // Opening the spawn creates one gang at once. Two runs add nothing, and the third adds the
        // second gang. After that the spawn is inactive and removed from the list.
        var spawn = spawns.OpenSpawn("spawn_bandits", Faction.Bandit, Point("park_kultury"));
        Assert.Equal(1, gangs());
        spawns.Execute();
        spawns.Execute();
        Assert.Equal(1, gangs());
        spawns.Execute();
        Assert.Equal(2, gangs());
        Assert.False(spawn.IsActive);
        Assert.Empty(spawns.Spawns);

        var squad = NewSquad("kurskaya", Faction.Hanse, "hanse_patrol");
        // A movement block placed by hand also stops an order to Taganskaya, one of the player's
        // own stations.
        MapCore.StationBlockManager.BlockStation("taganskaya", "quest_block", StationBlockData.BlockType.MovementBlock);
        Assert.False(squad.SetNewCommand(Point("taganskaya")));
    }

    [Fact]
    public void DiplomacyBuysRelationsThatEndHostility()
    {
        var map = NewCampaign();
        var bandit = map.GetPlayer(Faction.Bandit);
        NewSquad("taganskaya", Faction.Bandit, "bandit_gang");
        var patrol = NewSquad("taganskaya", Faction.Hanse, "hanse_patrol");
        // A bandit gang and the patrol at the same point count as hostile to each other.
        Assert.Single(map.SquadManager.GetHostileSquads(patrol));

        map.HumanPlayer.Resources = new ResourcesContainer { Money = 1000, Food = 100 };
        Run("MapGUI ShowFaction Bandit");
        // Twenty-one presses of improve must spend all 1000 money and leave the bandits' relation
        // value at 40, which reads as neutral. After that the gang is no longer hostile.
        for (int i = 0; i < 21; i++)
        {
            Run("TabDiplomacy OnImproveClick");
        }

        Assert.Equal(0, map.HumanPlayer.Resources.Money);
        Assert.Equal(40, bandit.GetRelationValue(Faction.Hanse));
        Assert.Equal(FactionRelation.Neutral, map.HumanPlayer.GetRelation(Faction.Bandit));
        Assert.Empty(map.SquadManager.GetHostileSquads(patrol));
    }

    [Fact]
    public void RelationsAndResourcesStayInTheirRanges()
    {
        var map = NewCampaign();
        var human = map.HumanPlayer;

        // A value of 59 still reads as neutral. Raising by 500 caps at 100, and -5 reads as war.
        // Buying relations with the wild must fail.
        human.SetRelations(Faction.Red, 59);
        Assert.Equal(FactionRelation.Neutral, human.GetRelation(Faction.Red));
        human.IncreaseRelation(Faction.Red, 500);
        Assert.Equal(100, human.GetRelationValue(Faction.Red));
        human.SetRelations(Faction.Red, -5);
        Assert.Equal(FactionRelation.War, human.GetRelation(Faction.Red));
        Assert.False(human.BuyRelation(Faction.Wild));

        // Adding more than the limits caps food at the storage capacity and money at the maximum
        // resource count.
        human.AddResourses(new ResourcesContainer { Food = 10000, Money = 200000 });
        Assert.Equal(human.StorageCapacity, human.Resources.Food);
        Assert.Equal(Constants.MaxResourceCount, human.Resources.Money);
    }

    [Fact]
    public void AiSquadsFollowTheirOrdersBurnEnemyStationsAndHireWithFreshIndices()
    {
        var map = NewCampaign();
        // The Reich squad starts at Dobryninskaya with an order to attack Park Kultury.
        var reich = map.SquadManager.CreateSquadFromPreset(GameCore.DataBase.Squads["garrison_reich"], Faction.Reich,
            Metro2033.Parser.GlobalParser.ParseSquadBehaviour("Attack:park_kultury"), Point("dobryninskaya"));

        Run("MapGUI EndTurn");

        // After one turn the squad has reached Oktyabrskaya with 3 units and left that station
        // wild. Dobryninskaya has hired more than 3 garrison units, and no two units on the map
        // share an index, and none has -1.
        Assert.Same(Point("oktyabrskaya"), reich.CurrentPoint);
        Assert.Equal(3, reich.Units.Count);
        Assert.Equal(Faction.Wild, Point("oktyabrskaya").GetStation().Owner.Faction);
        var indices = map.Squads.SelectMany(x => x.Units).Select(x => x.Index).ToList();
        Assert.True(Point("dobryninskaya").GetStation().GetGarrison().Units.Count > 3);
        Assert.Equal(indices.Count, indices.Distinct().Count());
        Assert.DoesNotContain(-1, indices);
    }
}
