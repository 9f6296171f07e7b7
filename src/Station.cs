/*
 * Models one map station: its owner, its building slots, the buildings in them, and the workers
 * who live in and staff those buildings. The constructor rebuilds this state from saved data, and
 * GenerateStationData writes it back. Construction, upgrades, selling, starvation and changes of
 * owner all change Buildings, Slots and Workers. Each of these then calls RefreshWorkers to
 * reassign workplaces and RefreshStation to refresh technologies, redraw the map point and raise
 * StationChanged. Turn processing goes through Upkeep, ContinueStarving and WeekRefresh, which
 * also finish construction, destroy starving buildings and refresh buildings each week.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Station
{
    /// <summary>
    /// Shared by every station. It is set to true, and saved in PlayerPrefs, when any building
    /// whose SysName contains "bigmart" finishes construction.
    /// </summary>
    public static bool isMarketEnabled = false;
    /// <summary>
    /// Drives the hunger display. ContinueStarving sets it for human owners, and StarvingFix,
    /// StopStarving and SettleStation clear it.
    /// </summary>
    public bool Starve;

    public Station(StationData data)
    {
        SettleStatus = data.settleStatus;

        Owner = Map.GetPlayer(data.Owner);
        Position = Map.GetPoint(data.MapPointIndex);
        // Links the map point back to this station, so that neighbouring stations can find it
        // through GetStation.
        Position.SetStation(this);

        Buildings = new List<Building>();

        if (data.BuildingSaves != null)
        {
            // Each building is rebuilt from its save data and keeps its saved Index, which saved
            // workers and slots refer to.
            foreach (BuildingSaveData buildingSave in data.BuildingSaves)
            {
                Buildings.Add(new Building(buildingSave, this));
            }
        }

        Workers = new List<WorkerData>();
        // With saved workers, each one is reattached to its saved buildings by Index. Without
        // saved workers, a fresh population is generated from the buildings' Workers counts and
        // then given jobs.
        if (data.WorkerDatas != null && data.WorkerDatas.Count > 0)
        {
            foreach (WorkerData worker in data.WorkerDatas)
            {
                // Building indexes start at 1 (see GenerateBuildingIndex), so 0 or a negative
                // value means the worker had no workplace. If the index matches no building,
                // FirstOrDefault passes null.
                if (worker.WorkPlaceIndex > 0)
                {
                    worker.SetNewWorkPlace(Buildings.FirstOrDefault(x => x.Index == worker.WorkPlaceIndex));
                }
                if (worker.LivingPlaceIndex > 0)
                {
                    worker.SetNewLivingPlace(Buildings.FirstOrDefault(x => x.Index == worker.LivingPlaceIndex));
                }
                Workers.Add(worker);
            }
        }
        else
        {
            foreach (Building building in Buildings)
            {
                AddWorkers(building);
            }
            RefreshWorkers();
        }
        // Slots come after workers and buildings. RefreshStation then refreshes technologies and
        // raises StationChanged before the view exists.
        Slots = data.Slots ?? new List<SlotData>();
        RefreshStation();

        //initialize view
        GameObject viewObject = UnityEngine.Object.Instantiate(MapCore.Map.StationPrefab);
        viewObject.transform.parent = MapCore.Map.transform;
        viewObject.transform.localPosition = UnityEngine.Vector3.zero;

        StationView view = viewObject.GetComponent<StationView>();
        // The view is first parented to the map at the local origin, then moved under the
        // station's map point.
        view.transform.parent = Position.transform;
        view.Initialize(this);
        View = view;
    }

    public event Action<Station> StationChanged;
    public StationView View { get; private set; }
    public Player Owner { get; private set; }
    public MapPoint Position { get; private set; }
    public List<SlotData> Slots { get; private set; }
    public int Index => Position.Index;

    private Map Map => MapCore.Map;

    public List<Building> Buildings { get; private set; }
    public List<WorkerData> Workers { get; private set; }
    /// <summary>
    /// A new list is built on every access. It holds the workers without a workplace, including
    /// those who live somewhere.
    /// </summary>
    public List<WorkerData> FreeWorkers => Workers.Where(x => x.WorkPlace == null).ToList();

    /// <summary>
    /// The total of each building's Original.StorageCapacity, whether or not the building is
    /// constructed or active.
    /// </summary>
    public int StorageCapacity => GetStorageCapacity();
    public bool IsStarving => Buildings.Any(x => x.IsStarving);

    public SettleStatus SettleStatus { get; private set; }

    /// <summary>
    /// A slot is free when its BuildingIndex is 0 or negative. GenrateFreeSlots and DestroyBuilding
    /// both use -1.
    /// </summary>
    public int FreeSlotCount => Slots.Count(x => x.BuildingIndex <= 0);
    public bool BuildingInProgress => Buildings.Any(x => !x.IsConstucted);

    private int GetStorageCapacity()
    {
        int counter = 0;
        foreach (Building building in Buildings)
        {
            counter += building.Original.StorageCapacity;
        }
        return counter;
    }

    /// <summary>
    /// Workers and Slots are stored by reference, not copied, so the save data shares these lists
    /// with the live station.
    /// </summary>
    public StationData GenerateStationData()
    {
        StationData result = new StationData();
        result.BuildingSaves = new List<BuildingSaveData>();
        foreach (Building building in Buildings)
        {
            result.BuildingSaves.Add(building.GenerateSaveData());
        }
        result.MapPointIndex = Position.Index;
        result.Owner = Owner.Faction;
        result.WorkerDatas = Workers;
        result.Slots = Slots;
        result.settleStatus = SettleStatus;

        return result;
    }

    /// <summary>
    /// Creates count empty slots numbered 0 to count-1. For example, count 3 gives slots 0, 1 and
    /// 2, each with BuildingIndex -1.
    /// </summary>
    public static List<SlotData> GenrateFreeSlots(int count)
    {
        List<SlotData> result = new List<SlotData>();
        for (int i = 0; i < count; i++)
        {
            result.Add(new SlotData { BuildingIndex = -1, SlotIndex = i });
        }

        return result;
    }

    /// <summary>
    /// Creates a garrison squad for the current owner only when none exists at this point, so
    /// calling it twice does not add a second one.
    /// </summary>
    public void InitializeGarison()
    {
        if (GetGarrison() == null)
        {
            MapCore.Map.SquadManager.GenerateNewSquad(Owner, Position, SquadType.Garissoned);
        }
    }

    public Squad GetGarrison()
    {
        return MapCore.Map.SquadManager.GetPlayerSquadsAtPoint(Owner, Position, SquadType.Garissoned).FirstOrDefault();
    }

    public bool HasBuilding(BuildingOriginalData building)
    {
        return Buildings.Any(x => x.Original == building);
    }

    public bool HasTechnology(TechnologyData technologyData)
    {
        // Checks learned technologies (Building.Technologies), not the ones a building could
        // offer.
        return Buildings.Any(x => x.Technologies.Any(y => y == technologyData));
    }

    public List<BuildingOriginalData> GetBuildingsForConstruction()
    {
        // Lists buildings visible to this station, leaving out the "forpost" entry, matched
        // case-insensitively. Forposts are placed through SettleStation.
        List<BuildingOriginalData> result = GameCore.DataBase.Buildings.Where(x => x.IsVisible(this)).ToList();
        result.RemoveAll(x => x.SysName.ToLower() == "forpost");
        return result;
    }

    /// <summary>
    /// Every change to buildings ends here, so that technologies are current before listeners are
    /// told through OnStationChanged.
    /// </summary>
    public void RefreshStation()
    {
        foreach (Building building in Buildings)
        {
            building.RefreshTechnologies();
        }
        OnStationChanged();
    }

    public void OnStationChanged()
    {
        MapCore.Map.MapGui.RefreshMapPoint(Position);

        if (StationChanged != null)
        {
            StationChanged(this);
        }
    }

    /// <summary>
    /// The building gets the lowest free index first. Upgrades then take over their predecessor's
    /// slot, and other buildings take a free slot. Next, the cost is taken if payResources is set.
    /// Construction finishes at once when BuildTime is 0 or less, or when instantConstruct is set.
    /// </summary>
    public Building ConstructBuilding(BuildingOriginalData originalBuilding, bool payResources = true, bool instantConstruct = false)
    {
        Building building = new Building(originalBuilding, this, GenerateBuildingIndex());
        if (building.Original.ConstructionType == ConstructionType.upgrade)
        {
            // Only the first entry of ConstructionReq is treated as the building being upgraded.
            // If the station has no such building, the upgrade is placed like a new building.
            Building upgradableBuilding = Buildings.FirstOrDefault(x => x.Original.SysName == building.Original.ConstructionReq[0]); //in first we need only one required building for upgrade
            if (upgradableBuilding != null)
            {
                ProceedUpgrade(upgradableBuilding, building);
            }
            else
            {
                //this option for debug cheats
                ConstructNewBuilding(building);
            }
        }
        else
        {
            ConstructNewBuilding(building);
        }

        if (payResources)
        {
            Owner.Resources -= building.Original.ResourceReq;
        }

        // Finishing immediately adds residents and assigns jobs through
        // BuildingConstructionCompleted before the final refresh.
        if (building.Original.BuildTime <= 0 || instantConstruct)
        {
            BuildingConstructionCompleted(building);
        }
        RefreshStation();
        return building;
    }

    /// <summary>
    /// The new building takes over the old one's slot, learned technologies, residents and starving
    /// counter. The old building is then removed, and RefreshWorkers lets workers employed there
    /// find another job.
    /// </summary>
    private void ProceedUpgrade(Building upgradableBuilding, Building building)
    {
        SlotData slot = GetSlot(upgradableBuilding);
        if (slot != null)
        {
            slot.BuildingIndex = building.Index;
        }
        building.Technologies.AddRange(upgradableBuilding.Technologies);

        //change living place
        List<WorkerData> workers = Workers.Where(x => x.LivingPlace == upgradableBuilding).ToList();
        foreach (WorkerData worker in workers)
        {
            worker.SetNewLivingPlace(building);
        }

        //change starving counter
        building.SetStarvingCouner(upgradableBuilding);

        // Adding the new building before removing the old one keeps the building list from ever
        // missing this slot's occupant.
        Buildings.Add(building);
        Buildings.Remove(upgradableBuilding);

        RefreshWorkers();
    }

    private void ConstructNewBuilding(Building building)
    {
        // When no slot is free, the building is logged and never added to Buildings.
        SlotData emptySlot = GetFreeSlot();
        if (emptySlot != null)
        {
            Debug.Log("empty slot not null");
            emptySlot.BuildingIndex = building.Index;
            Buildings.Add(building);
        }
        else
        {
            Debug.Log("empty slot null");
        }
    }

    /// <summary>
    /// Residents are added before RefreshWorkers. This way the new residents and the newly
    /// constructed building are both considered in the same pass of job assignment.
    /// </summary>
    public void BuildingConstructionCompleted(Building building)
    {
        if (building.Original.SysName.Contains("bigmart"))
        {
            Station.isMarketEnabled = true;
            UnityEngine.PlayerPrefs.SetInt("isMarketEnabled", 1);
        }
        // The match against Constants.MarketBuildingName ignores case, so the owner's market state
        // is rechecked whatever case the SysName uses.
        if (string.Equals(building.Original.SysName, Constants.MarketBuildingName, StringComparison.InvariantCultureIgnoreCase))
        {
            Owner.CheckMarket();
        }

        building.CompleteConstruction();
        AddWorkers(building);
        RefreshWorkers();
        RefreshStation();
    }

    public void SellBuilding(Building building)
    {
        // The refund is the building's Food and Money requirement times
        // Constants.BuildingSellCoefficient. For example, with a cost of 100 money and a
        // coefficient of 0.5, 50 money comes back.
        Owner.Resources += new ResourcesContainer
        {
            Food = building.Original.ResourceReq.Food * Constants.BuildingSellCoefficient,
            Money = building.Original.ResourceReq.Money * Constants.BuildingSellCoefficient
        };
        // checkForpost is true, so selling a forpost hands the station to the Wild faction.
        DestroyBuilding(building, true);
    }

    /// <summary>
    /// Linear search by building Index. It returns null when no slot holds the building, for
    /// example for a building that was never placed.
    /// </summary>
    public SlotData GetSlot(Building building)
    {
        foreach (SlotData data in Slots)
        {
            if (data.BuildingIndex == building.Index)
            {
                return data;
            }
        }

        return null;
    }

    public SlotData GetFreeSlot()
    {
        return Slots.FirstOrDefault(x => x.BuildingIndex <= 0);
    }

    public List<TechnologyData> GetTechnologies(bool onlyActive = false)
    {
        if (onlyActive)
        {
            // Only active buildings count here. Duplicates are kept when several buildings hold
            // the same technology.
            return Buildings.Where(y => y.IsActive).SelectMany(x => x.Technologies).ToList();
        }
        else
        {
            return Buildings.SelectMany(x => x.Technologies).ToList();
        }
    }

    /// <summary>
    /// Collects the technology names that buildings could offer, minus those already learned.
    /// Except also removes duplicate names, so a name offered by two buildings appears once. Each
    /// remaining name is looked up in the technology database by name.
    /// </summary>
    public List<TechnologyData> GetTechnologiesForLearn()
    {
        List<string> original = Buildings.SelectMany(x => x.Original.Technologies).ToList();

        List<string> currentTechnologies = new List<string>();
        foreach (Building building in Buildings)
        {
            currentTechnologies.AddRange(building.Technologies.Select(x => x.SysName));
        }

        original = original.Except(currentTechnologies).ToList();

        List<TechnologyData> result = new List<TechnologyData>();
        foreach (string technologyName in original)
        {
            result.Add(GameCore.DataBase.Technologies[technologyName]);
        }

        return result;
    }

    /// <summary>
    /// Every building that can learn the technology learns it, but the cost is taken only once.
    /// Nothing is charged or refreshed if no building could learn it.
    /// </summary>
    public void LearnTechnology(TechnologyData technology)
    {
        bool result = false;

        foreach (Building building in Buildings)
        {
            if (building.CanLearnTechnology(technology))
            {
                building.LearnTechnology(technology);
                result = true;
            }
        }

        if (result)
        {
            Owner.Resources -= technology.ResourceReq;
            RefreshStation();
        }
    }

    /// <summary>
    /// Creates Original.Workers new residents living in the given building. They get jobs later,
    /// through RefreshWorkers.
    /// </summary>
    private void AddWorkers(Building apartments)
    {
        if (apartments.Original.Workers > 0)
        {
            for (int i = 0; i < apartments.Original.Workers; i++)
            {
                WorkerData worker = new WorkerData();
                worker.SetNewLivingPlace(apartments);
                Workers.Add(worker);
            }
        }
    }
    
    /// <summary>
    /// Runs in two passes per worker. First, a workplace that is no longer in Buildings, or that
    /// the player has stopped, is dropped. Then an unemployed worker takes the first constructed,
    /// running building that still lacks workers. For example, a worker of a stopped mill moves to
    /// the first understaffed building.
    /// </summary>
    private void RefreshWorkers()
    {
        foreach (WorkerData worker in Workers)
        {
            if (worker.WorkPlace != null)
            {
                //work place is destroyed
                if (Buildings.All(x => x != worker.WorkPlace) || worker.WorkPlace.StopedByPlayer)
                {
                    worker.SetNewWorkPlace(null);
                }
            }
            
            if (worker.WorkPlace == null)
            {
                Building freePlace = Buildings.FirstOrDefault(x => !x.StopedByPlayer && x.NotEnouthWorkers && x.IsConstucted);
                if (freePlace != null)
                {
                    worker.SetNewWorkPlace(freePlace);
                }
            }
        }
    }

    /// <summary>
    /// Freeing the slot and removing the building's residents happen before RefreshWorkers. Workers
    /// employed here lose their job in that pass.
    /// </summary>
    public void DestroyBuilding(Building building, bool checkForpost)
    {
        SlotData slot = GetSlot(building);
        if (slot != null)
        {
            slot.BuildingIndex = -1;
        }

        Workers.RemoveAll(x => x.LivingPlace == building);
        Buildings.Remove(building);
        RefreshWorkers();
        RefreshStation();
        // With checkForpost set, losing a forpost hands the station to the Wild faction.
        // ChangeOwner passes false so that its own removals do not trigger this.
        if (string.Equals(building.Original.SysName, Constants.MarketBuildingName, StringComparison.InvariantCultureIgnoreCase))
        {
            Owner.CheckMarket();
        }
        else if (checkForpost && building.Original.IsForpost())
        {
            ChangeOwner(Map.GetPlayer(Faction.Wild));
        }
    }
    
    public void SetProductionStatus(Building building, bool isStopped)
    {
        building.SetProductinStatus(isStopped);
        RefreshWorkers();
        RefreshStation();
    }

    /// <summary>
    /// Gathers hireable units from active buildings and keeps only the first entry for each
    /// SysName. Weekly units are appended after this step, so they can repeat an entry already in
    /// the list.
    /// </summary>
    public List<HireData> GetUnitsForHire()
    {
        List<UnitToHire> units = new List<UnitToHire>();

        foreach (Building building in Buildings)
        {
            if (!building.IsActive)
            {
                continue;
            }
            units.AddRange(building.GetHireUnits(Owner));
        }

        //delete repeat units
        units = units.GroupBy(x => x.SysName).Select(x => x.First()).ToList();

        foreach (Building building in Buildings)
        {
            if (!building.IsActive)
            {
                continue;
            }
            if (building.WeeklyUnit != null)
            {
                units.Add(building.WeeklyUnit);
            }
        }

        List<HireData> result = new List<HireData>();
        foreach (UnitToHire unit in units)
        {
            result.Add(GenerateHireUnit(unit));
        }

        return result;
    }

    public HireData GenerateHireUnit(UnitToHire hireUnit)
    {
        UnitOriginalData unitOriginalData = GameCore.DataBase.Units[hireUnit.SysName];
        // Level 1 units start with 0 XP. Level n uses XpLvls[n-2], so level 3 reads XpLvls[1].
        int xp = hireUnit.Level > 1 ? unitOriginalData.XpLvls[hireUnit.Level - 2] : 0;
        UnitXMLData unitXmlData = new UnitXMLData(
            GameCore.DataBase.Units[hireUnit.SysName], 
            xp,
            false);
        UnitData unitData = new UnitData(unitXmlData);

        foreach (Building building in Buildings)
        {
            if (!building.IsActive)
            {
                continue;
            }
            // Every active building can add bonus abilities to the unit offered for hire. The
            // second argument is false, unlike the temporary squad bonuses in HireUnit.
            List<AbilityData> abilities = building.GetAbilityForUnit(unitData);
            foreach (AbilityData abilityData in abilities)
            {
                unitData.AddBonusAbility(abilityData, false);
            }
        }

        return new HireData { Unit = unitData, HireInfo = hireUnit };
    }

    public List<AbilityData> GetSquadTemporaryBonuses()
    {
        List<AbilityData> result = new List<AbilityData>();
        foreach (Building building in Buildings)
        {
            if (!building.IsActive)
            {
                continue;
            }
            result.AddRange(building.GetSquadAbilities());
        }

        return result;
    }

    public List<Building> GetConstructedBuildingsForPurchase(Purchasable item)
    {
        // Returns the station's buildings whose SysName appears in the item's ConstructionReq.
        return Buildings.Where(x => item.ConstructionReq.Any(y => y == x.Original.SysName)).ToList();
    }

    #region actions

    public void HireUnit(UnitData unit, Squad squad)
    {
        // Bonuses from active buildings are added as temporary (true) before the unit joins the
        // squad.
        List<AbilityData> buildingAbilities = GetSquadTemporaryBonuses();

        foreach (AbilityData ability in buildingAbilities)
        {
            unit.AddBonusAbility(ability, true);
        }

        squad.AddNewUnit(unit);

        // Only money is charged. The price is HireCost indexed by the unit's Level.
        ResourcesContainer cost = new ResourcesContainer { Food = 0, Money = unit.UnitOriginalData.HireCost[unit.Level] };

        Owner.Resources -= cost;
    }

    #endregion

    #region upkeep
    /// <summary>
    /// Produces a report of this turn's income from active buildings and food used by workers. It
    /// also finishes any construction that is due, so it changes the station's state as well as
    /// reporting it.
    /// </summary>
    public StationUpkeepLog Upkeep()
    {
        StationUpkeepLog result = new StationUpkeepLog();
        result.Station = Position.SysName;
        result.ConstructedBuildings = new List<string>();
        result.BuildingIncome = new ResourcesContainer();
        foreach (Building building in Buildings)
        {
            if (building.IsActive)
            {
                result.BuildingIncome += building.Original.ProductionAdditions;
            }
        }

        // Stored as a negative number. For example, with 4 workers and FoodPerWorker of 2,
        // FoodConsume is -8.
        result.FoodConsume = -(int)Constants.FoodPerWorker * Workers.Count;

        foreach (Building building in Buildings)
        {
            // BuildingConstructionCompleted adds residents to Workers, but Buildings itself is not
            // changed while this loop runs.
            if (building.CheckConstructionCompleted())
            {
                BuildingConstructionCompleted(building);
                result.ConstructedBuildings.Add(building.Original.SysName);
            }
        }

        return result;
    }

    /// <summary>
    /// The same income and food totals as Upkeep, combined into one container, without finishing
    /// construction.
    /// </summary>
    public ResourcesContainer UpkeepResources()
    {
        ResourcesContainer resources = new ResourcesContainer();
        foreach (Building building in Buildings)
        {
            if (building.IsActive)
            {
                resources += building.Original.ProductionAdditions;
            }
        }
        resources.Food -= Constants.FoodPerWorker * Workers.Count;
        return resources;
    }
    #endregion

    #region Starve
    /// <summary>
    /// Picks a building to starve: the first building already starving, or else a random
    /// non-forpost building, or the forpost if only forposts remain. Human owners get the hunger
    /// screen. If the chosen building has starved to death, it is destroyed, and a human is told in
    /// a dialog. Returns null when the station has no buildings.
    /// </summary>
    public StarvationLog ContinueStarving()
    {
        StarvingFix();

        Debug.Log(Position.SysName + " starving");
        Building building = Buildings.FirstOrDefault(x => x.IsStarving);
        if (Buildings.Count > 0 && building == null)
        {
            Starve = false;

            List<Building> commonBuildings = Buildings.Where(x => !x.Original.IsForpost()).ToList();
            // Forposts are chosen only when no other building is left, so a station loses its
            // ordinary buildings to hunger before it loses its forpost.
            building = commonBuildings.Count > 0 ? commonBuildings[RuntimeVariables.RandomInteger(0, commonBuildings.Count)] : Buildings.FirstOrDefault(x => x.Original.IsForpost());
            View.Initialize(this);
        }

        if (building != null)
        {
            StarvationLog result = new StarvationLog();

            result.Station = Position.SysName;
            result.StarvingBuilding = building.Original.SysName;

            Debug.LogWarning("Building " + building.Original.SysName + " at station " + Index + " is STARVING! starve time is ");

            if (Owner.IsHuman)
            {
                Starve = true;
                View.Initialize(this);
                HungerScreenNGUI hungerPopup = MapCore.InterfaceManager.ShowInterface<HungerScreenNGUI>();
                hungerPopup.Initialise(this);
            }

            if (building.IsStarveToDeath())
            {
                if (Owner.IsHuman)
                {
                    DialogWindowNGUI destroyBuildingDialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>();
                    string dialogText = GlobalSettings.Localization.LocalizeString("starving_dialog_destroy_text");
                    string buildingString = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateBuildingNameKey(building.Original));
                    string stationString = GlobalSettings.Localization.LocalizeStationName(Position.SysName);
                    destroyBuildingDialog.Initialize(
                        GlobalSettings.Localization.LocalizeString("starving_dialog_warning"),
                        string.Format(dialogText, buildingString, stationString),
                        GlobalSettings.Localization.LocalizeString("ui-button-accept")
                        );
                }

                // checkForpost is true, so starving a forpost to death hands the station to the
                // Wild faction.
                DestroyBuilding(building, true);

                result.DestroedBuildings = building.Original.SysName;
            }

            return result;
        }

        return null;
    }

    /// <summary>
    /// Reads the human player's food, not this station owner's. Any positive food clears the hunger
    /// flag and icon.
    /// </summary>
    public void StarvingFix()
    {
        if (MapCore.Map.HumanPlayer.Resources.Food > 0)
        {
            this.Starve = false;
            View.SetIcon();
        }
    }

    /// <summary>
    /// Only the first starving building is told to stop starving.
    /// </summary>
    public void StopStarving()
    {
        StarvingFix();
        Building building = Buildings.FirstOrDefault(x => x.IsStarving);
        if (building != null)
        {
            Starve = false;
            View.Initialize(this);
            building.StopStarving();
        }
    }
    #endregion

    #region Settle
    /// <summary>
    /// Settling needs the new owner's faction forpost. When costs apply, only Money is checked and
    /// charged. The forpost is then built free and at once, and ownership changes afterwards.
    /// </summary>
    public void SettleStation(Player newOwner, bool payResources = true)
    {
        Starve = false;
        View.SetIcon();

        BuildingOriginalData forpost = newOwner.GetFactionForpost();
        if (forpost != null)
        {
            if (payResources)
            {
                // When money is short, the method returns before anything changes.
                if (forpost.ResourceReq.Money > newOwner.Resources.Money)
                {
                    Debug.Log("no money for settle station!");
                    return;
                }
                newOwner.Resources -= new ResourcesContainer { Food = 0, Money = forpost.ResourceReq.Money };
            }

            ConstructBuilding(forpost, false, true);
            ChangeOwner(newOwner);   
        }
    }

    /// <summary>
    /// Wild settlers are refused. Settling also needs a station that is not already settled, marked
    /// Settlable, and a forpost for the settler's faction.
    /// </summary>
    public bool CanBeSettled(Player settler)
    {
        StarvingFix();
        if (settler.Faction == Faction.Wild)
        {
            return false;
        }
        BuildingOriginalData forpost = settler.GetFactionForpost();

        return !IsSettled() && SettleStatus == global::SettleStatus.Settlable && forpost != null;
    }

    public bool IsSettled()
    {
        // A station counts as settled when it has a forpost and its owner is not the Wild faction.
        return Buildings.Any(x => x.Original.IsForpost() && Owner.Faction != Faction.Wild);
    }

    /// <summary>
    /// Removes every building except forposts. When the new owner is Wild, forposts are removed
    /// too. If no forpost is left, the final owner becomes Wild. The old garrison is replaced with
    /// one for the final owner.
    /// </summary>
    public void ChangeOwner(Player newOwner)
    {
        StarvingFix();

        if (Owner != newOwner)
        {
            Player oldOwner = Owner;
            Squad garrison = GetGarrison();
            // Owner is set early, so that Owner.IsHuman below reflects the requested owner before
            // any fallback to Wild.
            this.Owner = newOwner;

            //remove old buildings
            List<Building> removableBuildings = new List<Building>();

            // The old owner rechecks its market here, because the market building is destroyed
            // below with checkForpost false.
            if (Buildings.Any(x => string.Equals(x.Original.SysName, Constants.MarketBuildingName, StringComparison.InvariantCultureIgnoreCase)))
            {
                oldOwner.CheckMarket();
            }

            foreach (Building building in Buildings)
            {
                //forposts stay unless the new owner is wild
                if (!building.Original.IsForpost() || newOwner.Faction == Faction.Wild)
                {
                    removableBuildings.Add(building);
                }
            }

            // Buildings are collected first and destroyed afterwards, because DestroyBuilding
            // removes from Buildings, which cannot change while it is being enumerated.
            foreach (Building building in removableBuildings)
            {
                DestroyBuilding(building, false);
            }

            // Only the local newOwner changes here. The capture dialog and the final Owner
            // assignment below use it.
            if (Buildings.FirstOrDefault(x => x.Original.IsForpost()) == null)
            {
                newOwner = Map.GetPlayer(Faction.Wild);
            }

            if (oldOwner.IsHuman || Owner.IsHuman)
            {
                View.ShowStationCaptureDialog(newOwner);

                if (MapCore.QuestManager == null)
                {
                    Debug.Log("quest is null");
                }
                if (oldOwner == null)
                {
                    Debug.Log("oldOwner is null");
                }
                if (Owner == null)
                {
                    Debug.Log("Owner is null");
                }
                MapCore.QuestManager.HandleStationCapture(oldOwner.Faction, Owner.Faction);
            }

            //delete old garrison and create a new one
            if (garrison != null)
            {
                MapCore.Map.SquadManager.DeleteGarrison(garrison);
            }

            // Owner is set again so that the Wild fallback chosen above takes effect.
            this.Owner = newOwner;
            MapCore.Map.SquadManager.GenerateNewSquad(newOwner, Position, SquadType.Garissoned);

            View.SetIcon();
            MapCore.Map.ReColorMap();
            OnStationChanged();
        }
    }

    /// <summary>
    /// Adds up the Value of every OtherBonusPair of the requested type across active buildings. It
    /// returns 0 when none match.
    /// </summary>
    public float GetBonusSummary(OtherBonusType bonus)
    {
        List<OtherBonusPair> bonusPairs = Buildings.Where(x => x.IsActive).SelectMany(x => x.Original.OtherBonusPairs.Where(y => y.Bonus == bonus)).ToList();
        float result = 0;
        foreach (OtherBonusPair otherBonusPair in bonusPairs)
        {
            result += otherBonusPair.Value;
        }

        return result;
    }

    /// <summary>
    /// Returns the smallest index from 1 up that no building uses. For example, indexes {1, 2, 4}
    /// give 3.
    /// </summary>
    public int GenerateBuildingIndex()
    {
        int result = 1;
        while (Buildings.Any(x => x.Index == result))
        {
            result++;
        }
        return result;
    }

    /// <summary>
    /// For each passable neighbour owned by the same non-Wild player, it adds one border paint in
    /// that faction's palette colour. Neighbours with no colour entry are skipped.
    /// </summary>
    public List<TransitionPaint> GetColorBorders()
    {
        List<MapPoint> neighbourPoints = Position.GetNormalPassableConnections();

        List<TransitionPaint> result = new List<TransitionPaint>();

        foreach (MapPoint mapPoint in neighbourPoints)
        {
            Station station = mapPoint.GetStation();
            if (station != null && station.Owner.Faction != Faction.Wild && station.Owner == this.Owner)
            {
                MapColorPalette.FactionColor color =
                    MapCore.MapColorPalette.FactionColors.FirstOrDefault(x => x.Faction == this.Owner.Faction);
                if (color != null)
                {
                    result.Add(new TransitionPaint(Position.SysName, station.Position.SysName, color.Color));
                }
            }
        }

        return result;
    }

    public void WeekRefresh()
    {
        StarvingFix();
        foreach (Building building in Buildings)
        {
            building.WeekRefresh();
        }
    }

    public StationCommands GetActionCommand()
    {
        // Returns the command for the map point the player has selected. Enter is returned when
        // the human owns the station, or when the owner is at least Friendly and a visible human
        // squad stands here.
        Player humanPlayer = MapCore.Map.GetHumanPlayer();

        if (MapCore.Map.SelectedMapPoint.Index == 208)
        {
            return StationCommands.Bunker;
        }

        if (Owner == humanPlayer || (Owner.GetRelation(MapCore.Map.HumanPlayer.Faction) >= Relation.Friendly &&
             Position.Squads.Any(x => x.IsVisible && x.Player == humanPlayer)))
        {
            return StationCommands.Enter;
        }

        // Otherwise a visible human squad can enter a settled station or settle one that allows
        // it. In every other case the result is None.
        if (Position.Squads.Count(x => x.IsVisible && x.Player == humanPlayer) > 0)
        {
            if (IsSettled())
            {
                return StationCommands.Enter;
            }
            if (CanBeSettled(humanPlayer))
            {
                return StationCommands.Settle;
            }
        }

        return StationCommands.None;
    }
    
    #endregion
}
