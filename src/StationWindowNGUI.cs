/*
 * Opens the station journal for the station at a map point. The units tab is always offered, and
 * the buildings tab only when the human player owns the station. CreateTab builds a new tab each
 * time the base journal selects one, and closing also tells the map GUI.
 */
using System.Collections.Generic;

/// <summary>
/// The station journal: its buildings, and the units and squads standing there.
/// </summary>
public class StationWindowNGUI : UIJournal<Station>
{
	public const string UnitsTabKey = "indicator-notebook-units";

	protected override UIJournalTab CreateTab(JournalTab tab)
	{
		if (tab == JournalTab.Units)
		{
			var units = new UIJournalTabStationUnits(Left, Right);
			units.Initialize(ContextArg1);
			return units;
		}
		var buildings = new UIJournalTabStationBuildings(Left, Right);
		buildings.Initialize(ContextArg1);
		return buildings;
	}

	public void Initialize(MapPoint position, string firstTab)
	{
		Station station = position.GetStation();
		var tabs = new List<JournalTab> { JournalTab.Units };
		if (station.Owner.IsHuman)
		{
			tabs.Add(JournalTab.Buildings);
		}
		// Falls back to units when the caller asks for it or the station is foreign, because a
		// foreign station has no buildings tab in the list.
		Initialize(station, tabs, firstTab == UnitsTabKey || !station.Owner.IsHuman ? JournalTab.Units : JournalTab.Buildings);
	}

	protected override void OnJournalExit()
	{
		MapCore.Map.MapGui.OnBigWindowClose();
		base.OnJournalExit();
	}
}
