/*
 * Holds game-wide static state: the current DataBase, the last loaded or saved SaveData cached in
 * TempSaveData, and a CombatInformation that callers set and clear. Load serves a matching slot
 * from that cache, or otherwise reads the XML save from disk; either way it rebuilds DataBase from
 * the campaign index, which lives in MenuLoader. SaveToFile snapshots MapCore, writes it, and
 * records the slot and a display label in PlayerPrefs, which GetContinueSlot and GetSlotName later
 * read.
 */
using UnityEngine;
using System.Linq;

public static class GameCore
{
	public static DataBase DataBase { get; private set; }
	public static SaveData TempSaveData { get; private set; }
	/// <summary>
	/// There is no storage here, so setting this also changes MenuLoader.CampaignIndex, which
	/// SaveToFile writes into each save.
	/// </summary>
	public static int CampaignIndex { get { return MenuLoader.CampaignIndex; } private set { MenuLoader.CampaignIndex = value; } }
	public static CombatInformation CombatInformation { get; private set; }

	public static void Load(int saveSlot)
	{
		// If the cached save already belongs to this slot, the disk is not read.
		if (TempSaveData != null)
			if (saveSlot == TempSaveData.SaveIndex)
			{
				CampaignIndex = TempSaveData.CampainIndex;
				DataBase = new DataBase(CampaignIndex);
				return;
			}

		if (PersistXMLSerializer.Exists<SaveData>(saveSlot))
		{
			// A failed read is tried once more; if the second attempt throws, the exception leaves
			// the method and TempSaveData is unchanged.
			try
			{
				TempSaveData = PersistXMLSerializer.Load<SaveData>(saveSlot);
			}
			catch (System.Exception)
			{
				TempSaveData = PersistXMLSerializer.Load<SaveData>(saveSlot);
			}
			CampaignIndex = TempSaveData.CampainIndex;
			DataBase = new DataBase(CampaignIndex);
		}
		else
		{
			throw new System.Exception("There are no saved campaign with index " + saveSlot);
		}
	}

	public static void Create(int campaignIndex)
	{
		DataBase = new DataBase(campaignIndex);
		// Clearing the cache makes the next Load read from disk, even for a slot loaded earlier.
		TempSaveData = null;
	}

	public static void SaveToFile(int saveSlot)
	{
		var saveData = MapCore.Save();
		// The snapshot is stamped before caching, so a later Load of this slot is served from
		// TempSaveData.
		saveData.SaveIndex = saveSlot;
		saveData.CampainIndex = MenuLoader.CampaignIndex;
		TempSaveData = saveData;
		PlayerPrefs.SetInt("last_slot_data", saveSlot);
		PersistXMLSerializer.Save(saveData, saveSlot);
		SetSlotName(saveSlot);
	}

	public static void AcceptCombatInfo(CombatInformation combatInformation)
	{
		CombatInformation = combatInformation;
	}

	public static void ResetCombatInformation()
	{
		CombatInformation = null;
	}

	public static bool CheckSaveExistance()
	{
		// Probes slots 0 through SaveSlotCount + 1 inclusive.
		var maxSlots = Constants.SaveSlotCount + 2;
		for (int slot = 0; slot < maxSlots; slot++)
		{
			if (PersistXMLSerializer.Exists<SaveData>(slot))
				return true;
		}
		return false;
	}

	public static void VersionCheck()
	{
		// Runs once per device, because the key is set after the scan; the scan only logs each
		// save's TutorialCheck result.
		if (!PlayerPrefs.HasKey("versionCheck"))
		{
			var maxSlots = Constants.SaveSlotCount + 2;
			for (int slot = 0; slot < maxSlots; slot++)
			{
				if (PersistXMLSerializer.Exists<SaveData>(slot))
				{
					var saveData = PersistXMLSerializer.Load<SaveData>(slot);
					if (!TutorialCheck(saveData))
					{
						Debug.LogWarning("save is bad " + saveData.SaveIndex);
					}
					else
					{
						Debug.LogWarning("save is ok " + saveData.SaveIndex);
					}

				}
			}
			PlayerPrefs.SetInt("versionCheck", 1);
		}
	}



	public static bool CheckSaveExistance(int slot)
	{
		return PersistXMLSerializer.Exists<SaveData>(slot);
	}

	public static void ClearSave()
	{
		TempSaveData = null;
		// Only the auto-save file is erased; its PlayerPrefs label stays.
		PersistXMLSerializer.Erase<SaveData>(Constants.AutoSaveSlot);
	}

	public static string GetSlotName(int slot)
	{
		if (PlayerPrefs.HasKey("slot_data_" + slot))
		{
			return PlayerPrefs.GetString("slot_data_" + slot);
		}
		else
		{
			// Ordinary slots are shown one lower, e.g. slot 3 yields "save-no-data" formatted with
			// "2".
			var slotName = string.Empty;
			if (slot == Constants.AutoSaveSlot) { slotName = GlobalSettings.Localization.LocalizeString("save-autosave"); }
			else if (slot == Constants.NextDaySlot) { slotName = GlobalSettings.Localization.LocalizeString("save-new-day"); }
			else slotName = string.Format(GlobalSettings.Localization.LocalizeString("save-no-data"), (slot - 1).ToString());
			slotName += " " + GlobalSettings.Localization.LocalizeString("save-exists"); 
			return slotName;
		}

	}

	public static void SetSlotName(int slot)
	{
		var slotName = string.Empty;

		if (slot == Constants.AutoSaveSlot) { slotName = GlobalSettings.Localization.LocalizeString("save-autosave"); }
		else if (slot == Constants.NextDaySlot) { slotName = GlobalSettings.Localization.LocalizeString("save-new-day"); }
		else slotName = (slot - 1).ToString();

		var resultString = string.Format(GlobalSettings.Localization.LocalizeString("save-format"), slotName, MapCore.Map.TurnNumber.ToString(), System.DateTime.Now.ToString("T"));

		PlayerPrefs.SetString("slot_data_" + slot, resultString);
	}

	public static int GetContinueSlot()
	{
		var lastSaveSlot = PlayerPrefs.GetInt("last_slot_data", -1);
		// A remembered slot whose file is gone falls through to the fixed search order below.
		if (lastSaveSlot >= 0)
			if (PersistXMLSerializer.Exists<SaveData>(lastSaveSlot))
			{
				return lastSaveSlot;
			}

		var saveslots = new int[] { Constants.AutoSaveSlot, Constants.NextDaySlot, 2, 3, 4 };

		foreach (var slot in saveslots)
		{
			Debug.Log(slot);
			if (PersistXMLSerializer.Exists<SaveData>(slot))
			{
				return slot;
			}
		}
		Debug.LogWarning("NO SAVES !");

		return -1;
	}

	public static bool TutorialCheck(SaveData saveData)
	{
		if(saveData.QuestSaveData == null || saveData.QuestSaveData.PassedQuests == null)
		{
			return false;
		}

		// Past TutorialEndingTurn a save always passes; otherwise it passes only if a passed
		// quest's SystemName matches a TutorialEndingQuests entry, ignoring case.
		if(saveData.TurnNumber > Constants.TutorialEndingTurn)
		{
			return true;
		}
		else
		{
			foreach (var tutorialEndingQuest in Constants.TutorialEndingQuests)
			{
				if (saveData.QuestSaveData.PassedQuests.Any(x => string.Equals(x.SystemName, tutorialEndingQuest, System.StringComparison.InvariantCultureIgnoreCase)))
				{
					return true;
				}
			}
		}
		return false;
	}
}
