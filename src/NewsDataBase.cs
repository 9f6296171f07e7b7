/// <summary>
/// SystemName;TitleKey;TextKey
/// </summary>
public class NewsDataBase : TableDataBase<News>
{
    public NewsDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.News;

    /// <summary>
    /// Entries are keyed by system name, which NewsManager uses to look them up.
    /// </summary>
    protected override string KeyOf(News item) => item.SystemName;

    protected override News Parse(string[] columns)
    {
        // Needs at least three columns; a shorter row throws when indexed.
        return new News { SystemName = columns[0], TitleKey = columns[1], TextKey = columns[2] };
    }
}
