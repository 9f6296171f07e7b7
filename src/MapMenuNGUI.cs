/*
 * Shows and writes the map menu's three save slots, which map to file slots 2, 3 and 4, and leaves
 * for the main menu. Saving is blocked in the buttons and in Save itself while campaign index 1 is
 * running.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map's menu: save slots, and the way back to the main menu.
/// </summary>
public class MapMenuNGUI : BaseInterface
{
	private static readonly int[] SaveSlots = { 2, 3, 4 };

	[SerializeField] private List<UILabel> _slotLabels;
	[SerializeField] private List<UIButton> _slotButtons;

	private void OnEnable()
	{
		Refresh();
	}

	private void Refresh()
	{
		for (int i = 0; i < SaveSlots.Length; i++)
		{
			_slotLabels[i].text = GameCore.CheckSaveExistance(SaveSlots[i])
				? GameCore.GetSlotName(SaveSlots[i])
				: string.Format(GlobalSettings.Localization.LocalizeString("save-no-data"), i + 1);
			_slotButtons[i].isEnabled = MenuLoader.CampaignIndex != 1;
		}
	}

	public void SaveSlot1()
	{
		Save(0);
	}

	public void SaveSlot2()
	{
		Save(1);
	}

	public void SaveSlot3()
	{
		Save(2);
	}

	private void Save(int index)
	{
		if (MenuLoader.CampaignIndex == 1)
		{
			return;
		}
		GameCore.SaveToFile(SaveSlots[index]);
		Refresh();
	}

	public void ExitToMainMenu()
	{
		StartCoroutine(Close());
		Persistant.LoadLevel("menu");
	}
}
