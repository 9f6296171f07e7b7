/*
 * Loads a text asset from Resources and returns its non-empty lines, dropping those that start
 * with the comment prefix. A null or empty prefix keeps every line, and a missing asset throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class ResourceTextLoader
{
    public static List<string> LoadAsTextData(string path, string commentPrefix)
    {
        TextAsset asset = Resources.Load(path) as TextAsset;
        if (asset == null)
        {
            throw new Exception("Text data was not found at path: " + path);
        }

        // Splitting on both '\r' and '\n' with empty entries removed handles CRLF endings without
        // leaving blank lines.
        return asset.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
            .Where(x => string.IsNullOrEmpty(commentPrefix) || !x.StartsWith(commentPrefix))
            .ToList();
    }
}
