/*
 * Lists the offered side quests, each shown with the start view, followed by the active quests
 * with the preview view, one quest per item slot. Slots beyond the quest count are hidden, and
 * quests beyond the slot count get no slot. Clicking an item raises QuestSelected with its quest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The quests offered to the player and those he follows.
/// </summary>
public class UIPaperQuestsList : UIPaperPage<int>
{
	[SerializeField] private List<QuestListItem> _items;

	public event Action<Quest> QuestSelected;

	protected override void OnInitialized(int arg)
	{
		var quests = MapCore.QuestManager.SideQuests.Select(x => new KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType>(x, QuestInfoPanelNGUI.ViewType.Start))
			.Concat(MapCore.QuestManager.ActiveQuests.Select(x => new KeyValuePair<Quest, QuestInfoPanelNGUI.ViewType>(x, QuestInfoPanelNGUI.ViewType.Preview)))
			.ToList();
		for (int i = 0; i < _items.Count; i++)
		{
			// Each slot is cleared before it is reused or hidden.
			_items[i].Clear();
			_items[i].gameObject.SetActive(i < quests.Count);
			if (i < quests.Count)
			{
				_items[i].Initialize(quests[i].Key, quests[i].Value, i);
				_items[i].QuestClick += OnQuestClick;
			}
		}
	}

	private void OnQuestClick(QuestListItem item)
	{
		if (QuestSelected != null)
		{
			QuestSelected(item.Quest);
		}
	}

	public override void Cleanup()
	{
		foreach (var item in _items)
		{
			item.Clear();
		}
		QuestSelected = null;
	}
}
