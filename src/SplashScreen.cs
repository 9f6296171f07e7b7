/*
 * Controls a full-screen splash panel that fades between transparent and opaque, plus a dark
 * overlay and a one-button dialog. Show and Hide only set a target alpha. A single Fading
 * coroutine moves the panel toward the latest target, so reversing mid-fade just turns the fade
 * around. The panel is activated before a fade-in and deactivated, with SplashClosed set, only
 * when a fade to zero completes.
 */
using System;
using System.Collections;
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    #region Fields

    [SerializeField]
    private UIPanel _splashPanel;
    [SerializeField]
    private GameObject _dark;
    [SerializeField]
    private GameObject _dialog;
    [SerializeField]
    private UILabel _dialogHeader;
    [SerializeField]
    private UILabel _dialogLabel;
    [SerializeField]
    private UILabel _dialogButton;
    [SerializeField]
    private UISprite _dialogIcon;
    /// <summary>
    /// Seconds for a full fade between 0 and 1; zero or less finishes any fade in one frame.
    /// </summary>
    [SerializeField]
    private float _delay = 0.5f;

    private float _targetAlpha;
    private bool _fading;
    private Action _onDialogAction;

    #endregion
    //---------------------------------------------------------------------//
    #region Property

    public float Delay
    {
        get { return _delay; }
    }

    /// <summary>
    /// True only after a fade-out finishes; ShowInstant and any fade-in reset it.
    /// </summary>
    public bool SplashClosed { get; private set; }

    #endregion
    //---------------------------------------------------------------------//
    #region Public Methods

    public void ShowInstant()
    {
        _targetAlpha = 1f;
        _splashPanel.alpha = 1f;
        _splashPanel.gameObject.SetActive(true);
        SplashClosed = false;
    }

    public void Show()
    {
        FadeTo(1f);
    }

    public void Hide()
    {
        FadeTo(0f);
    }

    public void ShowDark()
    {
        _dark.SetActive(true);
    }

    public void HideDark()
    {
        _dark.SetActive(false);
    }

    public void ShowDialog(string header, string mainlabel, string button, Action onDialogAction, string dialogkey)
    {
        _dialogHeader.text = header;
        _dialogLabel.text = mainlabel;
        _dialogButton.text = button;
        _dialogIcon.spriteName = "dialog-" + dialogkey;
        _onDialogAction = onDialogAction;
        _dialog.SetActive(true);
    }

    public void HideDialog()
    {
        _dialog.SetActive(false);
        _onDialogAction = null;
    }

    public void OnDialogButtonClick()
    {
        // The action is kept before HideDialog clears it, so it still runs and may open a new
        // dialog that stays shown.
        Action action = _onDialogAction;
        HideDialog();
        if (action != null)
        {
            action();
        }
    }

    #endregion
    //---------------------------------------------------------------------//
    #region Private Methods

    private void FadeTo(float alpha)
    {
        _targetAlpha = alpha;
        if (alpha > 0f)
        {
            SplashClosed = false;
            _splashPanel.gameObject.SetActive(true);
        }
        if (!_fading)
        {
            StartCoroutine(Fading());
        }
    }

    private IEnumerator Fading()
    {
        _fading = true;
        // Min and Max clamp each step to the target, so exact equality is reached and the loop
        // ends. Example: with _delay 0.5 and 0.1 s frames, alpha changes by 0.2 per frame.
        while (_splashPanel.alpha != _targetAlpha)
        {
            float step = _delay > 0f ? Time.deltaTime / _delay : 1f;
            _splashPanel.alpha = _splashPanel.alpha < _targetAlpha
                ? Mathf.Min(_targetAlpha, _splashPanel.alpha + step)
                : Mathf.Max(_targetAlpha, _splashPanel.alpha - step);
            yield return null;
        }
        _fading = false;

        // This reads the latest target after the loop, so a Show called during a fade-out keeps
        // the panel active.
        if (_targetAlpha <= 0f)
        {
            _splashPanel.gameObject.SetActive(false);
            SplashClosed = true;
        }
    }

    #endregion
}
