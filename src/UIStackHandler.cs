/*
 * Stacks the active widgets vertically in name order, changing only their local y so that each
 * sits _yStep below the previous one's bottom edge.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIStackHandler : MonoBehaviour
{
    [SerializeField]
    private List<UIWidget> _stackTargets = new List<UIWidget>();
    [SerializeField]
    private float _yStart = -93;
    [SerializeField]
    private float _yStep = 0;

    /// <summary>
    /// Requires at least one active target, otherwise targets[0] throws. Edges come from the local
    /// corners scaled by local y scale and are used as absolute distances from the pivot. For
    /// example, a previous widget at -93 with bottom -20, step 0 and a top of 15 puts the next one
    /// at -93-20-0-15 = -128.
    /// </summary>
    public void Rearrange()
    {
        var targets = _stackTargets.Where(x => x.gameObject.activeSelf).OrderBy(x => x.name).ToList();
        WidgetCoordinates startCoordinates = ExtractWidgetCoordinates(targets[0]);
        AssignY(targets[0].transform, _yStart);
        for (int i = 1; i < targets.Count; i++)
        {
            WidgetCoordinates coordinates = ExtractWidgetCoordinates(targets[i]);
            float yPositionOfPrevious = targets[i-1].transform.localPosition.y;
            AssignY(targets[i].transform, yPositionOfPrevious - Mathf.Abs(startCoordinates.Bottom) - _yStep - Mathf.Abs(coordinates.Top));
            startCoordinates = coordinates;
        }
    }

    private void AssignY(Transform transform, float yPosition)
    {
        var localPosition = transform.localPosition;
        localPosition.y = yPosition;
        transform.localPosition = localPosition;
    }

    private WidgetCoordinates ExtractWidgetCoordinates(UIWidget widget)
    {
        WidgetCoordinates result = new WidgetCoordinates();
        var corners = widget.localCorners;
        result.Bottom = corners[0].y * widget.transform.localScale.y;
        result.Top = corners[1].y * widget.transform.localScale.y;
        return result;
    }

    private struct WidgetCoordinates
    {
        public float Top;
		public float Bottom;
    }
}
