/*
 * Turns NGUI press events into click, long click, long press and tap end events. OnPress records
 * the start time and position, Update raises LongPress once after a quarter second of holding, and
 * on release the elapsed time picks a long or short click if the touch stayed near its start.
 */
using System;
using UnityEngine;

public class UITouchReciever : MonoBehaviour
{
    public event Action Click;
    public event Action LongPress;
    public event Action LongClick;
    public event Action TapEnded;

    /// <summary>
    /// Pixel distance within which a release still counts as a click.
    /// </summary>
    private int _clickTreshHold = 40;

    /// <summary>
    /// Seconds of holding that separate a short click from a long one.
    /// </summary>
    private float _clickTime = 0.25f;

    private float _tapStartTime;

    private Vector2 _tapStartPosVector2;

    private bool _isPressed = false;
    private bool _isLongPressed = false;

    private void Update()
    {
        if (_isPressed && !_isLongPressed)
        {
            // Real time is used, so the timings ignore Time.timeScale.
            if (Time.realtimeSinceStartup - _tapStartTime > _clickTime)
            {
                OnLongPress();
            }
        }
    }

    public void OnPress(bool pressed)
    {
        if (pressed && !_isPressed && UICamera.currentTouch != null)
        {

            _tapStartTime = Time.realtimeSinceStartup;
            _tapStartPosVector2 = UICamera.currentTouch.pos;
            _isPressed = true;

        }
        else
        {
            if (AboveClickPosition())
            {
                // E.g. a release after 0.3 seconds raises LongClick, after 0.2 seconds Click.
                if ((Time.realtimeSinceStartup - _tapStartTime) > _clickTime)
                {
                    OnLongClick();
                }
                else
                {
                    OnShortClick();
                }
            }
            _isPressed = false;
            OnTapEnded();
        }
        // Reset on every call so the next hold can raise LongPress again.
        _isLongPressed = false;
    }

    private bool AboveClickPosition()
    {
        if (UICamera.currentTouch == null)
            return false;

        return (_tapStartPosVector2 - UICamera.currentTouch.pos).magnitude < _clickTreshHold;
    }

    public void OnTapEnded()
    {
        if (TapEnded != null)
            TapEnded();
    }

    public void OnLongClick()
    {
        if (LongClick != null)
        {
            LongClick();
        }
    }

    public void OnLongPress()
    {
        // Set before raising the event so Update raises it only once per hold.
        _isLongPressed = true;
        if (LongPress != null)
        {
            LongPress();
        }
    }

    public void OnShortClick()
    {
        if (Click != null)
        {
            Click();
        }
    }
}
