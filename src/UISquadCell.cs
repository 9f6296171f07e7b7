/*
 * Displays one squad cell. Taps, long presses and tap ends from a child UITouchReciever are
 * re-raised as C# events carrying the cell. Changing SquadState records the cell's current
 * position and color and starts a timer. Update then moves the cell toward the target in _tweens
 * for the new state over that entry's Length in real time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class UISquadCell : MonoBehaviour {
	[Serializable]
	public class UISquadTween {
		public Vector3 CellPosition = Vector3.zero;
		public Color CellColor = Color.white;
		public Color IconColor = Color.white;
		public float Length = 1f;
	}
	public Color IconDisableColor;
	public Color MoveGreen;
	public Color MoveGrey;

	public event Action<UISquadCell> CellClicked;
	public event Action<UISquadCell> CellLongPressed;
	public event Action<UISquadCell> CellTapEnded;
	/// <summary>
	/// Setting the name also swaps the icon sprite.
	/// </summary>
	public SquadName AssignedSquadName {
		get {
			return _squadName;
		}
		set {
			_icon.spriteName = GlobalSettings.CreateSquadNameIconName(value);
			_squadName = value;
		}
	}
	[SerializeField]
	private UISprite _icon;

	[SerializeField]
	private UISprite _cell;

	[SerializeField]
	private UISprite _movementIndicator;

	private UISquadTween _currentTweenValue = new UISquadTween();
	
	[SerializeField]
	private List<UISquadTween> _tweens = new List<UISquadTween>() {new UISquadTween(), new UISquadTween(), new UISquadTween()};

	private State _squadState;
	private bool _updatingLayout;
	private float _updateTimeStarted;
	private SquadName _squadName;

	public State SquadState {
		get { return _squadState;}
		set {
			// Assigning the current state again does nothing, so a running tween is not restarted.
			if (_squadState != value) {
				_squadState = value;
				UpdateLayout();
			}
		}
	}
	
	public enum State {
		Disabled,
		Enabled,
		Selected
	}

	void Awake() {
		var reciever = GetComponentInChildren<UITouchReciever>();

		// Without a child receiver the cell never raises any of its events.
		if (reciever != null) {
			reciever.Click += HandleClick;
			reciever.LongPress += HandleLongPress;
			reciever.TapEnded += HandlePressEnd;
		}
	}

	void HandlePressEnd() {
		if (CellTapEnded != null) CellTapEnded(this);
	}

	void HandleLongPress() {
		if (CellLongPressed != null) CellLongPressed(this);
	}

	void HandleClick() {
		if(CellClicked != null) CellClicked(this);
	}

	private void UpdateLayout() {
		_currentTweenValue.CellPosition = _cell.transform.localPosition;
		_currentTweenValue.CellColor = _cell.color;
		_currentTweenValue.IconColor = _cell.color;
		// Real time keeps the tween running even when Time.timeScale is zero.
		_updateTimeStarted = Time.realtimeSinceStartup;
		_updatingLayout = true;
	}

	public void UpdateMovementIndicator(bool canMove) {
		if (canMove) {
			// The icon color is set immediately, without a tween.
			var tween = _tweens[(int)_squadState];
			_icon.color = tween.IconColor;
			_movementIndicator.color = MoveGreen;
		}
		else {
			_movementIndicator.color = MoveGrey;
			_icon.color = IconDisableColor;
		}
	}
	

	void Update() {
		if (!_updatingLayout) return;

		var tween = _tweens[(int)_squadState];
		var deltaTime = Time.realtimeSinceStartup - _updateTimeStarted;

		// When Length is reached, the cell snaps to the target and updates stop. For example, with
		// Length 0.5 and 0.2 s elapsed, t = 0.4. A Length of 0 snaps on the first frame without
		// dividing.
		if (deltaTime >= tween.Length) {
			_cell.transform.localPosition = tween.CellPosition;
			_cell.color = tween.CellColor;
			_updatingLayout = false;
		}
		else {
			var t = deltaTime / tween.Length;
			// Slerp treats positions as vectors from the origin, so the path is an arc rather than
			// a straight line.
			_cell.transform.localPosition = Vector3.Slerp(_currentTweenValue.CellPosition, tween.CellPosition, t);
			_cell.color = Color.Lerp(_currentTweenValue.CellColor, tween.CellColor, t);
		}
	}
}
