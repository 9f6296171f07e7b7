/*
 * Fills one ability-effect row: a localized title, an optional damage-source icon, and a value
 * text colored by its sign. PushEffect lays out the icon and value differently depending on
 * whether the damage source is known. It then builds the value string from the effect's min/max
 * range and starts a coroutine that refreshes the children's anchors one frame later.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class UIEffectView : MonoBehaviour
{
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UISprite _sourceIcon;
    [SerializeField]
    private UILabel _effectValue;

    [SerializeField]
    private float _sourcePosition;
    [SerializeField]
    private float _valuePosition;

    public void PushEffect(AbilityInfo abilityInfo)
    {
        _title.text = GlobalSettings.Localization[Constants.Strings.UIAbilityEffect] + ":";
        // With an unknown source, the icon is made invisible and its right anchor narrowed, and
        // the value text moves into the icon's slot at _sourcePosition.
        if (abilityInfo.OriginalData.DamageSource == DamageSource.Unknown)
        {
            _sourceIcon.rightAnchor.absolute = 8;
            _sourceIcon.alpha = 0;
            AssignXPosition(_effectValue.transform, _sourcePosition);
        } else
        {
            _sourceIcon.rightAnchor.absolute = 38;
            _sourceIcon.alpha = 1.0f;
            _sourceIcon.spriteName = GlobalSettings.CreateEffectTypeIconName(abilityInfo.OriginalData.DamageSource);
            AssignXPosition(_sourceIcon.transform, _sourcePosition);
            AssignXPosition(_effectValue.transform, _valuePosition);
        }

        string effectValue = CreateEffectValueString(abilityInfo.PrimaryEffect.EffectParameter);
        // The shot count is appended only for bullet abilities with more than one shot, e.g. "5 -
        // 8  x3".
        if ((abilityInfo.OriginalData.Type == AbilityData.UsageType.Bullet) && (abilityInfo.Shots > 1))
            effectValue += "  x" + abilityInfo.Shots.ToString();

        // The sign comes from MinimumValue alone, and zero counts as positive. The range string
        // holds absolute values, so only Affector abilities get a leading "-" restored.
        float value = abilityInfo.PrimaryEffect.EffectParameter.MinimumValue;
        bool isPositive = value >= 0;
        _effectValue.color = PickEffectValueColor(isPositive);
        if (abilityInfo.OriginalData.Type == AbilityData.UsageType.Affector)
            _effectValue.text = isPositive ? effectValue : ("-" + effectValue);
        else
            _effectValue.text = effectValue;

        StartCoroutine(UpdateFuckingAnchors());
    }

    /// <summary>
    /// Waits one frame, then calls UpdateAnchors on every UIRect found in the children, so the
    /// anchors are recomputed after the position and text changes made in PushEffect.
    /// </summary>
    public System.Collections.IEnumerator UpdateFuckingAnchors()
    {
        yield return null;
        UIRect[] anchors = GetComponentsInChildren<UIRect>();
        foreach (UIRect anchor in anchors)
            anchor.UpdateAnchors();
    }

    private void AssignXPosition(Transform transform, float x)
    {
        Vector3 newPosition = transform.localPosition;
        newPosition.x = x;
        transform.localPosition = newPosition;
    }

    private Color PickEffectValueColor(bool positive)
    {
        if (!positive)
            return ColorPalet.Instance.JournalColors.NegativeIncome;
        return ColorPalet.Instance.JournalColors.PositiveIncome;
    }

    /// <summary>
    /// Takes absolute values, truncates them to int and orders them so that minimum &lt;= maximum.
    /// Equal ints give a single number. Example: -7.9 and -3.2 become 7 and 3, are swapped, and
    /// yield "3 - 7"; 5 and 5.6 both become 5 and yield "5".
    /// </summary>
    private string CreateEffectValueString(ValuePicker valuePicker)
    {
        int minimum = (int)Mathf.Abs(valuePicker.MinimumValue);
        int maximum = (int)Mathf.Abs(valuePicker.MaximumValue);
        if (minimum > maximum)
        {
            int v = maximum;
            maximum = minimum;
            minimum = v;
        }

        return Mathf.Abs(minimum - maximum) < 1.0f ? minimum.ToString(CultureInfo.InvariantCulture) : string.Format("{0} - {1}", minimum, maximum);
    }
}
