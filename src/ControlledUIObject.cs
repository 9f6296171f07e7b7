/*
 * Widget that raises events on taps and on the start and end of a drag, and follows the pointer
 * while a drag is active. Clear removes every subscriber. GoToPosition is a coroutine that glides
 * the widget to a new place over _moveTime seconds.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Widget that reports taps and drags of itself, and can glide to a new place.
/// </summary>
public class ControlledUIObject : MonoBehaviour
{
	[SerializeField] private float _moveTime = 0.2f;

	public event Action<GameObject> Click;
	public event Action<ControlledUIObject> DragStart;
	public event Action<ControlledUIObject> DragEnd;

	public bool IsDragged { get; private set; }

	public virtual void OnClick()
	{
		if (Click != null)
		{
			Click(gameObject);
		}
	}

	public virtual void OnDragStart()
	{
		IsDragged = true;
		if (DragStart != null)
		{
			DragStart(this);
		}
	}

	/// <summary>
	/// Follows the finger while dragged.
	/// </summary>
	public void OnDrag(Vector2 delta)
	{
		if (IsDragged)
		{
			Camera camera = UICamera.currentCamera;
			// Converts to screen space, adds the pointer delta in pixels and converts back, so the
			// widget keeps its screen depth.
			transform.position = camera.ScreenToWorldPoint(camera.WorldToScreenPoint(transform.position) + new Vector3(delta.x, delta.y, 0f));
		}
	}

	public virtual void OnDragEnd()
	{
		IsDragged = false;
		if (DragEnd != null)
		{
			DragEnd(this);
		}
	}

	public virtual void Clear()
	{
		Click = null;
		DragStart = null;
		DragEnd = null;
	}

	public IEnumerator GoToPosition(Vector3 position, Quaternion rotation)
	{
		Vector3 start = transform.position;
		// Moves linearly, and the last step snaps exactly onto the target. The rotation is applied
		// only at the end and is not interpolated. A _moveTime of zero or less skips the loop and
		// snaps at once.
		for (float time = 0f; time < _moveTime; time += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, position, time / _moveTime);
			yield return null;
		}
		transform.position = position;
		transform.rotation = rotation;
	}
}
