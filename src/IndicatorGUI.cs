/*
 * Shows the selected squad's movement indicators on the map and turns clicks on them into orders.
 * Refresh keeps one pooled PointInidicator for each passable neighbour of the squad's point, picks
 * its action with GetIndicatorType, and hides the rest. OnMapPointClick acts on a clicked
 * indicator and then calls Refresh again. HighlightMapPoints and HideMapPointHightLight control
 * the squad blocker overlay separately.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IndicatorGUI : MonoBehaviour {
	public enum MapAction {
		None,
		Move,
		Attack,
		Blockage,
		Diplomacy
	}

	[SerializeField]
	private PointInidicator _pointIndicator;

	[SerializeField]
	private PointInidicator _blockIndicator;

	[SerializeField]
	private Vector3 _normalIndicatorScale;

	[SerializeField]
	private Vector3 _selectedIndicatorScale;

	[SerializeField]
	private UISquadBlocker _blocker;

	/// <summary>
	/// Live indicators, at most one per map point. An entry leaves this list before its hide
	/// animation finishes, because Hide returns it to the pool.
	/// </summary>
	private List<PointInidicator> _indicators = new List<PointInidicator>();

	private MapAction _selectedAction;

	/// <summary>
	/// Point clicked last. A second click on the same indicated point runs its action instead of
	/// only issuing a command; the field is cleared whenever all indicators are hidden.
	/// </summary>
	private MapPoint _mapPointSelected;




	public void Refresh() {
		var activeSquad = MapCore.Map.SelectedSquad;
		// With no visible, movable selected squad, or while squads are moving, every indicator
		// animates out and the click memory resets.
		if (activeSquad == null || !activeSquad.IsVisible || MapCore.Map.SquadsOnMove || !activeSquad.CanMove) {
			foreach (var item in _indicators) {
				item.StartCoroutine(item.Hide());
			}
			_mapPointSelected = null;
			_indicators.Clear();
			return;
		}
		if (!activeSquad.CanMove) {
			return;
		}
		List<MapPoint> normalPurePoints;
		var connectedPoints = activeSquad.CurrentPoint.GetNormalPassableConnections(out normalPurePoints);
		foreach (var connectedPoint in connectedPoints) {
			var action = GetIndicatorType(activeSquad, connectedPoint);
			// An indicator already on this point is reused and only re-skinned when its action
			// changed, so it does not replay the show animation.
			var indicator = _indicators.FirstOrDefault(x => x.MapPoint != null && x.MapPoint == connectedPoint);

			if (indicator != null) {
				if (indicator.Action != action) {
					indicator.SetAction(action, connectedPoint);
				}
			} else {
				indicator = Pool.Pull(_pointIndicator.gameObject, transform).GetComponentInChildren <PointInidicator>();
				indicator.SetAction(action, connectedPoint);
				indicator.Show();
				_indicators.Add(indicator);
			}

			var scale = connectedPoint == MapCore.Map.SelectedMapPoint ? _selectedIndicatorScale : _normalIndicatorScale;
			indicator.SetScale(scale);
		}
		//remove others
		var indicatorsToRemove = _indicators.Where(x => x.MapPoint == null || connectedPoints.All(y => y != x.MapPoint)).ToList();
		foreach (var item in indicatorsToRemove) {
			_indicators.Remove(item);
			item.StartCoroutine(item.Hide());
		}
	}


	public List<MapPoint> GetPathPoints(MapPoint fromPoint, List<MapPoint> destanationPoints) {
		var result = new List<MapPoint>(){fromPoint};

		// Each path is searched from fromPoint, not from the previous destination. The result
		// starts with fromPoint, followed by each connection's End in order.
		foreach (var destPoint in destanationPoints) {
			var way = MapCore.Map.PathFinder.FindWay(fromPoint, destPoint, null, false);
			foreach (var connection in way) {
				result.Add(connection.End);
			}
		}
		return result;
	}

	public void OnMapPointClick(MapPoint mapPoint) {
		var squad = MapCore.Map.SelectedSquad;
		if (squad == null || !squad.IsVisible) {
			return;
		}

		var presendIndicator = _indicators.FirstOrDefault(x => x.MapPoint != null && x.MapPoint == mapPoint);
		if (presendIndicator != null) {
			// Diplomacy acts on the first click. Other actions need a second click on the same
			// point; the first click only sets the squad's new command.
			if((presendIndicator.Action == MapAction.Diplomacy) || _mapPointSelected == mapPoint) {
				MapCore.Map.MakeAction(mapPoint, presendIndicator.Action );
			}
			else {
				squad.SetNewCommand(mapPoint);
			}
			_mapPointSelected = mapPoint;
			Refresh();
		}
		else if (mapPoint != squad.CurrentPoint) {
			_blockIndicator.SetAction(MapAction.Blockage, mapPoint );
			_blockIndicator.StartCoroutine(_blockIndicator.ShowThenHide());
		}
	}

	public MapAction GetIndicatorType(Squad squad, MapPoint mapPoint) {
		var station = mapPoint.GetStation();
		// A point with Index 208 is always treated as a plain move, before any block, conflict or
		// relation check.
		if(mapPoint.Index == 208) {
			return MapAction.Move;
		}
		if (MapCore.StationBlockManager.BlockCheck(mapPoint.SysName, StationBlockData.BlockType.MovementBlock)) {
			return MapAction.Blockage;
		}
		if( MapCore.Map.BattleManager.ConflictSituation(squad, mapPoint)) {
			return MapAction.Attack;
		}
		// Diplomacy needs a non-neutral owner whose relation, cast to int, lies strictly between 0
		// and 60. For example, 30 gives Diplomacy, while 0 or 60 fall through to Move.
		if(station != null && (int)station.Owner.GetRelation(MapCore.Map.HumanPlayer.Faction) < 60 && station.Owner.Faction != Faction.Neutral && (int)station.Owner.GetRelation(MapCore.Map.HumanPlayer.Faction) > 0) {
			return MapAction.Diplomacy; 
		}
		return MapAction.Move;
	}

	public IEnumerator HighlightMapPoints(bool somethingChanged) {
		var squad = MapCore.Map.SelectedSquad;
		List<MapPoint> allPoints;
		if (squad.CanMove) {
			squad.CurrentPoint.GetNormalPassableConnections(out allPoints);
		}		
		else {
			allPoints = new List<MapPoint>() {squad.CurrentPoint};
		}

		// When the set changed, the visible blocker is hidden first, and the coroutine waits frame
		// by frame until it is inactive before repainting.
		if (_blocker.Active && somethingChanged) {
			_blocker.Hide();
			
			while(_blocker.Active ) {
				yield return null;
				}

				}

		yield return StartCoroutine(_blocker.Repaint(allPoints));
		_blocker.Show();
	}

	public void HideMapPointHightLight() {
		_blocker.Hide();
	}
}
