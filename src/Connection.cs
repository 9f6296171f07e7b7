/// <summary>
/// A link from a start map point to an end map point, with a type; all three are set only by the
/// constructor.
/// </summary>
public enum ConnectionType
{
    Normal,
    OnlyPlayer
}

public class Connection
{
    public Connection(MapPoint start, MapPoint end, ConnectionType connectionType)
    {
        Start = start;
        End = end;
        ConnectionType = connectionType;
    }

    public MapPoint Start { get; private set; }
    public MapPoint End { get; private set; }
    public ConnectionType ConnectionType { get; private set; }
}
