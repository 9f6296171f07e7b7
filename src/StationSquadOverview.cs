using System.Collections.Generic;
using System.Linq;
using System;
using Assets.Scripts.UI._2D.NGUI.Scripts.Scripts;
using UnityEngine;

/// <summary>
/// Screen with information about all avaliable units and squads in Station - used when player wants to
/// hire more units, or move units between squads (and set positions).
/// </summary>
public class StationSquadOverview : MonoBehaviour
{
	#region Fields

	[SerializeField] private SquadToggle _squadToggleOriginal;
	[SerializeField] private UIGrid _squadsGrid;
	[SerializeField] private UILabel _squadName;
	[SerializeField] private List<UnitAvatar> _avatars;
	[SerializeField] private UIButton _hireButton;
	[SerializeField] private UIButton _swapButton;
	[SerializeField] private UIButton _positionsButtons;
	[SerializeField] private UIScrollView _squadScrollView;
	public GameObject HireProblem;
	public bool hireproblemshow=false;
	public UILabel HireProblemtext;
	private Squad _selectedSquad;
	private MapPoint _point;
	private List<Squad> _squads;

	#endregion

	#region Interface

	/// <summary>
	/// Fill screen with squads of selected map point.
	/// </summary>
	/// <param name="point">
	/// Map point which squads are shown.
	/// </param>
	public void Initialize(MapPoint point)
	{
		_point = point;
		// Keeps every visible squad and also the human player's garrisoned squad, even when that
		// one is hidden.
		_squads = _point.Squads.Where(x => x.IsVisible || (x.Player.IsHuman && x.SquadType == SquadType.Garissoned)).ToList();

		// An existing selection survives re-initialization; a new one is chosen only when nothing
		// is selected.
		if (_selectedSquad == null)
		{
			// The map's selected squad is preferred when it belongs to the map's selected point;
			// otherwise the first visible human squad is used.
			if (MapCore.Map.SelectedMapPoint.GetSquards().Contains(MapCore.Map.SelectedSquad))
				_selectedSquad = MapCore.Map.SelectedSquad;
			else
				_selectedSquad = _squads.FirstOrDefault(x => x.Player.IsHuman && x.IsVisible);
		}

		// Falls back to the first listed squad, which may be non-human, when no visible human
		// squad exists.
		if (_selectedSquad == null && _squads.Count > 0)
			_selectedSquad = _squads[0];

		if (_squads.Any(x => x.Player.IsHuman))
		{
			// Tops the list up to the assault squad limit with newly generated squads. With a
			// limit of 3 and 1 visible assault squad, 2 are generated; a delta of zero or less
			// generates none.
			var squadsDelta = Constants.MaxAssaultSquadPerPlayer -
				MapCore.Map.HumanPlayer.Squads.Count(x => x.SquadType == SquadType.Assault && x.IsVisible);

			for (int i = 0; i < squadsDelta; i++)
			{
				var newSquad = MapCore.Map.SquadManager.GenerateNewSquad(
					MapCore.Map.HumanPlayer, _point, SquadType.Assault, null, null);

				_squads.Add(newSquad);
			}
		}

		RefreshSquads();
	}

	/// <summary>
	/// Rebuild list of existing squads, used after squads changes.
	/// </summary>
	public void RefreshSquads()
	{
		_squadScrollView.ResetPosition();
		// DestroyImmediate is required because Destroy is deferred to the end of the frame, so
		// childCount would never drop and the loop would never end.
		while (_squadsGrid.transform.childCount > 0)
		{
			DestroyImmediate(_squadsGrid.transform.GetChild(0).gameObject);
		}

		_squads = _squads.OrderBy(x => x.Player.IsHuman).ToList();
		// Non-human squads stay only when visible; human squads are kept whether visible or not.
		_squads.RemoveAll(x => !x.Player.IsHuman && !x.IsVisible);

		// OrderBy on !IsVisible puts visible squads first, since false sorts before true, and the
		// sort is stable.
		var playerSquads = _squads.Where(x => x.Player.IsHuman).OrderBy(x => !x.IsVisible).ToList();
		var garissonedSquad = playerSquads.FirstOrDefault(x => x.SquadType == SquadType.Garissoned);

		// Final order is the garrisoned squad, then the other human squads, then non-human squads
		// sorted by faction.
		if (garissonedSquad != null)
		{
			playerSquads.Remove(garissonedSquad);
			playerSquads.Insert(0, garissonedSquad);
		}

		_squads.RemoveAll(x => x.Player.IsHuman);
		_squads = _squads.OrderBy(x => x.Player.Faction).ToList();
		playerSquads.AddRange(_squads);

		_squads = playerSquads;

		foreach (var squad in _squads)
		{
			var squadGo = NGUITools.AddChild(_squadsGrid.gameObject, _squadToggleOriginal.gameObject);
			var squadToogle = squadGo.GetComponent<SquadToggle>();

			squadToogle.Initialize(squad);
			squadToogle.SelectionGroup = 999;
			squadToogle.OnSelected += OnSquadSelected;
			squadToogle.ToggleChanged();

			// With no selected squad every toggle is marked selected; otherwise only the one
			// holding _selectedSquad is.
			if (_selectedSquad == null)
				squadToogle.Selected = true;
			else if (squadToogle.Squad == _selectedSquad)
				squadToogle.Selected = true;
		}

		_squadsGrid.Reposition();
		_squadScrollView.ResetPosition();
	}

	#endregion

	#region Helpers

	/// <summary>
	/// When user click on unit avatar, WindowUnitInfo will appear to give user more detailed information.
	/// And to be able to dissmiss unit (for player's squad).
	/// </summary>
	/// <param name="obj"></param>
	private void OnAvatarClick(GameObject obj)
	{
		UnitAvatar avatarControl = obj.GetComponent<UnitAvatar>();
		var interf = MapCore.InterfaceManager.ShowInterface<WindowUnitInfo>();

		if (interf != null)
		{
			UnitAction action = UnitAction.ReadOnly;

			// Dismiss is offered only for human squads; other squads' units are read-only.
			if (_selectedSquad.Player.IsHuman)
				action = UnitAction.Dismiss;

			interf.Initialize(new UnitContext { Action = action, Unit = avatarControl.Unit });

			interf.UnitDismiss += OnUnitDismiss;
		}
	}

	/// <summary>
	/// What should happen when user selects specific squad in list?
	/// </summary>
	/// <param name="toggle"></param>
	private void OnSquadSelected(SquadToggle toggle)
	{
		_selectedSquad = toggle.Squad;
		var station = _point.GetStation();
		var squad = toggle.Squad;

		FillSquad(toggle.Squad);

		//If player's squad - allow for hire, change and etc.
		if (squad.Player.IsHuman)
		{
			if (station != null)
			{
				//Only allow hiring units if there is any units to hire
				var unitsForHire = station.GetUnitsForHire();

				// The hire-problem flag is set only when IsPremium is true; HireUnit reads it to
				// show the problem panel instead of the hire window.
				if (unitsForHire == null || unitsForHire.Count == 0)
				{
							if (Constants.IsPremium)
							{
								hireproblemshow = true;
								HireProblemtext.text = GlobalSettings.Localization.LocalizeString("ui-hire-cant-text-build");
							}
				}


				// A full squad changes only the problem text; HireUnit checks capacity again
				// before it opens the hire window.
				if (squad.Units.Count == Constants.MaxSquadCapacity)
				{
					HireProblemtext.text = GlobalSettings.Localization.LocalizeString("ui-hire-cant-text-space");
				}

				else
					_hireButton.isEnabled = true;
			}
			else
				_hireButton.isEnabled = false;

			//Allow to swap only if there is another player's squad at this point.
			_swapButton.isEnabled = _point.Squads.Any(x => x.Player.IsHuman && x != squad);
			_positionsButtons.isEnabled = true;
		}
		else
		{
			_hireButton.isEnabled = false;
			_swapButton.isEnabled = false;
			_positionsButtons.isEnabled = false;
		}
	}

	public void HideProblem()
	{
		HireProblem.SetActive(false);
		hireproblemshow = false;
	}

	

	/// <summary>
	/// General screen creation for single squad.
	/// </summary>
	/// <param name="squad"></param>
	private void FillSquad(Squad squad)
	{
		var nameKey = squad.Player.IsHuman ? GlobalSettings.CreateSquadNameKey(squad.SquadName) :
			GlobalSettings.CreateFactionNameKey(squad.Player.Faction);

		_squadName.text = GlobalSettings.Localization[nameKey];

		var station = _point.GetStation();

		// Unit details and clicks are allowed for own squads, for any squad at a human-owned
		// station, or when CheckVisibility passes.
		bool on = squad.Player.IsHuman || (station != null && station.Owner.IsHuman) || squad.CheckVisibility();

		for (int i = 0; i < _avatars.Count; i++)
		{
			if (i < squad.Units.Count)
			{
				_avatars[i].gameObject.SetActive(true);
				// The handler is removed before it may be re-added, so refilling the same avatar
				// never stacks subscriptions.
				_avatars[i].Click -= OnAvatarClick;

				if (on)
				{
					_avatars[i].Initialize(squad.Units[i], true);
					_avatars[i].Click += OnAvatarClick;
				}
				else
					_avatars[i].Initialize(squad.Units[i], false);
			}
			else
				_avatars[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Open screen which allow user to hire units (or show why hiring is not possible).
	/// </summary>
	public void HireUnit()
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, true);
		}

		// The flag is checked first, then squad capacity, and only then is the hire window opened.
		if (hireproblemshow == true)
		{
			
			
				HireProblem.SetActive(true);
			
		}
		else if (_selectedSquad.Units.Count == Constants.MaxSquadCapacity)
		{
			
			
				HireProblem.SetActive(true);
			
		}
		
		else
		{		var station = _point.GetStation();	
			var interf = MapCore.InterfaceManager.ShowInterface<StationUnitsHire>();

			if (interf != null && station != null)
			{
				interf.Initialize(station.GetUnitsForHire(), _selectedSquad);

				interf.UnitHire += OnUnitHired;
			}
		}
	}

	/// <summary>
	/// Open screen used for exchaging units between different squads.
	/// </summary>
	public void ExchangeUnits()
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, false);
		}

		var interf = MapCore.InterfaceManager.ShowInterface<StationSquadExchange>();

		if (interf != null)
		{
			interf.Initialize(_selectedSquad, _squads.Where(x => x.Player.IsHuman).ToList());
			interf.WindowClosed += OnExchanged;
		}
	}

	/// <summary>
	/// Open window where player can choose battle positions for single squad.
	/// </summary>
	public void UnitsPositions()
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, false);
		}

		var interf = MapCore.InterfaceManager.ShowInterface<SquadOverviewWindowNGUI>();

		if (interf != null)
		{
			interf.Initiazlise(_selectedSquad);
		}
	}

	/// <summary>
	/// Occur when user hire unit - update interface.
	/// </summary>
	/// <param name="unit"></param>
	private void OnUnitHired(UnitData unit)
	{
		if (_selectedSquad == null)
			return;

		unit.XmlData.PushIndex(MapCore.IndexGenerator.GenerateUnitIndex());
		_selectedSquad.AddNewUnit(unit, -1);

		//Substract money
		var player = MapCore.Map.HumanPlayer;
		ResourcesContainer cost = new ResourcesContainer();
		cost.Food = 0;
		// The cost is looked up by unit level and negated. With HireCost[2] = 150, a level 2 unit
		// adds Money -150.
		cost.Money = -1 * unit.UnitOriginalData.HireCost[unit.Level];

		player.AddResourses(cost, 0);

		// RefreshSquads rebuilds the toggles, and FillSquad then redraws the avatars for the same
		// selection.
		RefreshSquads();
		FillSquad(_selectedSquad);
	}

	/// <summary>
	/// Occur when user dismiss unit - update interface.
	/// </summary>
	/// <param name="unit"></param>
	private void OnUnitDismiss(UnitData unit)
	{
		if (_selectedSquad == null)
			return;
		
		_selectedSquad.RemoveUnit(unit,false);

		RefreshSquads();
		FillSquad(_selectedSquad);
	}

	/// <summary>
	/// Occur when user excange units between sqads - update.
	/// </summary>
	private void OnExchanged()
	{
		RefreshSquads();
	}

	/// <summary>
	/// Manage unused squads.
	/// </summary>
	private void OnDestroy()
	{
		Debug.Log("cleanup unused squads");
		// Every squad at this point that is not visible is killed when the screen closes.
		foreach (var squad in _point.Squads)
		{
			if (!squad.IsVisible)
				squad.DieHard();
		}
		// The map-level cleanup and GUI refresh run only while MapCore.IsActive.
		if (MapCore.IsActive)
		{
			MapCore.Map.SquadManager.SquadCleanUp();
			MapCore.Map.MapGui.RefreshSquads();
			MapCore.Map.MapGui.RefreshMapPoint(_point);
		}
	}

	#endregion
}
