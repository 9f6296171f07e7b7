/*
 * Plays sound effects and per-model unit voice lines through AudioSource components on its own
 * GameObject. Simple and map sounds load by path through a cache and play on a pooled effect
 * source: an idle source is reused first, then the pool grows up to the quality memory limit, and
 * after that the oldest source is taken over. Unit voices load once per model and share one voice
 * source, where a line is skipped by its chance roll or by a higher-priority line still playing.
 * Initialize must run before any unit sound, since it creates the voice source.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    #region Fields

    /// <summary>
    /// These are the default chance in percent and priority for each unit sound. A line replaces
    /// the playing voice only if its priority is at least the current one's, so Kill (3) cuts off
    /// anything, while Move (1) cannot cut off Hit (2).
    /// </summary>
    [SerializeField]
    private SoundSettings _settings = new SoundSettings
    {
        Bindings = new List<SoundTypeBinding>
        {
            new SoundTypeBinding { SoundType = UnitSounds.Selected, Chances = 100, Priority = 1 },
            new SoundTypeBinding { SoundType = UnitSounds.Move, Chances = 50, Priority = 1 },
            new SoundTypeBinding { SoundType = UnitSounds.Cover, Chances = 50, Priority = 1 },
            new SoundTypeBinding { SoundType = UnitSounds.Ability1, Chances = 100, Priority = 2 },
            new SoundTypeBinding { SoundType = UnitSounds.Hit, Chances = 30, Priority = 2 },
            new SoundTypeBinding { SoundType = UnitSounds.Miss, Chances = 30, Priority = 2 },
            new SoundTypeBinding { SoundType = UnitSounds.Kill, Chances = 100, Priority = 3 },
            new SoundTypeBinding { SoundType = UnitSounds.Cookies, Chances = 100, Priority = 2 }
        }
    };

    private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Maps each model to its voice clips by UnitSounds; a model's entry holds only the sounds
    /// whose resources exist.
    /// </summary>
    private readonly Dictionary<string, Dictionary<UnitSounds, AudioClip>> _voices = new Dictionary<string, Dictionary<UnitSounds, AudioClip>>();
    private readonly List<AudioSource> _sources = new List<AudioSource>();
    private AudioSource _voiceSource;
    /// <summary>
    /// Holds the priority of the line last started on _voiceSource, compared only while that source
    /// is still playing.
    /// </summary>
    private int _voicePriority;
    /// <summary>
    /// Real time of the last pass that released clips from idle sources.
    /// </summary>
    private float _lastCleanup;

    #endregion
    //---------------------------------------------------------------------//
    #region Property

    private float Volume
    {
        // Volume is read when a sound starts, so a preference change reaches only sounds started
        // later.
        get { return GlobalSettings.UserPreferences.SoundEffectsEnabled ? GlobalSettings.UserPreferences.SoundEffectsVolume : 0f; }
    }

    #endregion
    //---------------------------------------------------------------------//
    #region Public Methods

    public void Initialize()
    {
        _voiceSource = gameObject.AddComponent<AudioSource>();
        // Ignoring the listener volume makes the per-source volume from user preferences the only
        // level applied.
        _voiceSource.ignoreListenerVolume = true;
    }

    public AudioClip PickSimpleSound(string name)
    {
        return LoadClip("Sounds/Simple/" + name);
    }

    public void PlaySimpleSound(string name)
    {
        PlaySound(PickSimpleSound(name));
    }

    public void PlayMapSound(string name)
    {
        PlaySound(LoadClip("Sounds/Map/" + name));
    }

    public void PlaySound(AudioClip clip)
    {
        if (clip == null || !GlobalSettings.UserPreferences.SoundEffectsEnabled)
            return;

        AudioSource source = _sources.FirstOrDefault(x => !x.isPlaying);
        if (source == null)
        {
            // Max(1, ...) keeps at least one source even when the memory setting is zero or
            // negative. Example: with a limit of 4 and four busy sources, the one at index 0 is
            // taken and moved to the end, so the list stays ordered from oldest to latest reuse.
            if (_sources.Count >= Mathf.Max(1, Persistant.Quality.Memory.Sounds))
            {
                source = _sources[0];
                _sources.RemoveAt(0);
            }
            else
            {
                source = gameObject.AddComponent<AudioSource>();
                source.ignoreListenerVolume = true;
            }
            _sources.Add(source);
        }

        // Stop is needed when a source that is still playing has been taken over.
        source.Stop();
        source.clip = clip;
        source.volume = Volume;
        source.Play();
    }

    public void LoadSoundsFor(string model)
    {
        // Each model loads once; Cleanup clears this dictionary, so the next request after it
        // loads the clips again.
        if (_voices.ContainsKey(model))
            return;

        var clips = new Dictionary<UnitSounds, AudioClip>();
        foreach (UnitSounds sound in Enum.GetValues(typeof(UnitSounds)))
        {
            // Looks for the clip at Sounds/Units/<model>/<sound enum name>; sounds without a
            // resource are left out.
            AudioClip clip = (AudioClip) Resources.Load("Sounds/Units/" + model + "/" + sound, typeof(AudioClip));
            if (clip != null)
            {
                clips.Add(sound, clip);
            }
        }
        _voices.Add(model, clips);
    }

    public void PlayUnitSound(UnitCombatController unit, UnitSounds sound)
    {
        PlayAbstractUnitSound(unit.Data, sound);
    }

    public void PlayAbstractUnitSound(UnitData unit, UnitSounds sound)
    {
        if (unit == null || !GlobalSettings.UserPreferences.SoundEffectsEnabled)
            return;

        string model = unit.UnitOriginalData.ModelName;
        LoadSoundsFor(model);

        AudioClip clip;
        if (!_voices[model].TryGetValue(sound, out clip))
            return;

        // Example: with Chances 30, a roll of 29.9 plays and a roll of 30 or more skips the line.
        if (UnityEngine.Random.Range(0f, 100f) >= _settings.GetChances(sound))
            return;

        int priority = _settings.GetPriority(sound);
        // An equal or higher priority interrupts the playing line; a lower one is dropped, not
        // queued.
        if (_voiceSource.isPlaying && priority < _voicePriority)
            return;

        _voicePriority = priority;
        _voiceSource.Stop();
        _voiceSource.clip = clip;
        _voiceSource.volume = Volume;
        _voiceSource.Play();
    }

    public void OnUnitBecameActive(UnitCombatController unit)
    {
        PlayUnitSound(unit, UnitSounds.Selected);
    }

    public void OnMove(UnitCombatController unit)
    {
        PlayUnitSound(unit, UnitSounds.Move);
    }

    public void OnCover(UnitCombatController unit)
    {
        PlayUnitSound(unit, UnitSounds.Cover);
    }

    public void OnKill(UnitCombatController killer, UnitCombatController victim)
    {
        PlayUnitSound(killer, UnitSounds.Kill);
    }

    public void OnHit(UnitCombatController shooter, UnitCombatController victim)
    {
        PlayUnitSound(shooter, UnitSounds.Hit);
    }

    public void OnMiss(UnitCombatController shooter, UnitCombatController victim)
    {
        PlayUnitSound(shooter, UnitSounds.Miss);
    }

    public void OnCookiesRecieved(UnitCombatController reciever)
    {
        PlayUnitSound(reciever, UnitSounds.Cookies);
    }

    /// <summary>
    /// The sources stay in the pool; only their clips and the clip caches are released.
    /// </summary>
    public void Cleanup()
    {
        foreach (AudioSource source in _sources)
        {
            source.Stop();
            source.clip = null;
        }
        _voiceSource.Stop();
        _voiceSource.clip = null;
        _voices.Clear();
        _clips.Clear();
    }

    #endregion
    //---------------------------------------------------------------------//
    #region Private Methods

    private AudioClip LoadClip(string path)
    {
        AudioClip clip;
        if (!_clips.TryGetValue(path, out clip))
        {
            clip = (AudioClip) Resources.Load(path, typeof(AudioClip));
            // A failed load caches null as well, so a missing resource is looked up only once.
            _clips.Add(path, clip);
        }
        return clip;
    }

    private void Update()
    {
        // This runs at most once per CleanupInterval of real time, which keeps advancing while the
        // time scale is zero.
        if (Time.realtimeSinceStartup - _lastCleanup < _settings.CleanupInterval)
            return;

        _lastCleanup = Time.realtimeSinceStartup;
        // This drops only the sources' references; the _clips cache still holds the clips until
        // Cleanup.
        foreach (AudioSource source in _sources.Where(x => !x.isPlaying && x.clip != null))
        {
            source.clip = null;
        }
    }

    #endregion
}
