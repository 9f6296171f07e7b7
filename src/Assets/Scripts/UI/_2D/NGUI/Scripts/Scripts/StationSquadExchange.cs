/*
 * A window with the given squad fixed on the left and the other squads of the list cycling on the
 * right. Units move one at a time between the two sides, and both panels refresh after each move.
 * Closing the window runs a squad cleanup first.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Assets.Scripts.UI._2D.NGUI.Scripts.Scripts
{
	/// <summary>
	/// Window for moving units between the player's squads standing at one station.
	/// </summary>
	public class StationSquadExchange : BaseInterface
	{
		[SerializeField] private SquadGUI _left;
		[SerializeField] private SquadGUI _right;

		private List<Squad> _others;
		private int _otherIndex;

		public void Initialize(Squad squad, List<Squad> squads)
		{
			// The left squad is excluded; with no others, the right panel is initialized with
			// null.
			_others = squads.Where(x => x != squad).ToList();
			_otherIndex = 0;
			_left.Initialize(squad);
			_right.Initialize(_others.FirstOrDefault());
		}

		public void NextSquad()
		{
			if (_others.Count == 0)
			{
				return;
			}
			// Wraps around, so with 3 other squads index 2 goes back to 0.
			_otherIndex = (_otherIndex + 1) % _others.Count;
			_right.Initialize(_others[_otherIndex]);
		}

		public void MoveToRight(int unitIndex)
		{
			Move(_left.Squad, _right.Squad, unitIndex);
		}

		public void MoveToLeft(int unitIndex)
		{
			Move(_right.Squad, _left.Squad, unitIndex);
		}

		private void Move(Squad from, Squad to, int unitIndex)
		{
			// Nothing moves if either side has no squad, the index is past the end, or the
			// receiving squad is full.
			if (from == null || to == null || unitIndex >= from.Units.Count || to.Units.Count >= Constants.MaxSquadCapacity)
			{
				return;
			}
			UnitData unit = from.Units[unitIndex];
			from.RemoveUnit(unit, false);
			to.AddNewUnit(unit);
			_left.Refresh();
			_right.Refresh();
		}

		public override void OnButtonBackPush()
		{
			MapCore.Map.SquadManager.SquadCleanUp();
			base.OnButtonBackPush();
		}
	}
}
