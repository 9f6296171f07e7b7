/// <summary>
/// Declares the settle statuses, a constant alias for the not-settlable status, and station
/// commands.
/// </summary>
public enum SettleStatus
{
    NotSettlable,
    Settlable
}

public static class StationSettleStatus
{
    public const SettleStatus NonSettlable = SettleStatus.NotSettlable;
}

public enum StationCommands
{
    None,
    Enter,
    Settle,
    Bunker
}
