/*
 * Defines the journal tab kinds and the generic journal window, which holds a context value and a
 * list of allowed tabs. Initialize stores both and selects the default tab. SelectTab ignores tabs
 * that are not in the list, hides the previous tab and has the subclass create the new one. The
 * back button closes the journal through OnJournalExit, which hides the selected tab and starts
 * the close coroutine.
 */
using System.Collections.Generic;
using UnityEngine;

public enum JournalTab
{
	Overview,
	Buildings,
	Research,
	Units,
	Tavern,
	Factions,
	EmpireOverview,
	Quests
}

/// <summary>
/// Journal window: two papers, left and right, filled by the selected tab for the journal's context.
/// </summary>
public abstract class UIJournal<T> : BaseInterface
{
	[SerializeField] private PaperController _left;
	[SerializeField] private PaperController _right;

	private List<JournalTab> _tabs = new List<JournalTab>();

	public PaperController Left
	{
		get { return _left; }
	}

	public PaperController Right
	{
		get { return _right; }
	}

	public T ContextArg1 { get; private set; }

	public UIJournalTab SelectedTab { get; private set; }

	public JournalTab SelectedTabType { get; private set; }

	protected abstract UIJournalTab CreateTab(JournalTab tab);

	protected virtual void OnJournalExit()
	{
		SelectedTab.Hide();
		StartCoroutine(Close());
	}

	public void Initialize(T arg, List<JournalTab> tabs, JournalTab defaultTab)
	{
		ContextArg1 = arg;
		_tabs = tabs;
		SelectedTab = null;
		SelectTab(defaultTab);
	}

	public void SelectTab(JournalTab tab)
	{
		if (!_tabs.Contains(tab))
		{
			return;
		}
		if (SelectedTab != null)
		{
			SelectedTab.Hide();
		}
		SelectedTabType = tab;
		SelectedTab = CreateTab(tab);
	}

	public override void OnButtonBackPush()
	{
		OnJournalExit();
	}
}
