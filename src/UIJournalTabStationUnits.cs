/*
 * Journal tab for a station that pairs a left unit list with a right unit-info paper. Selecting a
 * unit, whether to view or to hire, builds a fresh info paper and wires its hire and dismiss
 * events back here. Those handlers change squads and resources according to which left page is
 * showing, then close the info paper.
 */
using System.Linq;
using UnityEngine;

public class UIJournalTabStationUnits : UIJournalTab<UIPaperStationUnits, Station>
{
	public UIJournalTabStationUnits(PaperController left, PaperController right)
		: base(left, right)
	{
	}

	protected override void OnInitialized(Station arg1)
	{
		LeftPaperControl.ViewUnitSelected += OnUnitSelected;
		LeftPaperControl.HireUnitSelected += OnUnitSelected;
		// A tab switch on the left closes the right paper, since the unit it shows may no longer
		// be listed.
		LeftPaperControl.TabChaged += OnLeftTabChanged;

		LeftPaperControl.Initialize(arg1);
	}

	private void OnLeftTabChanged()
	{
		DestroyRightPaper();
	}

	private void OnUnitSelected(UnitContext context)
	{
		UIPaperUnitInfo paper = CreateRightPaper<UIPaperUnitInfo>();

		paper.UnitHire += OnUnitHire;
		paper.UnitDismiss += OnUnitDismiss;

		paper.Initialize(context);
	}

	/// <summary>
	/// On the units page the unit is removed at once from whichever station squad holds it. On the
	/// squads page only the avatar is removed, and the squads themselves are synced later by that
	/// page's AssignSquads.
	/// </summary>
	private void OnUnitDismiss(UnitData unit)
	{
		if (LeftPaperControl.CurrentPage is UIPageStationUnits)
		{
			var page = LeftPaperControl.CurrentPage as UIPageStationUnits;
			var garrison =
				ContextArg1.Position.Squads.FirstOrDefault(x => x.Units.Any(y => y == unit));

			if (garrison != null)
			{
				garrison.RemoveUnit(unit, true);
				MapCore.Map.SquadManager.SquadCleanUp();
			}

			DestroyRightPaper();
			page.Refresh();
		}
		else if (LeftPaperControl.CurrentPage is UIPageStationSquads)
		{
			var page = LeftPaperControl.CurrentPage as UIPageStationSquads;
			page.OnUnitDelete(unit);
			DestroyRightPaper();
		}
	
	}

	private void OnUnitHire(UnitData unit)
	{
		// Hiring is handled only from the units page. Squads on the squads page are edited
		// instead.
		if (LeftPaperControl.CurrentPage is UIPageStationUnits)
		{
			var page = LeftPaperControl.CurrentPage as UIPageStationUnits;
			var garrison =
				ContextArg1.Position.Squads.FirstOrDefault(x => 
				    x.Player.IsHuman && (x.IsVisible || x.SquadType == SquadType.Garissoned) 
			                           && x.SquadName == page.CurrentSquadName);


			// With no matching squad, a new assault squad is made under the page's current name.
			// If no name is selected (NONE), the hire is dropped with no cost.
			if (garrison == null)
			{
				if (page.CurrentSquadName != SquadName.NONE)
				{
					garrison =
						MapCore.Map.SquadManager.GenerateNewSquad(MapCore.Map.HumanPlayer, ContextArg1.Position,
						                                          SquadType.Assault, null, null);

					garrison.SquadName = page.CurrentSquadName;

					Debug.Log(garrison.SquadName + " !!! ");
				}
				else
				{
					return;
				}
			}

			unit.XmlData.PushIndex(MapCore.IndexGenerator.GenerateUnitIndex());
			garrison.AddNewUnit(unit);

			MapCore.Map.MapGui.RefreshMapPoint(ContextArg1.Position);

			Player player = MapCore.Map.HumanPlayer;
			// The hire cost is looked up by the unit's level and subtracted as negative money.
			player.AddResourses(new ResourcesContainer()
			{
				Food = 0,
				Money =  -1 * unit.UnitOriginalData.HireCost[unit.Level],
			});

			DestroyRightPaper();
			page.Refresh();
		}
	}
}
