/// <summary>
/// Journal tab with the player's stations and their state.
/// </summary>
public class UIJournalTabEmpireOverview : UIJournalTab<UIPaperEmpireOverview, int>
{
	public UIJournalTabEmpireOverview(PaperController left, PaperController right) : base(left, right)
	{
	}

	protected override void OnInitialized(int arg1)
	{
		LeftPaperControl.Initialize(arg1);
	}
}
