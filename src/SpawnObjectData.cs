/// <summary>
/// A settable pair holding a spawn object name and its level.
/// </summary>
public class SpawnObjectData
{
    public SpawnObjectData()
    { }

    public string SpawnObject { get; set; }
    public int Level { get; set; }
}
