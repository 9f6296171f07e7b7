/*
 * Coroutines that grow the object to unit scale or shrink it to zero over _duration, starting from
 * its current scale; instant skips the animation.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Brings an object onto the field and takes it off, growing or shrinking it.
/// </summary>
public class SpawnController : MonoBehaviour
{
    [SerializeField] private float _duration = 0.3f;

    public IEnumerator Spawn(bool instant = false)
    {
        yield return StartCoroutine(ScaleTo(Vector3.one, instant));
    }

    public IEnumerator Despawn(bool instant)
    {
        yield return StartCoroutine(ScaleTo(Vector3.zero, instant));
    }

    private IEnumerator ScaleTo(Vector3 scale, bool instant)
    {
        Vector3 start = transform.localScale;
        // The fraction stays below one inside the loop, so the last line snaps to the target.
        // Example: with 0.3 s duration and 0.1 s frames, the scale goes 0, 1/3, 2/3, then 1.
        for (float time = 0f; !instant && time < _duration; time += Time.deltaTime)
        {
            transform.localScale = Vector3.Lerp(start, scale, time / _duration);
            yield return null;
        }
        transform.localScale = scale;
    }
}
