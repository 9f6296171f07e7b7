/*
 * Shows a squad on the map. Initialize places the view at the squad's point, creates the icon and
 * selection children when none are assigned, and sets the icon. Move lerps between positions over
 * _moveTime. Path markers are tracked so that hiding, deselecting or destroying the view removes
 * them. DestroySquard returns the object to the pool rather than destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A squad on the map: its icon, selection mark, path markers and the walk between map points.
/// </summary>
public class SquadView : MonoBehaviour
{
	[SerializeField] private UISprite _squadIcon;
	[SerializeField] private GameObject _selection;
	[SerializeField] private float _moveTime = 0.5f;

	private readonly List<GameObject> _markers = new List<GameObject>();
	private Squad _squad;

	public UISprite SquadIconT
	{
		get { return _squadIcon; }
	}

	public void Initialize(Squad squad)
	{
		_squad = squad;
		// Both children are created only when _squadIcon is unassigned, and the _selection
		// reference is replaced in that case too.
		if (_squadIcon == null)
		{
			_squadIcon = AddChild("icon").AddComponent<UISprite>();
			_selection = AddChild("selection");
		}
		transform.position = squad.CurrentPoint.transform.position;
		HideSelection();
		RefreshIcon(squad);
	}

	public void RefreshIcon(Squad squad)
	{
		_squadIcon.spriteName = squad.Player.IsHuman
			? GlobalSettings.CreateSquadNameIconName(squad.SquadName)
			: GlobalSettings.CreateSquadFactionIconName(squad.Player.Faction);
		// The human player's squads that cannot move are shown gray; other players' squads stay
		// white.
		_squadIcon.color = !squad.Player.IsHuman || squad.CanMove ? Color.white : Color.gray;
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		ClearMarkers();
		gameObject.SetActive(false);
	}

	public void ShowSelection()
	{
		_selection.SetActive(true);
	}

	public void HideSelection()
	{
		_selection.SetActive(false);
		ClearMarkers();
	}

	public IEnumerator Move(Vector3 from, Vector3 to)
	{
		for (float time = 0f; time < _moveTime; time += Time.deltaTime)
		{
			// The fraction stays below one inside the loop, so the final line snaps the view onto
			// the target.
			transform.position = Vector3.Lerp(from, to, time / _moveTime);
			yield return null;
		}
		transform.position = to;
	}

	public void VisualizePath()
	{
		ClearMarkers();
		if (_squad.Path == null)
		{
			return;
		}
		foreach (var connection in _squad.Path)
		{
			// Each marker is an empty GameObject named after the connection's end point and placed
			// at that point.
			GameObject marker = new GameObject("path " + connection.End.SysName);
			marker.transform.position = connection.End.transform.position;
			_markers.Add(marker);
		}
	}

	public void ClearMarkers()
	{
		foreach (var marker in _markers)
		{
			Destroy(marker);
		}
		_markers.Clear();
	}

	public void DestroySquard()
	{
		ClearMarkers();
		Pool.ReturnToPool(gameObject);
	}

	private GameObject AddChild(string childName)
	{
		var go = new GameObject(childName);
		go.transform.parent = transform;
		return go;
	}
}
