/// <summary>
/// Device layout kinds and the choice of layout mode.
/// </summary>
public enum UILayout
{
    Phone,
    TABLET,
    IPADPRO
}

public enum UILayoutMode
{
    Universal,
    OldWay
}
