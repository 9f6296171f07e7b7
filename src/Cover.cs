/*
 * A cover holds at most one unit and records its occupant by reference. Its protection rating and
 * echelon come from battle data. It also links itself into its view so the view can reach it, and
 * it asks the view for the bullet hit point for a given side.
 */
using UnityEngine;

public class Cover
{
    public Cover(BattleData.CoverData data, CoverView coverView)
    {
        DefenceFactor = data.ProtectionRating;
        Echelon = data.Echelon;
        _coverView = coverView;
        coverView.Cover = this;
    }

    public bool Occupied
    {
        get
        {
            return _unitInCover != null;
        }
    }

    public int Echelon { get; private set; }
    public float DefenceFactor { get; private set; }

    private UnitCombatController _unitInCover;
    private CoverView _coverView;

    public void Occupy(UnitCombatController unit)
    {
        _unitInCover = unit;
    }

    public void Free()
    {
        _unitInCover = null;
    }

    public Transform HitPosition(UnitBattleSide side)
    {
        return _coverView.GetBulletPosition(side);
    }
}
