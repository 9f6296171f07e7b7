/*
 * Routes mouse input to scene objects by raycasting through registered cameras and sending Unity
 * messages. InputCamera components register their own Camera with the InputManager singleton on
 * Start. The manager keeps that list sorted by depth, highest first. Each FixedUpdate raycasts
 * under the mouse, sends OnHover(false) to the object just left and OnHover(true) to the one under
 * the cursor. Each Update tracks the left button: OnPress on press, and OnClick on release only
 * when the release hits the object that was pressed.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// RequireComponent keeps a Camera on this object, so GetComponent in Start has one to register.
/// </summary>
[RequireComponent(typeof(Camera))]
public class InputCamera : MonoBehaviour
{
    private void Start()
    {
        Singleton<InputManager>.Instance.RegisterCamera(GetComponent<Camera>());
    }
}

class InputEventListener
{
}

public class InputManager : Singleton<InputManager>
{
    List<Camera> registeredCameras = new List<Camera>();
    GameObject lastHover;
    bool buttonPressed;
    GameObject lastPressed;

    public void RegisterCamera(Camera viewCamera)
    {
        if (!registeredCameras.Contains(viewCamera)) registeredCameras.Add(viewCamera);
        // Re-sorting after each add keeps higher-depth cameras first, so Raycast tries the topmost
        // view before those drawn beneath it.
        registeredCameras = registeredCameras.OrderByDescending(c => c.depth).ToList();
    }

    public void UnRegisterCamera(Camera viewCamera)
    {
        registeredCameras.Remove(viewCamera);
    }

    /// <summary>
    /// Returns on the first camera whose ray hits, leaving that hit in lastHit; false means no
    /// registered camera hit anything.
    /// </summary>
    bool Raycast(Vector3 inPos, ref RaycastHit lastHit)
    {
        foreach (Camera cam in registeredCameras)
        {
            Vector3 screenPos = cam.ScreenToViewportPoint(inPos);
            Ray ray = cam.ScreenPointToRay(Input.mousePosition);
            int mask = cam.cullingMask;
            // The ray spans the camera's clip range, e.g. near 0.3 and far 1000 give 999.7, and
            // only hits layers that camera renders.
            float dist = cam.farClipPlane - cam.nearClipPlane;
            if (Physics.Raycast(ray, out lastHit, dist, mask))
            {
                return true;
            }
        }
        return false;
    }

    void FixedUpdate()
    {
        RaycastHit hit = new RaycastHit();
        GameObject hitObject = Raycast(Input.mousePosition, ref hit) ? hit.collider.gameObject : null;
        if (hitObject != lastHover)
        {
            if (lastHover != null)
            {
                lastHover.SendMessage("OnHover", false, SendMessageOptions.DontRequireReceiver);
                Debug.Log("lost hover " + hitObject);
            }

            lastHover = hitObject;
        }

        if (hitObject != null)
        {
            // OnHover(true) is re-sent every fixed step while the cursor stays on the object, not
            // only when it first enters.
            hitObject.SendMessage("OnHover", true, SendMessageOptions.DontRequireReceiver);
        }
    }

    void Update()
    {
        ProcessMouse();
    }

    void ProcessMouse()
    {
        RaycastHit hit = new RaycastHit();
        // buttonPressed makes a press count once until its matching release clears it.
        if (Input.GetMouseButtonDown(0) && !buttonPressed)
        {
            GameObject hitObject = Raycast(Input.mousePosition, ref hit) ? hit.collider.gameObject : null;
            if (hitObject != null)
            {
                hitObject.SendMessage("OnPress", SendMessageOptions.DontRequireReceiver);
            }

            buttonPressed = true;
            lastPressed = hitObject;
        }

        if (Input.GetMouseButtonUp(0) && buttonPressed)
        {
            GameObject hitObject = Raycast(Input.mousePosition, ref hit) ? hit.collider.gameObject : null;
            // A click needs press and release on the same object; pressing A and releasing over B
            // or empty space sends nothing.
            if (lastPressed != null && hitObject == lastPressed)
            {
                hitObject.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            }

            lastPressed = null;
            buttonPressed = false;
        }
    }
}
