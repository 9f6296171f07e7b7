using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen which holds all avaliable units to hire.
/// </summary>
public class StationUnitsHire : BaseInterface
{
	#region Fields

	[SerializeField] private UITable _table;
	[SerializeField] private StationUnitToHire _original;
	public GameObject Premium;
	private Squad _squadToHire;

	#endregion

	#region Interface

	public event Action<UnitData> UnitHire;

	public void OnPremiumClick()
	{
		MapCore.Map.MapGui.OpenCardShop();
	}

	/// <summary>
	/// Initialization with a list of <see cref="HireData"/> and the squad to hire into.
	/// </summary>
	public void Initialize(List<HireData> unitsToHire, Squad squad)
	{
		if ((MenuLoader.CampaignIndex == 0)&& !Constants.IsPremium)
		{
			Premium.SetActive (true);
		}

		foreach (var unitData in unitsToHire)
		{
			var unitContext = new UnitContext();
			unitContext.Unit = unitData.Unit; //This is actually a unit stub data..
			unitContext.Action = UnitAction.Hire;
			unitContext.SquadToHire = squad;
			unitContext.Errors = new List<string>();

			//Did we hit limit for the squad?
			//1. =============== Cant hire limit
			if ((squad != null) && (squad.Units.Count >= Constants.MaxSquadCapacity))
			{
				unitContext.Errors.Add("no_more_space_in_squad");
			}

			//Can we afford to hire?
			//2. =============== Cant hire money
			if (unitData.Unit.UnitOriginalData.HireCost[unitData.HireInfo.Level] >
				MapCore.Map.HumanPlayer.Resources.Money)
			{
				unitContext.Errors.Add("no_money_for_unit_hire");
			}

			//Do we have enough relation to hire?
			if (unitData.HireInfo.HasRealtionReqs)
			{
				if (MapCore.Map.HumanPlayer.GetRelation(unitData.HireInfo.RelationRequirement.Faction) <
					unitData.HireInfo.RelationRequirement.FactionRelation)
				{
					unitContext.Errors.Add(string.Format("no_reputation_for_hire*{0}", unitData.HireInfo.RelationRequirement.Faction));
				}
			}

			var unitGo = NGUITools.AddChild(_table.gameObject, _original.gameObject);
			var unitControl = unitGo.GetComponent<StationUnitToHire>();
			unitControl.Initialize(unitContext, OnUnitHire);
		}
	}

	public void OnUnitHire(UnitData unit)
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, false);
		}

		//Send delegate.
		if (UnitHire != null)
			UnitHire(unit);

		//Return to Station unit overview.
		Cleanup();

		OnButtonBackPush();
	}

	public void Cleanup()
	{
		UnitHire = null;
	}

	#endregion
}
