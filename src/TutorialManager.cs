/*
 * Tracks each tutorial's saved phase in a TutorialSaveData, shows at most one tutorial phase
 * prefab at a time under a UI panel, and keeps a registry of TutorialObjects that tutorials look
 * up by name. Initialize must run before any phase call, because GetPhase and SetPhase read the
 * save data without a null check. Phase 99 marks a tutorial as completed. Quest start and end
 * callbacks show or complete the tutorials tied to that quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Tutorial manager for generation, destroying, saving and loading Tutorials in Juday.
/// </summary>
public class TutorialManager : MonoBehaviour
{
	private const string ListPlayerPrefsPrefix = "tutorial_";

	#region Properties

	[SerializeField]
	private List<Tutorial> _tutorials;
	
	[SerializeField] 
	private UIPanel _spawnRoot;

	/// <summary>
	/// ShowTutorial overwrites this panel depth for each phase it spawns.
	/// </summary>
	public int Depth
	{
		get { return _spawnRoot.depth; }
	}

	/// <summary>
	/// Stays null until the first registration.
	/// </summary>
	public List<TutorialObject> SearchObjects { get; private set; }

	public bool TutorialIsActive
	{
		// Unity's null comparison makes a destroyed phase object count as inactive once
		// destruction has finished.
		get { return _currentTutorialObject != null; }
	}

	public bool MainTutorialCompleated
	{
		get
		{
			return _tutorialSaveData.GeneralTutorialCompleated;
		}
	}

	#endregion

	private GameObject _currentTutorialObject;
	private int _currentPhase;
	private string _currentKey;
	private TutorialSaveData _tutorialSaveData;

	void Awake()
	{
	}

	/// <summary>
	/// Null save data is replaced with an empty instance, so later calls always have a PhaseDatas
	/// list to work on.
	/// </summary>
	public void Initialize(TutorialSaveData saveData)
	{
		_tutorialSaveData = saveData;

		if (_tutorialSaveData == null)
		{
			_tutorialSaveData = new TutorialSaveData();
		}
			

		if (_tutorialSaveData.PhaseDatas == null)
			_tutorialSaveData.PhaseDatas = new List<PhaseData>();

		if (MapCore.IsActive)
		{
			FixOldTutorialSaves(GameCore.TempSaveData);
		}
	}

	/// <summary>
	/// If player loads old save - complete main tutorial.
	/// </summary>
	/// <param name="tempSaveData"></param>
	private void FixOldTutorialSaves(SaveData tempSaveData)
	{
		if (_tutorialSaveData.GeneralTutorialCompleated || tempSaveData == null)
			return;

		bool complete = false;

		// Either condition completes the main tutorial: a turn past the ending turn, or any ending
		// quest that has succeeded.
		if (tempSaveData.TurnNumber > Constants.TutorialEndingTurn)
		{
			complete = true;
		}
		else
		{
			foreach (var questKey in Constants.TutorialEndingQuests)
			{
				if (MapCore.QuestManager.CheckQuestState(questKey, QuestState.Succeeded))
				{
					complete = true;
					break;
				}
			}
		}

		if (complete)
		{
			foreach (var tutorial in _tutorials)
			{
				if (tutorial.OnlyInMain)
				{
					// Writing 99 matches CompleteTutorial, so TutorialComleated reports these
					// tutorials as done.
					SetPhase(tutorial.Key, 99);
				}
			}

			_tutorialSaveData.GeneralTutorialCompleated = true;
		}
	}

	/// <summary>
	/// If tutorial do not have its own Back button GO - block back button.
	/// </summary>
	/// <returns></returns>
	public bool IsBackButtonBlocked()
	{
		// The back button is blocked only while a phase object is shown and it has no
		// TutorialBackButton child.
		return TutorialIsActive &&
			_currentTutorialObject.GetComponentInChildren<TutorialBackButton>() == null;
	}

	/// <summary>
	/// Save <see cref="_tutorialSaveData"/>
	/// </summary>
	/// <returns></returns>
	public TutorialSaveData Save()
	{
		// Returns the live instance, so later phase changes also change the returned object.
		return _tutorialSaveData;
	}

	#region External calls

	/// <summary>
	/// Find GameObject which should reflect own by TutorialObject script.
	/// </summary>
	/// <param name="searchName"></param>
	/// <returns></returns>
	public GameObject SearchForObject(string searchName)
	{
		if (SearchObjects == null)
			return null;

		// Destroyed entries are pruned first. The first case-insensitive match wins.
		SearchObjects.RemoveAll(x => x == null);

		foreach (var search in SearchObjects)
		{
			if (string.Equals(search.SearchName, searchName, StringComparison.OrdinalIgnoreCase))
				return search.gameObject;
		}

		return null;
	}

	/// <summary>
	/// Register GameObject which could be found by tutorials.
	/// </summary>
	/// <param name="obj"></param>
	public void RegisterTutorialObject(TutorialObject obj)
	{
		if (SearchObjects == null)
			SearchObjects = new List<TutorialObject>();

		// No duplicate check is made, so an object can be registered twice, and Remove drops only
		// one copy.
		SearchObjects.Add(obj);
	}

	/// <summary>
	/// Remove GameObject which could be found by tutorials.
	/// </summary>
	/// <param name="obj"></param>
	public void RemoveTutorialObject(TutorialObject obj)
	{
		if (SearchObjects == null)
			return;

		SearchObjects.Remove(obj);
	}

	/// <summary>
	/// Complete tutorial and start all unlocked tutorials.
	/// </summary>
	/// <param name="key"></param>
	public void CompleteTutorial(string key)
	{
		var tutorial = _tutorials.FirstOrDefault(x => key.ToLower() == x.Key.ToLower());

		if (tutorial != null)
		{
			SetPhase(key, 99);

			if (!string.IsNullOrEmpty(tutorial.StartNextTutorial))
			{
				// The chained tutorial is requested at phase 0, and ShowTutorial's checks can
				// still refuse it.
				ShowTutorial(tutorial.StartNextTutorial, 0);
			}
		}
	}

	/// <summary>
	/// Set selected phase for tutorial without showing it.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="phase"></param>
	public bool SkipPhase(string key, int phase)
	{
		var tutorial = _tutorials.FirstOrDefault(x => key.ToLower() == x.Key.ToLower());

		if (tutorial == null)
			return false;

		// Phases may repeat or advance by one only. For example, with no saved entry, prev is -1,
		// so only phase 0 passes. With prev 2, phases 2 and 3 pass, unless playOnlyOnce refuses 2.
		// Unlike ShowTutorial, this skips the enabled, switched-off and OnlyInMain checks and
		// spawns nothing.
		var prev = GetPhase(key);

		//Impossible phase
		if (phase >= tutorial.PhasesPrefabs.Count || prev > phase || phase - prev > 1 ||
			(tutorial.playOnlyOnce && prev == phase))
			return false;

		//Impossible tutorial
		if (!string.IsNullOrEmpty(tutorial.Quest) &&
			!MapCore.QuestManager.CheckQuestState(tutorial.Quest, QuestState.Active))
		{
			return false;
		}

		SetPhase(key, phase);
		return true;
	}

	public bool TutorialComleated(string key)
	{
		var tutorial = _tutorials.FirstOrDefault(x => key.ToLower() == x.Key.ToLower());

		if (tutorial != null)
		{
			var prev = GetPhase(key);
			// 99 is the completion marker written by CompleteTutorial and FixOldTutorialSaves.
			return prev >= 99;
		}

		return false;
	}

	/// <summary>
	/// Show selected tutorial and its phase.
	/// </summary>
	/// <param name="key"></param>
	/// <param name="phase"></param>
	public bool ShowTutorial(string key, int phase)
	{
		var tutorial = _tutorials.FirstOrDefault(x => key.ToLower() == x.Key.ToLower());

		// Unknown keys, tutorials disabled globally and switched-off tutorials are refused before
		// any phase rules are checked.
		if (tutorial == null || !Constants.TutorialEnabled || tutorial.TemporarySwitchedOff)
			return false;

		if (tutorial.OnlyInMain && MainTutorialCompleated)
			return false;

		var prev = GetPhase(key);

		//Impossible phase
		if (phase >= tutorial.PhasesPrefabs.Count || prev > phase || phase - prev > 1 ||
			(tutorial.playOnlyOnce && prev == phase))
			return false;

		//Impossible tutorial
		if (!string.IsNullOrEmpty(tutorial.Quest) &&
			!MapCore.QuestManager.CheckQuestState(tutorial.Quest, QuestState.Active))
		{
			return false;
		}

		//Destroy existing tutorial GO.
		if (_currentTutorialObject != null)
		{
			// Only one phase object exists at a time, so it is removed before a new one is
			// spawned.
			Destroy(_currentTutorialObject.gameObject);
		}

		SetPhase(key, phase);
		
		//Set sorting depth for inner GameObjects.
		var go = tutorial.PhasesPrefabs[phase];
		// For example, with PhasesDepths [0, 40], phase 1 uses 40. Phase 0 falls back to SortLayer
		// because 0 is not positive, and so does phase 2, which lies past the list.
		var depth = tutorial.PhasesDepths != null && phase < tutorial.PhasesDepths.Count && tutorial.PhasesDepths[phase] > 0
						? (tutorial.PhasesDepths[phase])
						: tutorial.SortLayer;
		
		_spawnRoot.depth = depth;
		_currentTutorialObject = NGUITools.AddChild(_spawnRoot.gameObject, go);
		_currentKey = key;
		_currentPhase = phase;

		return true;
	}

	public void SetPhase(string key, int phase)
	{
		// Matches keys case-insensitively and adds an entry on first use. Neither the key nor the
		// phase is checked against _tutorials.
		var phaseData = _tutorialSaveData.PhaseDatas.FirstOrDefault(x => string.Equals(x.SysName, key, StringComparison.OrdinalIgnoreCase));

		if (phaseData != null)
		{
			phaseData.Phase = phase;
		}
		else
			_tutorialSaveData.PhaseDatas.Add(new PhaseData() { SysName = key, Phase = phase });
	}

	public int GetPhase(string key)
	{
		// Both an unknown tutorial and a missing saved entry return -1, which reads as "not
		// started".
		var tutorial = _tutorials.FirstOrDefault(x => key.ToLower() == x.Key.ToLower());
		if (tutorial != null)
		{
			var tutorialPhase = -1;
			var phaseData = _tutorialSaveData.PhaseDatas.FirstOrDefault(x => string.Equals(x.SysName, key, StringComparison.OrdinalIgnoreCase));
			if (phaseData != null)
				tutorialPhase = phaseData.Phase;

			return tutorialPhase;
		}

		return -1;
	}

	public void HideTutorial(string key)
	{
		// The key must match the shown key exactly, including case.
		if (_currentKey == key)
		{
			if (_currentTutorialObject != null)
			{
				Destroy(_currentTutorialObject.gameObject);
			}

			_currentKey = null;
			_currentPhase = -1;
		}
	}

	public void HideAll()
	{
		if (_currentTutorialObject != null)
		{
			// The key and phase are reset only when a phase object exists.
			Destroy(_currentTutorialObject.gameObject);
			_currentKey = null;
			_currentPhase = -1;
		}
	}

	/// <summary>
	/// When manager is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		HideAll();

		if (SearchObjects != null)
		{
			SearchObjects.Clear();
		}
		
		SearchObjects = null;
	}

	public void OnQuestStart(Quest quest)
	{
		foreach (var tutorial in _tutorials)
		{
			// Each matching tutorial is shown at phase 0, and each later one replaces the previous
			// phase object.
			if (tutorial.startWithQuest && quest.SystemName == tutorial.Quest)
			{
				ShowTutorial(tutorial.Key, 0);
			}
		}
	}

	public void OnQuestEnd(Quest quest)
	{
		foreach (var tutorial in _tutorials)
		{
			if (tutorial.endWithQuest && quest.SystemName == tutorial.Quest)
			{
				// If CompleteTutorial shows a follow-up tutorial, _currentKey no longer equals
				// this key, so HideTutorial leaves the follow-up visible.
				CompleteTutorial(tutorial.Key);
				HideTutorial(tutorial.Key);
			}
		}
	}

	public void CompleteGeneralTutorial()
	{
		Debug.Log("FUUUUU!");
		// Only the flag is set, with no phases written, yet ShowTutorial still refuses OnlyInMain
		// tutorials from then on.
		_tutorialSaveData.GeneralTutorialCompleated = true;
	}

	#endregion
}
