/*
 * Binds the music and sound-effect toggles and volume sliders to the shared user preferences. It
 * loads them once the first frame has ended and writes widget changes back from the change
 * callbacks. The _valueSet flag is lowered around every programmatic widget write, so any change
 * callback fired by those writes returns early instead of feeding back into the preferences.
 * Toggles are inverted: a checked toggle means the channel is off. Sliders are recolored to show
 * whether their channel is enabled, and sound changes play a sample at the new volume through the
 * required AudioSource.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class UIFrameSoundOptions : MonoBehaviour
{
    [SerializeField]
    private UIToggle _soundToggle;
    [SerializeField]
    private UIToggle _musicToggle;

    [SerializeField]
    private UISlider _soundSlider;
    [SerializeField]
    private UISlider _musicSlider;

    [SerializeField]
    private Color _enabledColor = Color.white;
    [SerializeField]
    private Color _disabledColor = Color.white;

    private AudioSource _soundSampleSource;

    private bool _valueSet;

    public void Start()
    {
        _valueSet = false;
        StartCoroutine(Initialize());
    }

    private System.Collections.IEnumerator Initialize()
    {
        // Until the end of the first frame, _valueSet stays false and every change callback is
        // ignored.
        yield return new WaitForEndOfFrame();

        _valueSet = false;
        _musicToggle.value = !GlobalSettings.UserPreferences.MusicEnabled;
        _soundToggle.value = !GlobalSettings.UserPreferences.SoundEffectsEnabled;

        _musicSlider.value = GlobalSettings.UserPreferences.MusicVolume;
        _soundSlider.value = GlobalSettings.UserPreferences.SoundEffectsVolume;

        RecolorSlider(_musicSlider, GlobalSettings.UserPreferences.MusicEnabled);
        RecolorSlider(_soundSlider, GlobalSettings.UserPreferences.SoundEffectsEnabled);
        _valueSet = true;
    }

    public void MusicToggleChange()
    {
        if (!_valueSet)
            return;

        // Stores the preference, then rewrites the toggle from it with callbacks muted, so the
        // widget shows whatever the preference holds.
        GlobalSettings.UserPreferences.MusicEnabled = !_musicToggle.value;
        _valueSet = false;
        _musicToggle.value = !GlobalSettings.UserPreferences.MusicEnabled;
        _valueSet = true;
        RecolorSlider(_musicSlider, GlobalSettings.UserPreferences.MusicEnabled);
    }

    public void SoundToggleChange()
    {
        if (!_valueSet)
            return;

        GlobalSettings.UserPreferences.SoundEffectsEnabled = !_soundToggle.value;
        _valueSet = false;
        _soundToggle.value = !GlobalSettings.UserPreferences.SoundEffectsEnabled;
        _valueSet = true;
        RecolorSlider(_soundSlider, GlobalSettings.UserPreferences.SoundEffectsEnabled);
        PlaySampleSound();
    }

    public void MusicSliderChange()
    {
        if (!_valueSet)
            return;

        // While music is off, any slider move is undone by restoring the stored volume.
        if (!GlobalSettings.UserPreferences.MusicEnabled)
        {
            _valueSet = false;
            _musicSlider.value = GlobalSettings.UserPreferences.MusicVolume;
            _valueSet = true;
            return;
        }

        // Moves under 0.05 from the stored value are ignored. With 0.50 stored, a slider at 0.53
        // keeps 0.50, while 0.56 is stored. Because the stored value only changes when a move is
        // accepted, small moves add up until they reach 0.05.
        if (Mathf.Abs(_musicSlider.value - GlobalSettings.UserPreferences.MusicVolume) < 0.05f)
            return;
        GlobalSettings.UserPreferences.MusicVolume = _musicSlider.value;
        _valueSet = false;
        _musicSlider.value = GlobalSettings.UserPreferences.MusicVolume;
        _valueSet = true;
    }

    public void SoundSliderChange()
    {
        if (!_valueSet)
            return;

        // Same rules as the music slider, but an accepted change also plays the sample.
        if (!GlobalSettings.UserPreferences.SoundEffectsEnabled)
        {
            _valueSet = false;
            _soundSlider.value = GlobalSettings.UserPreferences.SoundEffectsVolume;
            _valueSet = true;
            return;
        }

        if (Mathf.Abs(_soundSlider.value - GlobalSettings.UserPreferences.SoundEffectsVolume) < 0.05f)
            return;
        GlobalSettings.UserPreferences.SoundEffectsVolume = _soundSlider.value;
        _valueSet = false;
        _soundSlider.value = GlobalSettings.UserPreferences.SoundEffectsVolume;
        _valueSet = true;

        // Plays only after a stored change, so ignored small moves stay silent.
        PlaySampleSound();
    }

    private void PlaySampleSound()
    {
        // Stays silent while callbacks are muted, although both callers restore the flag before
        // calling.
        if (!_valueSet)
            return;

        if (_soundSampleSource == null)
            _soundSampleSource = GetComponent<AudioSource>();

        // Restarts the sample at the stored volume, and only while sound effects are enabled.
        if ((_soundSampleSource != null) && GlobalSettings.UserPreferences.SoundEffectsEnabled)
        {
            _soundSampleSource.Stop();
            _soundSampleSource.volume = GlobalSettings.UserPreferences.SoundEffectsVolume;
            _soundSampleSource.Play();
        }
    }

    private void RecolorSlider(UISlider slider, bool value)
    {
        // The slider needs a UISprite on its own object, since both branches recolor it.
        if (value)
        {
            slider.foregroundWidget.color = _enabledColor;
            slider.backgroundWidget.color = Color.white;
            slider.GetComponent<UISprite>().color = Color.white;
        } else
        {
            // Disabled sliders take the configured disabled foreground color and the palette's
            // disabled-control color for the background and sprite.
            slider.foregroundWidget.color = _disabledColor;
            slider.backgroundWidget.color = ColorPalet.Instance.JournalColors.DisabledControl;
            slider.GetComponent<UISprite>().color = ColorPalet.Instance.JournalColors.DisabledControl;
        }
    }
}
