using System;
using UnityEngine;

/// <summary>
/// Place a dragged widget can be dropped into; tells where it came from and where it went.
/// </summary>
public class DragAnchor : MonoBehaviour
{
	public Action<GameObject, DragAnchor, DragAnchor> OnDragIn;

	public void OnDrop(GameObject dragged)
	{
		ControlledUIObject controlled = dragged.GetComponent<ControlledUIObject>();
		if (controlled != null && !controlled.IsDragged)
		{
			return;
		}
		DragAnchor oldAnchor = dragged.transform.parent != null
			? dragged.transform.parent.GetComponentInParent<DragAnchor>()
			: null;
		if (OnDragIn != null)
		{
			OnDragIn(dragged, oldAnchor, this);
		}
	}

	public void ClearActions()
	{
		OnDragIn = null;
	}
}
