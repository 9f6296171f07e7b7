/*
 * Keeps a UILabel's text equal to the localized string for a key. The text is optionally
 * uppercased, and literal backslash-n sequences are turned into line breaks. Awake fills the text
 * once and subscribes to LocalizationChanged, OnDestroy unsubscribes, and assigning
 * LocalizationKey refreshes the text at once through SlashN.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UILabelLocalizer : MonoBehaviour
{
    [SerializeField]
    private string _localizationKey = string.Empty;
    [SerializeField]
    private bool _forceUpperCase;

    private UILabel _label;

    public string LocalizationKey
    {
        get { return _localizationKey; }
        // The untrimmed value is compared with the stored key, so " key" differs from "key" and
        // triggers a refresh. An empty or whitespace value stores an empty key and leaves the
        // label text unchanged. _label is fetched here as well because the setter may run before
        // Awake.
        set
        {
            if (_localizationKey.Equals(value))
                return;
            _localizationKey = value.Trim();
            if (string.IsNullOrEmpty(_localizationKey))
                return;
            if (_label == null)
                _label = GetComponent<UILabel>();

            SlashN();
        }
    }

    public void Awake()
    {
        _label = GetComponent<UILabel>();

        if (!string.IsNullOrEmpty(_localizationKey))
        {
            _localizationKey = _localizationKey.Trim();
            var localized = GlobalSettings.Localization[_localizationKey];
            if (_forceUpperCase)
                localized = localized.ToUpper();
            
            // @"\n" is the two characters backslash and n, not a newline. These are replaced with
            // Environment.NewLine.
            if (localized.Contains(@"\n"))
            {
                localized = localized.Replace(@"\n", Environment.NewLine);
            }
            
            _label.text = localized;
        }

        GlobalSettings.Localization.LocalizationChanged += OnLocalizationChanged;
    }

    public void SlashN()
    {
        if (!string.IsNullOrEmpty(_localizationKey))
        {
            _localizationKey = _localizationKey.Trim();
            var localized = GlobalSettings.Localization[_localizationKey];
            
            if (_forceUpperCase)
                localized = localized.ToUpper();
            
            if (localized.Contains(@"\n"))
            {
                localized = localized.Replace(@"\n", Environment.NewLine);
            }
            
            _label.text = localized;
        }
    }

    /// <summary>
    /// The first block sets the text without newline conversion. SlashN then overwrites it, so the
    /// final text is always the converted one.
    /// </summary>
    private void OnLocalizationChanged(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(_localizationKey))
        {
            var localized = GlobalSettings.Localization[_localizationKey];
            if (_forceUpperCase)
                localized = localized.ToUpper();
            _label.text = localized;
        }
        
        SlashN();
    }

    public void OnDestroy()
    {
        GlobalSettings.Localization.LocalizationChanged -= OnLocalizationChanged;
    }
}
