using System;
using UnityEngine;

/// <summary>
/// Battle camera limits of a station level: field of view and borders at the closest and farthest zoom.
/// </summary>
public class CameraLevelSettings : MonoBehaviour
{
    [Serializable]
    public class ZoomSettings
    {
        public float FieldOfView;

        public Vector2 XBorders;

        public Vector2 ZBorders;
    }

    public ZoomSettings MinSize = new ZoomSettings { FieldOfView = 30f, XBorders = new Vector2(-5f, 5f), ZBorders = new Vector2(-5f, 5f) };

    public ZoomSettings MaxSize = new ZoomSettings { FieldOfView = 60f, XBorders = new Vector2(-1f, 1f), ZBorders = new Vector2(-1f, 1f) };

    public float DefaultFocus = 60f;

    public Vector3 DefaultPosition = new Vector3(0f, 12f, -14f);

    public Vector3 DefaultRotation = new Vector3(40f, 0f, 0f);
}
