/*
 * A squad bar made of UISquadCell children, filled by Refresh from the visible squads. Clicks
 * select a squad through the map GUI, long presses open the squad info panel through a tween, and
 * tap ends close it. ViewMode.Hide ignores clicks and long presses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UISquadMenu : MonoBehaviour {
	public enum ViewMode {
		Hide,
		Normal
	}

	[SerializeField]
	private SquadGUI _squadView;

	[SerializeField]
	private UITweener _squadInfoTween;

	[SerializeField]
	private GameObject _selector;

	private List<UISquadCell> _toggles = new List<UISquadCell>();

	/// <summary>
	/// Fallback names for cells beyond the visible squads, used in this order, one per such cell.
	/// </summary>
	private List<SquadName> squadNames = new List<SquadName>() { SquadName.Light, SquadName.WayFinders, SquadName.Assassins, SquadName.Maradeur, SquadName.TunnelCrazy };

	public bool RefeshInProgress {
		get;
		private set;
	}

	private ViewMode _viewMode;

	public static bool squardclick = false;

	public void Awake() {
		_toggles = GetComponentsInChildren <UISquadCell>().ToList();
		// An ordinal sort by GameObject name fixes the cell order that Refresh fills by index.
		_toggles.Sort((x, y) => SortString(x.name, y.name));
		foreach (var toogle in _toggles) {
			toogle.CellClicked += OnCellClicked;
			toogle.CellLongPressed += OnCellLongPressed;
			toogle.CellTapEnded += OnCellTapEnded;
		}
	}

	int SortString(string x,string y) {
		return string.Compare(x, y, StringComparison.Ordinal);
	}

	public void Refresh() {
		RefeshInProgress = true;
		// Visible named squads, ordered by Index, fill cells from the front. For example, with 2
		// such squads and 5 cells, cells 2 to 4 become disabled Light, WayFinders and Assassins.
		var visibleSquads = MapCore.Map.Squads.Where(x => x.IsVisible && x.SquadName != SquadName.None).OrderBy(x => x.Index).ToList();
		var notFoundCounter = 0;
		for (int i = 0; i < _toggles.Count; i++) {
			if (i < visibleSquads.Count) {
				_toggles[i].AssignedSquadName = visibleSquads[i].SquadName;
				_toggles[i].SquadState = UISquadCell.State.Enabled;
				_toggles[i].UpdateMovementIndicator(visibleSquads[i].CanMove);
			}
			else {
				_toggles[i].AssignedSquadName = squadNames[notFoundCounter];
				_toggles[i].SquadState = UISquadCell.State.Disabled;
				_toggles[i].UpdateMovementIndicator(false);
				notFoundCounter++;
			}
		}
		// Selected is applied last so that it overrides Enabled on the matching cell.
		if (MapCore.Map.SelectedSquad != null && MapCore.Map.SelectedSquad.IsVisible) {
			var currentSquadToggle = _toggles.FirstOrDefault(x => x.AssignedSquadName == MapCore.Map.SelectedSquad.SquadName);
			if (currentSquadToggle != null) {
				currentSquadToggle.SquadState = UISquadCell.State.Selected;
			}
		}
		RefeshInProgress = false;
	}


	public void SetMode(ViewMode mode) {
		_viewMode = mode;
		Refresh();
	}

	void OnCellClicked(UISquadCell cell) {

		// This tutorial step runs before the control and mode checks, so it happens even when the
		// click is otherwise ignored.
		if (MenuLoader.CampaignIndex == 1 && GlobalTutorial.tutorialcount == 43) {
			squardclick = true;
			TutoralObject.startwith = 11;
			TutoralObject.DestroyObjects();
			TutoralObject.alreadystarted = false;
		}
		if (!MapCore.Map.MapControllsIsActive) {
			return;
		}

		if (_viewMode == ViewMode.Hide) {
			return;
		}
		if (cell.SquadState == UISquadCell.State.Disabled) {
			return;
		}

		// Reparenting with a zero local position puts the selector on the clicked cell.
		_selector.transform.parent = cell.transform;
		_selector.transform.localPosition = Vector3.zero;
		MapCore.Map.MapGui.OnSquadClick(cell.AssignedSquadName);
	}

	void OnCellLongPressed(UISquadCell cell) {

		if (!MapCore.Map.MapControllsIsActive) {
			return;
		}

		if (_viewMode == ViewMode.Hide) {
			return;
		}
		if (cell.SquadState == UISquadCell.State.Disabled) {
			return;
		}

		// Only a visible, human-owned squad with this cell's name opens the info panel.
		var  squad = MapCore.Map.Squads.FirstOrDefault(x => x.IsVisible && x.Player.IsHuman && x.SquadName == cell.AssignedSquadName);
		if (squad != null) {
			_squadView.Initialize(squad, true);
			_squadInfoTween.PlayForward();
		}
	}

	void OnCellTapEnded(UISquadCell cell) {
		// Reversing the tween closes the info panel that a long press opened.
		_squadInfoTween.PlayReverse();
	}
}
