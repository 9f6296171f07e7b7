/*
 * Drives a load-game menu. On Start it walks every save slot, enabling a slot's button and showing
 * its name when save data exists, or disabling it and showing a localized empty label. Its public
 * handlers each start the LoadSlot coroutine, which shows the splash, waits its delay, loads the
 * slot and switches to the map level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LoadMenuFromMain : MonoBehaviour
{
	#region Properties

	/// <summary>
	/// Both lists are indexed by slot number and need at least SaveSlotCount + 2 entries.
	/// </summary>
	[SerializeField]
    private List<UILabel> _loadLabels;

    [SerializeField]
    private List<UIButton> _loadButtons;
	#endregion

	#region Private / pretected methods


	private void Start()
	{
		Initialize();
	}
	#endregion

	#region Public methods

	public void Initialize ()
	{
		Refresh();
	}

	public void Refresh ()
	{
        // Covers SaveSlotCount + 2 indices, e.g. a count of 3 checks slots 0 to 4.
        for (int i = 0; i < Constants.SaveSlotCount + 2; i++)
		{
            if (PersistXMLSerializer.Exists<SaveData>(i))
			{
                _loadButtons[i].isEnabled = true;
                _loadLabels[i].text = GameCore.GetSlotName(i);
			}
			else
			{
                _loadButtons[i].isEnabled = false;
                string saveNumber = string.Empty;
                if (i == Constants.AutoSaveSlot) 
                {
                    saveNumber = GlobalSettings.Localization.LocalizeString("save-autosave");
                }
                else if (i == Constants.NextDaySlot) 
                {
                    saveNumber = GlobalSettings.Localization.LocalizeString("save-new-day");
                }
                else 
                {
                    // Numbered slots display one less than their index, so slot 2 shows as "1",
                    // matching LoadSlot1.
                    saveNumber = (i - 1).ToString();
                }
                // The localized "save-empty" text is a format string that receives the slot name
                // or number.
                _loadLabels[i].text = string.Format(GlobalSettings.Localization.LocalizeString("save-empty"),saveNumber);
			}
		}
	}

    public void LoadAutoSlot()
    {
        StartCoroutine(LoadSlot(Constants.AutoSaveSlot));
    }

    public void LoadNextDaySlot()
    {
        StartCoroutine(LoadSlot(Constants.NextDaySlot));
    }

	public void LoadSlot1()
	{
        StartCoroutine(LoadSlot(2));
	}

	public void LoadSlot2()
	{
        StartCoroutine(LoadSlot(3));
	}

	public void LoadSlot3()
	{
        StartCoroutine(LoadSlot(4));
	}
	#endregion

    public IEnumerator LoadSlot(int slot)
    {
        // Resets the campaign index to 0 before any save is loaded.
        MenuLoader.CampaignIndex = 0;

        Persistant.Splash.Show();

        // Waiting the splash delay first lets the splash appear before the load runs.
        yield return new WaitForSeconds(Persistant.Splash.Delay);

        GameCore.Load(slot);
        // A null TempSaveData after loading means the slot could not be read; the coroutine logs
        // it and stops before any level change.
        if (GameCore.TempSaveData == null) { Debug.LogError("can not load save with index " + slot); yield break; }

        Persistant.LoadLevel("map");
    }
}
