/*
 * Shows a unit's info and ability tabs and passes the info tab's hire and dismiss actions on to
 * this window's events. Initialize drops earlier subscribers every time it runs, so listeners must
 * subscribe after it.
 */
using System;
using UnityEngine;

/// <summary>
/// Window with a unit's characteristics and abilities; hiring or dismissing from it closes it.
/// </summary>
public class WindowUnitInfo : BaseInterface
{
	[SerializeField] private TabUnitInfo _info;
	[SerializeField] private TavUnitAbilities _abilities;

	private bool _closeOnAction;

	public event Action<UnitData> UnitHire;
	public event Action<UnitData> UnitDismiss;

	public void Initialize(UnitContext context, bool closeOnAction = true)
	{
		_closeOnAction = closeOnAction;
		UnitHire = null;
		UnitDismiss = null;
		_info.OnInitialized(context);
		_info.UnitHire = unit => OnAction(UnitHire, unit);
		_info.UnitDismiss = unit => OnAction(UnitDismiss, unit);
		_abilities.Initialize(context.Unit);
	}

	private void OnAction(Action<UnitData> action, UnitData unit)
	{
		// When the window closes on an action, it closes before the handler runs.
		if (_closeOnAction)
		{
			OnButtonBackPush();
		}
		if (action != null)
		{
			action(unit);
		}
	}
}
