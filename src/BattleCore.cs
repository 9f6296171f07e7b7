/*
 * Holds the battle scene's shared services in static properties so any object can reach them.
 * Initialize must run before they are read: it creates a new resource loader and stores the given
 * cameras, controller and interface manager. Reset disables that loader and sets every property to
 * null, so reads return null until Initialize runs again.
 */
using UnityEngine;

/// <summary>
/// Root of the battle scene: the services its objects share while the scene lives.
/// </summary>
public static class BattleCore
{
    public static ResourceLoader ResourceLoader { get; private set; }
    public static InterfaceManager InterfaceManager { get; private set; }
    public static BattleController BattleController { get; private set; }
    public static Camera BattleCamera { get; private set; }
    public static UICamera UiCamera { get; private set; }

    public static void Initialize(Camera battleCamera, UICamera uiCamera, BattleController battleController, InterfaceManager interfaceManager)
    {
        ResourceLoader = new ResourceLoader();
        BattleCamera = battleCamera;
        UiCamera = uiCamera;
        BattleController = battleController;
        InterfaceManager = interfaceManager;
    }

    public static void Reset()
    {
        if (ResourceLoader != null)
        {
            ResourceLoader.Disable();
        }
        ResourceLoader = null;
        BattleCamera = null;
        UiCamera = null;
        BattleController = null;
        InterfaceManager = null;
    }
}
