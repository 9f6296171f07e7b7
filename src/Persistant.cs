/*
 * Static access point to the shared splash screen, music, sound and quality objects. Initialize
 * fills them once, and they are then used through the nested Splash, Music, Sounds and Quality
 * classes, which do nothing or return defaults when their object is absent. Initialize adjusts
 * quality before initializing the music manager, whose clip loading reads the memory setting, then
 * starts menu music once unused assets are unloaded. LoadLevel shows the splash, waits for its
 * delay, clears sound and pool caches, forces a collection and unloads assets before switching
 * scenes. Without a splash it switches at once.
 */
using UnityEngine;
using System.Collections;


public static class Persistant
{
    #region Fields

    private static MusicManager _music;
    private static SoundManager _sound;
    private static GameQualitySettings _quality;
    private static SplashScreen _splash = null;

    #endregion Fields
    //---------------------------------------------------------------------//
    #region Public Methods

    public static void Initialize(SplashScreen splash, MusicManager music, SoundManager sound, GameQualitySettings quality)
    {
        _splash = splash;
        _music = music;
        _sound = sound;
        _quality = quality;

        // Must run before _music.Initialize, whose clip loading reads Quality.Memory.Music.
        _quality.Adjust();
        _sound.Initialize();
        _music.Initialize();

        AsyncOperation operation = Resources.UnloadUnusedAssets();

        // Coroutines need a MonoBehaviour host, so the music manager runs this one for the static
        // class.
        _music.StartCoroutine(OnAfterLoad(operation));
        _splash.ShowInstant();
    }

    private static IEnumerator OnAfterLoad(AsyncOperation operation)
    {
        while (!operation.isDone)
        {
            yield return null;
        }

        // The 1 s delay is passed on to PlayInstant, so the menu theme starts one second after
        // asset unloading finishes.
        _music.PlayInstant(MusicType.Menu, 1f);
    }

    public static void LoadLevel(string level)
    {
        // Map and battle scene names get a "universal_" prefix in either layout mode, so "map"
        // loads "universal_map". The analytics checks below run on the prefixed name, which still
        // contains the keyword.
        if(level.Contains("map") || level.Contains("battle"))
        {
            if(GlobalSettings.LayoutMode == UILayoutMode.OldWay)
                level = "universal_" + level;
            else
                level = "universal_" + level;
        }

        if (level.Contains("map"))
        {
            if (GoogleAnalyticsV4.instance)
            {
                GoogleAnalyticsV4.instance.LogScreen("Map");
            }
        }

        if (level.Contains("battle"))
        {
            if (GoogleAnalyticsV4.instance)
            {
                GoogleAnalyticsV4.instance.LogScreen("Battle");
            }
        }

        // Resets the time scale so the new scene starts at normal speed. It also lets the
        // WaitForSeconds delay below advance, since that delay counts scaled time.
        Time.timeScale = 1f;

        if (_splash != null)
        {
            _splash.Show();
            // The splash hosts the loading coroutine, so the scene change waits for its Delay.
            _splash.StartCoroutine(LoadLevel(level, _splash.Delay));
        }
        else
        {
            Application.LoadLevel(level);
        }
    }

    public static void LoadLevel(int index)
    {
        if (_splash != null)
        {
            _splash.Show();
            _splash.StartCoroutine(LoadLevel(index, _splash.Delay));
        }
        else
        {
            Application.LoadLevel(index);
        }
    }

    private static IEnumerator LoadLevel(string level, float delay)
    {
        // Cleanup starts only after the splash delay has passed.
        yield return new WaitForSeconds(delay);
        
        AsyncOperation operation = CleanLevel();

        while (!operation.isDone)
        {
            yield return null;
        }

        // The scene loads only after asset unloading completes, so the cleanup finishes before the
        // new scene's assets come in.
        Application.LoadLevel(level);
    }

    private static IEnumerator LoadLevel(int level, float delay)
    {
        yield return new WaitForSeconds(delay);

        AsyncOperation operation = CleanLevel();

        while (!operation.isDone)
        {
            yield return null;
        }

        Application.LoadLevel(level);
    }

    private static AsyncOperation CleanLevel()
    {
        if (_sound != null)
        {
            _sound.Cleanup();
        }

        Pool.Cleanup();
        
        // Forces collection of generations 0 and 1, so released objects are freed before
        // Resources.UnloadUnusedAssets scans for unreferenced assets.
        System.GC.Collect(1, System.GCCollectionMode.Forced);
        
        return Resources.UnloadUnusedAssets();
    }

    #endregion Public Methods

    //=========================================================================//

    #region Splash

    public static class Splash
    {
        #region Property
        public static bool Active
        {
            // False when no splash was registered; otherwise true until the splash reports it
            // closed.
            get { return _splash != null ? !_splash.SplashClosed : false; }
        }

        public static float Delay
        {
            get { return _splash == null ? 0f : _splash.Delay; }
        }

        #endregion
        #region Private

        private static IEnumerator CheckInternetConnection(System.Action<bool> action)
        {
            // The check gives up after 5 s of real time, disposes the request and reports false.
            // Otherwise it reports true only when the request finished with no error.
            float timeStarted = Time.realtimeSinceStartup;
            int rnd = Random.Range(1, 10000);
            WWW www = new WWW("http://ya.ru/");

            while (!www.isDone)
            {
                if (Time.realtimeSinceStartup - timeStarted > 5f)
                {
                    www.Dispose();
                    if (action != null)
                    {
                        action(false);
                    }
                    yield break;
                }
                yield return null;
            }

            if (!string.IsNullOrEmpty(www.error))
            {
                www.Dispose();
                if (action != null)
                {
                    action(false);
                }
            }
            else
            {
                www.Dispose();
                if (action != null)
                {
                    action(true);
                }
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Without a splash to run the coroutine, a non-null callback is called with false at once.
        /// </summary>
        public static void CheckInternet(System.Action<bool> actioncheck)
        {
            if (_splash != null)
            {
                _splash.StartCoroutine(CheckInternetConnection(actioncheck));
            }
            else if (actioncheck != null)
            {
                actioncheck(false);
            }
        }

        public static void Show()
        {
            if (_splash != null)
            {
                _splash.Show();
            }
        }

        public static void ShowDark()
        {
            if (_splash != null)
            {
                _splash.ShowDark();
            }
        }

        public static void ShowDialog(string header, string mainlabel, string button, System.Action onDialogAction, string dialogkey = "problem")
        {
            if (_splash != null)
            {
                _splash.ShowDialog(header, mainlabel, button, onDialogAction, dialogkey);
            }
        }

        public static void HideDark()
        {
            if (_splash != null)
            {
                _splash.HideDark();
            }
        }

        public static void Hide()
        {
            if (_splash != null)
            {
                _splash.Hide();
            }
        }

        public static void HideDialog()
        {
            if (_splash != null)
            {
                _splash.HideDialog();
            }
        }

        #endregion
    }

    #endregion

    //=========================================================================//

    #region Music

    public static class Music
    {
        /// <summary>
        /// Ignored until Initialize has registered a music manager.
        /// </summary>
        public static void Play(MusicType type)
        {
            if (_music != null)
            {
                _music.Play(type);
            }
        }
    }

    #endregion

    //=========================================================================//

    #region Sound

    public static class Sounds
    {
        /// <summary>
        /// Loads voice sounds keyed by the unit's model name.
        /// </summary>
        public static void LoadUnitVoices(UnitOriginalData unit)
        {
            if (_sound != null)
            {
                _sound.LoadSoundsFor(unit.ModelName);
            }
        }
        /// <summary>
        /// Each member of Sounds returns without effect when no sound manager is registered;
        /// PickSimple then returns null.
        /// </summary>
        public static void PlaySimple(string name)
        {
            if (_sound == null) return;
            _sound.PlaySimpleSound(name);
        }
        public static void PlayMapSound(string name)
        {
            if (_sound == null) return;
            _sound.PlayMapSound(name);
        }
        public static void PlayMapSound(AudioClip clip)
        {
            if (_sound == null) return;
            _sound.PlaySound(clip);
        }
        public static void PlaySimple(AudioClip clip)
        {
            if (_sound == null) return;
            _sound.PlaySound(clip);
        }
        public static AudioClip PickSimple(string name)
        {
            if (_sound == null) return null;
            return _sound.PickSimpleSound(name);
        }
        
        

        public static void PlayUnitSelected(UnitCombatController unit)
        {
            if (_sound == null) return;
            _sound.OnUnitBecameActive(unit);
        }

        public static void PlayUnitMoves(UnitCombatController unit)
        {
            if (_sound == null) return;
            _sound.OnMove(unit);
        }

		public static void PlayUnitMovesToCover(UnitCombatController unit)
		{
			if(_sound == null) return;
			_sound.OnCover(unit);
		}

        public static void PlayUnitKills(UnitCombatController killer, UnitCombatController victim)
        {
            if (_sound == null) return;
            _sound.OnKill(killer, victim);
        }
        public static void PlayUnitHits(UnitCombatController shooter, UnitCombatController victim)
        {
            if (_sound == null) return;
            _sound.OnHit(shooter, victim);
        }
        public static void PlayUnitRecieveCookies(UnitCombatController reciever)
        {
            if (_sound == null) return;
            _sound.OnCookiesRecieved(reciever);
        }
        public static void PlayUnitMiss(UnitCombatController shooter, UnitCombatController victim)
        {
            if (_sound == null) return;
            _sound.OnMiss(shooter, victim);
        }

        public static void PlayUnitSound(UnitCombatController unit, UnitSounds sound)
        {
            if (_sound == null) return;
            _sound.PlayUnitSound(unit, sound);
        }
        public static void PlayAbstractUnitSound(UnitData unit, UnitSounds sound)
        {
            if (_sound == null) return;
            _sound.PlayAbstractUnitSound(unit, sound);
        }

        public static void Cleanup()
        {
            if (_sound != null)
            {
                _sound.Cleanup();
            }
        }
    }

    #endregion

    //=========================================================================//

    #region Quality

    public static class Quality
    {
        #region Property

        /// <summary>
        /// Before Initialize, or without a quality object, these return fresh default settings and
        /// basic materials, so callers such as MusicManager still get values.
        /// </summary>
        public static MemorySettings Memory
        {
            get { return _quality == null ? new MemorySettings() : _quality.Memory; }
        }

        public static PerformanceSettings Performance
        {
            get { return _quality == null ? new PerformanceSettings() : _quality.Performance; }
        }

        public static MaterialQuality Materials
        {
            get { return _quality == null ? MaterialQuality.Basic : _quality.Materials; }
        }

        #endregion
    }

    #endregion
}
