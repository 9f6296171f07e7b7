/*
 * Keeps an in-memory list of station blocks, each matched by station name and block type and
 * carrying a localization key for its message. Initialize must run before the other methods
 * because they all read the list; Save returns that same list object, so callers share it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StationBlockManager
{
	private List<StationBlockData> _stationBlockDatas;

	public StationBlockManager()
	{
	}

	public void Initialize(List<StationBlockData> stationBlockDatas)
	{
		// A null input becomes an empty list so later lookups and adds have a list to work on.
		this._stationBlockDatas = (stationBlockDatas ?? new List<StationBlockData>());
	}

	public List<StationBlockData> Save()
	{
		return this._stationBlockDatas;
	}

	public void BlockStation(string stationName, string localKey, StationBlockData.BlockType blockType)
	{
		// Reblocking an existing name-and-type pair only replaces its message key instead of
		// adding a second entry.
		StationBlockData stationBlockData = this._stationBlockDatas.FirstOrDefault((StationBlockData x) => x.SysName == stationName && blockType == x.Type);
		if (stationBlockData != null)
		{
			stationBlockData.LocalKey = localKey;
		}
		else
		{
			stationBlockData = new StationBlockData()
			{
				LocalKey = localKey,
				SysName = stationName,
				Type = blockType
			};
			this._stationBlockDatas.Add(stationBlockData);
		}
	}

	public void UnBlockStation(string stationName, StationBlockData.BlockType blockType)
	{
		StationBlockData stationBlockData = this._stationBlockDatas.FirstOrDefault((StationBlockData x) => x.SysName == stationName && x.Type == blockType);
		if (stationBlockData != null)
		{
			// Only the first matching entry is removed.
			this._stationBlockDatas.Remove(stationBlockData);
		}
	}

	public string GetBlockMessage(string stationName, StationBlockData.BlockType blockType)
	{
		StationBlockData stationBlockData = this._stationBlockDatas.FirstOrDefault((StationBlockData x) => x.SysName == stationName && x.Type == blockType);
		// A missing block yields an empty string rather than a localized message.
		return null == stationBlockData ? string.Empty : GlobalSettings.Localization.LocalizeString(stationBlockData.LocalKey);
	}

	public bool BlockCheck(string stationName, StationBlockData.BlockType blockType)
	{
		StationBlockData stationBlockData = this._stationBlockDatas.FirstOrDefault((StationBlockData x) => x.SysName == stationName && x.Type == blockType);
		return null != stationBlockData;
	}
}
