/*
 * Runs one turn-based battle between an attacker and a defender side as a Unity component. Start
 * reads the battle setup from GameCore.CombatInformation, or builds a default BattleData when
 * there is none, places station, cover, AI and units, then starts the GameLoop coroutine. Each
 * turn builds an order of up to three slots per unit at falling initiative, and each playable slot
 * gives its unit a start phase, a run of command-then-action steps limited by action points, and
 * an end phase. Commands come either from UI calls (SetCommand, SetTarget, OnUnitClicked) that set
 * ActiveCommand, ActiveAbility and ActiveTarget while HandlePlayerCommand polls them each frame,
 * or from the side's BasicBattleAI. Abilities fire at fixed moments through
 * ExecuteAbilitiesByUsageType, auras are re-run after most steps, and when a side has no living
 * units, or on surrender, the result goes to GameCore and the map level is loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Scene component that owns all battle state; the coroutines here are started on this component
/// with StartCoroutine, so Unity stops them if the component is disabled or destroyed.
/// </summary>
public class BattleController : MonoBehaviour
{
    /// <summary>
    /// Per-battle loot counters, reset to zero in Start and raised by SetMoneyAndFoodForKill on
    /// each qualifying death; being static, their values stay readable after this component is
    /// gone, until the next battle's Start resets them.
    /// </summary>
    public static int bulletaformatch = 0;
    public static int mushroomsformatch = 0;

    /// <summary>
    /// Empty: Unity creates the component itself, and all setup happens in Start.
    /// </summary>
    public BattleController()
    {
    }

    public enum Mode
    {
        Attack,
        CloseAttack,
        Move
    }

    /// <summary>
    /// One slot in a turn's order: a unit and the initiative it acts at in that slot.
    /// CreateOrderStack gives each unit up to three slots, and OrderInitiative is a mutable field
    /// so OnUnitInititativeChanged can shift a unit's slots that have not been played yet.
    /// </summary>
    public class OrderPair
    {
        public OrderPair(UnitCombatController unit, int initiative)
        {
            Unit = unit;
            OrderInitiative = initiative;
        }

        public UnitCombatController Unit;
        public int OrderInitiative;
    }

    /// <summary>
    /// Raised, when set, at the end of HandleUnitStartPhase, in HandleUnitEndPhase before the
    /// unit's status bar is unselected, and at the end of SetNewActiveAbility.
    /// </summary>
    public Action OnUnitPhaseStart;
    public Action OnUnitPhaseEnd;
    public Action OnNewActiveAbilitySelect;

    public bool IsDebug;

    /// <summary>
    /// Set from BattleData in Start. Through IsHuman it decides whether HandlePlayerCommand waits
    /// for UI input or asks the AI; HandleUnitDeath also uses it to decide which deaths give loot.
    /// </summary>
    public bool AttackerIsHuman
    {
        get;
        private set;
    }
    public bool DefenderIsHuman
    {
        get;
        private set;
    }
    /// <summary>
    /// Built by CreateAI in Start for both sides whether or not that side is human;
    /// HandlePlayerCommand uses the AI of the acting unit's side and falls back to a new
    /// BasicBattleAI when the property is null.
    /// </summary>
    public BasicBattleAI AttackerAi
    {
        get;
        private set;
    }
    public BasicBattleAI DeffenderAi
    {
        get;
        private set;
    }
    /// <summary>
    /// Points units turn to face when created: attackers look at DefenderSide and defenders at
    /// AttackerSide.
    /// </summary>
    public Transform AttackerSide;
    public Transform DefenderSide;
    /// <summary>
    /// Set to true by ResolveBattle and UserSurrender; GameLoop stops on its own local flag
    /// instead.
    /// </summary>
    private bool _battleEnded;
    /// <summary>
    /// Taken from the first CameraScript in the scene; stays null when no such object exists.
    /// </summary>
    private Camera _gameCamera;
    /// <summary>
    /// The unit data lists passed to CreateUnits, kept so UserSurrender can change Damage on the
    /// surrendering side's entries.
    /// </summary>
    public List<UnitXMLData> attlist;
    public List<UnitXMLData> deflist;

    /// <summary>
    /// Returns the internal list itself, not a copy. Units join it in CreateUnits and at the end of
    /// SpawnUnit and are not taken out when they die, so callers must check Data.IsAlive.
    /// </summary>
    public List<UnitCombatController> Units
    {
        get
        {
            return _units;
        }
    }
    /// <summary>
    /// Set at the start of each slot from the order entry at CurrentUnit and left pointing at that
    /// unit after its end phase.
    /// </summary>
    public UnitCombatController ActiveUnit
    {
        get;
        private set;
    }
    /// <summary>
    /// Cleared before each command step in GameLoop and in HandleUnitEndPhase; set by
    /// SetNewActiveAbility for human sides and from the AI suggestion otherwise.
    /// </summary>
    public Ability ActiveAbility
    {
        get;
        set;
    }
    /// <summary>
    /// Cleared before each command step and again at the end of HandleUnitAction, so a target never
    /// carries over from one action to the next.
    /// </summary>
    public UnitCombatController ActiveTarget
    {
        get;
        set;
    }
    public UnitCombatController ClickedUnit
    {
        get;
        set;
    }
    /// <summary>
    /// Returns the current list object; CreateOrderStack puts a new sorted list in its place each
    /// turn, so a reference kept from an earlier turn no longer reflects the order.
    /// </summary>
    public List<OrderPair> UnitOrder
    {
        get
        {
            return _unitOrder;
        }
    }
    /// <summary>
    /// Refreshed for each unit in HandleUnitStartPhase, before its OnBecomeActive abilities run;
    /// HandlePlayerCommand picks a fallback ability from it.
    /// </summary>
    public List<Ability> AvailableManualAbilities
    {
        get;
        private set;
    }
    /// <summary>
    /// Rebuilt each turn by CreateOrderStack; entries after CurrentUnit may be reordered mid-turn
    /// by OnUnitInititativeChanged.
    /// </summary>
    private List<OrderPair> _unitOrder = new List<OrderPair>();
    private BattleFieldView _battleFieldView;
    private BattleField _battleField;
    /// <summary>
    /// Index into _unitOrder of the slot being played. HandleNewTurn sets it to -1 before the first
    /// slot; GetNextUnitsInOrder reads from this index on and OnUnitInititativeChanged only
    /// reorders entries after it.
    /// </summary>
    public int CurrentUnit;
    /// <summary>
    /// HandlePlayerCommand waits for this to leave None (and for UseAbility also for an ability and
    /// a target); HandleUnitAction then switches on it.
    /// </summary>
    public PlayerCommands ActiveCommand;
    private UnitOrderUI _orderUI;
    private CombatInformation _combatInformation;
    private List<UnitCombatController> _units = new List<UnitCombatController>();
    /// <summary>
    /// True while SelectUnitsForAbility offers targets; cleared when a click picks a valid target
    /// and when an action begins, and OnUnitClicked ignores clicks while it is false.
    /// </summary>
    private bool _selectionEnabled;
    /// <summary>
    /// Guards ResolveBattle and UserSurrender so the result is built and handed to GameCore at most
    /// once.
    /// </summary>
    private bool _battleResolved;
    private bool _tutorialModeActivated;

    public BattleFieldView BattleFieldView
    {
        get
        {
            return _battleFieldView;
        }
    }
    public bool TutorialMode
    {
        get
        {
            return _tutorialModeActivated;
        }
    }

    /// <summary>
    /// Order matters: the field view and the logical field must exist before the station, cover and
    /// units are placed, since cover and units register with both, and the AI must exist before
    /// GameLoop asks it for commands.
    /// </summary>
    public void Start()
    {
        // Loot counters are static, so each battle starts them again from zero.
        bulletaformatch = 0;
        mushroomsformatch = 0;
        // The camera is optional; Start goes on without one.
        CameraScript camScript = (CameraScript)FindSceneObjectsOfType(typeof(CameraScript)).FirstOrDefault();
        if (camScript != null)
        {
            _gameCamera = camScript.GetComponent<Camera>();
        }
        _battleFieldView = (BattleFieldView)FindObjectOfType(typeof(BattleFieldView));
        _orderUI = (UnitOrderUI)FindObjectOfType(typeof(UnitOrderUI));
        _combatInformation = GameCore.CombatInformation;
        // Without CombatInformation a default BattleData is built, and ResolveBattle and
        // UserSurrender then report nothing to GameCore.
        BattleData battleData = _combatInformation != null ? _combatInformation.BattleData : new BattleData(null, null, true, true);
        _battleField = new BattleField();
        LoadStation(battleData.Station);
        CreateCover(battleData.Cover);
        AttackerIsHuman = battleData.AtackerIsHuman;
        DefenderIsHuman = battleData.DefenderIsHuman;
        DeffenderAi = CreateAI(battleData.DefenderAIName);
        AttackerAi = CreateAI(battleData.AttackerAIName);
        // CreateUnits creates no units at all if either side's list is null or empty; it logs an
        // error and GameLoop is still started.
        CreateUnits(battleData.AtackerUnits, battleData.DefendUnits);
        StartCoroutine(GameLoop());
    }

    /// <summary>
    /// Loads the station prefab by StationName and instantiates it; the scene instance is not kept.
    /// </summary>
    public void LoadStation(BattleData.StationData stationData)
    {
        GameObject stationObject = BattleCore.ResourceLoader.LoadOriginal(OriginalType.Stations, stationData.StationName);
        Instantiate(stationObject);
    }

    /// <summary>
    /// Each cover piece is first spawned in the view at its echelon and position, then registered
    /// in the logical field as a Cover that pairs the data with that view.
    /// </summary>
    public void CreateCover(List<BattleData.CoverData> cover)
    {
        foreach (BattleData.CoverData piece in cover)
        {
            CoverView coverView = _battleFieldView.SpawnCover(piece.Echelon, piece.Position, piece.CoverName);
            _battleField.PutCover(new Cover(piece, coverView));
        }
    }

    /// <summary>
    /// All attackers are created before any defender, so attackers come first in _units; because
    /// CreateOrderStack sorts with a stable sort, an attacker slot goes ahead of a defender slot
    /// with equal initiative.
    /// </summary>
    public void CreateUnits(List<UnitXMLData> AttackerUnits, List<UnitXMLData> DefenderUnits)
    {
        // Checked before anything is created, so a bad defender list also leaves the attackers
        // uncreated.
        if (AttackerUnits == null || AttackerUnits.Count == 0)
        {
            Debug.LogError("Attacker Unit list is empty");
            return;
        }
        if (DefenderUnits == null || DefenderUnits.Count == 0)
        {
            Debug.LogError("Defender Unit list is empty");
            return;
        }
        foreach (UnitXMLData unitData in AttackerUnits)
        {
            UnitData attData = new UnitData(unitData);
            UnitCombatController newUnit = CreateUnit(attData, UnitBattleSide.Attacker, true);
            // Each new unit is turned to face the opposite side's marker.
            newUnit.View.transform.LookAt(DefenderSide.position);
            _units.Add(newUnit);
        }
        foreach (UnitXMLData unitData in DefenderUnits)
        {
            UnitData defData = new UnitData(unitData);
            UnitCombatController newUnit = CreateUnit(defData, UnitBattleSide.Defender, true);
            newUnit.View.transform.LookAt(AttackerSide.position);
            _units.Add(newUnit);
        }
        // Kept only after both lists were accepted, for later use by UserSurrender.
        attlist = AttackerUnits;
        deflist = DefenderUnits;
    }
    /// <summary>
    /// Builds a unit controller, subscribes it to initiative changes, and places it both in the
    /// logical field and in the view. A forceEchelon of zero or more overrides the echelon before
    /// placement; the default of -1 keeps the unit data's echelon. If the field's PutUnit returns
    /// false, neither placement step runs and the unit is still returned.
    /// </summary>
    private UnitCombatController CreateUnit(UnitData unitData, UnitBattleSide army, bool putOnSpawnPoint = true, int forceEchelon = -1)
    {
        UnitCombatController newUnit = new UnitCombatController(unitData, army);
        if (forceEchelon >= 0)
        {
            newUnit.SetEchelon(forceEchelon);
        }
        newUnit.OnInitiativeChanged += OnUnitInititativeChanged;
        // With putOnSpawnPoint false, the view looks up a free position in the echelon and puts
        // the unit on a spawn point.
        if (!putOnSpawnPoint)
        {
            if (_battleField.PutUnit(newUnit))
            {
                newUnit.EchelonPosition = _battleFieldView.FindFreePosition(newUnit.Echelon);
                _battleFieldView.PutOnSpawnPoint(newUnit);
            }
        }
        else
        {
            // With putOnSpawnPoint true, the view registers the unit at a position in its echelon
            // and the unit's view is moved straight onto that position.
            if (_battleField.PutUnit(newUnit))
            {
                newUnit.EchelonPosition = _battleFieldView.RegisterUnit(newUnit.Echelon, newUnit);
                newUnit.View.transform.position = newUnit.EchelonPosition.transform.position;
            }
        }
        return newUnit;
    }
    /// <summary>
    /// Main battle coroutine. After the splash closes it runs battle-start abilities once, then
    /// repeats turns until a side is wiped, waits one second and loads the map. Each slot in the
    /// order gives a living unit with positive slot initiative up to ActionPoints
    /// command-and-action steps. Example: a unit with Initiative 80 gets slots at 80, 46 and 12;
    /// with Initiative 50 it gets 50, 16 and -18, of which only two are played.
    /// </summary>
    public IEnumerator GameLoop()
    {
        Persistant.Splash.Hide();
        Persistant.Music.Play(MusicType.Battle);
        // Hide was just requested, so this waits frame by frame until the splash reports inactive
        // before any battle step runs.
        while (Persistant.Splash.Active)
        {
            yield return null;
        }
        yield return StartCoroutine(HandleBattleStart());
        bool battleEnded = false;
        do
        {
            yield return StartCoroutine(HandleNewTurn());
            for (int currentUnit = 0; currentUnit < _unitOrder.Count; ++currentUnit)
            {
                UnitCombatController unit = _unitOrder[currentUnit].Unit;
                CurrentUnit = currentUnit;
                // Slots of dead units and slots whose initiative is zero or below are passed over
                // without a phase.
                if (!unit.Data.IsAlive || _unitOrder[currentUnit].OrderInitiative <= 0)
                {
                    continue;
                }
                yield return null;
                // The order UI is refreshed before each slot's start phase and again before every
                // action after the first in that slot.
                yield return StartCoroutine(_orderUI.UpdateQueue());
                yield return StartCoroutine(HandleUnitStartPhase(unit));
                int apUsed = 0;
                // Checked right after the start phase, since OnBecomeActive abilities and auras
                // may already have ended the battle.
                if (CheckBattleResolve())
                {
                    ResolveBattle();
                    battleEnded = true;
                    break;
                }
                // Rechecked before every action because an action can kill the unit or end the
                // battle; ActionPoints is read live, so a change to it during the slot changes how
                // many actions are left.
                while (unit.Data.ActionPoints - apUsed > 0 && unit.Data.IsAlive && _unitOrder[currentUnit].OrderInitiative > 0 && !CheckBattleResolve())
                {
                    if (apUsed > 0)
                    {
                        yield return StartCoroutine(_orderUI.UpdateQueue());
                    }
                    // Cleared before polling so HandlePlayerCommand does not see the command,
                    // ability or target of the previous action.
                    ActiveAbility = null;
                    ActiveTarget = null;
                    ActiveCommand = PlayerCommands.None;
                    yield return StartCoroutine(HandlePlayerCommand());
                    yield return null;
                    yield return StartCoroutine(HandleUnitAction());
                    // Counts every pass, including a wait or a move that did not happen.
                    apUsed++;
                }
                yield return null;
                yield return StartCoroutine(HandleUnitEndPhase());
                yield return null;
                // The end phase may also decide the battle; break only leaves the slot loop, so
                // HandleTurnEnding still runs once before the outer loop stops.
                if (CheckBattleResolve())
                {
                    ResolveBattle();
                    battleEnded = true;
                    break;
                }
            }
            yield return StartCoroutine(HandleTurnEnding());
        }
        while (!battleEnded);
        yield return new WaitForSeconds(1.0f);
        Persistant.LoadLevel("map");
        yield return null;
    }

    /// <summary>
    /// Pack and Coordinated get their own AI classes; Basic and any other value get a
    /// BasicBattleAI.
    /// </summary>
    public BasicBattleAI CreateAI(SquadAiName squadAiName)
    {
        switch (squadAiName)
        {
            case SquadAiName.Pack:
                return new PackBattleAI();
            case SquadAiName.Coordinated:
                return new CoordinatedBattleAI();
            case SquadAiName.Basic:
            default:
                return new BasicBattleAI();
        }
    }

    /// <summary>
    /// Runs every living unit's OnBattleStarted abilities, once, before the first turn.
    /// </summary>
    public IEnumerator HandleBattleStart()
    {
        yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnBattleStarted));
    }

    /// <summary>
    /// Rebuilds the slot order, calls OnTurnStart on each living unit, runs OnTurnStarted
    /// abilities, then waits a frame before recalculating auras. CurrentUnit is set to -1 first so
    /// no slot counts as played while the order is rebuilt.
    /// </summary>
    public IEnumerator HandleNewTurn()
    {
        CurrentUnit = -1;
        CreateOrderStack();
        foreach (UnitCombatController unit in Units)
        {
            if (unit.Data.IsAlive)
            {
                unit.OnTurnStart();
            }
        }
        yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnTurnStarted));
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(HandleAurasRecalculations());
    }

    /// <summary>
    /// Turn-end abilities run before living units' affectors are decreased, and auras are
    /// recalculated a frame later.
    /// </summary>
    public IEnumerator HandleTurnEnding()
    {
        yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnTurnEnded));
        foreach (UnitCombatController unit in Units)
        {
            if (unit.Data.IsAlive)
            {
                unit.View.DecreaseAffectors();
            }
        }
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(HandleAurasRecalculations());
    }

    /// <summary>
    /// The parameter is used for sound and affector effects while ActiveUnit is read from the order
    /// at CurrentUnit; GameLoop passes the unit of that same slot. Selection is started without
    /// waiting, manual abilities are cached before OnBecomeActive abilities run, and
    /// OnUnitPhaseStart is raised last, after the action panel is set up.
    /// </summary>
    public IEnumerator HandleUnitStartPhase(UnitCombatController newActiveUnit)
    {
        Persistant.Sounds.PlayUnitSelected(newActiveUnit);
        ActiveUnit = _unitOrder[CurrentUnit].Unit;
        StartCoroutine(SelectionManager.Instance.Select(ActiveUnit, SelectionType.Current));
        AvailableManualAbilities = ActiveUnit.GetAbilitiesByUsageType(AbilityData.UsageType.Manual);
        yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnBecomeActive, ActiveUnit));
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(HandleAurasRecalculations());
        ActiveUnit.View.StatusBarController.SetSelected(true);
        newActiveUnit.View.ShowAffectorEffects();
        yield return StartCoroutine(UnitActionPannel.Instance.Setup());
        if (OnUnitPhaseStart != null)
        {
            OnUnitPhaseStart();
        }
    }

    /// <summary>
    /// Decides what the active unit does and returns only once ActiveCommand is usable. A dead unit
    /// returns at once with the command left at None, and HandleUnitAction then does nothing
    /// because of its own alive check. For a human side an ability is preselected and the routine
    /// waits for the UI; for other sides the AI fills in command, ability and target directly.
    /// </summary>
    public IEnumerator HandlePlayerCommand()
    {
        if (!ActiveUnit.Data.IsAlive)
        {
            yield break;
        }
        // GameLoop clears ActiveAbility just before calling this, so a human side takes this
        // branch on every call from GameLoop.
        if (IsHuman(ActiveUnit.Side) && ActiveAbility == null)
        {
            yield return StartCoroutine(UnitActionPannel.Instance.ResetButtons());
            EchelonSelector.Instance.SelectAvailableEchelons(ActiveUnit);
            // Preference order: the base ability if it has at least one target; otherwise the
            // first charged manual ability that is not a Spawn ability and has targets; otherwise
            // the base ability anyway, even with no targets.
            Ability selectedAbility = ActiveUnit.BaseAbility;
            if (selectedAbility == null || selectedAbility.SelectUnitsForExecute().Count < 1)
            {
                selectedAbility = AvailableManualAbilities.FirstOrDefault(x => x.Info.OriginalData.Target != AbilityData.TargetType.Spawn && x.Charged && x.SelectUnitsForExecute().Count > 0);
                if (selectedAbility == null)
                {
                    selectedAbility = ActiveUnit.BaseAbility;
                }
            }
            if (selectedAbility != null)
            {
                yield return StartCoroutine(SetNewActiveAbility(selectedAbility));
            }
        }
        else
        {
            // The AI of the acting unit's side is used; a missing AI is replaced by a fresh
            // BasicBattleAI for this call only.
            BasicBattleAI botAi = (ActiveUnit.Side == UnitBattleSide.Attacker) ? AttackerAi : DeffenderAi;
            if (botAi == null)
            {
                botAi = new BasicBattleAI();
            }
            // An ability suggestion wins; only when the AI returns none is it asked for a move
            // command.
            BasicBattleAI.AbilitySuggestion suggestion = botAi.GetAbilityForUnit(ActiveUnit);
            if (suggestion != null)
            {
                ActiveAbility = suggestion.Ability;
                ActiveTarget = suggestion.Target;
                ActiveCommand = PlayerCommands.UseAbility;
            }
            else
            {
                ActiveCommand = botAi.GetMoveCommand(ActiveUnit);
            }
        }
        // Polled once per frame: a human turn ends here when SetCommand sets a valid command;
        // UseAbility also needs both ActiveAbility and ActiveTarget.
        while (ActiveCommand == PlayerCommands.None || (ActiveCommand == PlayerCommands.UseAbility && (ActiveAbility == null || ActiveTarget == null)))
        {
            yield return null;
        }
    }

    /// <summary>
    /// Carries out ActiveCommand for the active unit. It does nothing when the unit is dead or its
    /// own Initiative or ActionPoints is zero or below; otherwise it blocks the panel, stops click
    /// selection, runs the command with its ability hooks, recalculates auras a frame later and
    /// clears the target.
    /// </summary>
    public IEnumerator HandleUnitAction()
    {
        if (!ActiveUnit.Data.IsAlive || ActiveUnit.Data.Initiative <= 0 || ActiveUnit.Data.ActionPoints <= 0)
        {
            yield break;
        }
        UnitActionPannel.Instance.Block();
        bool moveToCover = false;
        _selectionEnabled = false;
        // Deselection is started but not waited on, so it runs alongside the command.
        StartCoroutine(DeselectAllUnits());
        switch (ActiveCommand)
        {
            case PlayerCommands.MoveForward:
                // Leaving cover fires OnCoverExited before the move; units whose movement type is
                // Covered try to move into cover at the new echelon, and OnCoverEntered fires only
                // if the unit ends up covered.
                if (ActiveUnit.Covered)
                {
                    yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnCoverExited, ActiveUnit));
                }
                moveToCover = ActiveUnit.Data.MovementType == AbilityData.MovementType.Covered;
                yield return StartCoroutine(MoveUnit(MoveDirection.Forward, ActiveUnit, moveToCover));
                yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnMoved, ActiveUnit));
                if (ActiveUnit.Covered)
                {
                    yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnCoverEntered, ActiveUnit));
                }
                break;
            case PlayerCommands.MoveBackward:
                if (ActiveUnit.Covered)
                {
                    yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnCoverExited, ActiveUnit));
                }
                moveToCover = ActiveUnit.Data.MovementType == AbilityData.MovementType.Covered;
                yield return StartCoroutine(MoveUnit(MoveDirection.Backward, ActiveUnit, moveToCover));
                yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnMoved, ActiveUnit));
                if (ActiveUnit.Covered)
                {
                    yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnCoverEntered, ActiveUnit));
                }
                break;
            case PlayerCommands.GetInCover:
                // OnCoverEntered abilities run after CoverUnit returns.
                yield return StartCoroutine(CoverUnit(ActiveUnit));
                yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnCoverEntered, ActiveUnit));
                break;
            case PlayerCommands.UseAbility:
                yield return StartCoroutine(UseActiveAbility());
                break;
            // Waiting uses the action but only lets one frame pass.
            case PlayerCommands.Whait:
                yield return null;
                break;
        }
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(HandleAurasRecalculations());

        ActiveTarget = null;
    }

    /// <summary>
    /// Hides the panel, clears the ability, raises OnUnitPhaseEnd and unselects the status bar,
    /// then a frame later deselects the unit. A unit that died during its slot stops here, so it
    /// gets no OnBecomeInactive abilities and no aura recalculation.
    /// </summary>
    public IEnumerator HandleUnitEndPhase()
    {
        yield return StartCoroutine(UnitActionPannel.Instance.Hide());
        ActiveAbility = null;
        if (OnUnitPhaseEnd != null)
        {
            OnUnitPhaseEnd();
        }
        ActiveUnit.View.StatusBarController.SetSelected(false);

        yield return new WaitForEndOfFrame();

        if (ActiveUnit != null)
        {
            yield return StartCoroutine(SelectionManager.Instance.Deselect(ActiveUnit, true));
        }
        if (ActiveUnit != null && !ActiveUnit.Data.IsAlive)
        {
            yield break;
        }
        
        yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnBecomeInactive, ActiveUnit));
        yield return new WaitForEndOfFrame();
        yield return StartCoroutine(HandleAurasRecalculations());
    }

    /// <summary>
    /// Aura effects are recalculated by running every living unit's Aura abilities again.
    /// </summary>
    public IEnumerator HandleAurasRecalculations()
    {
        yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.Aura));
    }

    /// <summary>
    /// Asks the logical field, so units removed from it on death are not included.
    /// </summary>
    public List<UnitCombatController> GetUnitsBySameSide(UnitCombatController targetUnit)
    {
        return _battleField.GetUnitsBySide(targetUnit.Side);
    }

    /// <summary>
    /// Adds this unit's kill reward to the static loot counters. The lowercased SystemName picks a
    /// table: names containing "_silver" use the first, else names containing "_gold" use the
    /// second, else the plain table. Only an exact name match adds anything. Example: "Medic_Gold"
    /// becomes "medic_gold" and adds 8 to bulletaformatch and 6 to mushroomsformatch; a name
    /// matching no case adds nothing.
    /// </summary>
    public void SetMoneyAndFoodForKill(UnitCombatController unit)
    {      
        string unitName = unit.Data.XmlData.SystemName.ToString().ToLower();
        if (unitName.ToLower().Contains("_silver"))
        {
            // Silver table; a name containing both "_silver" and "_gold" is looked up here.
            switch (unitName)
            {
                case "fighter_silver":
                    bulletaformatch = bulletaformatch + 3;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "rat_silver":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 3;
                    break;
                case "battle_mage_silver":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "bug_silver":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 5;
                    break;
                case "cave_wolf_silver":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 5;
                    break;
                case "dog_silver":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 5;
                    break;
                case "flora_silver":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 5;
                    break;
                case "militia_silver":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "scout_silver":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "tesla_silver":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "catcher_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "chemistry_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "engineer_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "machinegunner_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "maro_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "medic_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "mutas_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "flamethrower_silver":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "librarian_silver":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "preacher_silver":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "science_man_silver":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "sniper_silver":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "spy_silver":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "scout_skadov_silver":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
            }
        }
        else
        if (unitName.ToLower().Contains("_gold"))
        {
            // Gold table, used when the name has "_gold" but not "_silver".
            switch (unitName)
            {
                case "fighter_gold":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "rat_gold":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 4;
                    break;
                case "battle_mage_gold":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "bug_gold":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 6;
                    break;
                case "cave_wolf_gold":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 6;
                    break;
                case "dog_gold":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 6;
                    break;
                case "flora_gold":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 6;
                    break;
                case "militia_gold":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "scout_gold":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "tesla_gold":
                    bulletaformatch = bulletaformatch + 6;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "catcher_gold":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "chemistry_gold":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "engineer_gold":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "machinegunner_gold":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "maro_gold":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "medic_gold":
                    // The only entry in the three tables that adds to both counters.
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 6;
                    break;
                case "mutas_gold":
                    bulletaformatch = bulletaformatch + 8;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "flamethrower_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "librarian_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "preacher_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "science_man_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "sniper_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "spy_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "battle_mage_reichavenger_gold":
                    bulletaformatch = bulletaformatch + 7;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "militia_banditattila_gold":
                    bulletaformatch = bulletaformatch + 7;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "tesla_stateavenger_gold":
                    bulletaformatch = bulletaformatch + 7;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "catcher_ratking_gold":
                    bulletaformatch = bulletaformatch + 9;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "chemistry_korbutguard_gold":
                    bulletaformatch = bulletaformatch + 9;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "engineer_reichguard_gold":
                    bulletaformatch = bulletaformatch + 9;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "machinegunner_hanseguard_gold":
                    bulletaformatch = bulletaformatch + 9;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "maro_hanseavenger_gold":
                    bulletaformatch = bulletaformatch + 9;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "mutas_biblioguard_gold":
                    bulletaformatch = bulletaformatch + 9;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "flora_greatcorrupt_gold":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 10;
                    break;
                case "science_man_shangin_gold":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "flamethrower_redguard_gold":
                    bulletaformatch = bulletaformatch + 11;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "preacher_svinolup_gold":
                    bulletaformatch = bulletaformatch + 11;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "sniper_redavenger_gold":
                    bulletaformatch = bulletaformatch + 11;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "spy_stateguard_gold":
                    bulletaformatch = bulletaformatch + 11;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "librarian_fangclaw_gold":
                    bulletaformatch = bulletaformatch + 12;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
            }
        }
        else
        {
             // Plain table for names with neither suffix.
             switch (unitName)
             {
                case "fighter":
                    bulletaformatch = bulletaformatch + 2;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "rat":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "battle_mage":
                    bulletaformatch = bulletaformatch + 3;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "bug":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 3;
                    break;
                case "cave_wolf":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 3;
                    break;
                case "dog":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 3;
                    break;
                case "flora":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 3;
                    break;
                case "militia":
                    bulletaformatch = bulletaformatch + 3;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "scout":
                    bulletaformatch = bulletaformatch + 3;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "tesla":
                    bulletaformatch = bulletaformatch + 3;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "catcher":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "chemistry":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "engineer":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "machinegunner":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "maro":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "medic":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "mutas":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "flamethrower":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "librarian":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "preacher":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "science_man":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "sniper":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "spy":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "science_man_shangin":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "rat_king":
                    bulletaformatch = bulletaformatch + 10;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "rat_silly":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "rat_brute":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "rat_corrupted":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "rat_plague":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "rat_quick":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "rat_support":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 2;
                    break;
                case "thug_robber":
                    bulletaformatch = bulletaformatch + 3;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "dog_mylord":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 4;
                    break;
                case "dogmeat":
                    bulletaformatch = bulletaformatch + 0;
                    mushroomsformatch = mushroomsformatch + 4;
                    break;
                case "stalker_maro":
                    bulletaformatch = bulletaformatch + 4;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "stalker_flamethrower":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "stalker_preacher":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
                case "stalker_sniper":
                    bulletaformatch = bulletaformatch + 5;
                    mushroomsformatch = mushroomsformatch + 0;
                    break;
            }
        }
    }
    

    /// <summary>
    /// Handles a unit that has just died; it does nothing if the unit is still alive. It plays the
    /// death animation, grants loot, runs that unit's own Aura and OnDeath abilities, disables its
    /// first child collider, and removes it from the logical field and the view, while leaving it
    /// in _units.
    /// </summary>
    public IEnumerator HandleUnitDeath(UnitCombatController unit, UnitBattleSide Side)
    {

        if (!unit.Data.IsAlive)
        {
            unit.View.AnimationController.PlayAnimation(UnitAnimationType.Death);

            //money food
            if ((Side == UnitBattleSide.Attacker && AttackerIsHuman == false) || (Side == UnitBattleSide.Defender && AttackerIsHuman == true))
            {             
                Debug.Log("true kill");
                SetMoneyAndFoodForKill(unit);
            }
            // Passing the unit limits both calls to the dead unit's abilities, which is why they
            // still run after it is no longer alive.
            yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.Aura, unit));
            yield return StartCoroutine(ExecuteAbilitiesByUsageType(AbilityData.UsageType.OnDeath, unit));
            Collider unitCollider = unit.View.GetComponentInChildren<Collider>();
            if (unitCollider != null)
            {
                unitCollider.enabled = false;
            }
            _battleField.RemoveUnit(unit);
            _battleFieldView.RemoveUnit(unit);
        }
    }

    /// <summary>
    /// Both sides can be human; each side is tested against its own flag.
    /// </summary>
    public bool IsHuman(UnitBattleSide side)
    {
        return (side == UnitBattleSide.Attacker && AttackerIsHuman || side == UnitBattleSide.Defender && DefenderIsHuman);
    }
    /// <summary>
    /// True when either side has no living unit; an empty unit list counts as a win for both.
    /// </summary>
    public bool CheckBattleResolve()
    {
        return CheckForWinAttacker() || CheckForWinDefender();
    }
    /// <summary>
    /// Records the result once. The attacker wins when no defender lives; if both sides are wiped,
    /// the defender check runs second and leaves AttackerIsWinner false. Without CombatInformation
    /// only the flags are set and nothing is handed to GameCore.
    /// </summary>
    public void ResolveBattle()
    {
        if (_battleResolved)
        {
            return;
        }
        _battleResolved = true;
        CombatInformation.VictotyInforamtion victotyInfo = new CombatInformation.VictotyInforamtion();
        if (_combatInformation != null)
        {
            _combatInformation.VictotyInfo = victotyInfo;
            victotyInfo.AttackerSurvivours = new List<UnitXMLData>();
            victotyInfo.DefenderSurvivours = new List<UnitXMLData>();
            if (CheckForWinAttacker())
            {
                victotyInfo.AttackerIsWinner = true;
            }
            if (CheckForWinDefender())
            {
                victotyInfo.AttackerIsWinner = false;
            }
            foreach (UnitCombatController unit in Units)
            {
                // The survivor lists take every unit whose XmlData.Index is above zero, on its own
                // side; IsAlive is not checked here.
                if (unit.Data.XmlData.Index > 0)
                {
                    if (unit.Side == UnitBattleSide.Attacker)
                    {
                        victotyInfo.AttackerSurvivours.Add(unit.Data.XmlData);
                    }
                    else
                    {
                        victotyInfo.DefenderSurvivours.Add(unit.Data.XmlData);
                    }
                }
            }
            GameCore.AcceptCombatInfo(_combatInformation);
        }
        _battleEnded = true;
    }
    /// <summary>
    /// Ends the battle with the human side as loser and loads the map at once, without GameLoop's
    /// one-second delay. Each of the losing side's stored unit entries has Damage lowered by 5000
    /// when its roll comes up 1, then every unit with "silver" or "gold" in its view name is
    /// reported to CardsManager and survivor lists are built as in ResolveBattle. If both sides are
    /// human, both blocks run and the attacker block, running second, leaves AttackerIsWinner
    /// false.
    /// </summary>
    public void UserSurrender()
    {
        if (_battleResolved)
        {
            return;
        }
        _battleResolved = true;
        CombatInformation.VictotyInforamtion victotyInfo = new CombatInformation.VictotyInforamtion();
        if (_combatInformation != null)
        {
            _combatInformation.VictotyInfo = victotyInfo;
            victotyInfo.AttackerSurvivours = new List<UnitXMLData>();
            victotyInfo.DefenderSurvivours = new List<UnitXMLData>();
            if (IsHuman(UnitBattleSide.Defender))
            {
                int roll;
                foreach (UnitXMLData unitData in deflist)
                {
                    // Unity's integer Random.Range excludes the upper bound, so the roll is 0 or
                    // 1, each about half the time.
                    roll = UnityEngine.Random.Range(0, 2);
                    Debug.Log(roll);
                    if (roll == 1)
                    {
                        unitData.Damage = unitData.Damage - 5000;
                    }
                }
                Debug.LogWarning("Attackers WIN!");
                victotyInfo.AttackerIsWinner = true;
                foreach (UnitCombatController unit in Units)
                {
                    // Matches the view object's name, not SystemName, and needs no underscore, on
                    // units of both sides.
                    if (unit.View.name.ToLower().Contains("silver") || unit.View.name.ToLower().Contains("gold"))
                    {
                        CardsManager.DeadUnit(unit.Data.XmlData.PremiumId,unit.Data.XmlData.Exp);
                    }

                    if (unit.Data.XmlData.Index > 0)
                    {
                        if (unit.Side == UnitBattleSide.Attacker)
                        {
                            victotyInfo.AttackerSurvivours.Add(unit.Data.XmlData);
                        }
                        else
                        {
                            victotyInfo.DefenderSurvivours.Add(unit.Data.XmlData);
                        }
                    }
                }
                
            }
            if (IsHuman(UnitBattleSide.Attacker))
            {
                int roll;
                foreach (UnitXMLData unitData in attlist)
                {
                    roll = UnityEngine.Random.Range(0, 2);
                    Debug.Log(roll);
                    if (roll == 1)
                    {
                        unitData.Damage = unitData.Damage - 5000;
                    }
                }
                Debug.LogWarning("Defenders WIN!");
                victotyInfo.AttackerIsWinner = false;
                foreach (UnitCombatController unit in Units)
                {
                    if (unit.View.name.ToLower().Contains("silver") || unit.View.name.ToLower().Contains("gold"))
                    {
                        CardsManager.DeadUnit(unit.Data.XmlData.PremiumId, unit.Data.XmlData.Exp);
                    }
                    if (unit.Data.XmlData.Index > 0)
                    {
                        if (unit.Side == UnitBattleSide.Attacker)
                        {
                            victotyInfo.AttackerSurvivours.Add(unit.Data.XmlData);
                        }
                        else
                        {
                            victotyInfo.DefenderSurvivours.Add(unit.Data.XmlData);
                        }
                    }
                }           
            }
            GameCore.AcceptCombatInfo(_combatInformation);
        }
        _battleEnded = true;
        Persistant.LoadLevel("map");
    }
    
    /// <summary>
    /// The attacker has won when no living defender is left in _units.
    /// </summary>
    public bool CheckForWinAttacker()
    {
        bool enemysAlive = _units.Any(u => u.Data.IsAlive && u.Side == UnitBattleSide.Defender);
        return !enemysAlive;
    }
    public bool CheckForWinDefender()
    {
        bool enemysAlive = _units.Any(u => u.Data.IsAlive && u.Side == UnitBattleSide.Attacker);
        return !enemysAlive;
    }
    /// <summary>
    /// Gives every unit, living or dead, three slots at Initiative, Initiative minus 34 and
    /// Initiative minus 68, then sorts all slots from highest to lowest. Example: A at 60 and B at
    /// 40 give A60, B40, A26, B6, A-8, B-28, so A, B, A, B act and the last two slots are skipped.
    /// The LINQ sort is stable, so ties keep the order of _units. Stun status is cleared on every
    /// unit here.
    /// </summary>
    private void CreateOrderStack()
    {
        _unitOrder.Clear();
        foreach (UnitCombatController unit in _units)
        {
            unit.View.SetStunStatus(false);
            for (int orderIndex = 0; orderIndex <= 2; orderIndex++)
            {
                int orderInitiative = unit.Data.Initiative - orderIndex * 34;
                _unitOrder.Add(new OrderPair(unit, orderInitiative));
            }
        }
        _unitOrder = _unitOrder.OrderByDescending(x => x.OrderInitiative).ToList();
    }

    /// <summary>
    /// Collects up to count playable slots starting at CurrentUnit itself, skipping dead units and
    /// slots at zero initiative or below. The size check comes after each add, so a count of zero
    /// or less still returns one slot when any qualifies.
    /// </summary>
    public List<OrderPair> GetNextUnitsInOrder(int count)
    {
        List<OrderPair> nextUnits = new List<OrderPair>();
        for (int i = CurrentUnit; i < _unitOrder.Count; i++)
        {
            if (_unitOrder[i].OrderInitiative <= 0 || !_unitOrder[i].Unit.Data.IsAlive)
            {
                continue;
            }
            nextUnits.Add(_unitOrder[i]);
            if (nextUnits.Count >= count)
            {
                break;
            }
        }
        return nextUnits;
    }

    /// <summary>
    /// Applies an initiative change to the unit's slots that are still to come and re-sorts only
    /// those. Units with no slot this turn, such as units spawned mid-turn, are ignored. Example:
    /// order A60 (current), B40, A26, B6 and A gains 20: later slots become B40, A46, B6 and sort
    /// to A46, B40, B6, while A60 stays in place.
    /// </summary>
    public void OnUnitInititativeChanged(UnitCombatController unit, int initiativeChages)
    {
        bool unitNotInOrder = _unitOrder.All(x => x.Unit != unit);
        if (unitNotInOrder)
        {
            return;
        }
        List<OrderPair> laterOrder = new List<OrderPair>();
        for (int i = CurrentUnit + 1; i < _unitOrder.Count; i++)
        {
            if (_unitOrder[i].Unit == unit)
            {
                _unitOrder[i].OrderInitiative += initiativeChages;
            }
            laterOrder.Add(_unitOrder[i]);
        }
        laterOrder = laterOrder.OrderByDescending(x => x.OrderInitiative).ToList();
        int listIndex = 0;
        for (int i = CurrentUnit + 1; i < _unitOrder.Count; i++)
        {
            _unitOrder[i] = laterOrder[listIndex];
            listIndex++;
        }
    }

    /// <summary>
    /// Gathers units on the given echelon, then on each echelon from 1 to range steps above and
    /// below it, nearest first and the higher one before the lower one. Example: echelon 3, range 1
    /// gives echelons 3, 4, 2; range 0 gives only echelon 3.
    /// </summary>
    public List<UnitCombatController> SelectUnitsWithRange(int echelon, int range)
    {
        List<UnitCombatController> units = new List<UnitCombatController>();
        units.AddRange(_battleField.GetUnits(echelon));
        for (int i = 1; i <= range; i++)
        {
            units.AddRange(_battleField.GetUnits(echelon + i));
            units.AddRange(_battleField.GetUnits(echelon - i));
        }
        return units;
    }

    /// <summary>
    /// Opens target selection: enables clicks, deselects every unit except targets that are already
    /// selected, then highlights the remaining targets as possible targets. The target list comes
    /// from ActiveAbility while the target-type test uses the parameter; both callers pass the
    /// ability already stored in ActiveAbility. Spawn and Self abilities get no highlights.
    /// </summary>
    public IEnumerator SelectUnitsForAbility(Ability ability)
    {
        _selectionEnabled = true;
        List<UnitCombatController> targetUnits = ActiveAbility.SelectUnitsForExecute();
        yield return StartCoroutine(DeselectAllUnits(targetUnits));
        if (ability.Info.OriginalData.Target != AbilityData.TargetType.Spawn && ability.Info.OriginalData.Target != AbilityData.TargetType.Self)
        {
            foreach (UnitCombatController unit in targetUnits)
            {
                if (unit.View.IsSelected)
                {
                    continue;
                }
                StartCoroutine(SelectionManager.Instance.Select(unit, SelectionType.PossibleTarget));
            }
        }
    }

    /// <summary>
    /// Instantly deselects every unit except ones in noDeselectUnits that are already selected,
    /// then resets all damage previews and status bar selection. The response is marked done before
    /// the wait loop, so the loop does not yield.
    /// </summary>
    public IEnumerator DeselectAllUnits(List<UnitCombatController> noDeselectUnits = null)
    {
        Response response = new Response();
        foreach (UnitCombatController unit in _units)
        {
            if (noDeselectUnits != null && noDeselectUnits.Contains(unit) && unit.View.IsSelected)
            {
                continue;
            }
            SelectionManager.Instance.InstantDesecelt(unit);
        }
        HideStatusSelectionAll();
        response.IsDone = true;
        while (!response.IsDone)
        {
            yield return null;
        }
    }

    private void FinishBattle(UnitBattleSide winner)
    {
    }

    /// <summary>
    /// An echelon can be entered only when it holds no enemy and is not full; allies there do not
    /// block the move while space is left.
    /// </summary>
    public bool CanMoveAtEchelon(int echelon, UnitCombatController unit)
    {
        UnitBattleSide oppositeSide = unit.Side == UnitBattleSide.Attacker ? UnitBattleSide.Defender : UnitBattleSide.Attacker;
        bool hasEnemies = _battleField.HasUnitsBySide(echelon, oppositeSide);
        bool isFreeSpace = !_battleField.IsEchelonFull(echelon);
        return !hasEnemies && isFreeSpace;
    }
    /// <summary>
    /// Forward means a higher echelon for attackers and a lower one for defenders; the result is
    /// not clamped. Example: at echelon 2 an attacker moving forward gets 3 and a defender gets 1.
    /// </summary>
    public int GetEchelonByUnitDirection(MoveDirection direction, UnitCombatController unit)
    {
        return direction == MoveDirection.Forward ? (unit.Side == UnitBattleSide.Attacker ? unit.Echelon + 1 : unit.Echelon - 1) : (unit.Side == UnitBattleSide.Attacker ? unit.Echelon - 1 : unit.Echelon + 1);
    }
    /// <summary>
    /// Inverse of GetEchelonByUnitDirection. A target equal to the current echelon gives Backward
    /// for an attacker and Forward for a defender.
    /// </summary>
    public MoveDirection GetDirrectionForMove(UnitCombatController unit, int targetEchelon)
    {
        if (unit.Side == UnitBattleSide.Attacker)
        {
            return (targetEchelon > unit.Echelon) ? MoveDirection.Forward : MoveDirection.Backward;
        }
        else
        {
            return (targetEchelon > unit.Echelon) ? MoveDirection.Backward : MoveDirection.Forward;
        }
    }
    /// <summary>
    /// Static units never move; everyone else may move if CanMoveAtEchelon allows the neighbouring
    /// echelon.
    /// </summary>
    public bool CanMoveAtDirection(MoveDirection direction, UnitCombatController unit)
    {
        if (unit.Data.MovementType == AbilityData.MovementType.Static)
        {
            return false;
        }
        int requiredEchelon = GetEchelonByUnitDirection(direction, unit);
        return CanMoveAtEchelon(requiredEchelon, unit);
    }

    /// <summary>
    /// Needs free cover on the unit's current echelon, the unit not yet covered, and a movement
    /// type that is neither Static nor UnCovered.
    /// </summary>
    public bool CanCover(UnitCombatController unit)
    {
        return _battleField.GetFreeCover(unit.Echelon) != null && !unit.Covered && unit.Data.MovementType != AbilityData.MovementType.Static
            && unit.Data.MovementType != AbilityData.MovementType.UnCovered;
    }

    /// <summary>
    /// Only the fullness of the spawning unit's own echelon is checked.
    /// </summary>
    public bool CanSpawn(UnitCombatController unit)
    {
        if (_battleField.IsEchelonFull(unit.Echelon))
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Adds a cover piece on the given echelon during battle. The invariant culture keeps the
    /// number's digits in the cover name the same in every locale. If the view cannot place the
    /// cover, nothing is registered in the field; otherwise the spawn effect is reset and replayed
    /// before the Cover is registered.
    /// </summary>
    public IEnumerator SpawnCover(int echelon)
    {
        BattleData.CoverData coverData = new BattleData.CoverData()
        {
            CoverName = "Barricade_" + RuntimeVariables.RandomInteger(1, 6).ToString(CultureInfo.InvariantCulture),
            Echelon = echelon
        };
        CoverView coverView = _battleFieldView.SpawnCover(coverData.Echelon);
        if (coverView == null)
        {
            yield break;
        }
        SpawnController spawnEffect = coverView.GetComponent<SpawnController>();
        if (spawnEffect != null)
        {
            yield return StartCoroutine(spawnEffect.Despawn(true));
            yield return StartCoroutine(spawnEffect.Spawn());
        }

        _battleField.PutCover(new Cover(coverData, coverView));
        yield return null;
    }
    /// <summary>
    /// Creates a new unit mid-battle next to a spawner. It is placed through CreateUnit at the
    /// given echelon, hidden, optionally walked to by the spawner, revealed in time with the
    /// spawner's animation, stunned, and only then added to _units. Until the next turn's
    /// CreateOrderStack it has no slot, so it cannot act this turn and initiative changes to it are
    /// ignored.
    /// </summary>
    public IEnumerator SpawnUnit(UnitCombatController spawner, string unitName, UnitBattleSide army, int echelon, UnitAnimationType spawnerAnimation, 
        bool moveToSpawnPositionBeforeSpawn, int forceLevel = -1)
    {
        UnitOriginalData original = GameCore.DataBase.Units[unitName];
        UnitData data = null;

        // Levels above 1 use the stored experience level at forceLevel minus 2: forceLevel 2 uses
        // XpLvls[0] and 3 uses XpLvls[1]; the default -1, 0 and 1 use the base data.
        if (forceLevel > 1)
        {
            UnitXMLData dataXML = new UnitXMLData(original, original.XpLvls[forceLevel - 2], true);
            data = new UnitData(dataXML);
        }
        else
        {
            data = new UnitData(original);
        }

        data.XmlData.Echelon = echelon;

        UnitCombatController unit = null;
        unit = CreateUnit(data, army, true, echelon);

        // Faces the opposite side's marker, like units created at battle start.
        unit.View.transform.LookAt(unit.Side == UnitBattleSide.Defender ? AttackerSide : DefenderSide);

        Vector3 oldPosition = Vector3.zero;

        // The new unit is hidden at once so it can be revealed later by Spawn.
        StartCoroutine(unit.View.SpawnController.Despawn(true));
        if (moveToSpawnPositionBeforeSpawn)
        {
            List<Vector3> path = _battleFieldView.FindPath(spawner.EchelonPosition, unit.EchelonPosition);
            // For an engineer spawner the last path point is pulled back half a unit along this
            // controller's forward axis, and the original point is kept so the new unit's echelon
            // position can be set to it after the spawner walks back.
            if (spawner.Data.UnitOriginalData.SysName == "engineer")
            {
                Vector3 lastPoint = path.Count > 0 ? path[path.Count - 1] : Vector3.zero;
                if (lastPoint != Vector3.zero)
                {
                    oldPosition = lastPoint;
                    lastPoint -= transform.forward * 0.5f;
                    path[path.Count - 1] = lastPoint;
                }
            }
            yield return StartCoroutine(spawner.Move(path));
        }
        if (spawnerAnimation != UnitAnimationType.None)
        {
            float delay = spawner.View.AnimationController.ActionDelayForAnimation(spawnerAnimation);
            float animationEnd = spawner.View.AnimationController.AnimationLength(spawnerAnimation);
            spawner.View.AnimationController.PlayAnimation(spawnerAnimation);
            // When the animation lasts longer than its action delay, the spawn effect is started
            // at the delay and the routine then waits out the rest of the animation.
            if (animationEnd > delay)
            {
                yield return new WaitForSeconds(delay);
                StartCoroutine(unit.View.SpawnController.Spawn());
                yield return new WaitForSeconds(animationEnd - delay);
            }
        }
        else
        {
            yield return StartCoroutine(unit.View.SpawnController.Spawn());
        }
        // Stun status is set here and cleared for every unit at the next turn's CreateOrderStack.
        unit.View.SetStunStatus(true);
        if (moveToSpawnPositionBeforeSpawn)
        {
            yield return StartCoroutine(spawner.Move(_battleFieldView.FindPath(unit.EchelonPosition, spawner.EchelonPosition), true));
            if (spawner.Data.UnitOriginalData.SysName == "engineer")
            {
                unit.EchelonPosition.transform.position = oldPosition;
            }
        }
        // Added last, so battle-resolve checks and ability runs only see the new unit once the
        // spawn sequence is over.
        _units.Add(unit);
        yield return null;
    }
    /// <summary>
    /// Moves a unit one echelon in the given direction, into free cover there when asked and
    /// available. When no cover is used, moveToCover is forced false so the plain Move overload
    /// runs. If the view has no positions, an error is logged and the field is left untouched. The
    /// unit is taken out of the logical field for the walk and put back afterwards.
    /// </summary>
    public IEnumerator MoveUnit(MoveDirection direction, UnitCombatController unit, bool moveToCover = false)
    {
        int newEchelon = GetEchelonByUnitDirection(direction, unit);
        Cover cover = null;
        List<Vector3> movePositions;
        if (moveToCover && _battleField.HasFreeCover(newEchelon))
        {
            movePositions = _battleFieldView.GetInCover(unit, newEchelon);
            cover = _battleFieldView.FindCoverForUnit(unit);
        }
        else
        {
            movePositions = _battleFieldView.MoveUnit(newEchelon, unit);
            moveToCover = false;
        }
        if (movePositions == null || movePositions.Count == 0)
        {
            Debug.LogError("no free position found on BattleFieldView");
            yield break;
        }
        _battleField.RemoveUnit(unit);
        if (moveToCover)
        {
            yield return StartCoroutine(unit.Move(movePositions, newEchelon, cover));
        }
        else
        {
            yield return StartCoroutine(unit.Move(movePositions, newEchelon));
        }
        _battleField.PutUnit(unit);
    }
    /// <summary>
    /// Checks the logical field for free cover on the unit's echelon first, then asks the view for
    /// positions; either failure logs an error and the unit does not move.
    /// </summary>
    public IEnumerator CoverUnit(UnitCombatController unit)
    {
        bool hasCover = _battleField.HasFreeCover(unit.Echelon);
        if (!hasCover)
        {
            Debug.LogError("no cover found in BattleField");
            yield break;
        }
        List<Vector3> coverPositions = _battleFieldView.GetInCover(unit);
        Cover cover = _battleFieldView.FindCoverForUnit(unit);
        if (coverPositions == null || coverPositions.Count == 0)
        {
            Debug.LogError("no cover found in BattleFieldView");
            yield break;
        }
        yield return StartCoroutine(unit.MoveToCover(coverPositions, cover));
    }
    /// <summary>
    /// Runs the selected ability on the selected target to completion; ActiveAbility must be set.
    /// </summary>
    public IEnumerator UseActiveAbility()
    {
        yield return StartCoroutine(ActiveAbility.Execute(ActiveTarget));
    }

    /// <summary>
    /// Pairs an ability with the unit that owns it so grouped execution can pass the owner to
    /// ExecuteContinue.
    /// </summary>
    private class AbilityExecuteDefinition
    {
        public AbilityExecuteDefinition(UnitCombatController unit, Ability ability)
        {
            Unit = unit;
            Ability = ability;
        }
        public UnitCombatController Unit
        {
            get;
            private set;
        }
        public Ability Ability
        {
            get;
            private set;
        }

    }

    /// <summary>
    /// Runs all abilities of one usage type. With a unit given, only that unit's abilities run,
    /// even if it is dead; otherwise those of every living unit. Abilities are grouped by
    /// SystemName, groups in order of first appearance, and each group's instances are started
    /// together as separate coroutines, each marking its own child Response when done. Example: two
    /// units with aura X and one with aura Y start X twice, then Y.
    /// </summary>
    public IEnumerator ExecuteAbilitiesByUsageType(AbilityData.UsageType usageType, UnitCombatController unit = null)
    {
        List<AbilityExecuteDefinition> abilities = new List<AbilityExecuteDefinition>();
        List<UnitCombatController> units = unit != null ? new List<UnitCombatController>() { unit } : _units.Where(x => x.Data.IsAlive).ToList();
        foreach (UnitCombatController influentUnit in units)
        {
            foreach (Ability ability in influentUnit.GetAbilitiesByUsageType(usageType))
            {
                abilities.Add(new AbilityExecuteDefinition(influentUnit, ability));
            }
        }
        IEnumerable<IGrouping<string, AbilityExecuteDefinition>> groupedAbilities = abilities.GroupBy(x => x.Ability.Info.OriginalData.SystemName);
        foreach (IGrouping<string, AbilityExecuteDefinition> abilityGroup in groupedAbilities)
        {
            Response response = new Response();
            foreach (AbilityExecuteDefinition abilityDefined in abilityGroup)
            {
                Response executed = new Response();
                response.Childs.Add(executed);
                StartCoroutine(abilityDefined.Ability.ExecuteContinue(abilityDefined.Unit, () =>
                {
                    executed.IsDone = true;
                }));
            }
            response.IsDone = true;
            while (!response.IsDone)
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Makes an ability active: clears the target, hides confirmations and starts target
    /// highlighting without waiting. Self and Spawn abilities target the active unit straight away,
    /// and SetTarget starts their preview when the target list contains the active unit. The
    /// panel's selection runs on the panel's own coroutine runner and is waited for before
    /// OnNewActiveAbilitySelect is raised.
    /// </summary>
    public IEnumerator SetNewActiveAbility(Ability ability)
    {
        ActiveTarget = null;
        ActiveAbility = ability;
        StartCoroutine(ConfirmationPanel.Instance.HideAllConfirmations());
        StartCoroutine(SelectUnitsForAbility(ability));
        if (ability.Info.OriginalData.Target == AbilityData.TargetType.Spawn || ability.Info.OriginalData.Target == AbilityData.TargetType.Self)
        {
            ActiveTarget = ActiveUnit;
            SetTarget(ActiveUnit);
        }
        yield return UnitActionPannel.Instance.StartCoroutine(UnitActionPannel.Instance.SelectAbility(ability));
        if (OnNewActiveAbilitySelect != null)
        {
            OnNewActiveAbilitySelect();
        }
    }

    /// <summary>
    /// Accepts a unit only if the active ability's current target list contains it, then starts the
    /// damage preview; returns false without changes otherwise. ActiveAbility must be set.
    /// </summary>
    public bool SetTarget(UnitCombatController unit)
    {
        List<UnitCombatController> targetUnits = ActiveAbility.SelectUnitsForExecute();
        if (targetUnits.Contains(unit))
        {
            ActiveTarget = unit;
            StartCoroutine(SetTargetRoutine());
            return true;
        }
        return false;
    }
    /// <summary>
    /// Shows what the chosen target would suffer and asks for confirmation. A spawn preview goes
    /// straight to the confirmation panel. Otherwise all units are deselected, the main and any
    /// additional targets show min and max effect, hit count and hit chance, and, unless the
    /// ability targets Self, are highlighted as positive or negative hits.
    /// </summary>
    private IEnumerator SetTargetRoutine()
    {
        HideStatusSelectionAll();
        yield return StartCoroutine(ConfirmationPanel.Instance.HideAllConfirmations());
        AbilityHitDefinition previewDefinition = ActiveAbility.PreviewEffect(ActiveTarget);
        if (previewDefinition.IsSpawn)
        {
            yield return StartCoroutine(ConfirmationPanel.Instance.PickTargetForAbility(previewDefinition));
            yield break;            
        }

        StartCoroutine(DeselectAllUnits());

        previewDefinition.MainHit.Target.View.StatusBarController.ShowDamage(previewDefinition.MainHit.MinimumEffect, previewDefinition.MainHit.MaximumEffect, previewDefinition.Hits, previewDefinition.MainHit.HitChance);
        if (ActiveAbility.Info.OriginalData.Target != AbilityData.TargetType.Self)
        {
            StartCoroutine(SelectionManager.Instance.Select(previewDefinition.MainHit.Target, previewDefinition.Positive ? SelectionType.MainHitPositive : SelectionType.MainHitNegative));
        }
        if (previewDefinition.AdditionalHits != null)
        {
            foreach (SingleHitDefinition additionalHit in previewDefinition.AdditionalHits)
            {
                additionalHit.Target.View.StatusBarController.ShowDamage(additionalHit.MinimumEffect, additionalHit.MaximumEffect, previewDefinition.Hits, additionalHit.HitChance);
                if (ActiveAbility.Info.OriginalData.Target != AbilityData.TargetType.Self)
                {
                    StartCoroutine(SelectionManager.Instance.Select(additionalHit.Target, previewDefinition.Positive ? SelectionType.AdditionalHitPositive : SelectionType.AdditionalHitNegative));
                }
            }
        }
        yield return StartCoroutine(ConfirmationPanel.Instance.PickTargetForAbility(previewDefinition));
    }
        
    /// <summary>
    /// UI entry point for a human command. A command is stored in ActiveCommand, which releases
    /// HandlePlayerCommand's wait loop, only when valid: moves need CanMoveAtDirection, cover needs
    /// CanCover, and UseAbility needs an ability and a target. Invalid or other commands leave
    /// ActiveCommand as it was. Confirmations are hidden first, even with no active unit; damage
    /// previews and echelon highlights are hidden only when there is one.
    /// </summary>
    public void SetCommand(PlayerCommands command)
    {
        StartCoroutine(ConfirmationPanel.Instance.HideAllConfirmations());
        if (ActiveUnit == null)
        {
            return;
        }
        switch (command)
        {
            case PlayerCommands.MoveBackward:
                if (CanMoveAtDirection(MoveDirection.Backward, ActiveUnit))
                {
                    Persistant.Sounds.PlayUnitMoves(ActiveUnit);
                    ActiveCommand = PlayerCommands.MoveBackward;
                }
                break;
            case PlayerCommands.MoveForward:
                if (CanMoveAtDirection(MoveDirection.Forward, ActiveUnit))
                {
                    Persistant.Sounds.PlayUnitMoves(ActiveUnit);
                    ActiveCommand = PlayerCommands.MoveForward;
                }
                break;
            case PlayerCommands.GetInCover:
                if (CanCover(ActiveUnit))
                {
                    Persistant.Sounds.PlayUnitMovesToCover(ActiveUnit);
                    ActiveCommand = PlayerCommands.GetInCover;
                }
                break;
            case PlayerCommands.Whait:
                ActiveCommand = PlayerCommands.Whait;
                break;
            case PlayerCommands.UseAbility:
                if (ActiveAbility != null && ActiveTarget != null)
                {
                    ActiveCommand = PlayerCommands.UseAbility;
                }
                break;
        }
        foreach(UnitCombatController unit in Units)
        {
            unit.View.StatusBarController.HideDamage();
        }
        EchelonSelector.Instance.HideSelections();
    }

    /// <summary>
    /// Re-highlights the targets of the current ability; ActiveAbility must be set.
    /// </summary>
    private IEnumerator ReselectUnitsRoutine()
    {
        yield return StartCoroutine(SelectUnitsForAbility(ActiveAbility));
    }

    public void ReselectUnits()
    {
        StartCoroutine(ReselectUnitsRoutine());   
    }

    /// <summary>
    /// Clicks count only while target selection is open; a click on a valid target closes selection
    /// until SelectUnitsForAbility opens it again.
    /// </summary>
    public void OnUnitClicked(UnitCombatController unit)
    {
        if (!_selectionEnabled)
        {
            return;
        }
        if (SetTarget(unit))
        {
            _selectionEnabled = false;
        }
    }

    /// <summary>
    /// Clears every damage preview and leaves only the active unit's status bar selected.
    /// </summary>
    public void HideStatusSelectionAll()
    {
        foreach (UnitCombatController unit in Units)
        {
            unit.View.StatusBarController.HideDamage();
            if (unit != ActiveUnit)
            {
                unit.View.StatusBarController.SetSelected(false);
            }
            else
            {
                unit.View.StatusBarController.SetSelected(true);
            }
        }
    }
    /// <summary>
    /// Shows the battle menu through the interface manager.
    /// </summary>
    public void OpenMenu()
    {
        BattleCore.InterfaceManager.ShowInterface<BattleMenuNGUI>();
    }
}
