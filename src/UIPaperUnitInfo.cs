/*
 * Shows a unit's info and abilities for a unit context, and passes the info panel's hire and
 * dismiss callbacks on through its own events.
 */
using System;
using UnityEngine;

/// <summary>
/// A unit's characteristics and abilities, with the hire or dismiss button its context allows.
/// </summary>
public class UIPaperUnitInfo : UIPaperPage<UnitContext>
{
	[SerializeField] private TabUnitInfo _info;
	[SerializeField] private TavUnitAbilities _abilities;

	public event Action<UnitData> UnitHire;
	public event Action<UnitData> UnitDismiss;

	protected override void OnInitialized(UnitContext context)
	{
		_info.OnInitialized(context);
		_info.UnitHire = OnHire;
		_info.UnitDismiss = OnDismiss;
		_abilities.Initialize(context.Unit);
	}

	private void OnHire(UnitData unit)
	{
		if (UnitHire != null)
		{
			UnitHire(unit);
		}
	}

	private void OnDismiss(UnitData unit)
	{
		if (UnitDismiss != null)
		{
			UnitDismiss(unit);
		}
	}

	public override void Cleanup()
	{
		_info.Cleanup();
		// Toggles are deactivated before Destroy because Destroy takes effect only at the end of
		// the frame; this hides them at once.
		foreach (var toggle in _abilities.GetComponentsInChildren<TabAbilityToggle>())
		{
			toggle.gameObject.SetActive(false);
			Destroy(toggle.gameObject);
		}
		UnitHire = null;
		UnitDismiss = null;
	}
}
