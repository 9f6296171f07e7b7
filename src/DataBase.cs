/// <summary>
/// Builds and holds one campaign's data stores. Every store except map transitions is constructed
/// from the campaign index passed in. All are set once in the constructor and cannot be reassigned
/// from outside.
/// </summary>
public class DataBase
{
	public UnitDataBase Units { get; private set; }

	public AbilityDataBase Abilities { get; private set; }

	public BuildingDataBase Buildings { get; private set; }

	public TechnologyDataBase Technologies { get; private set; }

	public SpawnDataBase Spawns { get; private set; }

	public SquadPresetDataBase Squads { get; private set; }

	public NewsDataBase News { get; private set; }

	public QuestsDataBase Quests { get; private set; }

	public MapTransitionData MapTransitionData { get; private set; }

	public DataBase(int campaignIndex)
	{
		Buildings = new BuildingDataBase(campaignIndex);
		Technologies = new TechnologyDataBase(campaignIndex);
		Units = new UnitDataBase(campaignIndex);
		Abilities = new AbilityDataBase(campaignIndex);
		Squads = new SquadPresetDataBase(campaignIndex);
		News = new NewsDataBase(campaignIndex);
		Spawns = new SpawnDataBase(campaignIndex);
		Quests = new QuestsDataBase(campaignIndex);
		// Map transition data is created without the campaign index.
		MapTransitionData = new MapTransitionData();
	}
}
