/*
 * Generic base for game data read from a text asset at Path. Each non-blank line after the header
 * is split into trimmed columns, turned into an item by the subclass's Parse, and stored under the
 * subclass's KeyOf in a dictionary that ignores case. Lookup and enumeration both read that
 * dictionary, and the static helpers parse list, integer, float and resource columns for
 * subclasses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;

/// <summary>
/// Database read from a table: a header line, then one entry a line, columns split by GlobalParser.SeparatorColumns.
/// </summary>
public abstract class TableDataBase<T> : EntityDataBase<T>, IEnumerable<T> where T : class
{
    private Dictionary<string, T> _items;

    protected TableDataBase(int campaignIndex) : base(campaignIndex)
    {
    }

    public override T this[string key]
    {
        get
        {
            T item;
            // Null keys and unknown keys return null instead of throwing; because case is ignored,
            // "Gun" and "gun" find the same item.
            return key != null && _items.TryGetValue(key, out item) ? item : null;
        }
    }

    protected abstract string KeyOf(T item);

    protected abstract T Parse(string[] columns);

    protected override void Initialize(int campaignIndex)
    {
        TextAsset asset = Resources.Load(Path) as TextAsset;
        // ToDictionary throws if two lines have keys that differ only in case. The trims also
        // remove a trailing \r left by Windows line endings.
        _items = asset.text.Split('\n').Skip(1)
            .Where(x => x.Trim().Length > 0)
            .Select(x => Parse(x.Split(GlobalParser.SeparatorColumns).Select(y => y.Trim()).ToArray()))
            .ToDictionary(KeyOf, x => x, StringComparer.OrdinalIgnoreCase);
    }

    public IEnumerator<T> GetEnumerator()
    {
        return _items.Values.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    protected static List<string> ParseList(string column, char[] separator)
    {
        // Drops empty pieces and pieces equal to GlobalParser.None, so a column holding only that
        // marker gives an empty list.
        return column.Split(separator, StringSplitOptions.RemoveEmptyEntries)
            .Select(x => x.Trim())
            .Where(x => x.Length > 0 && x != GlobalParser.None)
            .ToList();
    }

    protected static List<int> ParseInts(string column)
    {
        return ParseList(column, GlobalParser.SeparatorArguments).Select(int.Parse).ToList();
    }

    protected static float ParseFloat(string column)
    {
        // Invariant culture keeps the dot as the decimal separator whatever the device locale.
        return float.Parse(column, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// "money,food"
    /// </summary>
    protected static ResourcesContainer ParseResources(string column)
    {
        string[] values = column.Split(GlobalParser.SeparatorArguments);
        // Needs at least two values; with fewer it throws an index error, and extra values are
        // ignored.
        return new ResourcesContainer { Money = ParseFloat(values[0]), Food = ParseFloat(values[1]) };
    }
}
