using System.Collections.Generic;

/// <summary>
/// The quest journal: the list of quests, or one quest that started, ended or is offered.
/// </summary>
public class QuestOverviewWindowNGUI : UIJournal<int>
{
	protected override UIJournalTab CreateTab(JournalTab tab)
	{
		var quests = new UIJournalTabQuests(Left, Right);
		quests.Initialize(ContextArg1);
		return quests;
	}

	public void Initialize(Quest quest, QuestInfoPanelNGUI.ViewType viewType)
	{
		Initialize(0, new List<JournalTab> { JournalTab.Quests }, JournalTab.Quests);
		if (quest != null)
		{
			UIPaperQuestInfo page = SelectedTab.CreateRightPaper<UIPaperQuestInfo>();
			page.View = viewType;
			page.Initialize(quest);
		}
	}
}
