/*
 * Moves the projectile in a straight line at a fixed speed to an end point chosen by the hit type.
 * It then calls onHit, marks the response done and returns itself to the pool. Spawn only starts
 * the Fly coroutine, so callers learn of arrival through onHit or the Response.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A shot flying from the attacker: to the target when it hits, into the barricade when the cover takes it, past the target otherwise.
/// </summary>
public class Projectile : MonoBehaviour
{
    [SerializeField] private string _point = UnitView.WeaponPoint;
    [SerializeField] private float _speed = 30f;
    [SerializeField] private float _missDistance = 2f;

    public string Point
    {
        get { return _point; }
    }

    public void Spawn(UnitCombatController target, HitType hit, Action<HitType> onHit, Response response)
    {
        StartCoroutine(Fly(target, hit, onHit, response));
    }

    private IEnumerator Fly(UnitCombatController target, HitType hit, Action<HitType> onHit, Response response)
    {
        Vector3 start = transform.position;
        // A covered miss ends at the cover's hit position for the target's side; every other case
        // aims at the target's damage receiver.
        Vector3 end = hit == HitType.MissCovered && target.Covered
            ? target.Cover.HitPosition(target.Side).position
            : target.View.DamageRecieverTransform.position;
        if (hit == HitType.Miss || hit == HitType.Evade)
        {
            // Misses and evasions overshoot along the flight line, for example 2 units past the
            // receiver with the default _missDistance.
            end += (end - start).normalized * _missDistance;
        }
        // Duration is distance over speed: 15 units at 30 per second take 0.5 seconds.
        float duration = Vector3.Distance(start, end) / _speed;
        transform.LookAt(end);
        for (float time = 0f; time < duration; time += Time.deltaTime)
        {
            transform.position = Vector3.Lerp(start, end, time / duration);
            yield return null;
        }
        // The loop stops before time reaches duration, so the position is snapped to the exact
        // end.
        transform.position = end;
        Debug.Log(target.View.name + ": " + hit);
        onHit(hit);
        response.IsDone = true;
        Pool.ReturnToPool(gameObject);
    }
}
