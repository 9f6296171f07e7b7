/*
 * Keeps one selected UISelector in a group. Select unmarks the previous selection, marks the new
 * one and raises SelectionChanged.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Selectors of which only one is selected at a time.
/// </summary>
public class SelectionGroup
{
	private readonly List<UISelector> _selectors = new List<UISelector>();

	public Action<UISelector> SelectionChanged;

	public UISelector Selected { get; private set; }

	public void AddSelector(UISelector selector)
	{
		_selectors.Add(selector);
	}

	public void DeleteSelector(UISelector selector)
	{
		_selectors.Remove(selector);
		if (Selected == selector)
		{
			Selected = null;
		}
	}

	public void Select(UISelector selector)
	{
		// Reselecting the current item skips the unmark, so its mark is not cleared and set again.
		if (Selected != null && Selected != selector)
		{
			Selected.SetMark(false);
		}
		Selected = selector;
		selector.SetMark(true);
		if (SelectionChanged != null)
		{
			SelectionChanged(selector);
		}
	}
}
