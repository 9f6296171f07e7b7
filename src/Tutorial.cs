using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Store all data for single tutorial.
/// </summary>
[Serializable]
public class Tutorial
{
	/// <summary>
	/// System key - used to find tutorial and its saved phase.
	/// </summary>
	public string Key;
	/// <summary>
	/// Sorting depth for inner GameObject.
	/// </summary>
	public int SortLayer;
	/// <summary>
	/// GameObjects for all phases of Tutorial.
	/// </summary>
	public List<GameObject> PhasesPrefabs;
	/// <summary>
	/// Depths for single phase.
	/// </summary>
	public List<int> PhasesDepths;
	/// <summary>
	/// Key of tutorial which should start when this one is completed.
	/// </summary>
	public string StartNextTutorial;
	/// <summary>
	/// Is any Quest need to be active to start this tutorial?
	/// Find Quest with Quest.SystemName equal to this.
	/// </summary>
	public string Quest;
	/// <summary>
	/// Should we start this tutorial along with Quest's start (if required Quest and startWithQuest are set).
	/// </summary>
	public bool startWithQuest;
	/// <summary>
	/// Should we complete this tutorial along with Quest's end (if required Quest and endWithQuest are set).
	/// </summary>
	public bool endWithQuest;
	/// <summary>
	/// Should player skip this tutorial once it has being played?
	/// </summary>
	public bool playOnlyOnce;
	/// <summary>
	/// Should tutorial only appear if player havn't completed General Tutorial.
	/// </summary>
	public bool OnlyInMain;
	/// <summary>
	/// Should tutorial be switched off?
	/// </summary>
	public bool TemporarySwitchedOff;
}
