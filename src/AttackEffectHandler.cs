using UnityEngine;

/// <summary>
/// The flash of an attack at the attacker's weapon, and the pace of the projectiles it sends.
/// </summary>
public class AttackEffectHandler : BattleEffect
{
    [SerializeField] private string _point = UnitView.WeaponPoint;
    [SerializeField] private float _projectilesDelay = 0.1f;
    [SerializeField] private float _projectilesSpawnPeriod = 0.15f;

    public string Point
    {
        get { return _point; }
    }

    public float ProjectilesDelay
    {
        get { return _projectilesDelay; }
    }

    public float ProjectilesSpawnPeriod
    {
        get { return _projectilesSpawnPeriod; }
    }
}
