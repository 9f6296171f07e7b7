/// <summary>
/// Journal tab with a station's buildings on the left and a building's story on the right.
/// </summary>
public class UIJournalTabStationBuildings : UIJournalTab<UIPaperStationBuildings, Station>
{
	public UIJournalTabStationBuildings(PaperController left, PaperController right) : base(left, right)
	{
	}

	protected override void OnInitialized(Station arg1)
	{
		LeftPaperControl.StorySelected += OnStorySelected;
		LeftPaperControl.Initialize(arg1);
	}

	private void OnStorySelected(BuildingOriginalData building)
	{
		CreateRightPaper<UIPageBuildingStory>().Initialize(building);
	}
}
