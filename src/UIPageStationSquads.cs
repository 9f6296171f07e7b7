/*
 * Squads page of the station journal. It shows the human player's squads at the station as avatar
 * rows that can be dragged, plus empty slots for assault squads not yet formed. Dragging only
 * rearranges the avatars on screen. Those changes are written back to the real squads by
 * AssignSquads, which runs from Cleanup, so Refresh and closing both commit them. Clicking an
 * avatar selects it through a shared SelectionGroup and raises OnUnitSelected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class UIPageStationSquads : UIPaperPage<Station>
{
    public Action<UnitData> OnUnitSelected;

    [SerializeField]
    List<EchelonGUI> _squadViews;
    [SerializeField]
    List<SquadIcon> _squadIcons;
    [SerializeField]
    UnitAvatar _portaitPrefab;
	[SerializeField]
	List<DragAnchor> _squadDragContainers;


    private SelectionGroup _selectionGroup;
    private Station _station;

    protected override void OnInitialized(Station station)
    {
        _selectionGroup = new SelectionGroup();
        _station = station;
        //<< Fill Squads, set  icons and buttons,
        var squads = station.Position.Squads.Where(
            x =>
            x.Player.IsHuman && (x.IsVisible || x.SquadType == SquadType.Garissoned)
        ).OrderBy(x => x.SquadName).ToList();

        int containerPosition = -1;

        for (int i = 0; i < squads.Count; i++)
        {
            _squadViews[i].gameObject.SetActive(true);
            _squadIcons[i].Initialize(squads[i]);
            _squadIcons[i].Sprite.alpha = 1f;

            foreach (var unit in squads[i].Units)
            {
                UnitAvatar avatar = NGUITools.AddChild(
                    _squadViews[i].gameObject,
                    _portaitPrefab.gameObject).GetComponent<UnitAvatar>();

                avatar.transform.localScale = _portaitPrefab.transform.localScale;

                _squadViews[i].AddUnit(avatar);
                avatar.SetDrag(unit.XmlData.CanMoveThisTurn);
                avatar.Initialize(unit, true);

                UISelector selector = avatar.GetComponent<UISelector>();
                selector.Enabled = true;
                selector.PushSelectionGroup(_selectionGroup);
                avatar.Click += AvatarOnClick;
            }

            _squadViews[i].Initialize();
            containerPosition = i;
        }

        //<<If there are empty squads add them to the and
        int emptySquads = Constants.MaxAssaultSquadPerPlayer -
                          MapCore.Map.HumanPlayer.Squads.Count(x => x.SquadType == SquadType.Assault &&
                                                                    x.IsVisible);

        containerPosition++;
        for (int i = containerPosition; i < containerPosition + emptySquads; i++)
        {
            Squad squad = MapCore.Map.SquadManager.GenerateNewSquad(MapCore.Map.HumanPlayer, _station.Position, SquadType.Assault);
            _squadViews[i].gameObject.SetActive(true);
            _squadIcons[i].Sprite.alpha = 0.3f;
            _squadIcons[i].Initialize(squad);
            _squadViews[i].Initialize();
        }

        foreach (var squadDragContainer in _squadDragContainers)
        {
            squadDragContainer.OnDragIn += UnitDragged;
        }

        _selectionGroup.SelectionChanged += UnitSelected;
    }
    
    private void AvatarOnClick(GameObject avatar)
    {
        UISelector selector = avatar.GetComponent<UISelector>();
        if (selector != null)
        {
            selector.Select();
        }
    }

    private void UnitSelected(UISelector selector)
    {
        UnitAvatar avatar = selector.GetComponent<UnitAvatar>();

        if (avatar == null || avatar.Unit == null)
        {
            return;
        }

        if (OnUnitSelected != null)
        {
            OnUnitSelected(avatar.Unit);
        }
    }

    /// <summary>
    /// The avatar moves to the new view only while that view holds fewer than MaxSquadCapacity
    /// units. Icons are then shown at full alpha if the squad has units or is named NONE and dimmed
    /// otherwise, and every view reorders its avatars.
    /// </summary>
    private void UnitDragged(GameObject avatar, DragAnchor oldAnchor, DragAnchor newAnchor)
    {
        var oldSquad = _squadViews.FirstOrDefault(x => x.Anchor == oldAnchor);
        var newSquad = _squadViews.FirstOrDefault(x => x.Anchor == newAnchor);

        if (newSquad != null && newSquad.Units.Count < Constants.MaxSquadCapacity)
        {
            newSquad.AddUnit(avatar.GetComponentInChildren<UnitAvatar>());
        }

        SquadIcon newSquadIcon = _squadIcons[_squadViews.IndexOf(newSquad)];
        SquadIcon oldSquadIcon = _squadIcons[_squadViews.IndexOf(oldSquad)];

        newSquadIcon.Sprite.alpha = newSquadIcon.SquadName == SquadName.NONE || newSquad.HasUnits ? 1 : 0.3f;
        oldSquadIcon.Sprite.alpha = oldSquadIcon.SquadName == SquadName.NONE || oldSquad.HasUnits ? 1 : 0.3f;

        foreach (var squadView in _squadViews)
        {
            squadView.ShuffleUnits();
        }
    }

    /// <summary>
    /// Syncs each squad with its view. Units missing from the view are removed, then units new to
    /// the view are added. A squad that is still not visible afterward gets DieHard before the
    /// global cleanup.
    /// </summary>
    public void AssignSquads()
    {
        //по порядку, т.к они отсортированы по индексу
        for (int i = 0; i < _squadViews.Count; i++)
        {

            if (_squadIcons[i].Squad == null)
            {
                continue;
            }

            Squad squad = _squadIcons[i].Squad;
            List<UnitData> oldSquadUnit = squad.Units;
            List<UnitData> currentSquadUnit = _squadViews[i].Units.Select(x => x.Unit).ToList();
                
            var toRemove = oldSquadUnit.Except(currentSquadUnit).ToList();
            var toAdd = currentSquadUnit.Except(oldSquadUnit).ToList();

            foreach (var unit in toRemove)
            {
                squad.RemoveUnit(unit, false);
            }

            foreach (var unit in toAdd)
            {
                squad.AddNewUnit(unit);
            }

            if (!squad.IsVisible)
            {
                squad.DieHard();
            }
        }

        MapCore.Map.SquadManager.SquadCleanUp();
    }

    /// <summary>
    /// Removes only the first avatar bound to the unit. Its selector leaves the selection group
    /// before the object is destroyed, and then every icon's dimming is recomputed.
    /// </summary>
    public void OnUnitDelete(UnitData unitData)
    {
        foreach (var squadView in _squadViews)
        {
            var units = squadView.Units;

            if (units == null || units.Count < 1)
            {
                continue;   
            }

            var unit = units.FirstOrDefault(x => x.Unit == unitData);

            if (unit != null)
            {
                UISelector selector = unit.GetComponent<UISelector>();
                if (selector != null)
                {
                    _selectionGroup.DeleteSelector(selector);
                }

                DestroyImmediate(unit.gameObject);
                squadView.ShuffleUnits();
                break;
            }
        }

        for (int i = 0; i < _squadIcons.Count; i++)
        {
            _squadIcons[i].Sprite.alpha =
                _squadIcons[i].SquadName == SquadName.NONE || _squadViews[i].HasUnits ? 1 : 0.3f;
        }
    }

    /// <summary>
    /// Cleanup commits the squad changes before the page is rebuilt, so dragged moves survive a
    /// refresh.
    /// </summary>
    public void Refresh()
    {
        Cleanup();
        Initialize(_station);
    }

    public override void Cleanup()
    {
        // The selection handler is detached first, so UnitSelected no longer reaches
        // OnUnitSelected while views are cleared.
        _selectionGroup.SelectionChanged = null;
        AssignSquads();
        MapCore.Map.MapGui.RefreshSquads();

        foreach (var squadView in _squadViews)
        {
            squadView.Clear();
            squadView.gameObject.SetActive(false);
        }

		foreach (var squadDragContainer in _squadDragContainers)
		{
			squadDragContainer.ClearActions();
		}

        OnUnitSelected = null;
    }
}
