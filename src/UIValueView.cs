/*
 * Shows a title label with a trailing colon, e.g. Damage becomes Damage:, beside a value label.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UIValueView : MonoBehaviour
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _value;

    public void PushTitle(string title)
    {
        _title.text = title + ":";
    }

    public void PushValue(string value)
    {
        _value.text = value;
    }

}
