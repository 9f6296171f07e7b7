using System;
using UnityEngine;

/// <summary>
/// Single unit to hire in StationUnithire screen.
/// </summary>
public class StationUnitToHire : MonoBehaviour
{
	#region Interface

	public UnitContext Unit
	{
		get { return _context; }
	}

	public void Initialize(UnitContext context, Action<UnitData> hireAction)
	{
		_portrait.spriteName = context.Unit.UnitOriginalData.AvatarName;
		_name.text = GlobalSettings.Localization[context.Unit.UnitOriginalData.LocalizationKey];
		_cost.text = context.Unit.UnitOriginalData.HireCost[context.Unit.Level].ToString();
		_salary.text = context.Unit.UnitOriginalData.Salary.ToString();
		
		_context = context;
		_hireAction = hireAction;
	}

	/// <summary>
	/// Click on unit to hire should open WindowUnitInfo with more details
	/// (to be able to check, and then confirm hire).
	/// </summary>
	public void OnButtonClick()
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			TutoralObject.DestroyObjects(true, false);
		}

		var interf = MapCore.InterfaceManager.ShowInterface<WindowUnitInfo>();

		if (interf != null)
		{
			interf.Initialize(_context, true);
			interf.UnitHire += _hireAction;
		}
	}

	#endregion

	#region Fields

	[SerializeField]
	private UISprite _portrait;

	[SerializeField]
	private UILabel _name;

	[SerializeField]
	private UILabel _cost;

	[SerializeField] 
	private UILabel _salary;

	private UnitContext _context;
	private Action<UnitData> _hireAction;

	#endregion
}
