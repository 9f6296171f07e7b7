/*
 * Station units paper that switches an inner paper between a units page and a squads page for the
 * same station. It passes their unit selections on through its own events and signals each switch.
 * Units picked on the squads page are passed on with the dismiss action. Cleanup clears the inner
 * paper and removes all subscribers.
 */
using System;
using UnityEngine;

/// <summary>
/// Left paper of the station units tab: the units page (garrison and hire) or the squads page.
/// </summary>
public class UIPaperStationUnits : UIPaperPage<Station>
{
	[SerializeField] private PaperController _pages;

	public event Action<UnitContext> ViewUnitSelected;
	public event Action<UnitContext> HireUnitSelected;
	public event Action TabChaged;

	public UIPaperPage CurrentPage
	{
		get { return _pages.CurrentPage; }
	}

	protected override void OnInitialized(Station station)
	{
		ShowUnits();
	}

	public void ShowUnits()
	{
		var page = _pages.Show<UIPageStationUnits>();
		page.ViewUnitSelected += OnViewUnit;
		page.HireUnitSelected += OnHireUnit;
		page.Initialize(Context);
		OnTabChanged();
	}

	public void ShowSquads()
	{
		var page = _pages.Show<UIPageStationSquads>();
		page.Initialize(Context);
		// Assigned rather than added, so showing the squads page again replaces the previous
		// handler.
		page.OnUnitSelected = unit => OnViewUnit(new UnitContext { Unit = unit, Action = UnitAction.Dismiss });
		OnTabChanged();
	}

	private void OnTabChanged()
	{
		if (TabChaged != null)
		{
			TabChaged();
		}
	}

	private void OnViewUnit(UnitContext context)
	{
		if (ViewUnitSelected != null)
		{
			ViewUnitSelected(context);
		}
	}

	private void OnHireUnit(UnitContext context)
	{
		if (HireUnitSelected != null)
		{
			HireUnitSelected(context);
		}
	}

	public override void Cleanup()
	{
		_pages.Clear();
		ViewUnitSelected = null;
		HireUnitSelected = null;
		TabChaged = null;
	}
}
