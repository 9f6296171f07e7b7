/*
 * Plays named animation states on this transform and on an optional UI widget's alpha. PlayTween
 * looks up a state name in EnableStates, ignoring case, stops a running Tween and then runs Tween
 * for the match. Tween works out each channel's real start value, skips channels already close to
 * their end, then drives position, scale and alpha along their curves in unscaled time. At the end
 * it snaps each moving channel to its end value. TweenInProgress is true only while the
 * interpolation runs, so other components can poll it to wait for an animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ControllableTween : MonoBehaviour 
{
    /// <summary>
    /// True from the first interpolated frame until the final values are set; it stays false when
    /// Tween exits early because nothing needs to move.
    /// </summary>
    public bool TweenInProgress { get; private set; }
    [SerializeField] private UIWidget _tweenWidget;

    [System.Serializable]
    public class StateSettings
    {
        public string State;
        /// <summary>
        /// Only the last entry of each TweenType takes effect, because each later match overwrites
        /// that channel's flag and settings.
        /// </summary>
        public List<TweenSettings> TweenSettings;
        public float Time;
    }

    [System.Serializable]
    public class TweenSettings
    {
        public TweenType TweenType;
        public Vector3 Start;
        public Vector3 End;
        public AnimationCurve Curve;
        /// <summary>
        /// When true, the tween starts from the current position, scale or alpha instead of Start.
        /// </summary>
        public bool Continue = true;

        /// <summary>
        /// Filled in by Tween at the start of each run; for Alpha only its x component is used.
        /// </summary>
        public Vector3 RealStartValue { get; set; }
    }

    public bool BlockZ;
    /// <summary>
    /// When set, LocalPos values act as an offset from this point's on-screen position, projected
    /// from fromCamera into toCamera.
    /// </summary>
    public Transform offsetPoint;
    public Camera fromCamera;
    public Camera toCamera;
    public List<StateSettings> EnableStates;

    public IEnumerator PlayTween(string state)
    {
        state = state.ToLower();

        if (TweenInProgress)
        {
            // The string overload of StopCoroutine only stops coroutines that were started by
            // name, which is why Tween is started with StartCoroutine("Tween", ...) below.
            StopCoroutine("Tween");
            TweenInProgress = false;
            yield return new WaitForEndOfFrame();
        }

        // If no state matches, the coroutine ends without animating anything; a state with a null
        // State name would throw here.
        var settings = EnableStates.FirstOrDefault(x => x.State.ToLower() == state);
        if (settings != null)
        {
            yield return StartCoroutine("Tween", settings);
        }
    }

    public IEnumerator Tween(StateSettings settings)
    {
        var coordTweenNeeded = false;
        var scaleTweenNeeded = false;
        var alphaTweenNeeded = false;
        TweenSettings scaleTween = null,
            alphaTween = null,
            coordTween = null;

        foreach (var tweenSetting in settings.TweenSettings)
        {
            if (tweenSetting.TweenType == TweenType.LocalPos)
            {
                tweenSetting.RealStartValue = tweenSetting.Continue
                    ? transform.localPosition
                    : tweenSetting.Start;
                // Position counts as needing a tween only if start and end are more than 0.1 units
                // apart, so the thresholds differ per channel: 0.1 here, 0.05 alpha, 0.01 scale.
                coordTweenNeeded = (tweenSetting.RealStartValue - tweenSetting.End).magnitude > 0.1f;
                coordTween = tweenSetting;
                continue;
            }
            if (tweenSetting.TweenType == TweenType.Alpha)
            {
                // Alpha settings are ignored entirely when no widget is assigned, so alphaTween
                // stays null and alphaTweenNeeded stays false.
                if (_tweenWidget != null)
                {
                    // Alpha is carried in the x component of Start and End.
                    var startAlpha = tweenSetting.Continue ? _tweenWidget.alpha : tweenSetting.Start.x;
                    alphaTweenNeeded = System.Math.Abs(tweenSetting.End.x - startAlpha) > 0.05f;
                    var alphaVector = new Vector3(startAlpha, 0, 0);
                    tweenSetting.RealStartValue = alphaVector;
                    alphaTween = tweenSetting;    
                }
                continue;
            }
            if (tweenSetting.TweenType == TweenType.Scale)
            {
                tweenSetting.RealStartValue = tweenSetting.Continue
                    ? transform.localScale
                    : tweenSetting.Start;
                scaleTweenNeeded = (tweenSetting.RealStartValue - tweenSetting.End).magnitude > 0.01f;
                scaleTween = tweenSetting;
            }
        }

        if (!coordTweenNeeded && !alphaTweenNeeded && !scaleTweenNeeded)
        {
            yield break;
        }

        TweenInProgress = true;
        var t = 0f;
        // If Time is zero or less, the loop never runs and the final block sets the end values at
        // once.
        while (t < settings.Time)
        {
            // Example: Time 0.5 and t 0.2 give nt 0.4, and each curve is sampled at 0.4. The first
            // frame has t 0, so start values are applied before the first yield.
            var nt = Mathf.Clamp01(t / settings.Time);
            if (coordTweenNeeded)
            {
                var offset = Vector3.Lerp(coordTween.RealStartValue, coordTween.End, coordTween.Curve.Evaluate(nt));
                if (offsetPoint == null)
                {
                    if (BlockZ)
                    {
                        offset.z = 0;
                    }
                    transform.localPosition = offset;
                }
                else
                {
                    // The offset point's viewport position in fromCamera is turned into a world
                    // point in toCamera, then into the parent's local space, so the object follows
                    // that point while the curve value is added on top.
                    Vector3 gameViewport = fromCamera.WorldToViewportPoint(offsetPoint.position);
					Vector3 screenInitialPosition = toCamera.ViewportToWorldPoint(gameViewport);
                    if (BlockZ)
                    {
                        // With an offset point, BlockZ keeps the object's own world depth; without
                        // one, BlockZ zeroes the local z.
                        screenInitialPosition.z = transform.position.z;
                    }
                    transform.localPosition = transform.parent.InverseTransformPoint(screenInitialPosition) + offset;
                }
            }

            if (scaleTweenNeeded)
            {
                transform.localScale = Vector3.Lerp(scaleTween.RealStartValue, scaleTween.End,
                    scaleTween.Curve.Evaluate(nt));
            }
            if (alphaTweenNeeded)
            {
                if (alphaTween.RealStartValue.x < alphaTween.End.x) //raise
                {
                    _tweenWidget.alpha = Mathf.Lerp(alphaTween.RealStartValue.x, alphaTween.End.x, alphaTween.Curve.Evaluate(nt));
                }
                else // lower
                {
                    _tweenWidget.alpha = Mathf.Lerp(alphaTween.RealStartValue.x, alphaTween.End.x, alphaTween.Curve.Evaluate(nt));
                }
            }
            yield return null;
            // Unscaled time keeps the animation running when Time.timeScale is 0.
            t += Time.unscaledDeltaTime;
        }

        // The loop stops before nt reaches 1, so the end values are set here explicitly.
        if (coordTweenNeeded)
        {
            if (offsetPoint == null)
            {
                transform.localPosition = coordTween.End;
            }
            else
            {
                Vector3 screenFinalPosition = toCamera.ViewportToWorldPoint(fromCamera.WorldToViewportPoint(offsetPoint.position));
                if (BlockZ)
                {
                    screenFinalPosition.z = transform.position.z;
                }
                transform.localPosition = transform.parent.InverseTransformPoint(screenFinalPosition) + coordTween.End;
            }
        }
        if (scaleTweenNeeded)
        {
            transform.localScale = scaleTween.End;
        }
        if (alphaTweenNeeded)
        {
            _tweenWidget.alpha = alphaTween.End.x;
        }

        TweenInProgress = false;
    }
}
