/*
 * Lays out a squad's unit avatars in echelon columns and lets a human player drag them between
 * echelons. SquadFormationGUI.Initialize builds one avatar per unit under the echelon indexed by
 * that unit's XmlData.Echelon. Each EchelonGUI then sorts its anchor points and places its child
 * avatars. Starting a drag makes echelons with free room blink. A drop arrives through the
 * echelons' DragAnchor.OnDragIn, reparents the avatar if the target has room, and every echelon
 * re-lays its avatars with animation. PushChangesToSquad writes each avatar's echelon index back
 * into its unit's data, reversing the mapping Initialize used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EchelonGUI : MonoBehaviour
{
    public enum PositionateType
    {
        StaticAnchor,
        Dynamic
    }

    [SerializeField] private UITweener _blinkTweener;

    [SerializeField] private DragAnchor _anchor;

    /// <summary>
    /// Anchor points. In StaticAnchor mode there is one per slot; in Dynamic mode only the first
    /// and last are used, as the ends of a line.
    /// </summary>
    [SerializeField] private List<Transform> _positions;

    public bool IsHorisontal = false;

    /// <summary>
    /// Draw depth given to the first avatar; each later avatar receives the value returned by the
    /// previous SetDepth call.
    /// </summary>
    [SerializeField] private int _startDepth = 100;

    [SerializeField] private PositionateType _positionating = PositionateType.StaticAnchor;

    /// <summary>
    /// Range for the random z rotation each placed avatar gets, with x as the minimum and y as the
    /// maximum.
    /// </summary>
    [SerializeField] private Vector2 _rotationBorders;

    public DragAnchor Anchor
    {
        get { return _anchor; }
    }

    public List<UnitAvatar> Units
    {
        // Recomputed from the current children on every access, so an avatar reparented by AddUnit
        // is counted at once.
        get { return GetComponentsInChildren<UnitAvatar>().ToList(); }
    }

    public bool HasUnits
    {
        get { return Units.Count>0; }
    }

    public void Initialize()
    {
        // Sorted from highest to lowest world y, so index 0 is the top slot, matching the
        // top-first order of vertical unit lists.
        _positions = _positions
                     .OrderByDescending(x => x.transform.position.y)
                     .ToList();

        PositionateUnits();
    }

    public void SetBlink(bool isBlinking)
    {
        if (_blinkTweener == null)
        {
            return;
        }

        if (isBlinking)
        {
            _blinkTweener.enabled = true;
            _blinkTweener.PlayForward();
        }
        else
        {
            // Rewinds the tween and samples it at its start before disabling it, so the echelon is
            // left in its unblinked state instead of frozen mid-blink.
            _blinkTweener.ResetToBeginning();
            _blinkTweener.Sample(0f, true);
            _blinkTweener.enabled = false;
        }
    }

    public void AddUnit(UnitAvatar unit)
    {
        unit.transform.parent = transform;
    }

    public void RemoveUnit()
    {
        ShuffleUnits();
    }

    public void PositionateUnits()
    {
        // Avatars are ordered by where they are now, left to right for horizontal echelons and top
        // to bottom otherwise, so a dropped avatar's slot depends on where it was dropped.
        List<UnitAvatar> units = IsHorisontal ? Units.OrderBy(x => x.transform.position.x).ToList() : 
            Units.OrderByDescending(x => x.transform.position.y).ToList();
        int depth = _startDepth;

        if (_positionating == PositionateType.StaticAnchor)
        {
            // Avatar i snaps to anchor i; avatars beyond the number of anchors are not moved.
            for (int i = 0; i < _positions.Count; i++)
            {
                if (i < units.Count)
                {
                    Quaternion rotation =
                    Quaternion.Euler(new Vector3(0, 0,
                                                 UnityEngine.Random.Range(_rotationBorders.x,
                                                                          _rotationBorders.y)));
                    units[i].transform.position = _positions[i].position;
                    units[i].transform.rotation = rotation;
                    depth = units[i].SetDepth(depth);
                }
            }
        }
        else
        {
            // Splits the line from the first to the last anchor into units.Count + 1 equal steps
            // and puts avatar i at step i + 1, leaving both ends free. For example, ends at y 0
            // and y -4 with three avatars give a step of -1 and positions -1, -2 and -3. With no
            // avatars the divisor is 1 and the loop does nothing.
            Vector3 dir = (_positions[_positions.Count - 1].position - _positions[0].position) / (units.Count + 1);

            for (int i = 0; i < units.Count; i++)
            {
                Quaternion rotation =
                    Quaternion.Euler(new Vector3(0, 0,
                                                 UnityEngine.Random.Range(_rotationBorders.x,
                                                                          _rotationBorders.y)));
                Vector3 position = _positions[0].position + dir * (i + 1);
                units[i].transform.position = position;
                units[i].transform.rotation = rotation;
                depth = units[i].SetDepth(depth);
            }
        }
    }

    /// <summary>
    /// Same layout as PositionateUnits, but each avatar moves there through its GoToPosition
    /// coroutine instead of being set directly.
    /// </summary>
    public void ShuffleUnits()
    {
        List<UnitAvatar> units = IsHorisontal ? Units.OrderBy(x => x.transform.position.x).ToList() : 
            Units.OrderByDescending(x => x.transform.position.y).ToList();
        int depth = _startDepth;

        if (_positionating == PositionateType.StaticAnchor)
        {
            for (int i = 0; i < _positions.Count; i++)
            {
                if (i < units.Count)
                {
                    Quaternion rotation =
                    Quaternion.Euler(new Vector3(0, 0,
                                                 UnityEngine.Random.Range(_rotationBorders.x,
                                                                          _rotationBorders.y)));
                    depth = units[i].SetDepth(depth);
                    StartCoroutine(units[i].GoToPosition(_positions[i].position, rotation));
                }
            }
        }
        else
        {
            Vector3 dir = (_positions[_positions.Count - 1].position - _positions[0].position) / (units.Count + 1);

            for (int i = 0; i < units.Count; i++)
            {
                Quaternion rotation =
                    Quaternion.Euler(new Vector3(0, 0,
                                                 UnityEngine.Random.Range(_rotationBorders.x,
                                                                          _rotationBorders.y)));
                Vector3 position = _positions[0].position + dir * (i + 1);
                depth = units[i].SetDepth(depth);
                StartCoroutine(units[i].GoToPosition(position, rotation));
            }
        }
    }

    public void Clear()
    {
        UnitAvatar[] units = GetComponentsInChildren<UnitAvatar>();

        foreach (var unitAvatar in units)
        {
            // DestroyImmediate removes the avatars within this call, so a Units query right
            // afterwards no longer finds them; Destroy would only remove them at the end of the
            // frame.
            DestroyImmediate(unitAvatar.gameObject);
        }
    }
}

public class SquadFormationGUI : MonoBehaviour
{
    [SerializeField] private int _maxSize = 4;

    [SerializeField] private List<EchelonGUI> _echelons;

    [SerializeField] private UnitAvatar _unitAvatarPrefab;

    [SerializeField] private UILabel _factionTitle;

    [SerializeField] private SquadIcon _squadIcon;

    [SerializeField] private UISprite _factionIcon;

    [SerializeField] private GameObject _deadPrefab;

    [SerializeField] private GameObject _expObject;

    public event Action<UnitAvatar> OnUnitChangedPosition;

    public Squad Squad { get; private set; }

    public void Initialize(Squad squad, bool isChangable)
    {
        Squad = squad;

        if (_squadIcon != null)
        {
            _squadIcon.Initialize(squad);
        }

        if (_factionIcon != null)
        {
            _factionIcon.spriteName = GlobalSettings.CreateBigFactionIconName(squad.Player.Faction);
        }

        Clear();

        foreach (var unit in squad.Units)
        {
            // The prefab's local scale is reapplied to the new child after NGUITools.AddChild.
            Vector3 previousScale = _unitAvatarPrefab.transform.localScale;
            // The unit's stored echelon number indexes _echelons directly, so it must lie within
            // the list.
            var avatar =
                NGUITools.AddChild(_echelons[unit.XmlData.Echelon].gameObject, _unitAvatarPrefab.gameObject)
                         .GetComponent<UnitAvatar>();
            avatar.transform.localScale = previousScale;
            avatar.Initialize(unit, isInteractable : true);
			avatar.SetDrag(isChangable);
			avatar.DragStart += AvatarOnDragStart;
        }
			

        foreach (var echelonGUI in _echelons)
        {
            echelonGUI.Initialize();
            // Unsubscribing first keeps repeated Initialize calls from attaching OnUnitDragged
            // more than once to the same anchor.
            echelonGUI.Anchor.OnDragIn -= OnUnitDragged;
            echelonGUI.Anchor.OnDragIn += OnUnitDragged;
        }

        SetFactionTitile();
    }

    private void AvatarOnClick(GameObject avatarObject)
    {
        UnitAvatar avatar = avatarObject.GetComponent<UnitAvatar>();
        if (avatar != null && avatar.Unit != null)
        {
            WindowUnitInfo window = MapCore.InterfaceManager.ShowInterface<WindowUnitInfo>(false);
            if (window != null)
            {
				Debug.Log ("click");
                window.Initialize(new UnitContext()
                                      {
                                          Action = UnitAction.ReadOnly,
                                          Unit = avatar.Unit
                                      }, false);
            }
        }
    }

    private void AvatarOnDragStart(ControlledUIObject controlledUiObject)
    {
        // Drag highlighting only applies to a human player's squad.
        if (!Squad.Player.IsHuman)
        {
            return;
        }

        var avatar = controlledUiObject as UnitAvatar;

        if (avatar != null)
        {
            foreach (var echelon in _echelons)
            {
                // Echelons with fewer than Constants.EchelonSize avatars blink as possible drop
                // targets; OnUnitDragged stops the blinking after the drop.
                if (echelon.Units.Count < Constants.EchelonSize)
                {
                    echelon.SetBlink(true);
                }
            }
        }
    }

    public void CrutchForPremium()
    {
        List<UnitAvatar> avatars = _echelons.SelectMany(x => x.Units).ToList();

        foreach (var unitAvatar in avatars)
        {
            unitAvatar.ForceShowScull();
        }
    }

    public void ForcePushAdditionalData(List<UnitData> deadUnits, List<UnitData> leveledUnits)
    {
        List<UnitAvatar> avatars = _echelons.SelectMany(x => x.Units).ToList();

        foreach (var unitAvatar in avatars)
        {
            // A unit found in both lists shows only the skull, because the level-up check is
            // skipped once it matches a dead unit.
            if (deadUnits.Any(x => x == unitAvatar.Unit))
            {
                unitAvatar.ForceShowScull();
            }
            else if (leveledUnits.Any(x => x == unitAvatar.Unit))
            {
                Debug.Log("unit lvled " + unitAvatar.Unit.UnitOriginalData.SysName);
                unitAvatar.ForceShowLevelUp();
            }
        }
    }

    public void SetFactionTitile()
    {
        if (_factionTitle == null)
        {
            return;
        }

        // A human squad shows the squad's own name and any other shows its owning player's name.
        // The color comes from the owner's relation to the human player's faction.
        string key = Squad.Player.IsHuman ? Squad.GetLocalizedName() : Squad.Player.GetLocalizedName();
        _factionTitle.text = GlobalSettings.Localization.LocalizeString(key);
        FactionRelation relation = Squad.Player.GetRelation(MapCore.Map.HumanPlayer.Faction);
        _factionTitle.color = MapCore.MapColorPalette.GetSquadRelationColor(relation);
    }

    public void Clear()
    {
        var avatars = new List<UnitAvatar>();

        foreach (var echelon in _echelons)
        {
            avatars.AddRange(echelon.GetComponentsInChildren<UnitAvatar>());
        }

        foreach (var unitAvatar in avatars)
        {
            DestroyImmediate(unitAvatar.gameObject);
        }
    }

    public void ShowDeadEffect()
    {
        if (_deadPrefab == null)
        {
            return;
        }

        _deadPrefab.gameObject.SetActive(true);
    }


    public void OnUnitDragged(GameObject unit, DragAnchor oldAnchor, DragAnchor newAnchor)
    {
        // The drop target is the echelon whose anchor received the avatar, and it may be none of
        // this GUI's echelons.
        EchelonGUI newEchelon = _echelons.FirstOrDefault(x => x.Anchor == newAnchor);
        UnitAvatar avatar = unit.GetComponentInChildren<UnitAvatar>();
      

        if (newEchelon != null && newEchelon.Units.Count < Constants.EchelonSize)
        {
            // The avatar is moved only if it already belongs to one of these echelons; otherwise
            // it returns to its old position. OnUnitChangedPosition fires only when the anchor
            // actually changed.
            if (_echelons.Any(x => x.Units.Any(y => y == avatar)))
            {
                newEchelon.AddUnit(avatar);

                if (newAnchor != oldAnchor && OnUnitChangedPosition != null)
                {
                    OnUnitChangedPosition(avatar);
                }
            }
            else
            {
                StartCoroutine(avatar.MoveToOldPosition());
            }
        }

        // Runs after every drop, accepted or rejected: all echelons re-lay their avatars and stop
        // blinking.
        foreach (var echelon in _echelons)
        {
            echelon.ShuffleUnits();
            echelon.SetBlink(false);
        }
    }

    public void PushChangesToSquad()
    {
        if (Squad == null)
        {
            return;
        }

        // The list index of each echelon becomes the stored echelon number, the same mapping
        // Initialize reads from.
        for (int i = 0; i < _echelons.Count; i++)
        {
            List<UnitAvatar> units = _echelons[i].Units;

            foreach (var unitAvatar in units)
            {
                unitAvatar.Unit.XmlData.Echelon = i;
            }
        }
    }

    public void ShowExpIncrease(int exp)
    {
        if (_expObject == null)
        {
            return;
        }

        _expObject.gameObject.SetActive(true);
        UILabel expLabel = _expObject.GetComponentInChildren<UILabel>();
        // For example, an exp of 25 shows as +25.
        expLabel.text = "+" + exp.ToString();
    }
}
