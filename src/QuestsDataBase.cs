/*
 * Keeps each quest's raw text row keyed case-insensitively by its first column. Each indexer
 * lookup or enumeration builds a fresh Quest from the row, so callers get separate objects each
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;

public class QuestsDataBase : EntityDataBase<Quest>, IEnumerable<Quest>
{
    private Dictionary<string, string> _sources;

    public QuestsDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    protected override string FormatPath => Constants.Paths.Quests;

    /// <summary>
    /// Unknown keys give null.
    /// </summary>
    public override Quest this[string key] => _sources.ContainsKey(key) ? new Quest(_sources[key]) : null;

    protected override void Initialize(int campaignIndex)
    {
        TextAsset asset = Resources.Load(Path) as TextAsset;

        // The first line is skipped as a header and blank lines are dropped; two rows with the
        // same key make ToDictionary throw.
        _sources = asset.text.Split('\n').Skip(1)
            .Select(x => x.Trim())
            .Where(x => x.Length > 0)
            .ToDictionary(x => x.Split(GlobalParser.SeparatorColumns)[0].Trim(), x => x, System.StringComparer.OrdinalIgnoreCase);
    }

    public IEnumerator<Quest> GetEnumerator()
    {
        return _sources.Values.Select(x => new Quest(x)).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
