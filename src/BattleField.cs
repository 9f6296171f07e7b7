/*
 * Keeps a fixed set of Echelon objects, one per index from 0 to Constants.EchelonCount - 1, and
 * sends each unit or cover to the echelon matching its own Echelon value. Every per-echelon call
 * first checks the index with EchelonIsNotSupported. An index outside the range gives false, null,
 * an empty list or "full" rather than an exception. Side queries either gather units from all
 * echelons or look inside one.
 */
using System.Collections.Generic;
using System.Linq;

public class BattleField
{
    public BattleField()
    {
        // The list position is the echelon index, so the loop must fill every slot before any
        // PutUnit or PutCover call indexes into it.
        _echelons = new List<Echelon>(Constants.EchelonCount);
        for (int i = 0; i < Constants.EchelonCount; i++)
        {
            _echelons.Add(new Echelon());
        }
    }

    private List<Echelon> _echelons;

    public void PrintAllUnits()
    {
        for(int i = 0; i < _echelons.Count; i++)
        {
            UnityEngine.Debug.LogWarning("**** ECHELON " + i + " *****");
            foreach (var unit in _echelons[i].Units)
            {
                UnityEngine.Debug.Log(unit.Data.Name + " " + unit.Echelon);
            }
        }
    }

    public bool PutCover(Cover cover)
    {
        if (EchelonIsNotSupported(cover.Echelon))
        {
            return false;
        }
        // The echelon refuses the cover once it already holds EchelonSize - 1 covers, and that
        // false is passed back to the caller.
        return _echelons[cover.Echelon].RegisterCover(cover);
    }

    public bool PutUnit(UnitCombatController unit)
    {
        if(EchelonIsNotSupported(unit.Echelon))
        {
            return false;
        }
        // unit.Echelon is read at call time, so RemoveUnit finds the unit only if the unit still
        // reports the same echelon.
        return _echelons[unit.Echelon].RegisterUnit(unit);
    }

    public bool RemoveUnit(UnitCombatController unit)
    {
        if (EchelonIsNotSupported(unit.Echelon))
        {
            return false;
        }
        return _echelons[unit.Echelon].UnregisterUnit(unit);
    }

    public List<UnitCombatController> GetUnitsBySide(UnitBattleSide side)
    {
        List<UnitCombatController> result = new List<UnitCombatController>();
        foreach(var echelon in _echelons)
        {
            // Dead units are included, unlike in HasUnitsBySide, and the results come in echelon
            // order starting from 0.
            result.AddRange(echelon.Units.Where(x => x.Side == side).ToList());
        }
        return result;
    }

    public bool HasUnitsBySide(int echelon, UnitBattleSide side)
    {
        if(EchelonIsNotSupported(echelon))
        {
            return false;
        }
        foreach (var unit in _echelons[echelon].Units)
        {
            // A unit counts only if it is on the side and still alive, so an echelon holding only
            // dead units of that side gives false.
            if (unit.Side == side && unit.Data.IsAlive)
            {
                return true;
            }
        }
        return false;
    }

    public Cover GetFreeCover(int echelon)
    {
        if (EchelonIsNotSupported(echelon))
        {
            return null;
        }
        return _echelons[echelon].GetCover();
    }

    public bool HasFreeCover(int echelon)
    {
        if (EchelonIsNotSupported(echelon))
        {
            return false;
        }
        return _echelons[echelon].HasFreeCover();
    }

    public List<UnitCombatController> GetUnits(int echelon)
    {
        if(EchelonIsNotSupported(echelon))
        {
            return new List<UnitCombatController>();
        }
        // This is the echelon's own list, not a copy, so changing it changes what that echelon
        // holds.
        return _echelons[echelon].Units;
    }

    public bool EchelonIsNotSupported(int echelon)
    {
        // With three echelons, for example, the valid indices are 0, 1 and 2, and both -1 and 3
        // are rejected.
        if(echelon < 0 || echelon >=_echelons.Count)
        {
            return true;
        }
        return false;
    }

    public bool IsEchelonFull(int echelon)
    {
        if(EchelonIsNotSupported(echelon))
        {
            // An unsupported index is reported as full, so callers that check fullness never try
            // to place a unit there.
            return true;
        }
        return _echelons[echelon].Units.Count >= Constants.EchelonSize;
    }
}
