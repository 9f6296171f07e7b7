/*
 * Fills the daily report window from a player's upkeep log and marks the log as viewed. Station
 * rows come first, then starvation rows. All rows go into a fixed set of labels: rows beyond that
 * set are left out and unused labels are hidden. Leaving the window asks the map GUI to check the
 * news bubble again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Report of the day that came: income, salaries, and per station what was earned, eaten, built and starved.
/// </summary>
public class NextDayWindowNGUI : BaseInterface
{
	[SerializeField] private UILabel _turn;
	[SerializeField] private UILabel _money;
	[SerializeField] private UILabel _food;
	[SerializeField] private UILabel _salary;
	[SerializeField] private List<UILabel> _stationRows;

	public void Initialize(PlayerUpkeepLog log)
	{
		log.Viewed = true;
		_turn.text = GlobalSettings.Localization.LocalizeString("ui-turns-counter") + " " + log.Turn;
		_money.text = Signed(log.Income.Money);
		_food.text = Signed(log.Income.Food);
		// Salary is stored as a positive number and shown negated, so 30 shows as -30.
		_salary.text = Signed(-log.SquadsSalary);

		List<string> rows = log.StationUpkeepLogs.Select(Describe).ToList();
		rows.AddRange(log.StarvationLogs.Select(x => string.Format(GlobalSettings.Localization.LocalizeString("next-day-starving"),
			GlobalSettings.Localization.LocalizeStationName(x.Station), x.StarvingBuilding, x.DestroedBuildings)));
		for (int i = 0; i < _stationRows.Count; i++)
		{
			_stationRows[i].gameObject.SetActive(i < rows.Count);
			_stationRows[i].text = i < rows.Count ? rows[i] : string.Empty;
		}
	}

	private static string Describe(StationUpkeepLog log)
	{
		string row = GlobalSettings.Localization.LocalizeStationName(log.Station).Replace("\n", " ") + ": "
			+ Signed(log.BuildingIncome.Money) + " / " + Signed(log.BuildingIncome.Food + log.FoodConsume);
		if (log.ConstructedBuildings.Count > 0)
		{
			row += " " + GlobalSettings.Localization.LocalizeString("notebook-bubble-construction-compleated") + " "
				+ string.Join(", ", log.ConstructedBuildings.Select(x => GlobalSettings.Localization.LocalizeString(GameCore.DataBase.Buildings[x].LocalKey)).ToArray());
		}
		return row;
	}

	private static string Signed(float value)
	{
		// Zero and negative values keep ToString's own form, so only positive values get a plus.
		return value > 0 ? "+" + value : value.ToString();
	}

	public override void OnButtonBackPush()
	{
		MapCore.Map.MapGui.CheckNewsBubble();
		base.OnButtonBackPush();
	}
}
