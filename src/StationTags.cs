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
		string text = "CSV/station-tags";
		Stream stream = (Application.platform != RuntimePlatform.WindowsPlayer) ? this.GetResourceStream(text) : this.GetFileStream(text);
		using StreamReader streamReader = new StreamReader(stream);
		string text2 = streamReader.ReadLine();
		List<string> list = (from x in text2.Replace(" ", string.Empty).Trim().ToLower().Split(GlobalParser.SeparatorColumns, StringSplitOptions.RemoveEmptyEntries)
		select x).ToList<string>();
		string text3 = streamReader.ReadLine();
		while (!string.IsNullOrEmpty(text3))
		{
			text3 = text3.Replace(" ", string.Empty).Trim().ToLower();
			string[] array = text3.Split(GlobalParser.SeparatorColumns);
			for (int i = 0; i < list.Count; i++)
			{
				if (array.Length < i * 2 + 1)
				{
					break;
				}
				string text4 = array[i * 2];
				string[] array2 = (array.Length > i * 2 + 1 ? array[i * 2 + 1] : string.Empty).Split(GlobalParser.SeparatorArguments, StringSplitOptions.RemoveEmptyEntries);
				this.AddTag(text4, "#" + list[i]);
				this.AddTags(text4, array2);
			}
			text3 = streamReader.ReadLine();
		}
		streamReader.Close();
		stream.Close();
	}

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
		IEnumerable<string> collection = from x in tags
		where !string.IsNullOrEmpty(x)
		select x;
		List<string> list = this._dictionary[station];
		list.AddRange(collection);
	}

	public void Invalidate()
	{
	}

	public List<string> StationsByTag(string tag)
	{
		return (from x in this._dictionary
		where x.Value.Contains(tag)
		select x.Key).ToList<string>();
	}

	public List<string> TagsByStation(string station)
	{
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
		string path2 = string.Empty;
		string path3 = path + ".csv";
		string path4 = Path.Combine(path2, path3);
		return File.OpenRead(path4);
	}
}
