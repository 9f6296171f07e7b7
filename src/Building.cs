/*
 * Holds the runtime state of one building on a station: construction countdown, player stop flag,
 * starvation counter, learned technologies and this week's random hire, on top of static data from
 * the database. It is built either from save data, which restores these values and resolves names,
 * or new from original data, unconstructed with the cooldown set to BuildTime and a weekly unit
 * rolled. Workers and residents are not stored here; they are filtered from the station's worker
 * list by reference to this building. IsActive controls abilities and hiring, and GenerateSaveData
 * writes back exactly what the save constructor reads.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Building
{
    public Building(BuildingSaveData data, Station station)
    {
        Index = data.Index;
        // The database is keyed by lowercased system name.
        Original = GameCore.DataBase.Buildings[data.SystemName.ToLower()];
        _stopedByPlayer = data.StopedByPlayer;
        _starvingCounter = data.StarvingCounter;
        _buildCooldown = data.BuildCooldown;
        _isConstructed = data.IsConctructed;
        _station = station;
        Technologies = new List<TechnologyData>();
        // Restores the weekly unit only if the saved name matches a random hire entry of the
        // original; otherwise it is null.
        WeeklyUnit = Original.UnitsToHire.FirstOrDefault(x => x.IsRandom && x.SysName == data.WeeklyUnit);
        foreach (var technology in data.Technologies)
        {
            Technologies.Add(GameCore.DataBase.Technologies[technology]);
        }
    }

    public Building(BuildingOriginalData original, Station station, int index)
    {
        Index = index;
        Original = original;
        _stopedByPlayer = false;
        _isConstructed = false;
        Technologies = new List<TechnologyData>();
        _buildCooldown = original.BuildTime;
        _starvingCounter = 0;
        _station = station;
        WeekRefresh();
    }

    public BuildingOriginalData Original { get; private set; }
    public List<TechnologyData> Technologies { get; private set; }
    public int Index { get; private set; }

    public bool IsActive
    {
        get
        {
            // A Workers value of zero or more means the building runs whenever constructed, even
            // if stopped. A negative value is the required worker count. For example, Workers = -3
            // with 2 assigned makes it inactive, and 3 assigned with no stop makes it active.
            return IsConstucted && ((Original.Workers >= 0) || (!_stopedByPlayer && !NotEnouthWorkers));
        }
    }

    public bool StopedByPlayer
    {
        get
        {
            return _stopedByPlayer;
        }
    }

    public bool NotEnouthWorkers
    {
        get
        {
            // Negating Workers gives the required count, for example -3 requires 3 workers.
            return _station.Workers.Count(x => x.WorkPlace == this) < -1 * Original.Workers;
        }
    }

    public bool IsConstucted
    {
        get
        {
            return _isConstructed;
        }
    }

    public bool IsStarving
    {
        get
        {
            return _starvingCounter > 0;
        }
    }

    public int BuildCooldown
    {
        get
        {
            return _buildCooldown;
        }
    }

    public List<WorkerData> Workers
    {
        get
        {
            return _station.Workers.Where(x => x.WorkPlace == this).ToList();
        }
    }

    public List<WorkerData> Arendators
    {
        get
        {
            return _station.Workers.Where(x => x.LivingPlace == this).ToList();
        }
    }
    public int StarveCounter
    {
        get
        {
            return _starvingCounter;
        }
    }

    public UnitToHire WeeklyUnit { get; private set; }

    private int _buildCooldown;
    private int _starvingCounter;
    private bool _isConstructed;
    private bool _stopedByPlayer;
    private Station _station;

    public void SetStarvingCouner(Building oldBuilding)
    {
        _starvingCounter = oldBuilding._starvingCounter;
    }

    public bool CanLearnTechnology(TechnologyData technology)
    {
        return Original.Technologies.Any(x =>x == technology.SysName);
    }

    public void LearnTechnology(TechnologyData technology)
    {
        Technologies.Add(technology);
    }

    public void CompleteConstruction()
    {
        _isConstructed = true;
    }

    /// <summary>
    /// Ticks the countdown once per call and returns true only on the call where it reaches zero.
    /// It does not set the building as constructed; CompleteConstruction must be called for that.
    /// With BuildTime 2, the first call returns false, the second true, and later calls false.
    /// </summary>
    public bool CheckConstructionCompleted()
    {
        if (_isConstructed)
        {
            return false;
        }
        if (_buildCooldown > 0)
        {
            _buildCooldown--;
            if(_buildCooldown == 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Adds every technology listed in the original that is not yet learned, is available for
    /// purchase at this station and needs no resources.
    /// </summary>
    public void RefreshTechnologies()
    {
        foreach (var technologyName in Original.Technologies)
        {
            if (Technologies.Any(x => x.SysName == technologyName))
            {
            }
            else
            {
                var technology = GameCore.DataBase.Technologies[technologyName];
                if (technology.AvailableForPurchase(_station) && technology.ResourceReq.IsEmpty())
                {
                    Technologies.Add(technology);
                }
            }
        }
    }

    public void SetProductinStatus(bool isStopped)
    {
        _stopedByPlayer = isStopped;
    }

    public List<AbilityData> GetAbilityForUnit(UnitData data)
    {
        var result = new List<AbilityData>();
        if(!IsActive)
        {
            return result;
        }

        foreach (var technol in Technologies)
        {
            // A technology applies when its first target is "all" or any target equals the unit's
            // system name, and technologies with no targets are skipped. Abilities granted by
            // several technologies appear more than once.
            if(technol.Targets.Count > 0)
            if(technol.Targets[0] == "all" || technol.Targets.Any(x=>x == data.UnitOriginalData.SysName))
            {
                foreach (var ability in technol.Abilities)
                {
                    result.Add(GameCore.DataBase.Abilities[ability]);
                }
            }
        }
        return result;
    }

    public List<AbilityData> GetSquadAbilities()
    {
        var result = new List<AbilityData>();
        if (!IsActive)
        {
            return result;
        }

        foreach (var technol in Technologies)
        {
            // Only technologies whose first target is "squad" give squad abilities.
            if (technol.Targets.Count > 0 && technol.Targets[0] == "squad")
            {
                foreach (var ability in technol.Abilities)
                {
                    result.Add(GameCore.DataBase.Abilities[ability]);
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Each call adds one, and true is returned once the counter passes StarvingTime; with
    /// StarvingTime 3 the fourth call in a row returns true.
    /// </summary>
    public bool IsStarveToDeath()
    {
        _starvingCounter++;
        return _starvingCounter > Constants.StarvingTime;
    }

    public void StopStarving()
    {
        _starvingCounter = 0;
    }

    /// <summary>
    /// Returns a new list with every hire entry, random ones included, or an empty list while the
    /// building is inactive.
    /// </summary>
    public List<UnitToHire> GetHireUnits(Player player)
    {
        var result = new List<UnitToHire>();
        if(!IsActive)
        {
            return result;
        }
        foreach (var unit in Original.UnitsToHire)
        {
            result.Add(unit);
        }
        return result;
    }

    public BuildingSaveData GenerateSaveData()
    {
        BuildingSaveData saveData =  new BuildingSaveData()
        {
            BuildCooldown = _buildCooldown,
            Index = Index,
            StarvingCounter = _starvingCounter,
            StopedByPlayer = _stopedByPlayer,
            SystemName = Original.SysName,
            Technologies = Technologies.Select(x => x.SysName).ToList(),
            IsConctructed = _isConstructed,
        };
        if(WeeklyUnit != null)
        {
            saveData.WeeklyUnit = WeeklyUnit.SysName;
        }
        return saveData;

    }

    /// <summary>
    /// Picks one of the random-flagged hire entries, or null when the original has none.
    /// </summary>
    public void WeekRefresh()
    {
        var random = Original.UnitsToHire.Where(x => x.IsRandom).ToList();
        WeeklyUnit = random.Count > 0 ? random[RuntimeVariables.RandomInteger(0,random.Count)] : null;
    }
}
