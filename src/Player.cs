/*
 * Models one faction's player: resources, relation scores toward every faction, and the daily
 * upkeep. Stations and squads are found on each read from the map, so totals such as storage and
 * salary are recomputed on every call. Relations are integers from 0 to MaxRelation, indexed by
 * faction number. NextDay runs each station's upkeep, pays squad salaries, applies the income
 * under the storage cap, handles starvation and the weekly refresh, and keeps the log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Player
{
    public const int MaxRelation = 100;

    private ResourcesContainer _resources;
    private List<int> _relations;

    public Player(PlayerData data)
    {
        Faction = data.Faction;
        IsHuman = data.IsHuman;
        _resources = new ResourcesContainer { Food = data.Food, Money = data.Money };
        // Short lists are padded with Neutral, so indexing by any faction stays in range.
        _relations = new List<int>(data.Relations);
        while (_relations.Count < FactionCount)
        {
            _relations.Add((int)FactionRelation.Neutral);
        }
        UpkeepLog = data.UpkeepLog ?? new PlayerUpkeepLog { Viewed = true };
    }

    public event Action<ResourcesContainer> OnResourceChange;
    public event Action<Faction> RelationChanged;

    public Faction Faction { get; private set; }
    public bool IsHuman { get; private set; }
    public PlayerUpkeepLog UpkeepLog { get; private set; }

    public ResourcesContainer Resources
    {
        get { return _resources; }
        set
        {
            _resources = value;
            if (OnResourceChange != null)
            {
                OnResourceChange(_resources);
            }
        }
    }

    public List<Station> Stations
    {
        get { return MapCore.Map.Stations.Where(x => x.Owner == this).ToList(); }
    }

    public List<Squad> Squads
    {
        get { return MapCore.Map.SquadManager.GetSquads(this); }
    }

    public int StorageCapacity
    {
        get { return Stations.Sum(x => x.StorageCapacity); }
    }

    private static int FactionCount
    {
        get { return Enum.GetValues(typeof(Faction)).Length; }
    }

    public static PlayerData GenerateNewPlayerData(Faction faction, bool isHuman, int food, int money)
    {
        var data = new PlayerData { Faction = faction, IsHuman = isHuman, Food = food, Money = money, Relations = new List<int>() };
        for (int i = 0; i < FactionCount; i++)
        {
            // Wild is at war with everyone and everyone with Wild; all other pairs start Neutral.
            data.Relations.Add((int)(faction == Faction.Wild || (Faction)i == Faction.Wild ? FactionRelation.War : FactionRelation.Neutral));
        }
        data.Relations[(int)faction] = MaxRelation;
        return data;
    }

    public PlayerData GenerateData()
    {
        return new PlayerData
        {
            Faction = Faction,
            IsHuman = IsHuman,
            Food = _resources.Food,
            Money = _resources.Money,
            Relations = new List<int>(_relations),
            UpkeepLog = UpkeepLog
        };
    }

    public string GetLocalizedName()
    {
        return GlobalSettings.CreateFactionNameKey(Faction);
    }

    #region Resources

    public void AddResourses(ResourcesContainer resources, int limitByStorage = 1)
    {
        var result = _resources + resources;
        result.Money = Mathf.Min(result.Money, Constants.MaxResourceCount);
        if (limitByStorage > 0 && Stations.Count > 0)
        {
            // Food is capped at storage, but never below the food held before, so gains past
            // capacity are cut while any existing excess stays. With capacity 100, 120 food plus
            // 10 gives 120, and 80 plus 30 gives 100. There is no cap without stations or when
            // limitByStorage is 0 or less.
            result.Food = Mathf.Min(result.Food, Mathf.Max(StorageCapacity, _resources.Food));
        }
        Resources = result;
    }

    public ResourcesContainer GetIncome()
    {
        var income = new ResourcesContainer();
        foreach (var station in Stations)
        {
            income += station.UpkeepResources();
        }
        // Salary here is the sum of the units' base salaries, while NextDay charges each squad's
        // UpKeep().
        income.Money -= GetSquadsSalary();
        return income;
    }

    private int GetSquadsSalary()
    {
        return Squads.Sum(x => x.Units.Sum(y => y.UnitOriginalData.Salary));
    }

    public void CheckMarket()
    {
        if (IsHuman)
        {
            // Sets a static flag shared by all stations; only the human player's check writes it.
            Station.isMarketEnabled = Stations.Any(x => x.Buildings.Any(y => y.IsConstucted
                && string.Equals(y.Original.SysName, Constants.MarketBuildingName, StringComparison.InvariantCultureIgnoreCase)));
        }
    }

    public BuildingOriginalData GetFactionForpost()
    {
        string factionForpost = "forpost_" + Faction.ToString().ToLower();
        // Looks first for a faction's own forpost, named "forpost_" plus the faction in lower
        // case, then for the plain forpost. Gives null if neither exists.
        return GameCore.DataBase.Buildings.FirstOrDefault(x => x.SysName.ToLower() == factionForpost)
            ?? GameCore.DataBase.Buildings.FirstOrDefault(x => x.SysName.ToLower() == "forpost");
    }

    public PlayerUpkeepLog NextDay(int turn)
    {
        var log = new PlayerUpkeepLog { Turn = turn, Viewed = !IsHuman };
        foreach (var station in Stations)
        {
            var stationLog = station.Upkeep();
            log.StationUpkeepLogs.Add(stationLog);
            log.Income += stationLog.BuildingIncome;
            log.Income.Food += stationLog.FoodConsume;
        }
        log.SquadsSalary = Squads.Sum(x => x.UpKeep());
        log.Income.Money -= log.SquadsSalary;
        AddResourses(log.Income);

        // If food is below zero after the day, it is reset to zero and each station with workers
        // keeps starving. Otherwise every station stops starving.
        if (_resources.Food < 0)
        {
            Resources = new ResourcesContainer { Food = 0, Money = _resources.Money };
            foreach (var station in Stations.Where(x => x.Workers.Count > 0))
            {
                var starvation = station.ContinueStarving();
                if (starvation != null)
                {
                    log.StarvationLogs.Add(starvation);
                }
            }
        }
        else
        {
            foreach (var station in Stations)
            {
                station.StopStarving();
            }
        }
        // Turns 7, 14, 21 and so on trigger the weekly refresh; turn 0 does too.
        if (turn % 7 == 0)
        {
            foreach (var station in Stations)
            {
                station.WeekRefresh();
            }
        }
        UpkeepLog = log;
        return log;
    }

    #endregion

    #region Relations

    public FactionRelation GetRelation(Faction faction)
    {
        int value = _relations[(int)faction];
        // Picks the largest FactionRelation whose value is not above the score. If the values were
        // 0, 30 and 60, a score of 45 would give the one at 30. A score below every value leaves
        // an empty set, and Max throws.
        return Enum.GetValues(typeof(FactionRelation)).Cast<FactionRelation>().Where(x => (int)x <= value).Max();
    }

    public int GetRelationValue(Faction faction)
    {
        return _relations[(int)faction];
    }

    public void SetRelations(Faction faction, int value)
    {
        // Scores are clamped to 0..MaxRelation. RelationChanged is raised even when the value does
        // not change.
        _relations[(int)faction] = Mathf.Clamp(value, 0, MaxRelation);
        if (RelationChanged != null)
        {
            RelationChanged(faction);
        }
    }

    public void IncreaseRelation(Faction faction, int value)
    {
        SetRelations(faction, _relations[(int)faction] + value);
    }

    public bool CanBuyRelation(Faction faction)
    {
        // A relation toward itself or Wild, or one already at the maximum, cannot be bought, and
        // the step cost must be affordable.
        return faction != Faction && faction != Faction.Wild && _relations[(int)faction] < MaxRelation
            && _resources.Money >= Constants.RelationStepCost;
    }

    public bool BuyRelation(Faction faction)
    {
        Player other = MapCore.Map.GetPlayer(faction);
        if (other == null || !CanBuyRelation(faction))
        {
            return false;
        }
        // Costs one step's money and raises the score on both sides by the same step; each side
        // clamps on its own.
        Resources -= new ResourcesContainer { Money = Constants.RelationStepCost };
        IncreaseRelation(faction, Constants.RelationStepValue);
        other.IncreaseRelation(Faction, Constants.RelationStepValue);
        return true;
    }

    #endregion
}
