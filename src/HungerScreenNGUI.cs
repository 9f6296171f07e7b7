using System.Linq;
using UnityEngine;

/// <summary>
/// Warning that a station of the player starves, and which building suffers.
/// </summary>
public class HungerScreenNGUI : BaseInterface
{
	[SerializeField] private UILabel _station;
	[SerializeField] private UILabel _building;

	public void Initialise(Station station)
	{
		_station.text = GlobalSettings.Localization.LocalizeStationName(station.Position.SysName);
		Building building = station.Buildings.FirstOrDefault(x => x.IsStarving);
		_building.text = building != null
			? GlobalSettings.Localization.LocalizeString(GlobalSettings.CreateBuildingNameKey(building.Original))
			: string.Empty;
	}
}
