using System.Collections;
using UnityEngine;

/// <summary>
/// Plays a unit's animations by type and tells how long they take; the animation playing is kept as state.
/// </summary>
[RequireComponent(typeof(Animation))]
public class UnitAnimationController : MonoBehaviour
{
    [SerializeField] private float _actionDelayShare = 0.5f;
    [SerializeField] private float _rotationTime = 0.25f;

    private Animation _animation;

    public UnitAnimationType Current { get; private set; }

    private void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    public void PlayAnimation(UnitAnimationType type, float speed = 1f)
    {
        Current = type;
        AnimationState state = _animation[type.ToString()];
        if (state != null)
        {
            state.speed = speed;
            _animation.Play(type.ToString());
        }
    }

    public float AnimationLength(UnitAnimationType type)
    {
        AnimationState state = _animation[type.ToString()];
        return state != null ? state.length / state.speed : 0f;
    }

    /// <summary>
    /// Time from the start of the animation to the moment the action (shot, blow, cast) happens.
    /// </summary>
    public float ActionDelayForAnimation(UnitAnimationType type)
    {
        return AnimationLength(type) * _actionDelayShare;
    }

    public IEnumerator RotateTo(Vector3 position)
    {
        Vector3 direction = position - transform.position;
        direction.y = 0f;
        if (direction.sqrMagnitude <= 0f)
        {
            yield break;
        }
        Quaternion start = transform.rotation;
        Quaternion end = Quaternion.LookRotation(direction);
        for (float time = 0f; time < _rotationTime; time += Time.deltaTime)
        {
            transform.rotation = Quaternion.Slerp(start, end, time / _rotationTime);
            yield return null;
        }
        transform.rotation = end;
    }
}
