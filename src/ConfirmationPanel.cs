/*
 * Runs the target-confirmation step of ability use as a scene singleton. PickTargetForAbility is a
 * coroutine that builds confirmation windows from prefabs as children of this object, either one
 * spawn view or one window per hit, and then polls every frame until ConfirmTargeting sets
 * Confirmed or ReassignTargeting sets ReassignedUnit. Each window receives this panel through
 * Show. Both calls also pass the choice on to the BattleController. HideAllConfirmations starts
 * every window's hide routine and destroys the windows; it also runs when the full-screen blocking
 * collider is clicked outside the windows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ConfirmationPanel : MonoBehaviour
{
    [SerializeField] private GameObject _primaryWindow;

    [SerializeField] private GameObject _secondaryWindow;

    [SerializeField] private GameObject _spawnView;

    [SerializeField] private Camera _gameCamera;

    [SerializeField] private Camera _guiCamera;

    [SerializeField] private BattleController _battleController;

    /// <summary>
    /// Covers the screen while targeting is active. Awake routes its Click to OnOutOfPanelClick,
    /// and HideAllConfirmations switches it off again.
    /// </summary>
    [SerializeField] private ControlledUIObject _blockingCollider;

    /// <summary>
    /// Set only for spawn abilities, and reset to null after hiding.
    /// </summary>
    private AbilityConfirmationSpawn _existingSpawnConfirmation;

    /// <summary>
    /// Windows created by the current targeting pass, kept so HideAllConfirmations can hide and
    /// destroy them and then empty the lists.
    /// </summary>
    private List<AbilityConirmationPrimary> _existingPrimaryWindows = new List<AbilityConirmationPrimary>();

    private List<AbilityConfirmationSecondary> _existingSecondaryWindows = new List<AbilityConfirmationSecondary>();

    public bool Confirmed { get; private set; }

    public UnitCombatController ReassignedUnit { get; private set; }

    public Camera GameCamera
    {
        get { return _gameCamera; }
    }

    public Camera GUICamera
    {
        get { return _guiCamera; }
    }

    public static ConfirmationPanel Instance { get; private set; }

    /// <summary>
    /// The first instance becomes Instance and any later copy destroys its own GameObject, so only
    /// the first one subscribes to the blocking collider.
    /// </summary>
    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            _blockingCollider.Click += OnOutOfPanelClick;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void OnDestroy()
    {
        // A duplicate destroyed in Awake must not clear the live instance's collider or null out
        // Instance.
        if (Instance != this)
        {
            return;
        }
        _blockingCollider.Clear();
        Instance = null;
    }

    public IEnumerator PickTargetForAbility(AbilityHitDefinition definition)
    {
        // Both results are reset first, so a result left from the previous pass cannot end the
        // wait below at once.
        Confirmed = false;
        ReassignedUnit = null;
        _blockingCollider.gameObject.SetActive(true);

        // A spawn ability gets one spawn view aimed at the main hit's target. Full-field and
        // full-echelon hits get a primary window for every hit. Other hit types get a primary
        // window for the main hit and a secondary window for each additional hit.
        if (definition.IsSpawn)
        {
            _existingSpawnConfirmation = CreateSpawnView(definition);
        }
        else if (definition.HitType == AbilityHitType.FullField || definition.HitType == AbilityHitType.FullEchelon)
        {
            var panel = CreatePrimaryView(definition, definition.MainHit.Target);
            _existingPrimaryWindows.Add(panel);

            foreach (var item in definition.AdditionalHits)
            {
                var additional = CreatePrimaryView(definition, item.Target);
                _existingPrimaryWindows.Add(additional);
            }
        }
        else
        {
            var panel = CreatePrimaryView(definition, definition.MainHit.Target);
            _existingPrimaryWindows.Add(panel);

            foreach (var item in definition.AdditionalHits)
            {
                var additional = CreateAdditionalView(definition, item.Target);
                _existingSecondaryWindows.Add(additional);
            }
        }

        // Polls once per frame; the loop ends only after ConfirmTargeting or ReassignTargeting has
        // run.
        while (!Confirmed && ReassignedUnit == null)
        {
            yield return null;
        }

        yield return StartCoroutine(HideAllConfirmations());
    }

    public IEnumerator HideAllConfirmations()
    {
        _blockingCollider.gameObject.SetActive(false);
        var response = new Response();

        // Each window's hide coroutine is started through ResponseCoroutine and registered as a
        // child of the shared Response.
        foreach (var primary in _existingPrimaryWindows)
        {
            var routine = this.ResponseCoroutine(primary.HideCoroutine());
            response.Childs.Add(routine);
        }

        foreach (var secondary in _existingSecondaryWindows)
        {
            var routine = this.ResponseCoroutine(secondary.HideCoroutine());
            response.Childs.Add(routine);
        }

        if (_existingSpawnConfirmation != null)
        {
            var routine = this.ResponseCoroutine(_existingSpawnConfirmation.HideCoroutine());
            response.Childs.Add(routine);
        }

        response.IsDone = true;

        while (!response.IsDone)
        {
            yield return null;
        }

        // Destroy is deferred to the end of the frame, but the lists are cleared right away so the
        // next pass starts empty.
        foreach (var primary in _existingPrimaryWindows)
        {
            Destroy(primary.gameObject);
        }

        _existingPrimaryWindows.Clear();

        foreach (var secondary in _existingSecondaryWindows)
        {
            Destroy(secondary.gameObject);
        }

        _existingSecondaryWindows.Clear();

        if (_existingSpawnConfirmation != null)
        {
            Destroy(_existingSpawnConfirmation.gameObject);
        }

        _existingSpawnConfirmation = null;
    }

    private AbilityConirmationPrimary CreatePrimaryView(AbilityHitDefinition definition, UnitCombatController target)
    {
		// The outer if has no braces and governs only the inner check. With campaign index 1 and
		// tutorial count 4, the current tutorial objects are removed and the tutorial restarts
		// from step 5 before the window is built.
		if (MenuLoader.CampaignIndex == 1)
			if (GlobalTutorial.tutorialcount ==4)
			{
				TutoralObject.DestroyObjects (false, false);
				TutoralObject.StartTutfrom(5);
			}
		// Instantiates the window prefab under this panel, then hands it the hit definition, this
		// panel and the target to display.
		GameObject obj = NGUITools.AddChild(gameObject, _primaryWindow);
		AbilityConirmationPrimary primary = obj.GetComponent<AbilityConirmationPrimary>();
        primary.Show(definition, this, target);
        return primary;
    }

    private AbilityConfirmationSecondary CreateAdditionalView(
        AbilityHitDefinition definition,
        UnitCombatController target)
    {
        GameObject obj = NGUITools.AddChild(gameObject, _secondaryWindow);
        AbilityConfirmationSecondary secondary = obj.GetComponent<AbilityConfirmationSecondary>();
        secondary.Show(definition, this, target);
        return secondary;
    }

    private AbilityConfirmationSpawn CreateSpawnView(AbilityHitDefinition definition)
    {
        GameObject obj = NGUITools.AddChild(gameObject, _spawnView);
        AbilityConfirmationSpawn spawn = obj.GetComponent<AbilityConfirmationSpawn>();
        spawn.Show(definition, this, definition.MainHit.Target);
        return spawn;
    }

    public void ConfirmTargeting()
    {
		Debug.Log ("Confirm Target");
		// In campaign 1, tutorial objects are removed when the global tutorial count is 4 or the
		// battle step count is 8.
		if(MenuLoader.CampaignIndex == 1)
		{
			if (GlobalTutorial.tutorialcount == 4) {
				TutoralObject.DestroyObjects (true, false);
			}

			if (UnitOrderUI.battlestepcount == 8) {
				TutoralObject.DestroyObjects (true, false);
			}
		}
		// The command is set before Confirmed is raised, so the battle controller already holds
		// UseAbility when the waiting coroutine resumes.
		_battleController.SetCommand(PlayerCommands.UseAbility);
        Confirmed = true;
    }

    public void ReassignTargeting(UnitCombatController reassignedUnit)
    {
        // Storing the unit in ReassignedUnit ends the wait in PickTargetForAbility.
        _battleController.SetTarget(reassignedUnit);
        ReassignedUnit = reassignedUnit;
    }

    public void OnOutOfPanelClick(GameObject clickedObject)
    {
        // Outside clicks are ignored for abilities that target Spawn or Self. For any other target
        // type they hide all windows and ask the battle controller to reselect units.
        if (_battleController.ActiveAbility.Info.OriginalData.Target != AbilityData.TargetType.Spawn && _battleController.ActiveAbility.Info.OriginalData.Target != AbilityData.TargetType.Self)
        {
            StartCoroutine(HideAllConfirmations());
            _battleController.ReselectUnits();
        }
    }
}
