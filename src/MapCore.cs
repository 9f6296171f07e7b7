/*
 * Serves as the map scene's static access point to its components and managers, and builds the
 * game state at startup. Awake creates the managers that need no map. Start initialises the map
 * for the campaign, creates the spawn and quest managers, and loads every manager from a save: a
 * copy of the temp save if one exists, else a freshly generated one. Save gathers each manager's
 * data and the map's into one SaveData and returns a deep copy. The static getters read through
 * _instance, so they only work while this scene's MapCore exists.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class MapCore : MonoBehaviour
{
    private static MapCore _instance;

    [SerializeField]
    private Map _map;
    [SerializeField]
    private InterfaceManager _interfaceManager;
    [SerializeField]
    private MapColorPalette _mapColorPalette;
    [SerializeField]
    private MapCameraControlls _mapCamera;

    public static Map Map { get { return _instance._map; } }
    public static bool IsActive { get { return _instance != null; } }
    public static InterfaceManager InterfaceManager { get { return _instance._interfaceManager; } }
    public static MapColorPalette MapColorPalette { get { return _instance._mapColorPalette; } }
    public static MapCameraControlls MapCamera { get { return _instance._mapCamera; } }
    public static IndexGenerator IndexGenerator { get; private set; }
    public static QuestManager QuestManager { get; private set; }
    public static SpawnManager SpawnManager { get; private set; }
    public static StationBlockManager StationBlockManager { get; private set; }
    public static NewsManager NewsManger { get; private set; }
    public static ResourceLoader ResourceLoader { get; private set; }

    void Awake()
    {
        _instance = this;
        IndexGenerator = new IndexGenerator();
        ResourceLoader = new ResourceLoader();
        StationBlockManager = new StationBlockManager();
        NewsManger = new NewsManager();
    }

    void Start()
    {
        int campaignIndex = MenuLoader.CampaignIndex;
        _map.Initialize(campaignIndex);
        SpawnManager = new SpawnManager();
        QuestManager = new QuestManager();

        // The temp save is copied, so managers that keep or change the loaded lists do not touch
        // the object GameCore holds.
        SaveData saveData = GameCore.TempSaveData != null
            ? Copy(GameCore.TempSaveData)
            : FirstSaveGenerator.GenerateSave(_map, campaignIndex);
        StationBlockManager.Initialize(saveData.StationBlockDatas);
        NewsManger.Load(saveData.NewsDatas);
        _map.Load(saveData);
        // A missing spawn list becomes an empty one; the other managers get their data as it is.
        SpawnManager.Load(saveData.SpawnDatas ?? new System.Collections.Generic.List<SpawnSaveData>());
        QuestManager.Load(saveData.QuestSaveData);
        var tutorial = FindObjectOfType<TutorialManager>();
        if (tutorial != null)
            tutorial.Initialize(saveData.TutorialSaveData);
        // Runs last, after every manager has loaded.
        _map.BeginGame();
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
            ResourceLoader.Disable();
        }
    }

    public static SaveData Save()
    {
        var data = new SaveData
        {
            IndexData = IndexGenerator.GenerateSave(),
            SpawnDatas = SpawnManager.GenerateSave(),
            NewsDatas = NewsManger.GenerateSave(),
            StationBlockDatas = StationBlockManager.Save(),
            QuestSaveData = QuestManager.Save()
        };
        var tutorial = FindObjectOfType<TutorialManager>();
        if (tutorial != null)
            data.TutorialSaveData = tutorial.Save();
        Map.SaveTo(data);
        // An XmlSerializer round trip gives a deep copy, so later changes to live manager lists do
        // not reach the returned save.
        return Copy(data);
    }

    private static SaveData Copy(SaveData data)
    {
        var serializer = new XmlSerializer(typeof(SaveData));
        using (var stream = new MemoryStream())
        {
            serializer.Serialize(stream, data);
            stream.Position = 0;
            return (SaveData)serializer.Deserialize(stream);
        }
    }
}
