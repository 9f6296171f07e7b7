/*
 * Reads hired-unit descriptions from text and holds the blueprint data of a building, which
 * decides whether a station may see, buy or build it. UnitToHire.Parse splits its source into
 * key/value entries using the GlobalParser separators and fills a new UnitToHire from them.
 * BuildingOriginalData adds three things to the checks of Purchasable: a rule that an upgrade
 * needs its base building on the station, a walk up the upgrade chain, and per-station and
 * per-player count limits. Both count limits count buildings of this type and also upgrades whose
 * requirements name this type.
 */
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;

/// <summary>
/// Описывает требования для того, чтобы агент нанимателя мог создать
/// юнита. Таких требований может быть несколько, их значения будут 
/// проверяться только в случае совпадение.
/// </summary>
public class RelationRequirement
{
    public Faction           Faction;
    public FactionRelation   FactionRelation;
}

/// <summary>
/// Describes unit to called via syring (KIS) or other
/// </summary>
public class UnitToHire
{
    public string           SysName;
    public int              Level = 1;
    public string           AvatarName;

    /// <summary>
    /// Stays null until a facReq entry is parsed, and HasRealtionReqs reports exactly that.
    /// </summary>
    public RelationRequirement RelationRequirement = null;
    public bool             HasRealtionReqs { get { return RelationRequirement != null; } }

    /// <summary>
    /// Parse only ever sets this to true, so once an entry turns it on, no later entry turns it
    /// off.
    /// </summary>
    public bool IsRandom;

    /// <summary>
    /// Each entry must hold a key and a value. Keys other than name, level, facReq and isRandom are
    /// skipped, and a repeated key overwrites the earlier value.
    /// </summary>
    public static UnitToHire Parse(string source)
    {
        var hire = new UnitToHire();
        var splited = source.Split(GlobalParser.SeparatorParameter, System.StringSplitOptions.RemoveEmptyEntries);
        foreach (var s in splited)
        {
            var descr = s.Split(GlobalParser.SeparatorConcrete, System.StringSplitOptions.RemoveEmptyEntries);
            if (descr[0] == "name")
            {
                hire.SysName = descr[1];
              // Names not listed here leave AvatarName at its default of null.
              switch (hire.SysName)
	            {
                    case "battle_mage": hire.AvatarName = "unit-syringe"; break;
                    case "bug": hire.AvatarName = "unit-cockroach"; break;
                    case "catcher": hire.AvatarName = "unit-beastmaster"; break;
                    case "cave_wolf": hire.AvatarName = "unit-wolf"; break;
                    case "chemistry": hire.AvatarName = "unit-poison"; break;
                    case "dog": hire.AvatarName = "unit-dog"; break;
                    case "engineer": hire.AvatarName = "unit-engineer"; break;
                    case "fighter": hire.AvatarName = "unit-fighter"; break;
                    case "flamethrower": hire.AvatarName = "unit-flamethrower"; break;
                    case "flora": hire.AvatarName = "unit-plant"; break;
                    case "librarian": hire.AvatarName = "unit-librarian"; break;
                    case "machinegunner": hire.AvatarName = "unit-machinegunner"; break;
                    case "maro": hire.AvatarName = "unit-moro"; break;
                    case "medic": hire.AvatarName = "unit-fog"; break;
                    case "militia": hire.AvatarName = "unit-shotgunner"; break;
                    case "mutas": hire.AvatarName = "unit-mutant"; break;
                    case "preacher": hire.AvatarName = "unit-mage"; break;
                    case "rat": hire.AvatarName = "unit-rat"; break;
                    case "science_man": hire.AvatarName = "unit-botanist"; break;
                    case "scout": hire.AvatarName = "unit-knife"; break;
                    case "sniper": hire.AvatarName = "unit-sniper"; break;
                    case "spy": hire.AvatarName = "unit-spy"; break;
                    case "tesla": hire.AvatarName = "unit-shocker"; break;
                    case "turrel": hire.AvatarName = "unit-machinegun"; break;
                    default:
                        break;
	            }
            }
            else if (descr[0] == "level")
            {
                // Values below 1 are raised to 1, so a level of 0 or -3 gives 1; a value that is
                // not a number makes int.Parse throw.
                hire.Level = int.Parse(descr[1]);
                if (hire.Level < 1)
                    hire.Level = 1;
            }
            else if (descr[0] == "facReq")
            {
                // The value holds a faction name and then a relation name. Both are parsed
                // ignoring case, and a second facReq entry replaces the first requirement.
                var names = descr[1].Split(GlobalParser.SeparatorArguments, System.StringSplitOptions.RemoveEmptyEntries);
                hire.RelationRequirement = new RelationRequirement();
                hire.RelationRequirement.Faction = (Faction)System.Enum.Parse(typeof(Faction), names[0], true);
                hire.RelationRequirement.FactionRelation = (FactionRelation)System.Enum.Parse(typeof(FactionRelation), names[1], true);
            }
            else if (descr[0] == "isRandom")
            {
                // Any positive number turns it on, while 0 or a negative number leaves it
                // unchanged.
                if (int.Parse(descr[1])>0)
                    hire.IsRandom = true;
            }
        }

        return hire;
    }
}

/// <summary>
/// Оригинал танных по "чертежам" строения
/// </summary>
public class BuildingOriginalData : Purchasable
{
    public bool UnConstructableByPlayer;
    public ConstructionType ConstructionType;
    public int          Workers;
    public List<UnitToHire> UnitsToHire;
    public List<string> Technologies;
    public ResourcesContainer   ProductionAdditions;
    public ResourcesContainer   ProductionMultipliers;
    public List<OtherBonusPair> OtherBonusPairs;
    /// <summary>
    /// Успользуется только при добавлении нового строения, то есть
    /// это не лимит на количество таких строений в одной станции,
    /// а своеобразное ограничение на "стартовый набор".
    /// </summary>
    public int MaxPerStation;
    /// <summary>
    /// Лимит на количество таких строений на всех станциях игрока.
    /// </summary>
    public int MaxPerPlayer;

    public int  StorageCapacity; 
    public int  BuildTime;

    /// <summary>
    /// Every condition must hold. An upgrade is exempt from the free-slot test, but a building
    /// flagged UnConstructableByPlayer is never purchasable.
    /// </summary>
    public override bool AvailableForPurchase(Station station)
    {
        return base.AvailableForPurchase(station) 
            && CheckCountPerPlayerRequirement(station)
            && CheckCountPerStationRequirement(station)
            && (station.GetFreeSlot() != null || ConstructionType == ConstructionType.upgrade)
            && !UnConstructableByPlayer;
    }

    /// <summary>
    /// The base check always runs first. For an upgrade, the station must also hold a building
    /// whose SysName equals ConstructionReq[0]; later entries are not compared here.
    /// </summary>
    public override bool CheckConstrunctionReq(Station station, bool useOnlyActiveBuildings)
    {
        var baseResult = base.CheckConstrunctionReq(station, useOnlyActiveBuildings);
        if (ConstructionType == ConstructionType.upgrade)
        {
            return   station.Buildings.Any(x => x.Original.SysName == ConstructionReq[0])
                && baseResult;
        }

        return baseResult;
    }

    public bool IsForpost()
    {
        // A case-insensitive substring match, so a SysName such as "Forpost_2" counts.
        return SysName.ToLower().Contains("forpost");
    }

    /// <summary>
    /// Walks from the immediate requirement up to the first non-upgrade. If C upgrades B and B
    /// upgrades A, which is independent, the result is [B, A]. The cap of 100 steps stops the loop
    /// on a cyclic chain, and an independent building returns an empty list.
    /// </summary>
    public List<string> GetUpgradeDependences()
    {
        if (ConstructionType == ConstructionType.independent)
            return new List<string>();

        var dependList = new List<string>(); 

        var forpost = GameCore.DataBase.Buildings[ConstructionReq[0]];
        dependList.Add(forpost.SysName);

        for (int i = 0; forpost.ConstructionType == ConstructionType.upgrade && i < 100; i++)
        {
            forpost = GameCore.DataBase.Buildings[forpost.ConstructionReq[0]];
            dependList.Add(forpost.SysName);
        }
        return dependList;
    }

    /// <summary>
    /// Mirrors AvailableForPurchase, but asks for the base building on the station instead of a
    /// free slot.
    /// </summary>
    public override bool IsVisible(Station station)
    {
        return base.IsVisible(station)
               && (ConstructionType != ConstructionType.upgrade 
                  || station.Buildings.Any(x => x.Original.SysName == ConstructionReq[0]))
               &&  !UnConstructableByPlayer 
               &&  CheckCountPerStationRequirement(station)
               && CheckCountPerPlayerRequirement(station);
    }

    public bool CheckCountPerStationRequirement(Station station)
    {
        // Upgrades that list this SysName also count. With MaxPerStation 1, a station that holds
        // one such upgrade gives a count of 1, which is not below 1, so the result is false; a
        // MaxPerStation of 0 always blocks.
        var count = station.Buildings.Count((x) =>
            x.Original.SysName == SysName
            || (x.Original.ConstructionType == ConstructionType.upgrade
            && x.Original.ConstructionReq.Any(y => y == SysName)));
        return count < MaxPerStation;
    }

    public bool CheckCountPerPlayerRequirement(Station station)
    {
        // Counts across every station on the map that has the same Owner as the given station,
        // using the same matching rule as the per-station check.
        var allStations = MapCore.Map.Stations.Where(x => x.Owner == station.Owner);
        var allBuildings = allStations.SelectMany(y => y.Buildings).ToList();
        var count = allBuildings.Count((x) =>
            x.Original.SysName == SysName
            || (x.Original.ConstructionType == ConstructionType.upgrade
            && x.Original.ConstructionReq.Any(y => y == SysName)));
        return count < MaxPerPlayer;
    }
}
