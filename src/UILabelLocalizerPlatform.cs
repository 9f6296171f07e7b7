/*
 * Like the plain label localizer, but the key is chosen by platform in Awake. The label is filled
 * once, then refreshed on every LocalizationChanged until OnDestroy unsubscribes. No backslash-n
 * conversion is done here.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class UILabelLocalizerPlatform : MonoBehaviour
{
    [SerializeField]
    private string _androidAndIOSLocalizationKey = string.Empty;
    [SerializeField]
    private string _windowsPhoneLocalizationKey = string.Empty;
    [SerializeField]
    private bool _forceUpperCase;

    private UILabel _label;
    private string _localizationKey = string.Empty;

    public void Awake()
    {
        _label = GetComponent<UILabel>();

        // Only WP8Player uses the Windows Phone key, and every other platform uses the other key.
        // The choice is made once and kept for this component's lifetime.
        if (Application.platform == RuntimePlatform.WP8Player)
            _localizationKey = _windowsPhoneLocalizationKey;
        else
            _localizationKey = _androidAndIOSLocalizationKey;

        if (!string.IsNullOrEmpty(_localizationKey))
        {
            _localizationKey = _localizationKey.Trim();
            var localized = GlobalSettings.Localization[_localizationKey];
            if (_forceUpperCase)
                localized = localized.ToUpper();
            _label.text = localized;
        }

        GlobalSettings.Localization.LocalizationChanged += OnLocalizationChanged;
    }

    /// <summary>
    /// Reuses the key trimmed in Awake. An empty key leaves the label text unchanged.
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
    }

    public void OnDestroy()
    {
        GlobalSettings.Localization.LocalizationChanged -= OnLocalizationChanged;
    }
}
