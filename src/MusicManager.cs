/*
 * Plays background music by category. Initialize loads up to a quality-limited number of clips for
 * each MusicType from Resources. When a type has more than one clip, a random clip is picked,
 * differing from the last one played for that type. Play fades the current track out with a
 * real-time volume ramp in Update and starts a coroutine that swaps the clip once the fade length
 * has passed. PlayInstant swaps after an optional delay. When no manual fade is running, Update
 * ramps the volume up at the start and down at the end of each loop of the clip, capped by the
 * user's music setting. Initialize must run before Play or PlayInstant, since the AudioSource is
 * fetched there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


[RequireComponent(typeof(AudioSource))]
public class MusicManager : MonoBehaviour
{
	#region Fields

	private bool _fading;
	private bool _trackEnded;
	private float _fadeStart;
	private AudioSource _audioSource;
	private List<MusicBinding> _musicBindings = new List<MusicBinding>();

	[SerializeField]
	private float _fadeLength = 3f;
	[SerializeField]
	private float _switchTime = 0.1f;
	private MusicType _currentType = MusicType.Menu;
	private Dictionary<MusicType, AudioClip> _lastPlayedClips = new Dictionary<MusicType, AudioClip>();

	#endregion
	#region Property

	/// <summary>
	/// Target volume for every ramp. It is 0 when music is turned off in user preferences, so the
	/// ramps then keep the source silent.
	/// </summary>
	private float MaxVolume
	{
		get { return GlobalSettings.UserPreferences.MusicEnabled ? GlobalSettings.UserPreferences.MusicVolume : 0f; }
	}

	#endregion
	//-------------------------------------------------------------------------//
	#region Public Methods

	public void Initialize()
	{
		_audioSource = GetComponent<AudioSource>();
		_audioSource.ignoreListenerVolume = true;
		LoadMusic();
	}

	private void LoadMusic()
	{
		foreach(MusicType musicType in System.Enum.GetValues(typeof (MusicType)))
		{
			MusicBinding binding = new MusicBinding();
			binding.Type = musicType;

			// Tries theme_01, theme_02 and so on, up to the memory setting's music count, and
			// stops at the first missing clip. With Music = 3 it tries theme_01 to theme_03, so
			// lower memory settings keep fewer clips loaded.
			for(int i = 1; i < Persistant.Quality.Memory.Music + 1; i++)
			{
				string path = "Music/" + musicType + "/theme_0" + i;
				AudioClip clip = (AudioClip) Resources.Load(path, typeof (AudioClip));

				if(clip != null)
				{
					binding.Clips.Add(clip);
				}
				else
				{
					break;
				}
			}

			_musicBindings.Add(binding);
		}
	}

	public void Play(MusicType type)
	{
		// Requesting the type that is already playing neither restarts nor reshuffles it.
		if(_currentType == type && _audioSource.isPlaying)
			return;

		if(_audioSource.isPlaying)
		{
			// The fade and the delayed switch both use _fadeLength, so the new clip starts about
			// when the old one's volume reaches 0.
			FadeCurrent();
			PlayInstant(type, _fadeLength);
		}
		else
		{
			PlayInstant(type, 0f);
		}
	}

	private void FadeCurrent()
	{
		_fading = true;
		_fadeStart = Time.realtimeSinceStartup;
	}

	public void PlayInstant(MusicType type, float delay = 0f)
	{
		StartCoroutine(PlayInstantRoutine(type, delay));
	}

	private IEnumerator PlayInstantRoutine(MusicType type, float delay)
	{
		// Clearing _fading after the wait hands volume control back to UpdateNormalFading, which
		// starts the new clip at 0 and fades it in.
		yield return new WaitForSeconds(delay);

		_fading = false;

		if(_audioSource.isPlaying)
		{
			if(_currentType != type || _trackEnded)
			{
				SwitchClipToType(type);
			}
		}
		else
		{
			SwitchClipToType(type);
		}
	}

	private void SwitchClipToType(MusicType type)
	{
		_currentType = type;
		_trackEnded = false;

		AudioClip previous = null;

		if(_lastPlayedClips.ContainsKey(_currentType))
		{
			previous = _lastPlayedClips[_currentType];
		}

		MusicBinding binding = _musicBindings.FirstOrDefault(x => x.Type == _currentType);

		if(binding != null)
		{
			// A null result means the type has no clips. The source then keeps its current clip,
			// and the last-played record is left unchanged.
			previous = SwitchClip(binding.Clips, previous);

			if(previous == null)
				return;

			if(_lastPlayedClips.ContainsKey(_currentType))
			{
				_lastPlayedClips[_currentType] = previous;
			}
			else
			{
				_lastPlayedClips.Add(_currentType, previous);
			}
		}
	}

	private AudioClip SwitchClip(List<AudioClip> list, AudioClip previous)
	{
		if(list.Count == 0)
			return null;

		AudioClip selected = list.Count > 1
			? RandomExcept(list, previous)
			: list[0];

		_audioSource.Stop();
		_audioSource.clip = selected;
		_audioSource.loop = true;
		_audioSource.Play();

		return selected;
	}

	private AudioClip RandomExcept(List<AudioClip> list, AudioClip except)
	{
		// With three clips and the previous one at index 1, draws repeat until 0 or 2 comes up. A
		// previous clip that is not in the list gives -1, so the first draw is taken. The caller
		// only uses this for lists of two or more, so a different index exists.
		int index = except != null && list.Contains(except) ? list.IndexOf(except) : -1;
		int selected = index;

		do
		{
			selected = Random.Range(0, list.Count);
		} while(selected == index);

		return list[selected];
	}

	#endregion
	#region Private Methods



	private void Update()
	{
		if(_audioSource == null)
			return;

		if(!_audioSource.isPlaying)
			return;

		if(_fading)
		{
			UpdateManualFading();
		}
		else
		{
			UpdateNormalFading();
		}
	}

	private void UpdateManualFading()
	{
		// Using real time keeps the fade independent of Time.timeScale. With a 3 s fade, 1.5 s in
		// gives delta 0.5 and half of MaxVolume.
		if(Time.realtimeSinceStartup - _fadeStart < _fadeLength)
		{
			float delta = (Time.realtimeSinceStartup - _fadeStart)/_fadeLength;
			_audioSource.volume = Mathf.Lerp(0f, MaxVolume, 1f - delta);
		}
		else
		{
			_audioSource.volume = 0f;
		}
	}

	private void UpdateNormalFading()
	{
		float total = _audioSource.clip.length;
		float current = _audioSource.time;

		// Positions are in clip time. With a 60 s clip and a 3 s fade, time 1 s gives one third of
		// MaxVolume and 58.5 s gives half. Looping resets the time to 0, so each loop fades out
		// and back in.
		if(current < _fadeLength)
		{
			float delta = current/_fadeLength;
			_audioSource.volume = Mathf.Lerp(0f, MaxVolume, Mathf.Abs(delta));
		}
		else if(total - current < _fadeLength)
		{
			float delta = (total - current)/_fadeLength;
			_audioSource.volume = Mathf.Lerp(0f, MaxVolume, delta);
		}
		else if(_audioSource.volume > MaxVolume || _audioSource.volume < MaxVolume)
		{
			_audioSource.volume = MaxVolume;
		}
	}

	#endregion
}
