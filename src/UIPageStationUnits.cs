/*
 * Shows one of the human player's squads at the station and the station's hire offers, and turns
 * clicks on them into UnitContext events. Initialize must run first, because it sets Context and
 * the squad names that NextSquad cycles through. Refresh then finds the squad by the chosen name
 * and fills the avatar slots. It keeps that squad for OnHireClick, which checks the hire against
 * it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The units of the chosen squad at a station and the units the station offers for hire into it.
/// </summary>
public class UIPageStationUnits : UIPaperPage<Station>
{
	[SerializeField] private UILabel _squadName;
	[SerializeField] private List<UnitAvatar> _units;
	[SerializeField] private List<HireUnitAvatar> _hireUnits;

	private List<SquadName> _squadNames;
	private Squad _squad;

	public event Action<UnitContext> ViewUnitSelected;
	public event Action<UnitContext> HireUnitSelected;

	public SquadName CurrentSquadName { get; private set; }

	protected override void OnInitialized(Station station)
	{
		// NONE always heads the list, so the list is never empty and NextSquad's modulo never
		// divides by zero.
		_squadNames = new List<SquadName> { SquadName.NONE };
		_squadNames.AddRange(MapCore.Map.HumanPlayer.Squads
			.Where(x => x.IsVisible && x.SquadType == SquadType.Assault && x.CurrentPoint == station.Position)
			.Select(x => x.SquadName));
		// A squad chosen earlier stays chosen if it is still here; otherwise the choice falls back
		// to NONE.
		if (!_squadNames.Contains(CurrentSquadName))
		{
			CurrentSquadName = SquadName.NONE;
		}
		Refresh();
	}

	public void NextSquad()
	{
		// With names [NONE, A, B] and B chosen, (2 + 1) % 3 = 0 gives NONE; a name missing from
		// the list gives IndexOf -1, so index 0.
		CurrentSquadName = _squadNames[(_squadNames.IndexOf(CurrentSquadName) + 1) % _squadNames.Count];
		Refresh();
	}

	public void Refresh()
	{
		_squad = Context.Position.Squads.FirstOrDefault(x => x.Player.IsHuman
			&& (x.IsVisible || x.SquadType == SquadType.Garissoned) && x.SquadName == CurrentSquadName);
		_squadName.text = GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateSquadNameKey(CurrentSquadName));

		List<UnitData> units = _squad != null ? _squad.Units : new List<UnitData>();
		for (int i = 0; i < _units.Count; i++)
		{
			_units[i].Clear();
			// Slots past the unit count are hidden, and units past the slot count are not shown.
			_units[i].gameObject.SetActive(i < units.Count);
			if (i < units.Count)
			{
				_units[i].Initialize(units[i], true);
				_units[i].Click += OnUnitClick;
			}
		}

		List<HireData> hire = Context.Owner.IsHuman ? Context.GetUnitsForHire() : new List<HireData>();
		for (int i = 0; i < _hireUnits.Count; i++)
		{
			_hireUnits[i].Clear();
			_hireUnits[i].gameObject.SetActive(i < hire.Count);
			if (i < hire.Count)
			{
				_hireUnits[i].Initialize(hire[i].Unit, hire[i].HireInfo);
				_hireUnits[i].Click += OnHireClick;
			}
		}
	}

	private void OnUnitClick(GameObject avatar)
	{
		if (ViewUnitSelected != null)
		{
			ViewUnitSelected(new UnitContext { Unit = avatar.GetComponent<UnitAvatar>().Unit, Action = UnitAction.Dismiss });
		}
	}

	private void OnHireClick(GameObject avatar)
	{
		HireUnitAvatar hire = avatar.GetComponent<HireUnitAvatar>();
		var context = new UnitContext { Unit = hire.Unit, Action = UnitAction.Hire, SquadToHire = _squad, Errors = new List<string>() };
		// All checks add to one list, so a context can carry several errors; with no squad found,
		// the capacity check is skipped and SquadToHire is null.
		if (_squad != null && _squad.Units.Count >= Constants.MaxSquadCapacity)
		{
			context.Errors.Add("no_more_space_in_squad");
		}
		if (hire.Unit.UnitOriginalData.HireCost[hire.Unit.Level] > MapCore.Map.HumanPlayer.Resources.Money)
		{
			context.Errors.Add("no_money_for_unit_hire");
		}
		if (hire.HireInfo.HasRealtionReqs && MapCore.Map.HumanPlayer.GetRelation(hire.HireInfo.RelationRequirement.Faction) <
			hire.HireInfo.RelationRequirement.FactionRelation)
		{
			context.Errors.Add(string.Format("no_reputation_for_hire*{0}", hire.HireInfo.RelationRequirement.Faction));
		}
		if (HireUnitSelected != null)
		{
			HireUnitSelected(context);
		}
	}

	public override void Cleanup()
	{
		foreach (var avatar in _units.Concat(_hireUnits))
		{
			avatar.Clear();
		}
		// Drops every subscriber, because PaperController.Show can hand this page out again to a
		// new listener.
		ViewUnitSelected = null;
		HireUnitSelected = null;
	}
}
