/*
 * These serializable containers hold quality presets that are set in the Unity inspector and
 * exposed through read-only properties. MemoryPack holds one MemorySettings for each of the three
 * tiers named M128, M256 and M512. PerformancePack holds one PerformanceSettings for each of the
 * weak, medium and good tiers. MemorySettings sets texture quality and the voice, sound, ambient
 * and music track limits.
 */
using UnityEngine;

[System.Serializable]
public class MemorySettings
{
	[SerializeField]
	private TexturesQuality _texturesQuality;

	/// <summary>
	/// Each audio limit starts at 1 until it is changed in the inspector.
	/// </summary>
	[SerializeField]
	private int _maxVoices = 1;
	[SerializeField]
	private int _maxSounds = 1;
	[SerializeField]
	private int _maxAmbientTracks = 1;
	[SerializeField]
	private int _maxMusicTracks = 1;

	public int Voices { get { return _maxVoices; } }
	public int Sounds { get { return _maxSounds; } }
	public int Ambient { get { return _maxAmbientTracks; } }
	public int Music { get { return _maxMusicTracks; } }
	public TexturesQuality Textures { get { return _texturesQuality; } }
}

[System.Serializable]
public class PerformanceSettings
{
	/// <summary>
	/// This is a plain integer that is stored and returned without any range check.
	/// </summary>
	[SerializeField]
	private int _qualityLevel;
	[SerializeField]
	private ParticlesQuality _particlesQuality;

	public int QualityLevel { get { return _qualityLevel; } }
	public ParticlesQuality Particles { get { return _particlesQuality; } }
}

[System.Serializable]
public class MemoryPack
{
	[SerializeField]
	private MemorySettings _m128;
	[SerializeField]
	private MemorySettings _m256;
	[SerializeField]
	private MemorySettings _m512;

	public MemorySettings M128 { get { return _m128; } }
	public MemorySettings M256 { get { return _m256; } }
	public MemorySettings M512 { get { return _m512; } }
}

[System.Serializable]
public class PerformancePack
{
	[SerializeField]
	private PerformanceSettings _weak;
	[SerializeField]
	private PerformanceSettings _medium;
	[SerializeField]
	private PerformanceSettings _good;

	public PerformanceSettings Weak { get { return _weak; } }
	public PerformanceSettings Medium { get { return _medium; } }
	public PerformanceSettings Good { get { return _good; } }
}
