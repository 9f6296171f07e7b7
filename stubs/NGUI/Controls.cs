// Stands in for NGUI's controls and input (EventDelegate, UIButton, UIToggle, UIProgressBar, UISlider, UIScrollBar, UIScrollView, UICamera): values and callbacks, no input device.
using System.Collections.Generic;
using UnityEngine;

public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback _callback;

	public EventDelegate(Callback callback)
	{
		_callback = callback;
	}

	public void Execute()
	{
		_callback();
	}

	/// <summary>
	/// Adds the callback again even when the list already holds it, unlike NGUI, which returns the
	/// delegate it already has.
	/// </summary>
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		var eventDelegate = new EventDelegate(callback);
		list.Add(eventDelegate);
		return eventDelegate;
	}

	public static void Execute(List<EventDelegate> list)
	{
		foreach (EventDelegate eventDelegate in list.ToArray()) eventDelegate.Execute();
	}
}

public class UIButton : MonoBehaviour
{
	public List<EventDelegate> onClick = new List<EventDelegate>();

	public bool isEnabled
	{
		get
		{
			Collider collider = GetComponent<Collider>();
			return enabled && (collider == null || collider.enabled);
		}
		set
		{
			Collider collider = GetComponent<Collider>();
			if (collider != null) collider.enabled = value; else enabled = value;
		}
	}

	public void OnClick()
	{
		if (isEnabled) EventDelegate.Execute(onClick);
	}
}

public class UIToggle : MonoBehaviour
{
	public static UIToggle current;

	private bool _value;

	public int group;
	public bool optionCanBeNone;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public bool value
	{
		get { return _value; }
		set
		{
			if (_value == value) return;
			if (value && group != 0)
			{
				foreach (UIToggle other in FindObjectsOfType<UIToggle>())
				{
					if (other != this && other.group == group) other.value = false;
				}
			}
			_value = value;
			UIToggle previous = current;
			current = this;
			EventDelegate.Execute(onChange);
			current = previous;
		}
	}

	public void OnClick()
	{
		if (enabled && (group == 0 || !_value || optionCanBeNone)) value = !value;
	}
}

public class UIProgressBar : MonoBehaviour
{
	private float _value = 1f;

	public UIWidget foregroundWidget;
	public UIWidget backgroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	public float value
	{
		get { return _value; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (_value == clamped) return;
			_value = clamped;
			ForceUpdate();
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>
	/// Only sets the fill amount of a sprite foreground; NGUI's progress bar also resizes other
	/// foregrounds and moves its thumb.
	/// </summary>
	public void ForceUpdate()
	{
		UISprite fill = foregroundWidget as UISprite;
		if (fill != null) fill.fillAmount = _value;
	}
}

public class UISlider : UIProgressBar
{
}

public class UIScrollBar : UIProgressBar
{
}

public class UIScrollView : MonoBehaviour
{
	private Vector2 _dragAmount;

	public UIProgressBar horizontalScrollBar;
	public UIProgressBar verticalScrollBar;

	private void Start()
	{
		if (horizontalScrollBar != null) EventDelegate.Add(horizontalScrollBar.onChange, UpdatePosition);
		if (verticalScrollBar != null) EventDelegate.Add(verticalScrollBar.onChange, UpdatePosition);
	}

	/// <summary>
	/// Only stores the clamped amount; NGUI's scroll view moves its panel's content here.
	/// </summary>
	public void SetDragAmount(float x, float y)
	{
		_dragAmount = new Vector2(Mathf.Clamp01(x), Mathf.Clamp01(y));
	}

	public void ResetPosition()
	{
		SetDragAmount(0f, 0f);
		UpdateScrollbars();
	}

	public void UpdatePosition()
	{
		SetDragAmount(horizontalScrollBar != null ? horizontalScrollBar.value : _dragAmount.x,
			verticalScrollBar != null ? verticalScrollBar.value : _dragAmount.y);
	}

	public void UpdateScrollbars()
	{
		if (horizontalScrollBar != null) horizontalScrollBar.value = _dragAmount.x;
		if (verticalScrollBar != null) verticalScrollBar.value = _dragAmount.y;
	}
}

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject current;
	}

	public static Camera currentCamera;
	public static MouseOrTouch currentTouch;

	private void Awake()
	{
		if (currentCamera == null) currentCamera = GetComponent<Camera>();
	}
}
