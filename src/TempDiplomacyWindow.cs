/*
 * Shows a diplomacy tab for a faction, Hanse by default; closing also notifies the map GUI.
 */
using UnityEngine;

public class TempDiplomacyWindow  : BaseInterface
{

	public TabDiplomacy _tabDiplomacy;
	
	public void Initialize(Faction faction = Faction.Hanse)
	{
		_tabDiplomacy.Initalize(faction);
	}

	public override void OnButtonBackPush()
	{
		MapCore.Map.MapGui.OnBigWindowClose();

		base.OnButtonBackPush();
	}
}
