// Stands in for Unity's audio and animation components: AudioClip, AudioSource, Animation, AnimationState, AnimationClip, Animator (state only: no sound, no rendering).
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		bool _playing;
		float _startedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool ignoreListenerVolume { get; set; }
		public bool isPlaying { get { return _playing && (loop || clip == null || time < clip.length); } }
		public float time
		{
			get
			{
				float played = _playing ? Time.realtimeSinceStartup - _startedAt : 0f;
				return loop && clip != null && clip.length > 0f ? played % clip.length : played;
			}
			set { _startedAt = Time.realtimeSinceStartup - value; }
		}
		public void Play() { _playing = clip != null; _startedAt = Time.realtimeSinceStartup; }
		public void Stop() { _playing = false; }
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public class AnimationState
	{
		internal float _start;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length { get { return clip == null ? 0f : clip.length; } }
		public float time { get { return enabled ? (Time.time - _start) * speed : 0f; } set { _start = Time.time - value; } }
		public float speed { get; set; } = 1f;
		public bool enabled { get; set; }
		/// <summary>
		/// A state stops once its time reaches the clip length, with no wrap mode to loop it as
		/// Unity's can.
		/// </summary>
		internal bool Playing { get { return enabled && time < length; } }
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> _states = new Dictionary<string, AnimationState>();
		string _queued;

		public AnimationClip clip { get; set; }
		public AnimationState this[string name] { get { return _states.TryGetValue(name, out var state) ? state : null; } }
		public bool isPlaying { get { return Current != null; } }
		public bool IsPlaying(string name) { return Current?.name == name; }

		AnimationState Current
		{
			get
			{
				foreach (var s in _states.Values) if (s.Playing) return s;
				if (_queued != null) { var next = _queued; _queued = null; return Play(next) && this[next].Playing ? this[next] : null; }
				return null;
			}
		}
		public void AddClip(AnimationClip clip, string newName) { _states[newName] = new AnimationState { name = newName, clip = clip }; }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name)
		{
			var state = this[name];
			if (state == null) return false; // no clip of that name was added
			Stop();
			state.enabled = true;
			state.time = 0f;
			return true;
		}
		public void PlayQueued(string name)
		{
			if (isPlaying) _queued = name; else Play(name);
		}
		public void Stop()
		{
			_queued = null;
			foreach (var s in _states.Values) s.enabled = false;
		}
	}

	public class Animator : Behaviour
	{
		public string currentState { get; private set; }
		public float speed { get; set; } = 1f;
		/// <summary>
		/// Only records the state name; no state machine runs, unlike Unity, where the Animator
		/// plays that state.
		/// </summary>
		public void Play(string stateName) { currentState = stateName; }
	}
}
