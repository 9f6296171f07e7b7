/// <summary>
/// The notebook: the journal of the player's empire and of the factions he meets.
/// </summary>
public class NotebookWindowNGUI : UIJournalOverview
{
	public void Initialize()
	{
		Show(0);
	}

	public void Initialize(Player player)
	{
		Show(0, JournalTab.Factions, player.Faction.ToString());
	}
}
