/*
 * Loads a station-tag table once, in the constructor, into a map from station name to tag list,
 * then answers lookups in both directions. The Windows player opens the path plus ".csv" from
 * disk, and other platforms load a TextAsset from Resources. The header gives the tag names, and
 * each data row holds a station column and a tag-list column for each header tag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;

public class StationTags
{
	private Dictionary<string, List<string>> _dictionary = new Dictionary<string, List<string>>();

	public StationTags()
	{
		string tagsPath = Constants.Paths.StationTags;
		Stream stream = (Application.platform != RuntimePlatform.WindowsPlayer) ? this.GetResourceStream(tagsPath) : this.GetFileStream(tagsPath);
		using StreamReader streamReader = new StreamReader(stream);
		string headerLine = streamReader.ReadLine();
		List<string> tagNames = (from x in headerLine.Replace(" ", string.Empty).Trim().ToLower().Split(GlobalParser.SeparatorColumns, StringSplitOptions.RemoveEmptyEntries)
		select x).ToList<string>();
		string line = streamReader.ReadLine();
		while (!string.IsNullOrEmpty(line))
		{
			// Spaces are removed and text lowercased, so lookups must pass names in that same
			// form, because dictionary keys compare case-sensitively.
			line = line.Replace(" ", string.Empty).Trim().ToLower();
			string[] columns = line.Split(GlobalParser.SeparatorColumns);
			for (int i = 0; i < tagNames.Count; i++)
			{
				// Example: with header tags "metro" and "market" and row columns [s1, t1, s2], s1
				// gets "#metro" plus the tags in t1, and s2 gets "#market" with no listed tags.
				if (columns.Length < i * 2 + 1)
				{
					break;
				}
				string station = columns[i * 2];
				string[] stationTags = (columns.Length > i * 2 + 1 ? columns[i * 2 + 1] : string.Empty).Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);
				this.AddTag(station, "#" + tagNames[i]);
				this.AddTags(station, stationTags);
			}
			line = streamReader.ReadLine();
		}
		streamReader.Close();
		stream.Close();
	}

	/// <summary>
	/// A station entry is created even when the tag is empty.
	/// </summary>
	private void AddTag(string station, string tag)
	{
		if (string.IsNullOrEmpty(station))
		{
			return;
		}
		if (!this._dictionary.ContainsKey(station))
		{
			this._dictionary.Add(station, new List<string>());
		}
		if (string.IsNullOrEmpty(tag))
		{
			return;
		}
		List<string> list = this._dictionary[station];
		list.Add(tag);
	}

	private void AddTags(string station, IEnumerable<string> tags)
	{
		if (string.IsNullOrEmpty(station))
		{
			return;
		}
		if (!this._dictionary.ContainsKey(station))
		{
			this._dictionary.Add(station, new List<string>());
		}
		IEnumerable<string> nonEmptyTags = from x in tags
		where !string.IsNullOrEmpty(x)
		select x;
		List<string> list = this._dictionary[station];
		list.AddRange(nonEmptyTags);
	}

	public void Invalidate()
	{
	}

	/// <summary>
	/// Scans every station, so header tags must be asked for with their "#" prefix.
	/// </summary>
	public List<string> StationsByTag(string tag)
	{
		return (from x in this._dictionary
		where x.Value.Contains(tag)
		select x.Key).ToList<string>();
	}

	public List<string> TagsByStation(string station)
	{
		// Returns the stored list itself, so a caller's changes to it change the table.
		return (!this._dictionary.ContainsKey(station)) ? new List<string>() : this._dictionary[station];
	}

	private Stream GetResourceStream(string path)
	{
		TextAsset textAsset = Resources.Load(path) as TextAsset;
		MemoryStream result = new MemoryStream(textAsset.bytes);
		return result;
	}

	private Stream GetFileStream(string path)
	{
		string personalPath = string.Empty;
		string fileName = path + ".csv";
		string filePath = Path.Combine(personalPath, fileName);
		return File.OpenRead(filePath);
	}
}
