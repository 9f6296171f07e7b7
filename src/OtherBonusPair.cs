/// <summary>
/// Pairs a bonus kind with its numeric amount.
/// </summary>
public class OtherBonusPair
{
    public OtherBonusType Bonus;
    public float Value;
}
