/*
 * Drives a draggable wheel of lock screen images, snapping the item nearest a centre anchor into
 * place after each drag. Dragging hides the current item, releasing restarts Centrate, which moves
 * the wheel, marks a New image as Old, refreshes stars and toggles the set button. SetLockScreen
 * applies whichever item is current at that moment.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SelectLockScreenNGUI : MonoBehaviour
{
    [SerializeField]
    private ControlledUIObject _draggableWheel;

    [SerializeField]
    private List<LockScreenItemNGUI> _screens;

    [SerializeField]
    private Transform _centerAcnchor;

    [SerializeField]
    private UIButton _setButton;

    private float _centrateSpeed;
    private UILabel _description;

    public LockScreenItemNGUI CurrentScreen { get; private set; }

    public void RefreshNew()
    {
        foreach (var screen in _screens)
        {
            screen.UpdateStar();
        }
    }

    void Start()
    {
        _draggableWheel.DragStart += OnWheelDragStart;
        _draggableWheel.DragEnd += OnWheelDragEnd;
        StartCoroutine(Centrate());
    }

    public IEnumerator Centrate()
    {
        // Starts from the first item, so the list must not be empty; on equal distances the
        // earlier item is kept.
        CurrentScreen = _screens[0];

        foreach (var screen in _screens)
        {
            if ((_centerAcnchor.transform.position - screen.transform.position).magnitude < (_centerAcnchor.transform.position - CurrentScreen.transform.position).magnitude)
            {
                CurrentScreen = screen;
            }
        }

        // Simplifies to wheel + (anchor - screen), shifting the wheel by the screen's offset from
        // the anchor: anchor x 0, screen x 3, wheel x 10 gives x 7.
        var centratePos = _draggableWheel.transform.position - CurrentScreen.transform.position - (_draggableWheel.transform.position - _centerAcnchor.transform.position) + _draggableWheel.transform.position;
        yield return StartCoroutine(_draggableWheel.GoToPosition(centratePos, _draggableWheel.transform.rotation));
        // Status is read before being changed to Old, so the button check uses the status the
        // image had on arrival.
        var imagestatus = LockScreenDataBase.GetImageStatus(CurrentScreen.Image);
        if (imagestatus == ImageStatus.New)
        {
            LockScreenDataBase.SetImageStatus(CurrentScreen.Image, ImageStatus.Old);
        }
        RefreshNew();
        _setButton.isEnabled = imagestatus != ImageStatus.Hidden;
        CurrentScreen.Show();
    }

    private void OnWheelDragEnd(ControlledUIObject controlledUiObject)
    {
        StartCoroutine(Centrate());
    }

    private void OnWheelDragStart(ControlledUIObject controlledUiObject)
    {
        CurrentScreen.Hide();
    }

    public void SetLockScreen()
    {
        WindowsPhoneSplash.AssignLockScreen(CurrentScreen.Image);
    }
}
