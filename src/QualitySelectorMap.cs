/*
 * When the object wakes, scales the map HUD to the current UI layout, and on iPad Pro also scales
 * the Windows root.
 */
using UnityEngine;

public class QualitySelectorMap : MonoBehaviour {



        public GameObject HUD;
        public GameObject Windows;

        Vector3 phonescale = new Vector3(1f, 1f, 1f);
        Vector3 tabletscale = new Vector3(0.75f, 0.75f, 0.75f);
       Vector3 ipadproscale = new Vector3(0.75f, 0.75f, 0.75f);
        Vector3 ipadprowindowsscale = new Vector3(0.8f, 0.8f, 0.8f); 

        /// <summary>
        /// Windows keeps its scene scale on every layout except IPADPRO; any layout other than
        /// TABLET or IPADPRO gets the phone scale of 1.
        /// </summary>
        void Awake()
        {
            if (GlobalSettings.UILayout == UILayout.TABLET)
            {
                HUD.transform.localScale = tabletscale;
            } else
            if (GlobalSettings.UILayout == UILayout.IPADPRO)
            {
                HUD.transform.localScale = ipadproscale;
                Windows.transform.localScale = ipadprowindowsscale; 
            }
            else HUD.transform.localScale = phonescale;
        }
  
	
}
