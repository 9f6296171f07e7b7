/*
 * Slides a tab along one local axis as the pointer drags it. The drag distance becomes a factor of
 * the maximum offset, and the tab is placed on a smoothstep curve. Once the factor reaches the
 * threshold, a timed coroutine finishes the slide and raises DragSucceeded. Releasing earlier
 * animates the tab back and raises DragReset. Both animations set the block flag, which stops new
 * drags, and only the return animation clears it, so after a successful drag the tab stays blocked
 * until DragBlocked is reset from outside.
 */
using System;
using System.Collections;
using UnityEngine;

public class UIDraggableTab : MonoBehaviour
{
    public event Action DragStarted;
    public event Action DragSucceeded;
    public event Action DragReset;

    #region Fields
    [SerializeField]
    private bool _horizontal = true;

    [SerializeField]
    private float _maxumumOffset = 200.0f;

    [SerializeField]
    private float _dragTreshold = 0.7f;

    [SerializeField]
    private float _transitionTime = 2.0f;

    private Vector3 _touchStartedPosition;
    /// <summary>
    /// Captured at drag start, and every offset, including those used by both animations, is
    /// measured from it.
    /// </summary>
    private Vector3 _transformStartedPosition;
    private bool _dragStarted;
    private bool _dragBlocked;
    #endregion Fields

    public bool DragBlocked
    {
        get{return _dragBlocked; }
        set{ _dragBlocked = value;}
    }


    public void DragToEnd()
    {
        StartCoroutine(DragToEndRoutine());
    }

    private IEnumerator DragToEndRoutine()
    {
        _dragBlocked = true;
        float startedTime = Time.realtimeSinceStartup;
        float currentOffset = 0.0f;
        if (_horizontal)
            currentOffset = transform.localPosition.x - _transformStartedPosition.x;
        else
            currentOffset = transform.localPosition.y - _transformStartedPosition.y;

        // Resumes from the tab's current position, which is already smoothed. With offset 200 and
        // transition 2 s, a release at factor 0.7 left the tab at SmoothStep 0.784, which is 156.8
        // units. The animation therefore starts 1.568 s into its timeline.
        float currentFactor = currentOffset / _maxumumOffset;
        float relativeStartedTime = currentFactor * _transitionTime;

        while (true)
        {
            // Real time keeps the animation running even when the game's time scale is zero.
            float currentRelativeTime = Time.realtimeSinceStartup - startedTime;
            float currentTime = currentRelativeTime + relativeStartedTime;
            // Past the end the tab is pinned at the full offset, so it finishes at the exact
            // position whatever the frame timing.
            if (currentTime > _transitionTime)
            {
                AdjustTransform(1.0f);
                break;
            }

            AdjustTransform(currentTime / _transitionTime);
            yield return new WaitForEndOfFrame();
        }

        if (this.DragSucceeded != null)
            this.DragSucceeded();
    }


    public void DragToStart()
    {
        StartCoroutine(DragToStartRoutine());
    }

    private IEnumerator DragToStartRoutine()
    {
        _dragBlocked = true;
        float startedTime = Time.realtimeSinceStartup;
        float currentOffset = 0.0f;
        if (_horizontal)
            currentOffset = transform.localPosition.x - _transformStartedPosition.x;
        else
            currentOffset = transform.localPosition.y - _transformStartedPosition.y;

        float currentFactor = currentOffset / _maxumumOffset;
        // Mirrors the forward animation, running the factor down to zero. A tab at factor 0.3 gets
        // relativeStartedTime 1.4 s, so the first frame gives 2 - 0 - 1.4 = 0.6 s, which is factor
        // 0.3.
        float relativeStartedTime = _transitionTime - currentFactor * _transitionTime;

        while (true)
        {
            float currentRelativeTime = Time.realtimeSinceStartup - startedTime;
            float currentTime = _transitionTime - currentRelativeTime - relativeStartedTime;
            if (currentTime <= 0.0f)
            {
                AdjustTransform(0.0f);
                break;
            }

            AdjustTransform(currentTime / _transitionTime);
            yield return new WaitForEndOfFrame();
        }

        if (DragReset != null)
            DragReset();

        // Only the return path unblocks dragging.
        _dragBlocked = false;
    }

    #region CallbackCode
    void OnDragStart()
    {
        if (_dragBlocked)
            return;

        _touchStartedPosition = this.ScreenToLocal(UICamera.currentTouch.pos);
        _transformStartedPosition = transform.localPosition;
        _dragStarted = true;
        if (this.DragStarted != null)
            this.DragStarted();
    }
    void OnDrag()
    {
        if (!_dragStarted)
            return;

        if (_dragBlocked)
            return;

        Vector3 currentTouchLocalPosition = this.ScreenToLocal(UICamera.currentTouch.pos);
        float delta = 0.0f;
        if (_horizontal)
            delta = (currentTouchLocalPosition.x - _touchStartedPosition.x);
        else
            delta = (currentTouchLocalPosition.y - _touchStartedPosition.y);

        float deltaFactor = delta / _maxumumOffset;
        // Dragging backwards clamps to zero, so the tab never moves behind its rest position.
        if (deltaFactor < 0.0f)
            deltaFactor = 0.0f;

        if (deltaFactor >= _dragTreshold)
        {
            // Clearing the flag first makes later OnDrag calls and OnDragEnd ignore this drag, so
            // no return animation starts alongside the forward one.
            _dragStarted = false;
            DragToEnd();
        }
        else
            AdjustTransform(deltaFactor);
    }
    void OnDragEnd()
    {
        // A drag still marked active here never crossed the threshold, so the tab springs back.
        if (_dragStarted)
            DragToStart();

        _dragStarted = false;
    }
    #endregion CallbackCode

    private void AdjustTransform(float deltaFactor)
    {
        // SmoothStep clamps the factor to 0..1 and eases both ends, so position is not linear in
        // the factor.
        float lerpedOffset = Mathf.SmoothStep(0, _maxumumOffset, deltaFactor);
        Vector3 currentTransform = transform.localPosition;
        if (_horizontal)
            currentTransform.x = _transformStartedPosition.x + lerpedOffset;
        else
            currentTransform.y = _transformStartedPosition.y + lerpedOffset;
        transform.localPosition = currentTransform;
    }

    private Vector3 ScreenToLocal(Vector3 screen)
    {
        Vector3 worldPos = UICamera.currentCamera.ScreenToWorldPoint(screen);
        // Converts into the parent's space because localPosition is expressed there, which means
        // the tab needs a parent.
        return transform.parent.worldToLocalMatrix.MultiplyPoint(worldPos);
    }
}
