/*
 * Menu component that unlocks tutorial entry buttons when their saves exist and loads a chosen
 * tutorial save into the map scene. Each public load method sets the tutorial step counter and
 * starts the LoadSlot coroutine.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class LoadTutorialFromMain : MonoBehaviour
{
    #region Properties

    public GameObject TutButton1;
    public GameObject TutButton2;
    public GameObject TutButton3;

    public GameObject TutButton4;
    #endregion

    #region Private / pretected methods

    private void Awake()
    {
        Refresh();
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Runs once from Awake, so each button's collider reflects whether its save existed when the
    /// object woke.
    /// </summary>
    private void Refresh()
    {
        if (GameCore.CheckSaveExistance(Constants.Tutorial1))
        {
            TutButton1.GetComponent<Collider>().enabled = true;
        }
        else
        { 
            TutButton1.GetComponent<Collider>().enabled = false;
        }

        if (GameCore.CheckSaveExistance(Constants.Tutorial2))
        {
            TutButton2.GetComponent<Collider>().enabled = true;
        }
        else
        {
            TutButton2.GetComponent<Collider>().enabled = false;
        }

        if (GameCore.CheckSaveExistance(Constants.Tutorial3))
        {
            TutButton3.GetComponent<Collider>().enabled = true;
        }
        else
        {
            TutButton3.GetComponent<Collider>().enabled = false;
        }
    }

    public void Tutorial1SlotLoad()
    {
        // StartCoroutine runs LoadSlot up to its first yield at once, so the counter below is set
        // before GameCore.Load runs after the splash delay.
        StartCoroutine(LoadSlot(Constants.Tutorial1));
        GlobalTutorial.tutorialcount = 10;
    }

    public void Tutorial2SlotLoad()
    {
        StartCoroutine(LoadSlot(Constants.Tutorial2));
        GlobalTutorial.tutorialcount = 36;
    }

    public void Tutorial3SlotLoad()
    {
        StartCoroutine(LoadSlot(Constants.Tutorial3));
        GlobalTutorial.tutorialcount = 63;
    }

    #endregion

    public IEnumerator LoadSlot(int slot)
    {
        MenuLoader.CampaignIndex = 1;

        Persistant.Splash.Show();

        yield return new WaitForSeconds(Persistant.Splash.Delay);

        GameCore.Load(slot);
        // A failed load logs an error and stops the coroutine without loading the map scene.
        if (GameCore.TempSaveData == null) { Debug.LogError("can not load save with index " + slot); yield break; }

        Persistant.LoadLevel("map");
    }

}
