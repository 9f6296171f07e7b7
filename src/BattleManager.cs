/*
 * Runs the map side of a battle between an attacking squad and the hostile squads at a map point.
 * It picks the defending player, asks each human side through a resolve window (AI sides
 * auto-resolve), then either resolves at once or saves and loads a separate battle scene.
 * Afterwards it shows results, applies casualties and experience, and makes the loser retreat or
 * die. The state shared by these coroutines is _combatInformation: it is taken from GameCore on
 * construction, so a non-null value means a battle scene has just returned, and
 * MakeAfterBattleStuff clears it. Nested coroutines run on the map, because this class is not a
 * MonoBehaviour.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class BattleManager
{
    /// <summary>
    /// A manager created after the battle scene finds GameCore's combat info here, which makes
    /// IsReturnFromBattle true.
    /// </summary>
    public BattleManager(Map map)
    {
        _map = map;
        _courutineDummy = map;
        _combatInformation = GameCore.CombatInformation;
        UnityEngine.Debug.Log("HMMMMS");
    }

    private CombatInformation _combatInformation;
    public MonoBehaviour _courutineDummy;
    private Map _map;

    public bool IsReturnFromBattle
    {
        get
        {
            return _combatInformation != null;
        }
    }

    /// <summary>
    /// Merges survivors back into each squad to get its dead list and computes each side's
    /// experience from the other side's dead. The result window and the removal of dead units
    /// happen only when at least one side is human.
    /// </summary>
    public IEnumerator ShowBattleResults()
    {
        if(_combatInformation == null)
        {
            yield break;
        }
        var attackSquad = _map.SquadManager.GetSquadById(_combatInformation.AttackerIndex);
        var defendSquad = _map.SquadManager.GetSquadById(_combatInformation.DefenderIndex);

        var attackerDeadList = attackSquad.MergeCasualties(_combatInformation.VictotyInfo.AttackerSurvivours);
        var defenderDeadList = defendSquad.MergeCasualties(_combatInformation.VictotyInfo.DefenderSurvivours);
        var attackerExp = attackSquad.CalculateXP(defenderDeadList);
        var defenderExp = defendSquad.CalculateXP(attackerDeadList);

        if(attackSquad.Player.IsHuman || defendSquad.Player.IsHuman)
        {
            yield return _courutineDummy.StartCoroutine(MapCore.Map.OnlySelectMapPoint(attackSquad.CurrentPoint, false));
            var Window = MapCore.InterfaceManager.ShowInterface<BattleResultWindowNGUI>(false);
            Window.Initialize(_combatInformation, attackSquad, defendSquad, attackerExp, defenderExp, attackerDeadList, defenderDeadList);
            // Polls once per frame until the player closes the window, and only then removes the
            // dead units.
            while(Window.Showing)
            {
                yield return 0;
            }
            attackSquad.CleanUpDeadUnits(attackerDeadList);
            defendSquad.CleanUpDeadUnits(defenderDeadList);
        }
    }

    /// <summary>
    /// An invisible attacker never causes a conflict. With no station, or a station owned by an
    /// independent faction, a conflict exists only if hostile squads are present. At any other
    /// station it depends on the owner's relation to the attacker's faction being Neutral or worse.
    /// </summary>
    public bool ConflictSituation(Squad attackSquad, MapPoint mapPoint)
    {
        if(!attackSquad.IsVisible)
        {
            return false;
        }
        var station = mapPoint.GetStation();
        if(station == null || station.Owner.Faction == Faction.Independent)
        {
            return _map.SquadManager.GetHostileSquads(attackSquad, mapPoint).Count > 0;
        }
        return station.Owner.GetRelation(attackSquad.Player.Faction) <= Relation.Neutral;
    }

    public IEnumerator HandleBattlePhase(Squad attackSquad, MapPoint mapPoint)
    {
        // When returning from a battle scene the resolution step is skipped, and the results
        // stored before the scene change are shown and applied.
        if(!IsReturnFromBattle)
        {
            var defendSquads = _map.SquadManager.GetHostileSquads(attackSquad, null);
            if(defendSquads.Count < 1)
            {
                yield break;
            }
            
            // Candidate players are ordered by faction. At a station, the first candidate who is
            // not the station owner defends, and the owner defends only when no other candidate
            // exists. For example, if the owner and one other player both have hostile squads
            // there, the other player defends.
            var defendPlayers = defendSquads.Select(x => x.Player).OrderBy(x => x.Faction).ToList();
            var station = mapPoint.GetStation();
            Player defendPlayer = null;
            if (station != null)
            {
                defendPlayer = defendPlayers.Any(x => x != station.Owner) ? defendPlayers.FirstOrDefault(x => x != station.Owner) : station.Owner;
            }
            else
            {
                defendPlayer = defendPlayers.FirstOrDefault();
            }
            // Only the chosen player's squads take part in the battle.
            defendSquads = defendSquads.Where(x => x.Player == defendPlayer).ToList();

            
            yield return _courutineDummy.StartCoroutine(HandleBattleResolve(attackSquad, defendSquads, mapPoint, defendPlayer));
        }
        yield return _courutineDummy.StartCoroutine(ShowBattleResults());
        yield return _courutineDummy.StartCoroutine(MakeAfterBattleStuff());
    }

    /// <summary>
    /// The defender decides first, then the attacker. For a human side, the window callback sets
    /// the command and a per-frame loop waits until it is no longer None. An AI defender takes its
    /// first squad and auto-resolves.
    /// </summary>
    public IEnumerator HandleBattleResolve(Squad attackSquad, List<Squad> defendSquads, MapPoint mapPoint, Player defender)
    {
        BattleResolveCommand attackerBattleResolve = BattleResolveCommand.None;
        BattleResolveCommand defenderBattleResolve = BattleResolveCommand.None;
        Squad defendSquad = null;
        if(defender.IsHuman)
        {
            yield return MapCore.Map.MapGui.MapCameraControlls.StartCoroutine(MapCore.Map.MapGui.MapCameraControlls.CentrateOn(mapPoint.transform, false));
            var resolveWindow = MapCore.InterfaceManager.ShowInterface<BattleResolveWindowNGUI>(false);
            resolveWindow.Initialize(attackSquad, defendSquads, false);
            resolveWindow.OnBattleResolve += (BattleResolveCommand command, Squad selectedDefenders) => 
            {
                defenderBattleResolve = command;
                defendSquad = selectedDefenders;
            };
        }
        else
        {
            defendSquad = defendSquads[0];
            defenderBattleResolve = BattleResolveCommand.AutoResolve;
        }
        while(defenderBattleResolve == BattleResolveCommand.None)
        {
            yield return 0;
        }
        // On a defender retreat, every non-garrisoned squad retreats and the last garrisoned squad
        // found stays to fight by auto-resolve. If there is no garrisoned squad the battle ends
        // here.
        if (defenderBattleResolve == BattleResolveCommand.Retreat)
        {
            defendSquad = null;
            foreach (var squad in defendSquads)
            {
                if(squad.SquadType != SquadType.Garissoned)
                {
                    yield return _courutineDummy.StartCoroutine(squad.Retreat(attackSquad));
                }
                else
                {
                    defendSquad = squad;
                }
            }
            if(defendSquad == null)
            {
                yield break;
            }
            defenderBattleResolve = BattleResolveCommand.AutoResolve;
        }

        if (attackSquad.Player.IsHuman)
        {
            // The attacker's window is given only the single defending squad chosen above.
            var preselectedDefenders = new List<Squad>();
            preselectedDefenders.Add(defendSquad);
            yield return MapCore.Map.MapGui.MapCameraControlls.StartCoroutine(MapCore.Map.MapGui.MapCameraControlls.CentrateOn(mapPoint.transform, false));
            var resolveWindow = MapCore.InterfaceManager.ShowInterface<BattleResolveWindowNGUI>(false);
            resolveWindow.Initialize(attackSquad, preselectedDefenders, false);
            resolveWindow.OnBattleResolve += (BattleResolveCommand command, Squad selectedDefenders) =>
            {
                attackerBattleResolve = command;
            };
        }
        else
        {
            attackerBattleResolve = BattleResolveCommand.AutoResolve;
        }
        while (attackerBattleResolve == BattleResolveCommand.None)
        {
            yield return 0;
        }
        
        // An attacker retreat ends the phase before any combat info is created, so the later
        // result steps return immediately.
        if(attackerBattleResolve == BattleResolveCommand.Retreat)
        {
            yield return _courutineDummy.StartCoroutine(attackSquad.Retreat(defendSquad));
            yield break;
        }

        _combatInformation = new CombatInformation(attackSquad, defendSquad);
        _combatInformation.VictotyInfo = new CombatInformation.VictotyInforamtion();

        // If either side asks for a manual battle, the combat info is handed to GameCore, the game
        // is autosaved and the battle scene is loaded. The endless loop keeps this coroutine from
        // completing, and the flow continues in a new manager through IsReturnFromBattle.
        if (attackerBattleResolve == BattleResolveCommand.ManualBattle || defenderBattleResolve == BattleResolveCommand.ManualBattle)
        {
            _combatInformation.DayStart = _map.DayStartMoves;
            GameCore.AcceptCombatInfo(_combatInformation);
            SaveToFileMethod();
            Persistant.LoadLevel("battle");
            while (true)
            {
                yield return 0; 
            }
        }

        // When both sides auto-resolve, VictotyInfo is filled in place, so ShowBattleResults can
        // read it without a scene change.
        if (attackerBattleResolve == BattleResolveCommand.AutoResolve && defenderBattleResolve == BattleResolveCommand.AutoResolve)
        {
            _combatInformation.AutoResolveBattle();
        }
    }

    public void SaveToFileMethod()
    {
        // Campaign index 1 autosaves to a separate tutorial slot, so a regular autosave is not
        // overwritten.
        if ( MenuLoader.CampaignIndex != 1 )
            GameCore.SaveToFile(Constants.AutoSaveSlot); ///dont overwrite normal saved game in case of tutorial
        if (MenuLoader.CampaignIndex == 1 )
            GameCore.SaveToFile(Constants.AutoSaveSlotTutorial);
    }
  

    /// <summary>
    /// The winner and loser come from AttackerIsWinner. If the battle ended by retreat, the loser
    /// retreats when it can and is otherwise destroyed. Otherwise DieButNoHard is called on the
    /// loser, and a loser with units left retreats. A winner with no units left is destroyed.
    /// </summary>
    public IEnumerator MakeAfterBattleStuff()
    {
        if(_combatInformation == null)
        {
            yield break;
        }
        bool needWait = false;
        var attacker = _map.SquadManager.GetSquadById(_combatInformation.AttackerIndex);
        var defender = _map.SquadManager.GetSquadById(_combatInformation.DefenderIndex);
        var looser = _combatInformation.VictotyInfo.AttackerIsWinner ? defender : attacker;
        var winer = _combatInformation.VictotyInfo.AttackerIsWinner ? attacker : defender;
        if (_combatInformation.VictotyInfo.Retreated)
        {
            needWait = true;
            if(looser.CanRetreat(winer))
            {
                _courutineDummy.StartCoroutine(looser.Retreat(winer));
            }
            else
            {
                looser.DieHard();
            }
        }
        else
        {
            needWait = true;
            looser.DieButNoHard();
            if(looser.Units.Count > 0)  //если есть, что отдавать
            {
                _courutineDummy.StartCoroutine(looser.Retreat(winer));
            }
        }

        if(winer.Units.Count < 1)
        {
            winer.DieHard();
        }

        // The retreat coroutines above are started without being awaited, and this half-second
        // pause gives them time to run before the state is cleared.
        if (needWait)
        {
            yield return new WaitForSeconds(0.5f);
        }
        // Clearing the info both here and in GameCore stops the next battle phase from being taken
        // as a return from battle.
        _combatInformation = null;
        GameCore.ResetCombatInformation();
    }

    /// <summary>
    /// Same casualty merge and experience calculation as ShowBattleResults, with no window and no
    /// removal of dead units. The experience values are discarded. It expects _combatInformation to
    /// be set.
    /// </summary>
    public IEnumerator ApplyBattleResults()
    {
        var attacker = _map.SquadManager.GetSquadById(_combatInformation.AttackerIndex);
        var defender = _map.SquadManager.GetSquadById(_combatInformation.DefenderIndex);

        var attackerDeadList = attacker.MergeCasualties(_combatInformation.VictotyInfo.AttackerSurvivours);
        var defenderDeadList = defender.MergeCasualties(_combatInformation.VictotyInfo.DefenderSurvivours);
        attacker.CalculateXP(defenderDeadList);
        defender.CalculateXP(attackerDeadList);

        yield return 0;
    }
}
