/*
 * Shows a tooltip bubble from a prefab when this object is clicked, fills it with the localized
 * text for the stored key, and tweens it away when the bubble itself is clicked.
 */
using System.Collections;
using UnityEngine;

public class ContextWindow : MonoBehaviour
{
    public enum BubbleDirrection
    {
        TopLeft,

        TopRight,

        BottomLeft,

        BottomRight,
    }

    [SerializeField] private GameObject _contexWindowPrefab;

    [SerializeField] private string _localizationKey;

    [SerializeField] private UIWidget.Pivot _pivot;

    private ControllableTween _tween;

    private GameObject _bubble;

    public void PushKey(string localKey)
    {
        // Only affects the next Show; an open bubble keeps its text.
        _localizationKey = localKey;
    }

    public void OnClick()
    {
        Show();
    }

    public void Show()
    {
        // An open bubble is destroyed at once, without its hide tween, so only one bubble exists
        // at a time.
        if (_bubble != null)
        {
            Destroy(_bubble);
        }
        _bubble = NGUITools.AddChild(gameObject, _contexWindowPrefab.gameObject);
        UIWidget widget = _bubble.GetComponent<UIWidget>();
        widget.pivot = _pivot;
        _tween = _bubble.GetComponentInChildren<ControllableTween>();
        UILabel label = _bubble.GetComponentInChildren<UILabel>();
        label.text = GlobalSettings.Localization.LocalizeString(_localizationKey);
        ControlledUIObject controlledUiObject = _bubble.GetComponentInChildren<ControlledUIObject>();
        controlledUiObject.Click += Hide;
        _bubble.transform.localPosition = Vector3.zero;
        StartCoroutine(_tween.PlayTween("show"));
    }

    public void Hide(GameObject go)
    {
        StartCoroutine(HideRoutine());
    }

    public IEnumerator HideRoutine()
    {
        // A Hide with no open bubble does nothing.
        if (_bubble == null)
        {
            yield break;
        }

        // The bubble is destroyed only after the hide tween finishes.
        yield return StartCoroutine(_tween.PlayTween("hide"));

        Destroy(_bubble.gameObject);
        _tween = null;
        _bubble = null;
    }
}
