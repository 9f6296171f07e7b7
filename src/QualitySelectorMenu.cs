/*
 * In Start, sets the menu HUD scale from the global UI layout: 0.9 on tablet, 0.8 on iPad Pro, and
 * 1 for any other layout.
 */
using UnityEngine;

public class QualitySelectorMenu : MonoBehaviour {

    public GameObject HUD;



    Vector3 phonescale = new Vector3(1f, 1f, 1f);
    Vector3 tabletscale = new Vector3(0.9f, 0.9f, 0.9f);
    Vector3 ipadproscale = new Vector3(0.8f, 0.8f, 0.8f);

    void Start () {
        if (GlobalSettings.UILayout == UILayout.TABLET)
        {
            HUD.transform.localScale = tabletscale;
        } else
        if (GlobalSettings.UILayout == UILayout.IPADPRO)
        {
            Debug.Log("TO IPADPRO!");
            HUD.transform.localScale = ipadproscale;
        }
        else HUD.transform.localScale = phonescale;
    }
	

}
