/*
 * Holds the live spawn points built from the game's spawn data and advances them on each Execute
 * call. Load must run before Execute, OpenSpawn, CloseSpawn or GenerateSave, because only Load
 * creates the spawn list, which is null until then.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using UnityEngine;

public class SpawnManager
{
    private List<Spawn> _spawns;

    private Dictionary<string, SpawnOriginalData> _spawnDatas;

    public SpawnManager()
    {
        // ToDictionary throws on a duplicate SystemName. This map is the lookup for both Load and
        // OpenSpawn.
        _spawnDatas = GameCore.DataBase.Spawns.ToDictionary(x => x.SystemName, y => y);
    }

    public List<Spawn> Spawns
    {
        get { return _spawns; }
    }

    public Dictionary<string, SpawnOriginalData> SpawnDatas
    {
        get { return _spawnDatas; }
    }

    public List<SpawnSaveData> GenerateSave()
    {
        var result = new List<SpawnSaveData>();
        foreach (var spawn in _spawns)
        {
            // Only active spawns are saved, so inactive ones do not come back after Load.
            if (spawn.IsActive)
            {
                result.Add(spawn.GenerateSave());
            }
        }
        return result;
    }

    public void Load(List<SpawnSaveData> saveDatas)
    {
        _spawns = new List<Spawn>();

        foreach (var data in saveDatas)
        {
            SpawnOriginalData originalData = null;
            // Save entries whose name matches no known spawn are skipped without error.
            if (_spawnDatas.TryGetValue(data.Name, out originalData))
            {
                var spawn = new Spawn(originalData, data);
                _spawns.Add(spawn);
            }
        }
    }

    public void Execute()
    {
        foreach (var spawn in _spawns)
        {
            spawn.HandlePeriodAndDelay();
            spawn.SpawnSquads();
        }
        // Removal waits until the loop ends, since changing a List while enumerating it throws.
        _spawns.RemoveAll(x => !x.IsActive);
    }

    public Spawn OpenSpawn(string name, Faction faction, MapPoint mapPoint = null, SquadBehaviourSuggestion.SquadBehaviourDefinition behaviour = null)
    {
        if (_spawnDatas.ContainsKey(name) == false)
        {
            return null;
        }
        var spawnData = _spawnDatas[name];

        if (spawnData == null)
        {
            return null;
        }

        var spawn = new Spawn(spawnData, faction, mapPoint, behaviour);
        // A new spawn makes its first squads at once, before Execute ever reaches it.
        spawn.SpawnSquads();
        _spawns.Add(spawn);

        return spawn;
    }

    public void CloseSpawn(Spawn spawn)
    {
        _spawns.Remove(spawn);
    }
}
