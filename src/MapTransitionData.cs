/*
 * Loads a text table of points where the passage between two stations is drawn, and looks them up
 * by station pair in either direction.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;

/// <summary>
/// Points of the map where the passage between two stations is drawn: From;To;X;Y
/// </summary>
public class MapTransitionData
{
    private readonly Dictionary<string, Vector2> _points;

    public MapTransitionData()
    {
        TextAsset asset = Resources.Load(Constants.Paths.TransitionPoints) as TextAsset;
        // Skips the header row and any line with fewer than four columns. Numbers parse with the
        // invariant culture, and a repeated pair makes ToDictionary throw.
        _points = asset.text.Split('\n').Skip(1)
            .Select(x => x.Split(GlobalParser.SeparatorColumns).Select(y => y.Trim()).ToArray())
            .Where(x => x.Length >= 4)
            .ToDictionary(x => Key(x[0], x[1]), x => new Vector2(float.Parse(x[2], CultureInfo.InvariantCulture), float.Parse(x[3], CultureInfo.InvariantCulture)));
    }

    public bool TryGetPoint(string from, string to, out Vector2 point)
    {
        return _points.TryGetValue(Key(from, to), out point) || _points.TryGetValue(Key(to, from), out point);
    }

    private static string Key(string from, string to)
    {
        return from + GlobalParser.SeparatorTrigger[0] + to;
    }
}
