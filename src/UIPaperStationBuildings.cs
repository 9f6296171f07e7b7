/*
 * Station buildings page. OnInitialized writes the station name with its free and total slots,
 * fills three label lists with the existing buildings, the buildings that can be built with their
 * money cost, and the technologies that can be learned, then hides the building info panel. The
 * index-based Show methods open that panel for a row. The build, switch, demolish and learn
 * actions check the panel's error codes or the owner's resources, act on the station, then call
 * Initialize again to redraw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A station's buildings, the buildings it may construct and the technologies it may learn;
/// the selected building's page with its build, stop and demolish buttons.
/// </summary>
public class UIPaperStationBuildings : UIPaperPage<Station>
{
	[SerializeField] private UILabel _station;
	[SerializeField] private List<UILabel> _buildings;
	[SerializeField] private List<UILabel> _constructions;
	[SerializeField] private List<UILabel> _technologies;
	[SerializeField] private UIPageBuildingInfo _buildingInfo;

	public event Action<BuildingOriginalData> StorySelected;

	protected override void OnInitialized(Station station)
	{
		// Line breaks in the station name become spaces so the header stays on one line; with 3 of
		// 5 slots free it ends in "3/5".
		_station.text = GlobalSettings.Localization.LocalizeStationName(station.Position.SysName).Replace("\n", " ")
			+ " " + station.FreeSlotCount + "/" + station.Slots.Count;
		// Each row is the localized name plus a suffix: nothing when built and active, the stop
		// label when built but inactive, or the remaining build turns in parentheses while still
		// under construction.
		Fill(_buildings, station.Buildings.Select(x => Name(x.Original)
			+ (x.IsConstucted ? (x.IsActive ? string.Empty : " (" + GlobalSettings.Localization.LocalizeString("ui_button_stop") + ")")
				: " (" + x.BuildCooldown + ")")).ToList());
		Fill(_constructions, station.GetBuildingsForConstruction().Select(x => Name(x) + " " + x.ResourceReq.Money).ToList());
		Fill(_technologies, station.GetTechnologiesForLearn().Select(x => GlobalSettings.Localization.LocalizeString(x.LocalKey) + " " + x.ResourceReq.Money).ToList());
		_buildingInfo.gameObject.SetActive(false);
	}

	private static string Name(BuildingOriginalData building)
	{
		return GlobalSettings.Localization.LocalizeString(building.LocalKey);
	}

	private static void Fill(List<UILabel> labels, List<string> rows)
	{
		// Labels beyond the row count are hidden and emptied; rows beyond the label count are not
		// shown.
		for (int i = 0; i < labels.Count; i++)
		{
			labels[i].gameObject.SetActive(i < rows.Count);
			labels[i].text = i < rows.Count ? rows[i] : string.Empty;
		}
	}

	public void ShowBuilding(int index)
	{
		Building building = Context.Buildings[index];
		_buildingInfo.gameObject.SetActive(true);
		_buildingInfo.Initialize(Context, building.Original, building);
	}

	public void ShowConstruction(int index)
	{
		_buildingInfo.gameObject.SetActive(true);
		// The index must match the order GetBuildingsForConstruction gave when the labels were
		// filled.
		_buildingInfo.Initialize(Context, Context.GetBuildingsForConstruction()[index]);
	}

	public void ShowStory()
	{
		if (StorySelected != null)
		{
			StorySelected(_buildingInfo.Original);
		}
	}

	public void OnBuildClick()
	{
		if (Allowed(BuildingAction.Construct))
		{
			Context.ConstructBuilding(_buildingInfo.Original);
			Initialize(Context);
		}
	}

	public void OnSwitchClick()
	{
		if (_buildingInfo.Building != null && Allowed(BuildingAction.OnOffSwitch))
		{
			Building building = _buildingInfo.Building;
			Context.SetProductionStatus(building, !building.StopedByPlayer);
			Initialize(Context);
		}
	}

	public void OnDemolishClick()
	{
		if (Allowed(BuildingAction.Demolish))
		{
			Context.SellBuilding(_buildingInfo.Building);
			Initialize(Context);
		}
	}

	public void LearnTechnology(int index)
	{
		TechnologyData technology = Context.GetTechnologiesForLearn()[index];
		if (!technology.CheckResourceReq(Context.Owner))
		{
			ShowError("error_no_money");
			return;
		}
		Context.LearnTechnology(technology);
		Initialize(Context);
	}

	private bool Allowed(BuildingAction action)
	{
		// Only the first error code for the action is checked, and only its first constraint is
		// shown; if no code matches, the action is allowed.
		BuildingActionDefinition definition = _buildingInfo.ErrorCodes.FirstOrDefault(x => x.Action == action);
		if (definition == null)
		{
			return true;
		}
		ShowError(definition.Constraints[0]);
		return false;
	}

	private static void ShowError(string key)
	{
		var dialog = MapCore.InterfaceManager.ShowInterface<DialogWindowNGUI>(false);
		dialog.Initialize(string.Empty, GlobalSettings.Localization.LocalizeString(key), GlobalSettings.Localization.LocalizeString("ui-yes"));
	}

	public override void Cleanup()
	{
		StorySelected = null;
	}
}
