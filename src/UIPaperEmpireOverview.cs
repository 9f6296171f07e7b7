using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The player's resources and a row for each of his stations; a row's button leads to the station on the map.
/// </summary>
public class UIPaperEmpireOverview : UIPaperPage<int>
{
	[SerializeField] private UILabel _resources;
	[SerializeField] private List<NotebookStationItem> _stations;

	protected override void OnInitialized(int arg)
	{
		Player player = MapCore.Map.HumanPlayer;
		ResourcesContainer income = player.GetIncome();
		_resources.text = string.Format("{0} ({1}) / {2} ({3})", player.Resources.Money, income.Money, player.Resources.Food, income.Food);
		List<Station> stations = player.Stations.ToList();
		for (int i = 0; i < _stations.Count; i++)
		{
			_stations[i].gameObject.SetActive(i < stations.Count);
			if (i < stations.Count)
			{
				_stations[i].Initialize(stations[i], OnStationVisit);
			}
		}
	}

	private void OnStationVisit()
	{
		GetComponentInParent<BaseInterface>().OnButtonBackPush();
	}

	public override void Cleanup()
	{
		foreach (var item in _stations)
		{
			item.Cleanup();
		}
	}
}
