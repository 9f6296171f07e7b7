/*
 * Builds the campaign map from a CSV resource, restores its players, stations and squads from save
 * data, and runs the turn cycle. PlayPhases steps through the players by index: AI players get an
 * AIPhase, and the human player ends the loop and regains map control. Passing the last player
 * starts a new day. MoveSquad walks a squad along its path for human orders, phase starts and AI
 * moves alike. Initialize must come before Load, which fills lists that Initialize creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;

public class Map : MonoBehaviour
{
    public GameObject StationPrefab;
    public MapGUI MapGui;

    /// <summary>
    /// May equal Players.Count right after a phase ends; PlayPhases then wraps it to 0 and starts a
    /// new day.
    /// </summary>
    private int _currentPlayerIndex;
    /// <summary>
    /// Set while phases are played, so EndPlayerPhase cannot start a second cycle.
    /// </summary>
    private bool _phaseInProgress;

    public List<MapPoint> MapPoints { get; private set; }
    public List<Station> Stations { get; private set; }
    public List<Player> Players { get; private set; }
    public List<Faction> OrderList { get; private set; }
    public List<Squad> Squads { get; private set; }
    public List<TransitionPaint> Transitions { get; private set; }
    public SquadManager SquadManager { get; private set; }
    public BattleManager BattleManager { get; private set; }
    public PathFinder PathFinder { get; private set; }
    public Squad SelectedSquad { get; private set; }
    public MapPoint SelectedMapPoint { get; private set; }
    public Player HumanPlayer { get; private set; }
    public int TurnNumber { get; private set; }
    public bool MapControllsIsActive { get; private set; }
    public bool SquadsOnMove { get; private set; }
    public bool DayStartMoves { get; private set; }

    public Player CurrentPlayer
    {
        get { return Players[_currentPlayerIndex]; }
    }

    #region Load and save

    public void Initialize(int campaignIndex)
    {
        MapPoints = new List<MapPoint>();
        Squads = new List<Squad>();
        Stations = new List<Station>();
        PathFinder = new PathFinder();
        var file = Resources.Load(string.Format("CSV/campaign-{0}/map", campaignIndex)) as TextAsset;
        // Rows are split on the parser's column separator, and rows of three or fewer columns are
        // dropped, so blank or short lines are ignored.
        var rows = file.text.Split('\n').Select(x => x.Trim().Split(GlobalParser.SeparatorColumns)).Where(x => x.Length > 3).ToList();
        // All points exist before any link, since links find points by system name; the point type
        // is parsed ignoring case.
        foreach (var row in rows.Where(x => x[0] == "point"))
        {
            var pointObject = new GameObject(row[2]);
            pointObject.transform.parent = transform;
            pointObject.transform.localPosition = new Vector3(float.Parse(row[4]), float.Parse(row[5]), 0f);
            var point = pointObject.AddComponent<MapPoint>();
            point.Initialize(int.Parse(row[1]), row[2], (PointType)Enum.Parse(typeof(PointType), row[3], true));
            MapPoints.Add(point);
        }
        foreach (var row in rows.Where(x => x[0] == "link"))
        {
            var start = MapPoints.First(x => x.SysName == row[1]);
            var end = MapPoints.First(x => x.SysName == row[2]);
            var type = GlobalParser.ParseEnumConnectionType(row[3]);
            // Each link is stored on both points, so every connection can be walked either way
            // with the same type.
            start.Connections.Add(new Connection(start, end, type));
            end.Connections.Add(new Connection(end, start, type));
        }
    }

    public void Load(SaveData data)
    {
        TurnNumber = data.TurnNumber;
        MapCore.IndexGenerator.Init(data.IndexData);
        Players = data.PlayerDatas.Select(x => new Player(x)).ToList();
        OrderList = Players.Select(x => x.Faction).ToList();
        HumanPlayer = Players.First(x => x.IsHuman);
        // A saved index outside the player list is clamped, so 7 with 4 players becomes 3.
        _currentPlayerIndex = Mathf.Clamp(data.CurrentPlayerIndex, 0, Players.Count - 1);
        SquadManager = new SquadManager(this);
        BattleManager = new BattleManager(this);

        // Stations are rebuilt before squads, and garrisons are set up only after every squad
        // exists and AfterLoadStuff has run.
        foreach (var stationData in data.StationDatas)
        {
            Stations.Add(new Station(stationData));
        }
        foreach (var squadData in data.SquadDatas)
        {
            SquadManager.CreateSquadFromData(squadData);
        }
        SquadManager.AfterLoadStuff();
        foreach (var station in Stations)
        {
            station.InitializeGarison();
        }
        ReColorMap();
    }

    public void BeginGame()
    {
        StartCoroutine(BeginGameRoutine());
    }

    private IEnumerator BeginGameRoutine()
    {
        _phaseInProgress = true;
        MapGui.SetToPlayer(HumanPlayer);
        // dayStart comes from the stored combat information and makes PlayPhases resume the
        // human's moves and save the day.
        bool dayStart = false;
        if (BattleManager.IsReturnFromBattle)
        {
            var attacker = SquadManager.GetSquadById(GameCore.CombatInformation.AttackerIndex);
            dayStart = GameCore.CombatInformation.DayStart;
            // The battle is resolved at the attacker's point first; a surviving attacker then
            // tries to take the station there.
            yield return StartCoroutine(BattleManager.HandleBattlePhase(attacker, attacker.CurrentPoint));
            if (attacker.Alive)
            {
                attacker.TryCapureStation(attacker.CurrentStation);
            }
            SquadManager.SquadCleanUp();
        }
        // newPhase is false, so the current player's squads are not refreshed again on resume.
        yield return StartCoroutine(PlayPhases(false, dayStart));
    }

    public void SaveTo(SaveData data)
    {
        data.TurnNumber = TurnNumber;
        data.CurrentPlayerIndex = _currentPlayerIndex;
        data.PlayerDatas = Players.Select(x => x.GenerateData()).ToList();
        data.StationDatas = Stations.Select(x => x.GenerateStationData()).ToList();
        // Dead squads are left out of the save unless they are garrisons.
        data.SquadDatas = Squads.Where(x => x.Alive || x.SquadType == SquadType.Garissoned).Select(x => x.GenerateData()).ToList();
    }

    #endregion

    #region Players

    public Player GetPlayer(Faction faction)
    {
        return Players.FirstOrDefault(x => x.Faction == faction);
    }

    public Player GetHumanPlayer()
    {
        return HumanPlayer;
    }

    public MapPoint GetPoint(int index)
    {
        return MapPoints.FirstOrDefault(x => x.Index == index);
    }

    #endregion

    #region Selection

    public void OnMapPointClick(MapPoint mapPoint)
    {
        // Clicks are ignored while the map is locked for other phases or any squad is moving.
        if (!MapControllsIsActive || SquadsOnMove)
        {
            return;
        }
        SelectedMapPoint = mapPoint;
        MapGui.MapPointSelect(mapPoint);
    }

    public IEnumerator OnlySelectMapPoint(MapPoint mapPoint, bool centrate)
    {
        SelectedMapPoint = mapPoint;
        MapGui.StationFrameGui.Refresh();
        if (centrate)
        {
            yield return StartCoroutine(MapGui.MapCameraControlls.CentrateOn(mapPoint.transform, false));
        }
    }

    public void SelectSquad(Squad squad)
    {
        if (SelectedSquad != null && SelectedSquad != squad)
        {
            SelectedSquad.Deselect();
        }
        SelectedSquad = squad;
        SelectedMapPoint = squad.CurrentPoint;
        squad.Select();
        MapGui.SquadSelect();
    }

    public void DeselectSquad()
    {
        if (SelectedSquad == null)
        {
            return;
        }
        var squad = SelectedSquad;
        SelectedSquad = null;
        squad.Deselect();
        MapGui.SquadSelect();
    }

    public void MakeAction(MapPoint mapPoint, IndicatorGUI.MapAction action)
    {
        var squad = SelectedSquad;
        if (squad == null)
        {
            return;
        }
        switch (action)
        {
            case IndicatorGUI.MapAction.Move:
            case IndicatorGUI.MapAction.Attack:
                // An existing command to the same point is kept while the squad is moving, so its
                // path is not rebuilt; the move starts either way.
                if (squad.Destination != mapPoint || !squad.OnMove)
                {
                    squad.SetNewCommand(mapPoint);
                }
                StartCoroutine(MoveSelectedSquad(squad));
                break;
            case IndicatorGUI.MapAction.Diplomacy:
                MapGui.ShowFaction(mapPoint.GetStation().Owner.Faction);
                break;
        }
    }

    private IEnumerator MoveSelectedSquad(Squad squad)
    {
        yield return StartCoroutine(MoveSquad(squad));
        SquadManager.SquadCleanUp();
        MapGui.SquadSelect();
    }

    #endregion

    #region Movement

    public IEnumerator MoveSquad(Squad squad)
    {
        SquadsOnMove = true;
        // One connection per pass, taken from the path where it starts at the current point; no
        // such connection ends the move.
        while (squad.Alive && squad.OnMove && squad.CanMove)
        {
            var connection = squad.Path.FirstOrDefault(x => x.Start == squad.CurrentPoint);
            if (connection == null)
            {
                break;
            }
            // Only human squads are stopped by a movement block on the next point, and their path
            // is cleared.
            if (squad.Player.IsHuman && MapCore.StationBlockManager.BlockCheck(connection.End.SysName, StationBlockData.BlockType.MovementBlock))
            {
                squad.ResetPath();
                break;
            }
            yield return StartCoroutine(squad.MoveOnPath());
            if (squad.CurrentPoint.PointType == PointType.Hidden)
            {
                continue;
            }
            squad.MakeMapPointEnterActions();
            // Battle comes before station entry, and a squad that died in it gets no station enter
            // action.
            if (BattleManager.ConflictSituation(squad, squad.CurrentPoint))
            {
                yield return StartCoroutine(BattleManager.HandleBattlePhase(squad, squad.CurrentPoint));
            }
            if (squad.Alive)
            {
                squad.MakeStationEnterAction();
            }
        }
        SquadsOnMove = false;
    }

    #endregion

    #region Turns

    public void EndPlayerPhase()
    {
        if (_phaseInProgress || !CurrentPlayer.IsHuman)
        {
            return;
        }
        DeselectSquad();
        MapControllsIsActive = false;
        _phaseInProgress = true;
        _currentPlayerIndex++;
        StartCoroutine(PlayPhases(true));
    }

    private IEnumerator PlayPhases(bool newPhase, bool dayStart = false)
    {
        while (true)
        {
            // With three players and the human at 0, ending the phase runs AI 1 and AI 2. The
            // index then reaches 3, the day advances, and the loop stops back at the human.
            bool newDay = _currentPlayerIndex >= Players.Count;
            if (newDay)
            {
                _currentPlayerIndex = 0;
                NextDay();
            }
            var player = CurrentPlayer;
            MapGui.OnPlayerTurnStart(player);
            if (newPhase)
            {
                foreach (var squad in player.Squads)
                {
                    squad.Refresh();
                }
            }
            // When an AI opens a new day, the save comes before that AI acts; for the human, it
            // waits until the start-of-day moves end.
            if (newDay && !player.IsHuman)
            {
                SaveNewDay();
            }
            if (player.IsHuman)
            {
                DayStartMoves = newDay || dayStart;
                // Squads still holding a command move on, one after another, at a phase start or
                // on resume.
                foreach (var squad in player.Squads.Where(x => (newPhase || dayStart) && x.OnMove).ToList())
                {
                    yield return StartCoroutine(MoveSquad(squad));
                }
                DayStartMoves = false;
                SquadManager.SquadCleanUp();
                if (newDay || dayStart)
                {
                    SaveNewDay();
                }
                break;
            }
            newPhase = true;
            yield return StartCoroutine(MapGui.HideInterface());
            yield return StartCoroutine(AIPhase(player));
            _currentPlayerIndex++;
        }
        MapControllsIsActive = true;
        _phaseInProgress = false;
        yield return StartCoroutine(MapGui.ShowInterface());
    }

    private IEnumerator AIPhase(Player player)
    {
        // AI stations build and hire before the squads move, and only assault squads move here.
        foreach (var station in player.Stations)
        {
            ManageStation(station);
        }
        foreach (var squad in player.Squads.Where(x => x.SquadType == SquadType.Assault).ToList())
        {
            var target = squad.FindTarget();
            // With no target, or a target at its own point, the squad keeps its old command.
            // MoveSquad runs either way and continues any path it has.
            if (target != null && target != squad.CurrentPoint && (squad.Destination != target || !squad.OnMove))
            {
                squad.SetNewCommand(target);
            }
            yield return StartCoroutine(MoveSquad(squad));
        }
        SquadManager.SquadCleanUp();
    }

    private void ManageStation(Station station)
    {
        var player = station.Owner;
        if (player.Faction == Faction.Wild)
        {
            return;
        }
        if (!station.BuildingInProgress)
        {
            // At most one building per call: the first available and affordable one in the
            // station's list.
            var building = station.GetBuildingsForConstruction().FirstOrDefault(x => x.AvailableForPurchase(station) && x.CheckResourceReq(player));
            if (building != null)
            {
                station.ConstructBuilding(building);
            }
        }
        var garrison = station.GetGarrison();
        // The hire cost is read at the unit's level index, and the first affordable offer wins.
        var hire = station.GetUnitsForHire().FirstOrDefault(x => x.Unit.UnitOriginalData.HireCost[x.Unit.Level] <= player.Resources.Money);
        // Hiring needs a garrison whose GetFreeEchelon gives 0 or more and room below the squad
        // capacity.
        if (garrison != null && hire != null && garrison.GetFreeEchelon() >= 0 && garrison.Units.Count < Constants.MaxSquadCapacity)
        {
            hire.Unit.XmlData.PushIndex(MapCore.IndexGenerator.GenerateUnitIndex());
            station.HireUnit(hire.Unit, garrison);
        }
    }

    private void NextDay()
    {
        // Players get the new turn number, then spawns and quests run, and border colors are
        // rebuilt last.
        TurnNumber++;
        foreach (var player in Players)
        {
            player.NextDay(TurnNumber);
        }
        MapCore.SpawnManager.Execute();
        MapCore.QuestManager.HandleTurn();
        foreach (var station in Stations)
        {
            station.View.SetIcon();
        }
        ReColorMap();
    }

    private void SaveNewDay()
    {
        GameCore.SaveToFile(MenuLoader.CampaignIndex == 1 ? Constants.NextDaySlotTutorial : Constants.NextDaySlot);
        BattleManager.SaveToFileMethod();
        MapGui.CheckNewsBubble();
        MapGui.OpenDailyReport();
    }

    #endregion

    public void ReColorMap()
    {
        // A new list replaces Transitions, so a reference held from before a recolor keeps the old
        // borders.
        Transitions = Stations.SelectMany(x => x.GetColorBorders()).ToList();
    }
}
