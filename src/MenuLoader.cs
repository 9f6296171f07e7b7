/*
 * Runs the main menu: enables Continue when a save exists, starts the music, hides the splash, and
 * either starts a new campaign or loads the continue slot. Starting a campaign sets the static
 * CampaignIndex and new-game flag, creates the game core for it and loads the map scene, where
 * MapCore reads CampaignIndex.
 */
using UnityEngine;

public class MenuLoader : MonoBehaviour
{
    public enum ForceStationName
    {
        Unset,
        Station1,
        Station2
    }

    #region Fields

    public static int CampaignIndex;
    public static bool isnewgame;

    [SerializeField]
    private UIButton _continueButton;
    [SerializeField]
    private LoadMenuFromMain _loadMenu;

    #endregion
    //---------------------------------------------------------------------//
    #region Public Methods

    public void Start()
    {
        GameCore.VersionCheck();
        _continueButton.isEnabled = GameCore.CheckSaveExistance();
        Persistant.Music.Play(MusicType.Menu);
        Persistant.Splash.Hide();
    }

    public void NewGame()
    {
        StartCampaign(0);
    }

    public void NewTutorial()
    {
        GlobalTutorial.tutorialcount = 0;
        StartCampaign(1);
    }

    public void ContinueGame()
    {
        if (!GameCore.CheckSaveExistance())
            return;

        int slot = GameCore.GetContinueSlot();
        // A negative slot means there is nothing to load, so nothing happens.
        if (slot >= 0)
        {
            StartCoroutine(_loadMenu.LoadSlot(slot));
        }
    }

    #endregion
    //---------------------------------------------------------------------//
    #region Private Methods

    private void StartCampaign(int campaignIndex)
    {
        CampaignIndex = campaignIndex;
        isnewgame = true;
        GameCore.Create(campaignIndex);
        Persistant.LoadLevel("map");
    }

    #endregion
}
