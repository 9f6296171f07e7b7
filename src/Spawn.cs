/*
 * Holds the runtime state of one map spawn, built either from its table entry with an optional
 * place and behaviour override or from a save. Each turn, HandlePeriodAndDelay counts the delay
 * down. Once the delay is zero, SpawnSquads creates a squad from the preset, uses a charge unless
 * the spawn is infinite, and resets the delay to the period. GenerateSave writes the mutable
 * counters back.
 */
using System.Linq;
using UnityEngine;

public class Spawn
{
    private SpawnOriginalData _original;
    private SquadBehaviourSuggestion.SquadBehaviourDefinition _behaviour;
    private int _charges;
    private int _delay;
    private int _period;
    private bool _isInfinite;

    public Spawn(SpawnOriginalData original, SpawnSaveData data)
    {
        _original = original;
        Faction = data.Faction;
        Place = data.Place;
        _behaviour = data.Behaviour;
        _charges = data.Charges;
        _delay = data.Delay;
        _period = data.Period;
        _isInfinite = data.IsInfinite;
    }

    public Spawn(SpawnOriginalData original, Faction faction, MapPoint mapPoint, SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour)
    {
        _original = original;
        Faction = faction;
        Place = mapPoint != null ? mapPoint.SysName : original.Place;
        _behaviour = behaviour ?? original.Behaviour;
        _charges = original.Charges;
        _delay = original.Delay;
        _period = original.Period;
        // A table charge count of zero or less marks the spawn infinite, and its charges are then
        // never decremented.
        _isInfinite = original.Charges <= 0;
    }

    public string Name { get { return _original.SystemName; } }
    public string Tag { get { return _original.Tag; } }
    public Faction Faction { get; private set; }
    public string Place { get; private set; }

    public bool IsActive
    {
        // A finite spawn stops at zero charges, and any spawn stops once its close condition
        // holds.
        get { return (_isInfinite || _charges > 0) && !IsClosed; }
    }

    private bool IsClosed
    {
        get { return _original.CloseCondition != null && _original.CloseCondition.Check(MapCore.QuestManager.DataContext); }
    }

    public void HandlePeriodAndDelay()
    {
        if (_delay > 0)
        {
            _delay--;
        }
    }

    public void SpawnSquads()
    {
        if (_delay > 0 || !IsActive)
        {
            return;
        }
        var point = MapCore.Map.MapPoints.FirstOrDefault(x => x.SysName == Place);
        var preset = GameCore.DataBase.Squads[_original.Squad];
        // A missing place, preset or player logs a warning and returns without using a charge or
        // resetting the delay, so the spawn retries on each later call.
        if (point == null || preset == null || MapCore.Map.GetPlayer(Faction) == null)
        {
            Debug.LogWarning("spawn " + Name + " has no place, squad or player");
            return;
        }
        MapCore.Map.SquadManager.CreateSquadFromPreset(preset, Faction, _behaviour, point);
        if (!_isInfinite)
        {
            _charges--;
        }
        // Example: with Period 3 the delay becomes 3, and three HandlePeriodAndDelay calls bring
        // it back to 0 before the next squad. With Period 0 the spawn acts on every SpawnSquads
        // call.
        _delay = _period;
    }

    public SpawnSaveData GenerateSave()
    {
        return new SpawnSaveData
        {
            Name = Name,
            Faction = Faction,
            Place = Place,
            Behaviour = _behaviour,
            Charges = _charges,
            Delay = _delay,
            Period = _period,
            IsInfinite = _isInfinite
        };
    }
}
