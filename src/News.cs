/// <summary>
/// Holds one news entry: a system name with localization keys for its title and text.
/// </summary>
public class News
{
    public string SystemName;
    public string TitleKey;
    public string TextKey;
}
