/*
 * Describes the XML shape of a saved game, with SaveData as the root. The root holds turn and
 * player indices, squad and unit index counters, lists of players, stations, squads, spawns, news
 * and station blocks, and quest and tutorial state. XmlSerializer maps each field by the name
 * given in its attribute, so renaming a C# field keeps existing saves readable, but changing an
 * attribute string does not. Nested records point at buildings and map points through integer
 * indices rather than object references.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlType("SaveData")]
public class SaveData
{
    [XmlAttribute("SaveIndex")]
    public int SaveIndex;
    [XmlAttribute("Campain")]
    public int CampainIndex;
    [XmlAttribute("Turn")]
    public int TurnNumber;
    [XmlAttribute("CurrentPlayer")]
    public int CurrentPlayerIndex;
    [XmlElement("Indices")]
    public IndexGeneratorData IndexData;
    [XmlArray("Players"), XmlArrayItem(typeof(PlayerData))]
    public List<PlayerData> PlayerDatas;
    [XmlArray("Stations"), XmlArrayItem(typeof(StationData))]
    public List<StationData> StationDatas;
    [XmlArray("Squads"), XmlArrayItem(typeof(SquadData))]
    public List<SquadData> SquadDatas;
    [XmlArray("Spawns"), XmlArrayItem(typeof(SpawnSaveData))]
    public List<SpawnSaveData> SpawnDatas;
    [XmlArray("News"), XmlArrayItem(typeof(NewsSaveData))]
    public List<NewsSaveData> NewsDatas;
    [XmlArray("Blocks"), XmlArrayItem(typeof(StationBlockData))]
    public List<StationBlockData> StationBlockDatas;
    [XmlElement("Quests")]
    public QuestSaveData QuestSaveData;
    [XmlElement("Tutorial")]
    public TutorialSaveData TutorialSaveData;
}

[XmlType("IndexGeneratorData")]
public class IndexGeneratorData
{
    [XmlAttribute("Squad")]
    public int SquadIndex;
    [XmlAttribute("Unit")]
    public int UnitIndex;
}

[XmlType("PlayerData")]
public class PlayerData
{
    [XmlAttribute("Faction")]
    public Faction Faction;
    [XmlAttribute("Human")]
    public bool IsHuman;
    [XmlAttribute("Money")]
    public float Money;
    [XmlAttribute("Food")]
    public float Food;
    [XmlArray("Relations"), XmlArrayItem(typeof(int))]
    public List<int> Relations;
    [XmlElement("Upkeep")]
    public PlayerUpkeepLog UpkeepLog;
}

[XmlType("StationData")]
public class StationData
{
    [XmlAttribute("Point")]
    public int MapPointIndex;
    [XmlAttribute("Owner")]
    public Faction Owner;
    [XmlAttribute("Settle")]
    public SettleStatus settleStatus;
    [XmlAttribute("BuildIsActive")]
    public bool BuildIsActive;
    [XmlArray("Slots"), XmlArrayItem(typeof(SlotData))]
    public List<SlotData> Slots;
    [XmlArray("Buildings"), XmlArrayItem(typeof(BuildingSaveData))]
    public List<BuildingSaveData> BuildingSaves;
    [XmlArray("Workers"), XmlArrayItem(typeof(WorkerData))]
    public List<WorkerData> WorkerDatas;
}

/// <summary>
/// Pairs a station slot index with the index of the building placed in that slot.
/// </summary>
[XmlType("SlotData")]
public class SlotData
{
    [XmlAttribute("Slot")]
    public int SlotIndex;
    [XmlAttribute("Building")]
    public int BuildingIndex;
}

/// <summary>
/// Keeps a worker's work and living places in two forms: serialized indices and runtime Building
/// references. The setters keep each pair in step.
/// </summary>
[XmlType("WorkerData")]
public class WorkerData
{
    [XmlAttribute("Work")]
    public int WorkPlaceIndex;
    [XmlAttribute("Living")]
    public int LivingPlaceIndex;

    /// <summary>
    /// This is not serialized, so after loading it stays null until SetNewWorkPlace runs, while
    /// WorkPlaceIndex carries the saved value.
    /// </summary>
    [XmlIgnore]
    public Building WorkPlace { get; private set; }
    [XmlIgnore]
    public Building LivingPlace { get; private set; }

    public void SetNewWorkPlace(Building building)
    {
        WorkPlace = building;
        // A null building is stored as -1, so a worker without a work place saves and loads as -1.
        WorkPlaceIndex = building == null ? -1 : building.Index;
    }

    public void SetNewLivingPlace(Building building)
    {
        LivingPlace = building;
        // Same rule as the work place: null becomes -1.
        LivingPlaceIndex = building == null ? -1 : building.Index;
    }
}

[XmlType("BuildingSaveData")]
public class BuildingSaveData
{
    [XmlAttribute("Index")]
    public int Index;
    [XmlAttribute("SysName")]
    public string SystemName;
    [XmlAttribute("Cooldown")]
    public int BuildCooldown;
    [XmlAttribute("Constructed")]
    public bool IsConctructed;
    [XmlAttribute("Starving")]
    public int StarvingCounter;
    [XmlAttribute("Stoped")]
    public bool StopedByPlayer;
    [XmlAttribute("WeeklyUnit")]
    public string WeeklyUnit;
    /// <summary>
    /// Technologies are stored as plain strings, one XML item each.
    /// </summary>
    [XmlArray("Technologies"), XmlArrayItem(typeof(string))]
    public List<string> Technologies;
}

[XmlType("NewsSaveData")]
public class NewsSaveData
{
    [XmlAttribute("Name")]
    public string SystemName;
    [XmlAttribute("Turn")]
    public int Turn;
}

/// <summary>
/// Only the patrol position is stored, and SquadAILogic.Save and Load round-trip it.
/// </summary>
[XmlType("SquadLogicSaveData")]
public class SquadLogicSaveData
{
    [XmlAttribute("Patrol")]
    public int PatrolIndex;
}
