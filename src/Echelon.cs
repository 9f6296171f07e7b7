/*
 * Holds one echelon's units and covers, capped at Constants.EchelonSize units and one fewer cover.
 * Covers are handed out as the first unoccupied one in registration order. Removing a unit also
 * frees its cover and clears the unit's link to it.
 */
using System.Collections.Generic;
using System.Linq;

public class Echelon
{
    private List<UnitCombatController> _units = new List<UnitCombatController>(Constants.EchelonSize);
    private List<Cover> _covers = new List<Cover>(Constants.EchelonSize - 1);

    public List<UnitCombatController> Units
    {
        get
        {
            return _units;
        }
    }

    public bool RegisterUnit(UnitCombatController unit)
    {
        // This rejects a duplicate registration as well as any registration once the echelon is at
        // capacity.
        if(Units.Contains(unit) || Units.Count >= Constants.EchelonSize)
        {
            return false;
        }
        _units.Add(unit);
        return true;
    }

    public bool UnregisterUnit(UnitCombatController unit)
    {
        if(!Units.Contains(unit))
        {
            return false;
        }
        _units.Remove(unit);
        // Freeing the cover here lets GetCover hand it out again.
        if(unit.Covered)
        {
            unit.Cover.Free();
            unit.Cover = null;
        }
        return true;
    }

    public bool RegisterCover(Cover c)
    {
        // For example, with an EchelonSize of 4 the echelon accepts three covers.
        if(_covers.Count >= Constants.EchelonSize - 1)
        {
            return false;
        }
        _covers.Add(c);
        return true;
    }

    public Cover GetCover()
    {
        // This returns null when no cover is free, and it does not occupy the cover, so the caller
        // must call Occupy itself.
        return _covers.FirstOrDefault(x => !x.Occupied);
    }

    public bool HasFreeCover()
    {
        return _covers.Any(x => !x.Occupied);
    }
}
