/*
 * Bootstrap component that keeps a single instance alive across scenes and records the device id.
 * It registers the splash, music, sound and quality objects with Persistant, swaps in
 * low-resolution GUI textures on low-memory devices and then loads scene 1. IsVersionLegal
 * compares the current device id with the one first stored in PlayerPrefs.
 */
using UnityEngine;


public class PersistentStuffBehaviour : MonoBehaviour
{
    #region Fields

    private static PersistentStuffBehaviour _instance;
    public static bool Canshowbenefit = true;

    [SerializeField]
    private SplashScreen _splash;
    [SerializeField]
    private MusicManager _music;
    [SerializeField]
    private SoundManager _sound;
    [SerializeField]
    private GameQualitySettings _quality;

	public static string UniqueDeviceId;



    public Material MainGuiMaterial;
    public Material[] LoadScreensMaterials;


    private float _gcLastCollection;
    [SerializeField]
    private float _gcInterval = 5f;

    #endregion Fields
    //---------------------------------------------------------------------//
    #region Property

    public static PersistentStuffBehaviour Instance
    {
        get { return _instance; }
    }

    #endregion Property
    //---------------------------------------------------------------------//
    #region Public Methods

    public void Awake()
    {
        // A later copy destroys its own GameObject, keeping the first instance and its setup.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;
		UniqueDeviceId = SystemInfo.deviceUniqueIdentifier;
		// Only the first id seen is stored, so later runs compare against it.
		if(!PlayerPrefs.HasKey("UniqueDeviceId"))
		{
			PlayerPrefs.SetString("UniqueDeviceId", UniqueDeviceId);
		}	
        GlobalSettings.Invalidate();
        Persistant.Initialize(_splash, _music, _sound, _quality);
        // On devices reporting 512 MB or less, textures come from the Atlaslq folder. Material i
        // gets loadscreenspack i, so the first three use loadscreenspack0 to loadscreenspack2.
        if (SystemInfo.systemMemorySize <= 512)
        {
            MainGuiMaterial.mainTexture = Resources.Load("Atlaslq/GUI") as Texture;
            for (int i = 0; i < LoadScreensMaterials.Length; i++)
            {
                LoadScreensMaterials[i].mainTexture = Resources.Load("Atlaslq/loadscreenspack" + i) as Texture;
            }
        }

        // Keeps this object alive across the scene load requested just below.
        DontDestroyOnLoad(this);
        AppsFlyer.trackAppLaunch();
        Application.LoadLevel(1);

        if (GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogScreen("Main menu");
        }

        UniRate.Instance.OnPromptedForRating += OnPromptedForRating;
    }




    public static bool IsVersionLegal()
    {
		// True only when this device's id matches the stored one.
		if(UniqueDeviceId == PlayerPrefs.GetString("UniqueDeviceId"))
		    return true;

        return false;
    }

    private void OnPromptedForRating()
    {
        // The rating window is shown only while the map is active; otherwise this handler does
        // nothing with the prompt.
        if (MapCore.IsActive)
        {
			MapCore.InterfaceManager.ShowInterface<RateWindowNGUI>(false);
        }
    }

    #endregion Public Methods
}
