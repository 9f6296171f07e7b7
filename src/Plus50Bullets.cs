/*
 * Replays the serialized tween from its beginning on the next Update after any code sets the
 * shared static start flag.
 */
using UnityEngine;

public class Plus50Bullets : MonoBehaviour
{
    public static bool start;

    [SerializeField]
    private UITweener _tween;

    private void Update()
    {
        if (!start)
            return;

        start = false;
        _tween.ResetToBeginning();
        _tween.PlayForward();
    }
}
