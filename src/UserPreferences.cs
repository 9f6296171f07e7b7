using System;
using UnityEngine;

/// <summary>
/// Exposes settings as properties that read PlayerPrefs with a default and, on set, clamp, write
/// and save at once. The volume and on/off setters then raise their event even when the value has
/// not changed; the speed and localization setters raise none.
/// </summary>
public class UserPreferences
{
	public event Action SoundStateChanged;

	public event Action MusicStateChanged;

	public event Action SoundVolumeChanged;

	public event Action MusicVolumeChanged;

	private const string MUSIC_VOLUME_KEY = "volume_music";

	private const string SOUND_EFFECTS_VOLUME_KEY = "sound_effects_volume";

	private const string SQUAD_SPEED_KEY = "squad_speed";

	private const string BATTLE_ANIMATION_SPEED_KEY = "battle_speed";

	private const string MUSIC_ENABLED_KEY = "music_enabled";

	private const string SOUND_EFFECTS_ENABLED_KEY = "sound_effects_enabled";

	private const string LOCALISATION_KEY = "localization_key";

	public int Localization
	{
		get
		{
			return PlayerPrefs.GetInt(LOCALISATION_KEY, 0);
		}
		set
		{
			PlayerPrefs.SetInt(LOCALISATION_KEY, value);
			PlayerPrefs.Save();
		}
	}

	public float MusicVolume
	{
		get
		{
			return PlayerPrefs.GetFloat(MUSIC_VOLUME_KEY, 0.5f);
		}
		set
		{
			// Out-of-range input is clamped, not rejected: 1.4 is stored as 1 and -0.2 as 0.
			float volume = Mathf.Clamp(value, 0f, 1f);
			PlayerPrefs.SetFloat(MUSIC_VOLUME_KEY, volume);
			PlayerPrefs.Save();
			if (this.MusicVolumeChanged != null)
			{
				this.MusicVolumeChanged();
			}
		}
	}

	public float SoundEffectsVolume
	{
		get
		{
			return PlayerPrefs.GetFloat(SOUND_EFFECTS_VOLUME_KEY, 1f);
		}
		set
		{
			float volume = Mathf.Clamp(value, 0f, 1f);
			PlayerPrefs.SetFloat(SOUND_EFFECTS_VOLUME_KEY, volume);
			PlayerPrefs.Save();
			if (this.SoundVolumeChanged != null)
			{
				this.SoundVolumeChanged();
			}
		}
	}

	public bool MusicEnabled
	{
		get
		{
			// Stored as 1 or 0; any nonzero value counts as enabled, and the default is on.
			return PlayerPrefs.GetInt(MUSIC_ENABLED_KEY, 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt(MUSIC_ENABLED_KEY, (!value) ? 0 : 1);
			PlayerPrefs.Save();
			if (this.MusicStateChanged != null)
			{
				this.MusicStateChanged();
			}
		}
	}

	public bool SoundEffectsEnabled
	{
		get
		{
			return PlayerPrefs.GetInt(SOUND_EFFECTS_ENABLED_KEY, 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt(SOUND_EFFECTS_ENABLED_KEY, (!value) ? 0 : 1);
			PlayerPrefs.Save();
			if (this.SoundStateChanged != null)
			{
				this.SoundStateChanged();
			}
		}
	}

	public float SquadSpeed
	{
		get
		{
			return PlayerPrefs.GetFloat(SQUAD_SPEED_KEY, 1f);
		}
		set
		{
			// Clamped to 0.5 to 2 with a default of 1, so 0.2 is stored as 0.5.
			float speed = Mathf.Clamp(value, 0.5f, 2f);
			PlayerPrefs.SetFloat(SQUAD_SPEED_KEY, speed);
			PlayerPrefs.Save();
		}
	}

	public float BattleSpeed
	{
		get
		{
			return PlayerPrefs.GetFloat(BATTLE_ANIMATION_SPEED_KEY, 1f);
		}
		set
		{
			// Clamped to 1 to 3, so battle speed can never go below the default of 1.
			float speed = Mathf.Clamp(value, 1f, 3f);
			PlayerPrefs.SetFloat(BATTLE_ANIMATION_SPEED_KEY, speed);
			PlayerPrefs.Save();
		}
	}
}
