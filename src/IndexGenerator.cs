/// <summary>
/// Hands out squad and unit ids by pre-incrementing stored counters, so data holding 5 yields 6
/// next; Init and GenerateSave copy the counters rather than share objects.
/// </summary>
public class IndexGenerator
{
    private IndexGeneratorData _data = new IndexGeneratorData();

    public void Init(IndexGeneratorData data)
    {
        _data = new IndexGeneratorData { SquadIndex = data.SquadIndex, UnitIndex = data.UnitIndex };
    }

    public int GenerateSquadIndex()
    {
        return ++_data.SquadIndex;
    }

    public int GenerateUnitIndex()
    {
        return ++_data.UnitIndex;
    }

    public IndexGeneratorData GenerateSave()
    {
        return new IndexGeneratorData { SquadIndex = _data.SquadIndex, UnitIndex = _data.UnitIndex };
    }
}
