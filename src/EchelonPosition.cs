using UnityEngine;

/// <summary>
/// A place for one unit on an echelon of the battle field.
/// </summary>
public class EchelonPosition : MonoBehaviour
{
    public int Echelon { get; set; }
    public UnitCombatController Unit { get; set; }

    public bool IsFree
    {
        get { return Unit == null; }
    }
}
