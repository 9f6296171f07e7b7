/*
 * Runs the journal's faction tab. The left page lists factions, and each selection opens a new
 * right page showing the chosen player's faction. Reputation changes on that page refresh the left
 * list.
 */
using Metro2033.Gui.Controls;

public class UIJournalTabFactions : UIJournalTab<UIPaperFactionList, int>
{
    public UIJournalTabFactions(PaperController left, PaperController right) : base(left, right)
    {
    }

    protected override void OnInitialized(int arg1)
    {
        this.LeftPaperControl.FactionSelected += this.OnFactionSelected;
        this.LeftPaperControl.Initialize(arg1);
    }

    public override void AcceptAdditionalArguments(string args)
    {
        // A null or empty argument leaves the current selection unchanged.
        if (!string.IsNullOrEmpty(args))
            LeftPaperControl.SelectFaction(args);
    }

    private void OnFactionSelected(Player player)
    {
        // Each selection builds a new right page and subscribes to its reputation event.
        var page = this.CreateRightPaper<UIPaperFactionInfo>();
        page.OnReputationChanged += this.OnReputationChanged;
        page.Initialize(player.Faction);
    }

    private void OnReputationChanged(Faction faction)
    {
        this.LeftPaperControl.RefreshList(faction);
    }
}
