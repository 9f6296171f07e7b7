using UnityEngine;

/// <summary>
/// A barricade on the battle field: the spot a unit hides at behind it and the points shots hit it at.
/// </summary>
[RequireComponent(typeof(SpawnController))]
public class CoverView : MonoBehaviour
{
    [SerializeField] private float _hideDistance = 0.7f;

    private Transform _attackerBulletPoint;
    private Transform _defenderBulletPoint;

    public Cover Cover { get; set; }
    public int Echelon { get; set; }
    public int Position { get; set; }

    private void Awake()
    {
        _attackerBulletPoint = CreatePoint("AttackerBulletPoint", new Vector3(0f, 0.5f, 0.3f));
        _defenderBulletPoint = CreatePoint("DefenderBulletPoint", new Vector3(0f, 0.5f, -0.3f));
    }

    private Transform CreatePoint(string pointName, Vector3 localPosition)
    {
        Transform point = new GameObject(pointName).transform;
        point.parent = transform;
        point.localPosition = localPosition;
        return point;
    }

    /// <summary>
    /// The face of the barricade turned to the enemies of a unit of the side hiding behind it.
    /// </summary>
    public Transform GetBulletPosition(UnitBattleSide side)
    {
        return side == UnitBattleSide.Attacker ? _attackerBulletPoint : _defenderBulletPoint;
    }

    public Vector3 GetHidePosition(UnitBattleSide side)
    {
        return transform.position + (side == UnitBattleSide.Attacker ? Vector3.back : Vector3.forward) * _hideDistance;
    }
}
