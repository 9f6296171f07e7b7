/*
 * Models a map squad: a player's units, its place on a graph of map points and connections, its
 * move path, its view and its AI state. The constructor rebuilds a squad from saved SquadData, or
 * takes its position from a parent squad, and GenerateData writes those fields back. Movement
 * starts in SetNewCommand, which stores a path, and continues in MoveOnPath, a coroutine that
 * takes one connection per call. Leaving and entering points subscribes to or unsubscribes from
 * the station's StationChanged event, so bonuses are applied or cleared. Battle results pass
 * through MergeCasualties, CleanUpDeadUnits and CalculateXP, and a squad ends in DieHard.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Squad
{
    public const int MOVE_PER_TURN = 1;

    public enum Stage
    {
        Wait,
        Movement,
        Battle,
        Encounter,
        Completed,
        Ended
    }

    /// <summary>
    /// Raised through OnSquadChanged after a unit is added or removed and at the end of DieHard.
    /// </summary>
    public event System.Action SquadChanged;

    public int Index { get; set; }

    private Player _owner;

    public Player Player { get { return _owner; } }

    private List<UnitData> _units;


    #region Path

    MapPoint _currentPoint;

    MapPoint _destanationPoint;

    private MapPoint _previousPoint;

    //when the squad is due to go somewhere.
    public bool OnMove
    {
        // True only while a destination is set, is not yet reached, and a non-empty path is
        // stored. A squad whose saved destination was 0 gets its current point as destination, so
        // it reads false.
        get { return _destanationPoint != null && _currentPoint != _destanationPoint && Path != null && Path.Count > 0; }
    }

    //when the squad is currently moving to an adjacent (visible) map point
    public bool IsMoving { get; private set; }

    public MapPoint Destination { get { return _destanationPoint; } }

    #endregion

    /// <summary>
    /// Linear search that compares the card's id with each unit's PremiumId and stops at the first
    /// match. An empty squad returns false.
    /// </summary>
    public bool HavePremiumCard( UnitCardsCollection     premiumcard )
    {
        for ( int i = 0 ; i < Units.Count; i++ )
        {
            if(premiumcard.cardid == Units[i].XmlData.PremiumId)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsFull
    {
        // Uses >= rather than ==, so a squad that somehow holds more units than the capacity still
        // counts as full. AddNewUnit does not read this.
        get { return _units.Count >= Constants.MaxSquadCapacity; }
    }

    public SquadBehaviourSuggestion.SquadBehaviourDefinition SquadBehaviour { get; private set; }

    public SquadAILogic SquadAiLogic { get; private set; }

    public string Tag { get; private set; }

    public SquadName SquadName { get; set; }

    public MapPoint CurrentPoint
    {
        get { return _currentPoint; }
        private set
        {
            _currentPoint = value;
        }
    }

    public MapPoint PreviousPoint
    {
        get { return _previousPoint; }
        private set
        {
            _previousPoint = value;
            // The setter has a side effect: any non-hidden point assigned here triggers the leave
            // actions. MoveOnPath assigns the old current point before moving, so those actions
            // run on the point being left.
            if (_previousPoint.PointType != PointType.Hidden)
            {
                MakeMapPointLeaveActions();
            }
        }
    }

    public Station CurrentStation
    {
        get
        {
            return CurrentPoint.GetStation();
        }
    }

    public Stage SquadStage { get; set; }

    public bool CanMove
    {
        // LINQ All returns true on an empty list, so a squad with no units counts as able to move.
        get { return Units.All(x => x.XmlData.CanMoveThisTurn); }
    }

    public List<UnitData> Units
    {
        get { return _units; }

    }

    public bool Alive
    {
        // Backed by _isDeadMan, which only DieHard sets, and only for non-garrisoned squads.
        get { return !_isDeadMan; }
    }

    public bool IsVisible
    {
        get { return Alive && Units.Count > 0; }
    }

    public SquadType SquadType { get; private set; }

    public bool Movable
    {
        get
        {
            return SquadType != SquadType.Garissoned;
        }
    }

    public List<Connection> Path { get; private set; }

    public SquadView SquadView { get; private set; }

    public SquadAiName SquadAiName { get; private set; }

    public UnitData GetBoss
    {
        // The first unit in the list is treated as the boss. An empty squad returns null.
        get { return (Units.Count > 0) ? Units[0] : null; }
    }

    public SquadData GenerateData()
    {
        var xmlUnits = Units.Select(x => x.XmlData).ToList();

        // Missing destination and previous points are saved as index 0. The constructor reads any
        // value of 0 or less as missing, so real point indices must be above 0 to survive a save
        // and load.
        var data = new SquadData
        {
            CurrentPoint = _currentPoint.Index,
            DestanationPoint = _destanationPoint != null ? _destanationPoint.Index : 0,
            Owner = Player.Faction,
            Units = xmlUnits,
            Stage = SquadStage,
            PreviousPoint = _previousPoint != null ? _previousPoint.Index : 0,
            Index = Index,
            SquadType = SquadType,
            Behaviour = SquadBehaviour,
            Logic = SquadAiLogic.Save(),
            SquadName = SquadName,
            SquadAiName = SquadAiName,
            Tag = Tag
        };

        return data;
    }

    public Squad(SquadData data, Squad motherSquard = null)
    {
        // The owner is matched by faction among the map's players. FirstOrDefault leaves it null
        // if no player has that faction.
        _owner = MapCore.Map.Players.FirstOrDefault(x => x.Faction == data.Owner);
        _units = new List<UnitData>();
        SquadBehaviour = data.Behaviour;

        // Saves without a behaviour get a neutral one with no target. FindTarget returns null for
        // this, so the AI does not pick targets for such a squad.
        if (SquadBehaviour == null)
        {
            SquadBehaviour = new SquadBehaviourSuggestion.SquadBehaviourDefinition()
            {
                Behaviour = global::SquadBehaviour.None,
                Target = string.Empty
            };
        }

        foreach (var unitData in data.Units)
        {
            _units.Add(new UnitData(unitData));
        }

        // A saved index above 0 is kept so references to the squad stay valid. Otherwise a new
        // index comes from the shared generator.
        if (data.Index > 0)
        {
            Index = data.Index;
        }
        else
        {
            Index = MapCore.IndexGenerator.GenerateSquadIndex();
        }

        // When a parent squad is given, stage, current point and previous point come from the
        // parent rather than the data. The new squad starts where the parent stands.
        if (motherSquard != null)
        {
            SquadStage = motherSquard.SquadStage;
            _currentPoint = motherSquard.CurrentPoint;
            _previousPoint = motherSquard.PreviousPoint;
        }
        else
        {
            SquadStage = data.Stage;
            _currentPoint = MapCore.Map.MapPoints.FirstOrDefault(x => x.Index == data.CurrentPoint);
            // A missing previous point falls back to the current point, so retreat logic never
            // sees a null previous point from a normal save.
            _previousPoint = (data.PreviousPoint > 0)
                ? MapCore.Map.MapPoints.FirstOrDefault(x => x.Index == data.PreviousPoint)
                : _currentPoint;
        }
        SquadType = data.SquadType;
        // The destination is resolved after the current point is known. It defaults to the current
        // point, which keeps OnMove false and skips path finding below.
        _destanationPoint = (data.DestanationPoint > 0)
            ? MapCore.Map.MapPoints.FirstOrDefault(x => x.Index == data.DestanationPoint)
            : _currentPoint;

        if (_destanationPoint != null && _currentPoint != _destanationPoint)
        {
            Path = FindWay(_currentPoint, _destanationPoint);
        }

        SquadName = data.SquadName;

        if (SquadType != SquadType.Garissoned)
        {
            // Only non-garrisoned squads get a pooled view object. Every later call on SquadView
            // must therefore check the squad type or run only for movable squads.
            var viewObject = Pool.Pull(MapCore.ResourceLoader.LoadOriginal(OriginalType.MapObjects, "SimpleSquadFixed"), MapCore.Map.transform);
            var view = viewObject.GetComponent<SquadView>();
            view.Initialize(this);
            SquadView = view;
        }
        if (_previousPoint == null)
        {
            Debug.LogWarning(Index + " " + _currentPoint.SysName);
        }

        if (SquadType != SquadType.Garissoned)
        {
            MapCore.Map.MapGui.RefreshSquads();
        }

        // The AI logic is built after the units, points and view are in place, and saved AI state
        // is loaded into it only when the data has some.
        SquadAiLogic = new SquadAILogic(this);
        SquadAiName = data.SquadAiName;

        if (data.Logic != null) {
            SquadAiLogic.Load(data.Logic);
        }

        Tag = data.Tag ?? string.Empty;
    }

    public bool CheckVisibility()
    {
        if (Constants.VisibilityDebug)
        {
            return true;
        }

        // The squad counts as visible when the human player owns a station, or has a squad, on the
        // current point or any normally passable neighbour.
        var visiblePoints = CurrentPoint.GetNormalPassableConnections();
        visiblePoints.Add(CurrentPoint);

        foreach (var point in visiblePoints)
        {
            var station = point.GetStation();
            if (station != null && station.Owner == MapCore.Map.HumanPlayer)
            {
                return true;
            }

            if (point.Squads.Any(x => x.Player == MapCore.Map.HumanPlayer))
            {
                return true;
            }

        }

        return false;
    }

    public List<Connection> FindWay(MapPoint from, MapPoint to)
    {
        // Human squads use the plain path search. Other players' squads pass themselves in, which
        // lets the path finder consider the squad when searching.
        return Player.IsHuman
            ? MapCore.Map.PathFinder.FindWay(from, to)
            : MapCore.Map.PathFinder.FindWay(from, to, this);
    }

    /// <summary>
    /// Returns true only when a non-empty path was found and stored together with the new
    /// destination. Garrisoned squads, the current point itself, and failed searches return false
    /// and leave the old destination.
    /// </summary>
    public bool SetNewCommand(MapPoint destanation)
    {
        if (!Movable)
        {
            return false;
        }

        if (_currentPoint != destanation)
        {
            if (Player.IsHuman)
            {
                Path = FindWay(_currentPoint, destanation);

                if (Path.Count > 0)
                {
                    _destanationPoint = destanation;
                    SquadView.VisualizePath();
                    return true;
                }

                Debug.LogError("NO PATH!");
                return false;
            }

            // For non-human squads, one fixed point index is always refused with false, before any
            // path search.
            if (destanation.Index != 208)
            {
                Path = FindWay(_currentPoint, destanation);

                if (Path.Count > 0)
                {
                    _destanationPoint = destanation;
                    SquadView.VisualizePath();
                    return true;
                }

                Debug.LogError("NO PATH!");
                return false;
            }
        }

        return false;
    }

    public MapPoint GetPathBlockage(MapPoint destanation)
    {
        // A stored path is reused. A new one is searched only when none exists.
        if (Path == null || Path.Count < 1)
        {
            Path = FindWay(_currentPoint, destanation);
        }

        if (Path.Count > 0)
        {
            // Only human squads are checked against movement blocks. The first blocked endpoint
            // along the path is returned, and the path is left intact.
            if (Player.IsHuman)
            {
                foreach (var connection in Path)
                {
                    if (MapCore.StationBlockManager.BlockCheck(connection.End.SysName, StationBlockData.BlockType.MovementBlock))
                    {
                        return connection.End;
                    }
                }
            }
        }

        // When no blockage is returned, the path is emptied, so OnMove becomes false. FindWay must
        // return a list, not null, for this call to work.
        Path.Clear();

        return null;
    }

    public void AddNewUnit(UnitData unit, int echelon = -1, UnitCardsCollection premiumunit = null)
    {
        // An echelon that is missing (negative) or already holds EchelonSize units is replaced by
        // the first echelon with room. For example, if EchelonSize were 3 and echelon 2 held 3
        // units, a request for 2 falls back to GetFreeEchelon.
        if (echelon < 0 || _units.Count(x => x.XmlData.Echelon == echelon) >= Constants.EchelonSize)
        {
            echelon = GetFreeEchelon();
        }

        // -1 from GetFreeEchelon means every searched echelon is full. The unit is then dropped
        // with an error and nothing is raised.
        if (echelon < 0)
        {
            Debug.LogError("no free position for unit");
            return;
        }

        unit.XmlData.Echelon = echelon;

        Units.Add(unit);

        // Garrisoned squads re-register at their point each time a unit is added.
        if (SquadType == SquadType.Garissoned && Units.Count > 0)
        {
            CurrentPoint.RegisterSquad();
        }

        OnSquadChanged();
    }

    public int GetFreeEchelon()
    {
        // Searches only the first half of the echelon range, from 0 up to EchelonCount / 2
        // (exclusive), and returns the lowest echelon below EchelonSize.
        for (var i = 0; i < Constants.EchelonCount / 2; i++)
        {
            var unitCount = _units.Count(x => x.XmlData.Echelon == i);
            if (unitCount < Constants.EchelonSize)
            {
                return i;
            }
        }


        return -1;
    }

    public void RemoveUnit(UnitData unit, bool dieCheck = true)
    {
        Units.Remove(unit);

        // Only a non-garrisoned squad that becomes empty dies here. Passing dieCheck false lets a
        // caller empty a squad temporarily without ending it.
        if (dieCheck && Units.Count < 1 && SquadType != SquadType.Garissoned)
        {
            DieHard();
        }

        OnSquadChanged();
    }

    public MapPoint GenerateRandomDestination()
    {
        MapPoint point = null;
        // Draws random map points until one is not hidden.
        do
        {
            point = MapCore.Map.MapPoints[RuntimeVariables.RandomInteger(0, MapCore.Map.MapPoints.Count)];
        } while (point.PointType == PointType.Hidden);

        return point;
    }

    #region Business

    public int UpKeep()
    {
        int sum = 0;
        // Healing runs as a side effect of asking for upkeep, so each call also heals units at a
        // station.
        Regenerate();
        foreach (var unitData in Units)
        {
            sum += unitData.UnitOriginalData.Salary;
        }

        return sum;
    }

    private void Regenerate()
    {
        var station = CurrentStation;
        if (station != null)
        {
            // The base rate plus the station's regeneration bonus gives a fraction of max health
            // per call. For example, a rate of 0.1 on a unit with MaxHealth 50 adds
            // RoundToInt(5.0) = 5.
            float healthRegenRate = Constants.DefaultRegenerationRate + station.GetBonusSummary(OtherBonusType.healthRegen);

            foreach (var unitData in Units)
            {
                // Damage is stored as a negative number, so only units below zero are healed.
                // Squads away from any station get no healing.
                var healing = unitData.Damage < 0;
                if (healing)
                {
                    unitData.Damage += Mathf.RoundToInt(healthRegenRate * unitData.MaxHealth);
                }
            }
        }
    }

    #endregion

    #region Death

    /// <summary>
    /// Set to true only inside DieHard, for non-garrisoned squads. Nothing shown resets it.
    /// </summary>
    private bool _isDeadMan;

    /// <summary>
    /// Ends the squad only when it has no units, and returns true either way.
    /// </summary>
    public bool DieButNoHard()
    {
        if (Units.Count <= 0)
        {
            DieHard();
        }

        return true;
    }

    public bool DieHard()
    {
        // Units are cleared before the leave actions below, so the CleanUp inside them has no
        // units to reset.
        SquadStage = Stage.Ended;
        Units.Clear();
        if (CurrentStation != null)
        {
            // Detaches the handler that MakeStationEnterAction attached, so a dead squad no longer
            // reacts to station changes.
            CurrentStation.StationChanged -= OnStationChanged;
        }
        Path = new List<Connection>();

        if (MapCore.Map.SelectedSquad == this)
        {
            MapCore.Map.DeselectSquad();
        }
        else
        {
            Deselect();
        }

        MakeMapPointLeaveActions();

        // A garrisoned squad has no view to destroy and is never marked dead, so this method
        // returns false for it and Alive stays true.
        if (SquadType != SquadType.Garissoned)
        {
            SquadView.DestroySquard();
            MapCore.Map.MapGui.RefreshSquads();
            _isDeadMan = true;
        }

        OnSquadChanged();
        return _isDeadMan;
    }

    #endregion

    #region Retreat

    public bool CanRetreat(Squad attacker)
    {
        // Retreat is possible if some passable neighbour has no hostile squads and is neither the
        // attacker's current nor previous point. Human squads also skip points under a movement
        // block. This filter matches the human branch of Retreat.
        var neighbourPoints = CurrentPoint.GetNormalPassableConnections();
        if (neighbourPoints.Count < 1)
        {
            return false;
        }

        if (Player.IsHuman)
        {
            neighbourPoints.RemoveAll(x => MapCore.StationBlockManager.BlockCheck(x.SysName, StationBlockData.BlockType.MovementBlock));
        }

        return neighbourPoints.Any(x => MapCore.Map.SquadManager.GetHostileSquads(this, x).Count == 0 &&
        x != attacker.CurrentPoint && x != attacker.PreviousPoint);
    }

    public IEnumerator Retreat(Squad attacker)
    {
        // First choice: step back to the previous point if it is an inner corner, differs from the
        // current point, is not one of the attacker's points, and the attacker is human. The
        // result of SetNewCommand is not checked here.
        if (_previousPoint != null && _previousPoint.PointType == PointType.InnerCorner
        && _previousPoint != _currentPoint
        && attacker.CurrentPoint != _previousPoint
        && attacker.PreviousPoint != _previousPoint
        && attacker.Player.IsHuman)
        {
            Debug.Log("1 " + _previousPoint.SysName);
            SetNewCommand(_previousPoint);
        }
        else if (Player.IsHuman)
        {
            var neighbourPoints = CurrentPoint.GetNormalPassableConnections();
            if (Player.IsHuman)
            {
                neighbourPoints.RemoveAll(x => MapCore.StationBlockManager.BlockCheck(x.SysName, StationBlockData.BlockType.MovementBlock));
            }
            // Human squads take the first neighbour that passes the same filter as CanRetreat. If
            // none is found, or no path to it exists, the squad is destroyed.
            var retreatPoint = neighbourPoints.FirstOrDefault(
                x => x != attacker.CurrentPoint && x != attacker.PreviousPoint && MapCore.Map.SquadManager.GetHostileSquads(this, x).Count == 0);

            if (retreatPoint != null)
            {
                if (!SetNewCommand(retreatPoint))
                {
                    DieHard();
                }

            }
            else
            {
                DieHard();
            }
        }
        else
        {
            // A non-human squad that does not qualify for the first branch is destroyed instead of
            // retreating.
            DieHard();
        }


        if (Alive)
        {
            // Each MoveOnPath call covers one connection, so the loop repeats until the
            // destination is reached or the path is emptied. Enter actions run after every step.
            while (OnMove)
            {
                if (!SquadView.gameObject.activeSelf)
                {
                    SquadView.gameObject.SetActive(true);
                }
                yield return SquadView.StartCoroutine(MoveOnPath());

                // The view stays shown only while it is this player's turn and this squad is
                // selected.
                if ((MapCore.Map.CurrentPlayer != Player || MapCore.Map.SelectedSquad != this))
                {
                    SquadView.Hide();
                }

                MakeMapPointEnterActions();
            }
        }
    }

    #endregion

    #region EnterLeave

    public void MakeMapPointEnterActions()
    {
        if (Player.IsHuman)
        {
            var station = CurrentPoint.GetStation();
            if (station != null)
            {
                // Only human squads trigger StarvingFix on the station they enter.
                station.StarvingFix();
            }
        }

        CurrentPoint.RegisterSquad();
    }

    public void CheckStationBonusues()
    {
        var station = CurrentStation;
        if (station != null)
        {
            // Reapplies the current station's bonuses without the other entry side effects.
            OnStationChanged(station);
        }
    }

    public void MakeStationEnterAction()
    {
        // Passable neighbours are highlighted only for the selected squad that still has moves
        // left.
        if (MapCore.Map.SelectedSquad == this && CanMove)
        {
            var neighbourPoints = CurrentPoint.GetNormalPassableConnections();
            foreach (var mapPoint in neighbourPoints)
            {
                mapPoint.ShowPerehod();
            }
        }

        var station = CurrentStation;
        if (station != null)
        {
            if (SquadView != null)
            {
                SquadView.RefreshIcon(this);
                Debug.LogWarning("squad " + Index + " of " + Player.Faction.ToString() + " in point " + CurrentPoint.Index);
                MapCore.Map.MapGui.RefreshIndicators(new List<Station>() { station });

                MapCore.Map.MapGui.SquadPositionChanged(this, false);

                SquadView.Hide();
            }

            // A capture attempt runs before subscribing, and OnStationChanged is then called at
            // once so bonuses match the station's current owner.
            TryCapureStation(station);

            station.StationChanged += OnStationChanged;

            OnStationChanged(station);

            // Stations owned by the spectator faction refresh their icon on enter and on leave.
            if (station.Owner.Faction == Faction.Spectator)
            {
                station.View.SetIcon();
            }
        }
    }

    //in fact on squad left above them (real enter / leave)
    private void MakeStationLeaveAction()
    {
        // Undoes the highlights that Select and MakeStationEnterAction put on neighbouring points,
        // and removes the handler added on entry.
        var toHidePoints = CurrentPoint.GetNormalPassableConnections();
        foreach (var hidePoint in toHidePoints)
        {
            hidePoint.HidePerehod();
        }

        var station = CurrentStation;
        if (station != null)
        {
            MapCore.Map.MapGui.RefreshIndicators(new List<Station> { station });

            station.StationChanged -= OnStationChanged;

            if (station.Owner.Faction == Faction.Spectator)
            {
                station.View.SetIcon();
            }
            MapCore.Map.MapGui.SquadPositionChanged(this, true);
        }
    }

    public void MakeMapPointLeaveActions()
    {
        // Order matters: unregister from the point, reset unit state, then do the station side.
        // The station used is the one at the point still stored as current.
        CurrentPoint.UnRegisterSquad();
        CleanUp();
        MakeStationLeaveAction();
    }


    #region StationInteractions

    public void OnStationChanged(Station station)
    {
        // Unit state is always reset first. Bonuses are then re-added only if this squad's player
        // owns the station, so losing a station strips them.
        CleanUp();
        if (station.Owner != Player)
        {
            return;
        }

        UseStationBonuses(station);
    }

    public void CleanUp()
    {
        foreach (UnitData unitData in Units)
        {
            unitData.CleanUp();
        }
    }

    public void ChangeBehaviour(SquadBehaviourSuggestion.SquadBehaviourDefinition squadBehaviour)
    {
        SquadBehaviour = squadBehaviour;
    }

    public void UseStationBonuses(Station station)
    {
        // Every temporary bonus of the station is added to every unit.
        var bonuses = station.GetSquadTemporaryBonuses();

        foreach (var unit in Units)
        {
            foreach (var bonus in bonuses)
            {
                unit.AddBonusAbility(bonus, true);
            }
        }
    }

    public bool TryCapureStation(Station station)
    {
        // Capture needs a settled station owned by another player whose faction is at war with
        // this squad's player.
        if (station == null || !station.IsSettled() || station.Owner == Player || Player.GetRelation(station.Owner.Faction) != Relation.War)
        {
            return false;
        }

        //check if a visible hostile squad still stands at the station
        bool capture = true;
        // Any visible squad at the station whose faction is at war with this player blocks
        // capture.
        foreach (var squad in station.Position.Squads)
        {
            if (Player.GetRelation(squad.Player.Faction) == Relation.War && squad.IsVisible)
            {
                capture = false;
            }
        }

        if (capture)
        {
            Debug.Log(station.Position.SysName + " BURN THIS STATION TO ASHES !!!");
            // A captured station passes to the Wild faction's player, not to this squad's player.
            station.ChangeOwner(MapCore.Map.GetPlayer(Faction.Wild));
            return true;
        }
        return false;
    }


    #endregion

    #endregion

    #region Selection

    public void Select()
    {
        // Garrisoned squads have no view, so selecting one shows nothing.
        if (SquadType != SquadType.Garissoned)
        {
            SquadView.RefreshIcon(this);
            SquadView.ShowSelection();

            if (CanMove)
            {
                var neighbourPoints = CurrentPoint.GetNormalPassableConnections();
                foreach (var neighbourPoint in neighbourPoints)
                {
                    neighbourPoint.ShowPerehod();
                }
            }
        }
    }

    public void Deselect()
    {
        if (SquadType != SquadType.Garissoned)
        {
            SquadView.HideSelection();
        }

        // Runs for every squad type. It removes neighbour highlights and cancels the camera focus.
        var neighbourPoints = CurrentPoint.GetNormalPassableConnections();
        foreach (var neighbourPoint in neighbourPoints)
        {
            neighbourPoint.HidePerehod();
        }

        MapCore.MapCamera.CancelFocus();
    }

    #endregion

    #region Refresh

    public void Refresh()
    {
        // Per-turn reset: the stage returns to Wait and every unit may move again.
        SquadStage = Stage.Wait;
        SetUnitsMovability(true);
        if (SquadType != SquadType.Garissoned)
        {
            SquadView.RefreshIcon(this);
            SquadView.VisualizePath();
        }
    }

    public void TeleportToPosition(MapPoint newPosition)
    {
        // Leave actions use the old point. The fields are then set directly, not through the
        // PreviousPoint setter, so no second leave action fires. Both points become the new
        // position.
        MakeMapPointLeaveActions();
        _currentPoint = newPosition;
        _previousPoint = newPosition;
        MakeMapPointEnterActions();
    }

    #endregion

    #region Battle

    public List<UnitData> MergeCasualties(List<UnitXMLData> datas)
    {
        List<UnitData> killedUnits = new List<UnitData>();
        {
            foreach (UnitXMLData unitData in datas)
            {

                // Battle results are matched to units by Index. Unknown indices are logged and
                // skipped.
                UnitData unit = Units.FirstOrDefault(x => x.Index == unitData.Index);
                if (unit != null)
                {
                    unit.XmlData.Damage = unitData.Damage;
                    if (Player.IsHuman)
                    {
                        Debug.Log("DAMAGE IS " + unit.XmlData.Damage);
                    }

                    // Dead units are returned but not removed. The list can be passed to
                    // CleanUpDeadUnits, which removes them.
                    if (!unit.IsAlive)
                    {
                        killedUnits.Add(unit);
                    }
                }
                else
                {
                    Debug.Log("no unit");
                }
            }
        }

        return killedUnits;
    }

    public void CleanUpDeadUnits(List<UnitData> killedUnits)
    {
        foreach (var unit in killedUnits)
        {
            // Units whose name contains "gold" or "silver", in any case, also report their
            // PremiumId and Exp to CardsManager before removal.
            if (unit.Name.ToLower().Contains("gold") || unit.Name.ToLower().Contains("silver"))
            {
                CardsManager.DeadUnit(unit.XmlData.PremiumId , unit.XmlData.Exp);
            }

            MapCore.QuestManager.HandleUnitDeath(unit, Player.Faction);
            // Removal does not call DieHard, so a squad emptied here stays alive until a caller
            // ends it.
            Units.Remove(unit);
        }
    }

    public ExpierenceData CalculateXP(List<UnitData> enemyDeadUnits)
    {
        ExpierenceData info;
        info = new ExpierenceData();
        info.LeveledUnits = new List<UnitData>();

        // get all exp together
        int overAllAmount = 0;
        foreach (UnitData deadUnit in enemyDeadUnits)
        {  //just pull exp from dead units

            // KillXp is indexed by level minus one, so a level 1 unit gives KillXp[0].
            overAllAmount += deadUnit.UnitOriginalData.KillXp[deadUnit.Level - 1];
        }

        info.OverAllXp = overAllAmount;

        // number of living units of the player
        int numberOfPlayerTroop = Units.Count(x => x.IsAlive);
        if (numberOfPlayerTroop > 0)
        {  // to deal with division by zero
            // Total XP is split evenly among living units and floored for each, so any remainder
            // is lost. For example, 50 XP over 3 units gives 16 each.
            float averageshare = (float)overAllAmount / numberOfPlayerTroop; // everyone gets equal share

            // divide between all player units
            foreach (UnitData data in Units)
            {
                if (data.IsAlive && data.AddExp(Mathf.FloorToInt(averageshare)))
                {
                    // AddExp returning true is taken as a level-up: abilities are rebuilt and the
                    // unit is reported in LeveledUnits.
                    data.CreateAbilities();
                    info.LeveledUnits.Add(data);
                }
            }
        }

        return info;
    }

    #endregion

    #region AI

    public MapPoint FindTarget()
    {
        if (Player.IsHuman)
        {
            return null;
        }

        if (SquadBehaviour.Behaviour == global::SquadBehaviour.None)
        {
            return null;
        }

        return SquadAiLogic.GetTarget();

    }

    #endregion

    #region Action
    private void SetUnitsMovability(bool canMoveOnMapThisTurn)
    {
        foreach (var unit in Units)
        {
            unit.XmlData.CanMoveThisTurn = canMoveOnMapThisTurn;
        }
    }

    public IEnumerator MoveOnPath()
    {
        if (Path == null || Path.Count < 1)
        {
            yield break;
        }

        IsMoving = true;

        // Finds the path connection that starts at the current point. If there is none, the path
        // is stale and is cleared.
        var currentConnection = Path.FirstOrDefault(x => x.Start == _currentPoint);

        MapPoint nextPoint = null;
        if (currentConnection != null)
        {
            nextPoint = currentConnection.End;
        }
        else
        {
            IsMoving = false;
            ResetPath();
            yield break;
        }


        // Inner corners get explicit leave actions. A non-hidden next point also triggers them
        // through the PreviousPoint setter on the following line.
        if (CurrentPoint.PointType == PointType.InnerCorner)
        {
            MakeMapPointLeaveActions();
        }

        if (nextPoint.PointType != PointType.Hidden)
        {
            PreviousPoint = CurrentPoint;
        }

        Vector3 toPos = nextPoint.transform.position;
        Vector3 fromPos = _currentPoint.transform.position;

        SquadView.Show();

        yield return SquadView.StartCoroutine(SquadView.Move(fromPos, toPos));
        // The current point changes only after the view finishes its move, so IsMoving is true for
        // the whole animation.
        CurrentPoint = nextPoint;

        IsMoving = false;

        // Only OnlyPlayer and Normal connections use up the units' move for the turn. Other
        // connection types allow further steps in the same turn.
        if (currentConnection.ConnectionType == ConnectionType.OnlyPlayer)
        {
            SetUnitsMovability(false);
        }

        if (currentConnection.ConnectionType == ConnectionType.Normal)
        {
            SetUnitsMovability(false);
        }

        if (SquadType != SquadType.Garissoned && Player.IsHuman)
        {
            SquadView.VisualizePath();
        }

    }

    #endregion

    #region Event

    public void OnSquadChanged()
    {
        if (SquadChanged != null)
        {
            SquadChanged();
        }
    }

    #endregion

    public void ResetPath()
    {

        if (Path != null)
        {
            // The list is cleared in place, so code holding the same list sees it empty, and
            // OnMove becomes false.
            Path.Clear();
        }
        if (Player.IsHuman)
        {
            SquadView.VisualizePath();
        }

    }

    #region Localization

    public string GetLocalizedName()
    {
        return GlobalSettings.CreateSquadNameKey(SquadName);
    }

    #endregion
}

/// <summary>
/// Result of CalculateXP: the total XP gained and the units that levelled up.
/// </summary>
public struct ExpierenceData
{
    public int OverAllXp { get; set; }
    public List<UnitData> LeveledUnits { get; set; }
}
