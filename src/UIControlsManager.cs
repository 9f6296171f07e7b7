/*
 * Makes a scene-placed list of paper control objects reachable from static code. The behaviour
 * registers itself with the static class in Awake, and the static class then scans that list for
 * the first object carrying a requested component, given either as a generic parameter or as a
 * runtime Type. Searches skip empty or destroyed entries and return null when nothing matches. A
 * behaviour must have awoken before any search, since every search reads its list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIControlsManagerBehaviour : MonoBehaviour
{
    public List<GameObject> PaperControls = new List<GameObject>();

    private static UIControlsManagerBehaviour _instance = null;

    public void Awake()
    {
        // A newer instance replaces an older one by destroying the older one's whole GameObject,
        // so only the latest list is ever searched.
        if (_instance != null)
            Destroy(_instance.gameObject);

        _instance = this;
        UIControlsManager.Initialize(_instance);
    }
}

public static class UIControlsManager
{

    private static UIControlsManagerBehaviour _behaviour = null;

    public static void Initialize(UIControlsManagerBehaviour behaviour)
    {
        _behaviour = behaviour;
    }

    public static T SearchForPaper<T>() where T : MonoBehaviour
    {
        return SearchForControl<T>(_behaviour.PaperControls);
    }

    private static T SearchForControl<T>(List<GameObject> list) where T : MonoBehaviour
    {
        foreach (GameObject obj in list)
        {
            if (obj == null)
                continue;

            T component = obj.GetComponent<T>();
            // Returns at the first match, so list order decides which control wins when several
            // carry T.
            if (component != null)
                return component;
        }

        return null;
    }

    public static GameObject SearchForPaper(System.Type existingPageBinding)
    {
        return SearchForPaper(_behaviour.PaperControls, existingPageBinding);
    }

    private static GameObject SearchForPaper(List<GameObject> list, System.Type existingPageBinding)
    {
        foreach (GameObject obj in list)
        {
            if (obj == null)
                continue;

            Component component = obj.GetComponent(existingPageBinding);
            if (component != null)
                return component.gameObject;
        }

        return null;
    }
}
