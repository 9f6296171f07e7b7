/*
 * Records news by system name and turn, saves and loads that list, and returns the news entries
 * from the current and previous turns.
 */
using System.Collections.Generic;
using System.Linq;

public class NewsManager
{
    private List<NewsSaveData> _news = new List<NewsSaveData>();

    public void Load(List<NewsSaveData> datas)
    {
        _news = datas ?? new List<NewsSaveData>();
    }

    public List<NewsSaveData> GenerateSave()
    {
        return _news.ToList();
    }

    public void AddNews(string systemName)
    {
        _news.Add(new NewsSaveData { SystemName = systemName, Turn = MapCore.Map.TurnNumber });
    }

    public List<News> GetActualNews()
    {
        // Keeps news from the previous turn on: on turn 5, turns 4 and later pass.
        return _news.Where(x => x.Turn >= MapCore.Map.TurnNumber - 1)
            .Select(x => GameCore.DataBase.News[x.SystemName])
            .Where(x => x != null)
            .ToList();
    }
}
