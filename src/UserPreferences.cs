using System;
using UnityEngine;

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
			return PlayerPrefs.GetInt("localization_key", 0);
		}
		set
		{
			PlayerPrefs.SetInt("localization_key", value);
			PlayerPrefs.Save();
		}
	}

	public float MusicVolume
	{
		get
		{
			return PlayerPrefs.GetFloat("volume_music", 0.5f);
		}
		set
		{
			float num = Mathf.Clamp(value, 0f, 1f);
			PlayerPrefs.SetFloat("volume_music", num);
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
			return PlayerPrefs.GetFloat("sound_effects_volume", 1f);
		}
		set
		{
			float num = Mathf.Clamp(value, 0f, 1f);
			PlayerPrefs.SetFloat("sound_effects_volume", num);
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
			return PlayerPrefs.GetInt("music_enabled", 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt("music_enabled", (!value) ? 0 : 1);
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
			return PlayerPrefs.GetInt("sound_effects_enabled", 1) != 0;
		}
		set
		{
			PlayerPrefs.SetInt("sound_effects_enabled", (!value) ? 0 : 1);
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
			return PlayerPrefs.GetFloat("squad_speed", 1f);
		}
		set
		{
			float num = Mathf.Clamp(value, 0.5f, 2f);
			PlayerPrefs.SetFloat("squad_speed", num);
			PlayerPrefs.Save();
		}
	}

	public float BattleSpeed
	{
		get
		{
			return PlayerPrefs.GetFloat("battle_speed", 1f);
		}
		set
		{
			float num = Mathf.Clamp(value, 1f, 3f);
			PlayerPrefs.SetFloat("battle_speed", num);
			PlayerPrefs.Save();
		}
	}
}
