/*
 * Applies typed debug commands on submit: exactly "bullets" calls MapGUI.AdSupport with 5000, and
 * "tut N" sets the global tutorial counter to N.
 */
using UnityEngine;

public class Cheating : MonoBehaviour {
    public UILabel cheatline;
    private int tutnumber;
    public void onSubmitClick()
    {
        if (cheatline.text == "bullets")
            MapGUI.AdSupport(5000f);
        if (cheatline.text.Contains("tut"))
        {
            if (int.TryParse(cheatline.text.Replace("tut ", string.Empty), out tutnumber))
                GlobalTutorial.tutorialcount = tutnumber;
        }

    }
    void Update()
    {
        
    }
}
