/*
 * Registers with a selection group and asks it to select this widget, but only while enabled and
 * after a group has been given. SetMark records the selection state and shows or hides the mark
 * object.
 */
using UnityEngine;

/// <summary>
/// Makes a widget selectable within a <see cref="SelectionGroup"/>.
/// </summary>
public class UISelector : MonoBehaviour
{
	[SerializeField] private GameObject _mark;

	private SelectionGroup _group;

	public bool Enabled { get; set; }

	public bool IsSelected { get; private set; }

	public void PushSelectionGroup(SelectionGroup group)
	{
		_group = group;
		group.AddSelector(this);
	}

	public void Select()
	{
		if (Enabled && _group != null)
		{
			_group.Select(this);
		}
	}

	public void SetMark(bool isSelected)
	{
		IsSelected = isSelected;
		_mark.SetActive(isSelected);
	}
}
