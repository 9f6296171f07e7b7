using System.Linq;
using UnityEngine;

/// <summary>
/// THe only source of touch input in code:
/// Button, Squad - inherit from TCR.
/// </summary>
public abstract class TouchReciever : PoolComponent
{
	public const float LONG_PRESS_TIME = 2f;
	bool _pressed;
	float _pressedTime;
	bool _clicked;
	bool _longPressed;
	bool _longPressStarted;

	public float PressTimer
	{
		get
		{
			// Seconds since the last press-down, on real time so time scaling doesn't affect it;
			// before any press it counts from startup.
			return Time.realtimeSinceStartup - _pressedTime;
		}
	}
	
	public virtual void OnHover()
	{ }

	public void OnPress(bool isDown)
	{
		// Every press edge clears both long-press flags, so each new hold can fire
		// OnLongPressStart and OnLongPress again.
		_longPressed = false;
		_longPressStarted = false;
		if (isDown)
		{
			_pressedTime = Time.realtimeSinceStartup;
		}

		OnPressed( isDown );
		_pressed = isDown;
	}

	public virtual void OnPressed( bool isDown )
	{ }

	public virtual void OnClicked()
	{ }

	public void OnClick()
	{
		// Only FixedUpdate clears _clicked, so repeated OnClick calls within one physics step are
		// ignored.
		if ( _clicked )
			return;

		_clicked = true;
		
		// Uses the same threshold as FixedUpdate's OnLongPress, so a release after a long press
		// becomes OnLongClick.
		if( PressTimer > Constants.LongPressDelay )
		{
			OnLongClick();
		}
		else
		{
			OnClicked();
		}
	}

    public virtual void OnDoubleClick()
    { }

	public virtual void OnSelect( bool selected )
	{ }

	public virtual void OnLongClick()
	{ }

	public virtual void OnLongPressStart()
	{}

	public virtual void OnLongPress()
	{}

	public void FixedUpdate()
	{
		_clicked = false;
		// OnLongPressStart fires at most once per hold, and is skipped if the long-press delay is
		// already passed when checked.
		if (_pressed && !_longPressed)
		{
			if (PressTimer > Constants.LongPressDelay)
			{
				_longPressed = true;
				OnLongPress();
			}
			else if (!_longPressStarted && PressTimer > Constants.LongPressStartDelay)
			{
				_longPressStarted = true;
				OnLongPressStart();
			}
		}
	}
}
