/*
 * Shows one squad as a row of unit avatars and redraws whenever the squad raises SquadChanged.
 * Initialize and OnDestroy both unsubscribe from the previous squad through ClearSquad, so the
 * panel holds at most one subscription. Clicking opens the squad overview, but only when the panel
 * was initialized as visible.
 */
using System.Collections.Generic;
using UnityEngine;

public class SquadGUI : ControlledUIObject
{
    [SerializeField] private SquadIcon _squadIcon;
    [SerializeField]private List<UnitAvatar> _avatars;
    private Squad _squad;
    private bool _isVisible;

	public Squad Squad{get{return _squad;}}

	/// <summary>
	/// Passing null only drops the old squad; the avatars keep their last contents and _isVisible
	/// keeps its previous value.
	/// </summary>
	public void Initialize(Squad squad, bool isVisible = true)
    {
        ClearSquad();
        if (squad != null)
        {
            _squad = squad;
            _squad.SquadChanged += OnSquadChanged;
            if (_squadIcon != null)
            {
                _squadIcon.Initialize(squad);
            }
            _isVisible = isVisible;
            Refresh();
        }
    }

    private void OnSquadChanged()
    {
        Refresh();
    }

    public void Refresh()
    {
        // A missing or dead squad leaves the avatars showing what they last showed.
        if (_squad == null || !_squad.Alive)
        {
            return;
        }

        var unitCount = _squad.Units.Count;
        // _avatars needs at least as many entries as the squad has units. For example, with 5
        // avatars and 3 units, avatars 0–2 are filled and 3–4 are cleared and hidden.
        for (var i = 0; i < unitCount; i++)
        {
            var avatar = _avatars[i];
            avatar.gameObject.SetActive(true);
            avatar.Initialize(_squad.Units[i], _isVisible);
        }
        for (var i = unitCount; i < _avatars.Count; i++)
        {
            var avatar = _avatars[i];
            avatar.Clear();
            avatar.gameObject.SetActive(false);
        }
    }

    private void ClearSquad()
    {
        if (_squad != null)
        {
            _squad.SquadChanged -= OnSquadChanged;
        }
        _squad = null;
    }

    public override void OnClick()
    {
		Debug.LogWarning("click");

        if (!_isVisible)
        {
            return;
        }

        var window = MapCore.InterfaceManager.ShowInterface<SquadOverviewWindowNGUI>(false);
        window.Initiazlise(Squad);
    }

    private void OnDestroy()
    {
        ClearSquad();
    }
}
