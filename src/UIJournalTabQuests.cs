/// <summary>
/// Runs the journal's quest tab: initializing wires the left quest list's selection to
/// OnQuestSelected, which opens a new right page for each non-null quest.
/// </summary>
public class UIJournalTabQuests : UIJournalTab<UIPaperQuestsList, int>
{
	public UIJournalTabQuests(PaperController left, PaperController right) : base(left, right)
    {
    }

	public void OnQuestSelected(Quest quest)
    {
        if (quest == null)
            return;

        var page = this.CreateRightPaper<UIPaperQuestInfo>();
        page.Initialize(quest);
    }

    protected override void OnInitialized(int arg1)
    {
        LeftPaperControl.QuestSelected += this.OnQuestSelected;
        LeftPaperControl.Initialize(arg1);
    }
}
