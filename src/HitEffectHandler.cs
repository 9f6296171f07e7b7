using UnityEngine;

/// <summary>
/// The effect of a hit or an effect taken, shown at a point of the unit hit.
/// </summary>
public class HitEffectHandler : BattleEffect
{
    [SerializeField] private string _bindPoint = "DamageReciever";

    public string BindPoint
    {
        get { return _bindPoint; }
    }
}
