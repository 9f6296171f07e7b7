using UnityEngine;

/// <summary>
/// A quest's text, tasks and rewards; an offered side quest can be taken or declined here.
/// </summary>
public class UIPaperQuestInfo : UIPaperPage<Quest>
{
	[SerializeField] private QuestInfoPanelNGUI _panel;

	public QuestInfoPanelNGUI.ViewType View { get; set; }

	protected override void OnInitialized(Quest quest)
	{
		_panel.OnQuestDesided -= OnQuestDesided;
		_panel.OnQuestDesided += OnQuestDesided;
		_panel.Initialize(quest, quest.State == QuestState.Offered ? QuestInfoPanelNGUI.ViewType.Start : View, 0);
	}

	private void OnQuestDesided(bool accepted, Quest quest)
	{
		MapCore.QuestManager.DecideSideQuest(accepted, quest);
		GetComponentInParent<BaseInterface>().OnButtonBackPush();
	}

	public override void Cleanup()
	{
		_panel.OnQuestDesided -= OnQuestDesided;
		View = QuestInfoPanelNGUI.ViewType.Preview;
	}
}
