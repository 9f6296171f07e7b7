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

	public virtual void OnClick()
	{
		if (Click != null)
		{
			Click(gameObject);
		}
	}

	public virtual void OnDragStart()
	{
		if (DragStart != null)
		{
			DragStart(this);
		}
	}

	public virtual void OnDragEnd()
	{
		if (DragEnd != null)
		{
			DragEnd(this);
		}
	}

	/// <summary>
	/// Drags this object and drops it on the anchor object of that name, as a finger would.
	/// </summary>
	public void DropOn(string anchorName)
	{
		OnDragStart();
		GameObject anchor = GameObject.Find(anchorName);
		if (anchor != null)
		{
			anchor.SendMessage("OnDrop", gameObject, SendMessageOptions.DontRequireReceiver);
		}
		OnDragEnd();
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
		for (float time = 0f; time < _moveTime; time += Time.deltaTime)
		{
			transform.position = Vector3.Lerp(start, position, time / _moveTime);
			yield return null;
		}
		transform.position = position;
		transform.rotation = rotation;
	}
}
