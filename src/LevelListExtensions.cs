using System.Collections.Generic;

/// <summary>
/// Data lists hold one entry per ability level; a level past the end takes the last entry.
/// </summary>
public static class LevelListExtensions
{
    public static T Extract<T>(this List<T> source, int level) where T : class
    {
        if (source == null || source.Count == 0)
        {
            return null;
        }
        return source[level < source.Count ? level : source.Count - 1];
    }

    public static ValuePicker Extract(this List<ValuePicker> source, int level)
    {
        return Extract<ValuePicker>(source, level) ?? new NumericValuePicker();
    }
}
