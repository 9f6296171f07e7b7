/*
 * When Adjust is called, picks memory and performance presets and a material quality from the
 * device's system memory in megabytes. Before that call, Memory and Performance are null.
 */
using UnityEngine;

public class GameQualitySettings : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private MemoryPack _memoryPack = new MemoryPack();
    [SerializeField]
    private PerformancePack _performancePack = new PerformancePack();
    [SerializeField]
    private int _lightedMaterialsMemory = 1024;

    #endregion
    //---------------------------------------------------------------------//
    #region Property

    public MemorySettings Memory { get; private set; }

    public PerformanceSettings Performance { get; private set; }

    public MaterialQuality Materials { get; private set; }

    #endregion
    //---------------------------------------------------------------------//
    #region Public Methods

    public void Adjust()
    {
        int memory = SystemInfo.systemMemorySize;

        // The thresholds are inclusive: 256 MB takes M256 and anything above takes M512. With the
        // default _lightedMaterialsMemory of 1024, a 768 MB device gets Medium and a 1024 MB
        // device gets Good and lighted materials.
        Memory = memory <= 128 ? _memoryPack.M128 : memory <= 256 ? _memoryPack.M256 : _memoryPack.M512;
        Performance = memory <= 512 ? _performancePack.Weak : memory < _lightedMaterialsMemory ? _performancePack.Medium : _performancePack.Good;

        // A preset left null in its pack falls back to default settings.
        Memory = Memory ?? new MemorySettings();
        Performance = Performance ?? new PerformanceSettings();
        Materials = memory >= _lightedMaterialsMemory ? MaterialQuality.Lighted : MaterialQuality.Basic;

        Debug.Log("Quality: memory " + memory + " MB, textures " + Memory.Textures + ", particles " + Performance.Particles + ", materials " + Materials);
    }

    #endregion
}
