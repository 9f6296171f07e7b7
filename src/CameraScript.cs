/*
 * Each frame, casts a ray from the main camera through the mouse and messages the nearest hit
 * object: OnHover every frame, OnClick on left-button release.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour 
{

	void Start () 
	{
	}
	
	void Update () 
	{
	    RaycastHit hit;
        Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
        GameObject hitObject = null;
        if (Physics.Raycast(ray, out hit) && hit.collider) 
        {
            hitObject = hit.collider.gameObject;
        }

        if(hitObject!=null)
        {
           // Objects without these handlers are skipped without error.
           hitObject.SendMessage("OnHover",SendMessageOptions.DontRequireReceiver);
           if(Input.GetMouseButtonUp(0))
           {
            hitObject.SendMessage("OnClick",SendMessageOptions.DontRequireReceiver);
           }
        }
	}
}
