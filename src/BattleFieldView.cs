/*
 * Builds a grid of EchelonPosition slots under this object on Awake and tracks which unit holds
 * each slot, the barricades spawned on the field and the barricade each unit is heading for. Units
 * take slots through RegisterUnit or Relocate. The movement methods return lists of world-space
 * waypoints for the caller to follow and move nothing themselves. GetInCover records the chosen
 * barricade for a unit, and FindCoverForUnit later takes that record once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle field as laid out in the scene: the places of both sides' echelons, the barricades, and the ways between them.
/// </summary>
public class BattleFieldView : MonoBehaviour
{
    [SerializeField] private float _echelonSpacing = 3f;
    [SerializeField] private float _positionSpacing = 2f;
    [SerializeField] private float _meleeDistance = 1f;

    private readonly List<EchelonPosition> _positions = new List<EchelonPosition>();
    private readonly List<CoverView> _covers = new List<CoverView>();
    private readonly Dictionary<UnitCombatController, CoverView> _coverTargets = new Dictionary<UnitCombatController, CoverView>();

    private void Awake()
    {
        // Adds one slot per echelon and index, echelon by echelon and lowest index first;
        // FindFreePosition searches in this list order.
        for (int echelon = 0; echelon < Constants.EchelonCount; echelon++)
        {
            for (int index = 0; index < Constants.EchelonSize; index++)
            {
                EchelonPosition position = new GameObject(string.Format("Echelon{0}_{1}", echelon, index)).AddComponent<EchelonPosition>();
                position.transform.parent = transform;
                position.transform.localPosition = SlotPosition(echelon, index);
                position.Echelon = echelon;
                _positions.Add(position);
            }
        }
    }

    /// <summary>
    /// The index is a float so that barricades can sit halfway between two unit slots.
    /// </summary>
    private Vector3 SlotPosition(int echelon, float index)
    {
        // Centres the grid on this object. With an EchelonSize of 3 and a spacing of 2, indexes 0,
        // 1 and 2 land at x = -2, 0 and 2; echelons spread along z in the same way, using the
        // echelon spacing.
        return new Vector3((index - (Constants.EchelonSize - 1) / 2f) * _positionSpacing, 0f, (echelon - (Constants.EchelonCount - 1) / 2f) * _echelonSpacing);
    }

    #region Units

    public EchelonPosition FindFreePosition(int echelon)
    {
        // Returns the lowest free index on that echelon, or null when the echelon is full or has
        // no slots.
        return _positions.FirstOrDefault(x => x.Echelon == echelon && x.IsFree);
    }

    public EchelonPosition RegisterUnit(int echelon, UnitCombatController unit)
    {
        // When the echelon is full, the unit is not placed and null is returned. The unit's own
        // EchelonPosition is not set here.
        EchelonPosition position = FindFreePosition(echelon);
        if (position != null)
        {
            position.Unit = unit;
        }
        return position;
    }

    public void PutOnSpawnPoint(UnitCombatController unit)
    {
        // Needs the unit's EchelonPosition to be set already; it moves the view onto the slot at
        // once instead of walking there.
        unit.EchelonPosition.Unit = unit;
        unit.View.transform.position = unit.EchelonPosition.transform.position;
    }

    public void RemoveUnit(UnitCombatController unit)
    {
        // Clears the slot only if it still holds this unit, so a slot another unit has already
        // taken is left alone. Any pending cover target of the unit is also dropped.
        if (unit.EchelonPosition != null && unit.EchelonPosition.Unit == unit)
        {
            unit.EchelonPosition.Unit = null;
        }
        _coverTargets.Remove(unit);
    }

    private bool Relocate(UnitCombatController unit, int echelon)
    {
        // Looks for a free slot before leaving the old one, so a failed move keeps the unit where
        // it was.
        EchelonPosition target = FindFreePosition(echelon);
        if (target == null)
        {
            return false;
        }
        RemoveUnit(unit);
        target.Unit = unit;
        unit.EchelonPosition = target;
        return true;
    }

    public List<Vector3> MoveUnit(int echelon, UnitCombatController unit)
    {
        List<Vector3> path = new List<Vector3>();
        // An empty path means the target echelon had no free slot and nothing changed.
        if (Relocate(unit, echelon))
        {
            path.Add(unit.EchelonPosition.transform.position);
        }
        return path;
    }

    /// <summary>
    /// The way to a place next to the target position, then onto it.
    /// </summary>
    public List<Vector3> FindPath(EchelonPosition from, EchelonPosition to)
    {
        Vector3 end = to.transform.position;
        // Stops _meleeDistance short of the target, on the side facing the mover. If both
        // positions are the same, normalized gives zero and approach equals end.
        Vector3 approach = end + (from.transform.position - end).normalized * _meleeDistance;
        return new List<Vector3> { approach, end };
    }

    #endregion

    #region Covers

    public CoverView SpawnCover(int echelon, int position = -1, string coverName = "Barricade")
    {
        if (position < 0)
        {
            // Picks the lowest gap on this echelon that has no barricade yet. Range yields
            // EchelonSize - 1 gaps, one between each pair of neighbouring slots. With no gap left
            // the result is -1 and no barricade is made. An explicit position skips this check.
            position = Enumerable.Range(0, Constants.EchelonSize - 1).Where(x => !_covers.Any(c => c.Echelon == echelon && c.Position == x)).DefaultIfEmpty(-1).First();
            if (position < 0)
            {
                return null;
            }
        }
        CoverView cover = new GameObject(coverName).AddComponent<CoverView>();
        cover.transform.parent = transform;
        // Adding 0.5 places the barricade midway between the slots at position and position + 1.
        cover.transform.localPosition = SlotPosition(echelon, position + 0.5f);
        cover.Echelon = echelon;
        cover.Position = position;
        _covers.Add(cover);
        return cover;
    }

    /// <summary>
    /// Picks the free barricade nearest to the unit on the echelon (its own by default) and gives the way behind it.
    /// </summary>
    public List<Vector3> GetInCover(UnitCombatController unit, int echelon = -1)
    {
        List<Vector3> path = new List<Vector3>();
        if (echelon < 0)
        {
            echelon = unit.Echelon;
        }
        Vector3 unitPosition = unit.View.transform.position;
        // Only barricades that have a Cover which is not occupied are candidates; the one nearest
        // to the unit's current view position wins.
        CoverView coverView = _covers.Where(x => x.Echelon == echelon && x.Cover != null && !x.Cover.Occupied)
            .OrderBy(x => Vector3.Distance(x.transform.position, unitPosition)).FirstOrDefault();
        // For another echelon, the unit must first get a free slot there. If it can't, or no
        // barricade is free, an empty path is returned and no target is recorded.
        if (coverView == null || (echelon != unit.Echelon && !Relocate(unit, echelon)))
        {
            return path;
        }
        // The recorded target is read and removed by FindCoverForUnit. The path ends at the
        // barricade's hide spot for the unit's side.
        _coverTargets[unit] = coverView;
        path.Add(coverView.GetHidePosition(unit.Side));
        return path;
    }

    public Cover FindCoverForUnit(UnitCombatController unit)
    {
        CoverView coverView;
        // Each recorded target is handed out once; a second call for the same unit returns null.
        if (!_coverTargets.TryGetValue(unit, out coverView))
        {
            return null;
        }
        _coverTargets.Remove(unit);
        return coverView.Cover;
    }

    #endregion
}
