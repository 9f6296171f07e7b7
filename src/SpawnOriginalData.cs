/// <summary>
/// Static definition of a spawn from the game database. SpawnManager keys these by SystemName, and
/// each Spawn is built from one, together with its save data when loading.
/// </summary>
public class SpawnOriginalData
{
    public SpawnOriginalData()
    {
    }

    public string SystemName { get; set; }

    public string Tag { get; set; }

    public string Place { get; set; }

    public GlobalCondition OpenCondition { get; set; }

    public GlobalCondition CloseCondition { get; set; }

    public SquadBehaviourSuggestion.SquadBehaviourDefinition Behaviour { get; set; }

    public int Delay { get; set; }

    public int Period { get; set; }

    public int Charges { get; set; }

    public string Squad { get; set; }

    public string Incon { get; set; }
}
