/*
 * Runs the battle camera. While controls are enabled, one finger pans the camera over the ground
 * inside borders that depend on zoom, two fingers pinch the field of view, and a double tap blends
 * back to the default view. ShowActionCamera asks NeedActionCamera for a mode, saves the current
 * pose, blends in with FocusOn, then starts ActionMovement, which drifts until HideActionCamera
 * stops it and UnFocus restores the saved pose. The flags _inActionMode, _unFocusing and
 * _controlsEnabled link these coroutines to Update. Update does nothing until Initialize supplies
 * settings and enables controls.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Battle camera implementation
/// </summary>
public class BattleCamera : MonoBehaviour {

	/// <summary>
	/// _tapTime is the longest press in seconds that counts as a tap, and _doubleTapTime is the
	/// longest gap since the previous tap's release. _tapAccuracy is the allowed finger travel as a
	/// fraction of screen height, and ActionMovement also uses it as its restart time.
	/// </summary>
	const float _tapTime = 0.2f;
	const float _doubleTapTime = 0.3f;
	const float _tapAccuracy = 0.01f;

    [SerializeField]
	Vector4 _minActionCameraOffset;
	[SerializeField]
	Vector4 _maxActionCameraOffset;
	[SerializeField]
	float _actionCameraFoV = 30.0f;
	[SerializeField]
	Vector4 _deathOffsets;
	[SerializeField]
	Vector3 _meleeOffsets;
	[SerializeField]
	Vector3 _actionRaycastOffset;
	/// <summary>
	/// A random value above this rejects the action camera, so with 0.25 about one attack in four
	/// can get one; NeedActionCamera also halves it to choose a focus side.
	/// </summary>
	float _frequency = 0.25f;

	[SerializeField]
	float _fovDragKoeff;
	[SerializeField]
	float _maxSpeed;
	/// <summary>
	/// Share of screen width a finger must move from its start point before a single touch begins
	/// panning.
	/// </summary>
	[SerializeField]
	float _dragBorder;

	bool dragStarted;
	bool _ignoreTap;
	bool scalingStarted;
	float oldMagnitude;
	/// <summary>
	/// Set once the drag passes _dragBorder, so panning continues even if the finger returns near
	/// its start point.
	/// </summary>
	bool _dragOnGO;

	Vector3 startTouchPosition;
	Vector3 oldTouchPosition;
	Vector3 oldCamerPosition;
	Vector3 oldUITouchPosition;
	/// <summary>
	/// Pose saved when an action camera starts, restored by HideActionCamera.
	/// </summary>
	Vector3 _returnPosition;
	float _returnFov;

	[SerializeField]
	List<Vector3> _actionMoveOffsets;

	public bool IsInActionMode { 
		get { 
			return _inActionMode; 
		} 
	}

	static BattleCamera _instance;
	bool _controlsEnabled;
	bool _unFocusing;
	bool _inActionMode;
	/// <summary>
	/// Field-of-view span between the min and max sizes; Update divides by it to map the current
	/// field of view to a 0..1 zoom weight.
	/// </summary>
	float _foVdelta;
	float _tapStartTime;
	float _tapEndTime;
	Vector3 _tapStartPosition;
	bool _tapInProgress;
	Coroutine _actionMovement;

	public Camera ControlledCamera {
		get {
			return BattleCore.BattleCamera;
		}
	}

	public static BattleCamera Instance {
		get {
			return _instance;
		}
	}

	public void Awake() {
		_instance = this;
	}
	public void OnDestroy() {
		_instance = null;
	}

	CameraLevelSettings _settings;
	#region Initial Methods
	/// <summary>
	/// Initialize the specified cameraLevelSettings.
	/// </summary>
	/// <param name="cameraLevelSettings">Camera level settings.</param>
	public void Initialize(CameraLevelSettings cameraLevelSettings) {
		// Enables multi-touch for the pinch, puts the camera at the default pose and enables
		// controls; ControlsEnabled(true) has no effect before this runs.
		_settings = cameraLevelSettings;
		Input.multiTouchEnabled = true;
		_controlsEnabled = true;
		_foVdelta = _settings.MaxSize.FieldOfView - _settings.MinSize.FieldOfView;
		ControlledCamera.fieldOfView = _settings.DefaultFocus;
		ControlledCamera.transform.position = _settings.DefaultPosition;
		ControlledCamera.transform.eulerAngles = _settings.DefaultRotation;
		_unFocusing = false;
	}
	/// <summary>
	/// With no settings, controls stay off, which keeps Update from reading a null _settings.
	/// </summary>
	public void ControlsEnabled(bool controlsEnabled) {
		if (_settings == null) {
			_controlsEnabled = false;
			return;
		}
		_controlsEnabled = controlsEnabled;
	}

	enum CameraActionMode {
		None = 0,
		FocusOnTarget = 1,
		FocusOnAttacker = 2,
		Melee = 3,
		Death = 4
	}
	/// <summary>
	/// One random draw decides both whether a camera is shown and, later, which side it focuses on.
	/// Echelons must differ by at least 1. Self-targeted and non-point abilities are refused. A
	/// squared distance of at most 8.1 (about 2.85 units) gives Melee for any ability. This method
	/// never returns Death.
	/// </summary>
	CameraActionMode NeedActionCamera (UnitView attacker, UnitView target, AbilityInfo abilityInfo) {
		float chance = RuntimeVariables.RandomDecimal(0.0f, 1.0f);
		if (_settings == null || chance > _frequency || abilityInfo.OriginalData.Type != AbilityData.UsageType.Manual || Mathf.Abs(attacker.UnitController.Echelon - target.UnitController.Echelon) < 1) {
			return CameraActionMode.None;
		}
		if (abilityInfo.OriginalData.Target == AbilityData.TargetType.Self) {
			return CameraActionMode.None;
		}
		if (abilityInfo.PrimaryEffect.Spreading != SpreadingType.Point) {
			return CameraActionMode.None;
		}
		// If has "meele" effect => show meele camera
		if (abilityInfo.OriginalData.IsMeele) {
			if ((attacker.transform.position - target.transform.position).sqrMagnitude <= 8.1f) {
				return CameraActionMode.Melee;
			}
		} else {
			if ((attacker.transform.position - target.transform.position).sqrMagnitude <= 8.1f) {
				return CameraActionMode.Melee;
			}
			// If enemy is to weak => show focus camera
			if (abilityInfo.OriginalData.Behaviour == AbilityBehavior.Attack && target.UnitController.Data.Health < target.UnitController.Data.MaxHealth / 6f || (abilityInfo.OriginalData.Behaviour != AbilityBehavior.Attack)) {
				return CameraActionMode.FocusOnTarget;
			}
			// If on direct way to target => show focus either on target either on enemy (50 / 50)
			Ray ray = new Ray(attacker.transform.position + _actionRaycastOffset, target.transform.position - _actionRaycastOffset * 0.75f - attacker.transform.position);
			RaycastHit hit;
			Physics.Raycast(ray, out hit, 100.0f);
			if (hit.collider != null && hit.collider == target.GetComponentInChildren<Collider>()) {
				// chance is already at most _frequency here, so with 0.25 a chance in [0.125,
				// 0.25] focuses on the attacker and a lower one on the target.
				if (chance >= _frequency / 2) {
					return CameraActionMode.FocusOnAttacker;
				} else {
					return CameraActionMode.FocusOnTarget;
				}
			}
		}
		return CameraActionMode.None;
	}

	#endregion

	#region Find Target

	public IEnumerator ShowActionCamera(UnitView attacker, UnitView target, AbilityInfo abilityInfo) {
		var mode = NeedActionCamera(attacker, target, abilityInfo);
		if (mode == CameraActionMode.None) {
			yield break;
		}
		Vector3 cameraPos = Vector3.zero;
		Vector3 lookAtTarget = Vector3.zero;
		float customFow = 0;
		switch (mode) {
			case CameraActionMode.FocusOnAttacker:	// Focus on attacker, looking at target
				// The weight is 1 minus distance/10, and Vector4.Lerp clamps it: distance 0 gives
				// the max offset, 10 or more the min, and 4 gives 60% of the way to max. The
				// sideways offset is then mirrored with 50% chance.
				Vector4 delta = Vector4.Lerp(_minActionCameraOffset, _maxActionCameraOffset, 1f - (attacker.transform.position - target.transform.position).magnitude / 10f);
				if (RuntimeVariables.RandomDecimal(0.0f, 1.0f) < 0.5f) {
					delta.x = -delta.x;
				}
				cameraPos = attacker.transform.position + attacker.transform.right * delta.x +
					attacker.transform.up * delta.y + attacker.transform.forward * delta.z;
				lookAtTarget = target.DamageRecieverTransform.position;
				break;
			case CameraActionMode.FocusOnTarget:	// Focus on target, looking at attacker
				Vector4 deltaTarget = Vector4.Lerp(_minActionCameraOffset, _maxActionCameraOffset, 1f - (target.DamageRecieverTransform.position - attacker.transform.position).magnitude / 10f);
				// Halves the sideways offset so the target-side shot sits closer behind the
				// target.
				deltaTarget.x = deltaTarget.x / 2;
				cameraPos = target.DamageRecieverTransform.position + target.transform.right * deltaTarget.x +
					target.transform.up * deltaTarget.y + target.transform.forward * deltaTarget.z;
				lookAtTarget = attacker.DamageRecieverTransform.position;
				break;
			case CameraActionMode.Death:	// Death animation camera
				cameraPos = target.DamageRecieverTransform.position + target.transform.right * _deathOffsets.x +
					target.transform.up * _deathOffsets.y + target.transform.forward * _deathOffsets.z;
				lookAtTarget = target.DamageRecieverTransform.position;
				break;
			case CameraActionMode.Melee:			// Melee melee melee melee
				// The camera looks at the midpoint between the two damage receivers; its sideways
				// offset is mirrored for non-attacker-side units.
				Vector3 deltaV = (target.DamageRecieverTransform.position - attacker.DamageRecieverTransform.position) / 2;
				lookAtTarget = deltaV + attacker.DamageRecieverTransform.position;
				if (attacker.UnitController.Side == UnitBattleSide.Attacker) {
					cameraPos = lookAtTarget + attacker.transform.forward * _meleeOffsets.z +
						attacker.transform.right * _meleeOffsets.x + attacker.transform.up * _meleeOffsets.y;
				} else {
					cameraPos = lookAtTarget + attacker.transform.forward * _meleeOffsets.z -
						attacker.transform.right * _meleeOffsets.x + attacker.transform.up * _meleeOffsets.y;
				}
				float angle = Vector3.Angle(attacker.DamageRecieverTransform.position - cameraPos, lookAtTarget - cameraPos);
				// The field of view is 3.3 times the angle from the camera between the attacker
				// and the midpoint, so 10 degrees gives 33. Other modes leave 0, which FocusOn
				// replaces with _actionCameraFoV.
				customFow = 1.65f * angle * 2;
				break;
		}
		// Update panning is switched off before the camera moves, and the return pose is saved
		// before FocusOn changes it.
		_inActionMode = true;
		ControlsEnabled(false);
		_returnPosition = ControlledCamera.transform.position;
		_returnFov = ControlledCamera.fieldOfView;
		// Waits for the 0.75 s blend, then starts the drift without waiting on it and keeps its
		// handle for HideActionCamera; the last 0.5 s wait only delays a caller that yields on
		// this routine.
		yield return StartCoroutine(FocusOn(lookAtTarget, cameraPos, customFow));
		_actionMovement = StartCoroutine(ActionMovement(lookAtTarget));
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary>
	/// Stops the drift and blends back; _inActionMode stays true until UnFocus completes.
	/// </summary>
	public void HideActionCamera() {
		if (!_inActionMode) {
			return;
		}
		StopCoroutine("ShowActionCamera");
		StopCoroutine(_actionMovement);
		StartCoroutine(UnFocus(_returnPosition, _returnFov));
	}
	#endregion

	#region Coroutines
	/// <summary>
	/// Moves between the start pose and one randomly chosen offset along the camera's own axes, one
	/// leg every 3 seconds using tk2dUITime's delta. After each leg, t restarts at 0.01 and the
	/// direction flips. LookAt keeps the point centred every frame, and the loop ends once
	/// _inActionMode is false.
	/// </summary>
	public IEnumerator ActionMovement(Vector3 lookAtPoint) {
		Vector3 start = ControlledCamera.transform.position;
		Vector3 moveOffsets = _actionMoveOffsets[RuntimeVariables.RandomInteger(0, _actionMoveOffsets.Count)];
		Vector3 end = start + ControlledCamera.transform.right * moveOffsets.x + 
			ControlledCamera.transform.up * moveOffsets.y + ControlledCamera.transform.forward * moveOffsets.z;
		float t = 0f;
		bool reverse = false;
		while (_inActionMode) {
			t += tk2dUITime.deltaTime;
		    float nt = Mathf.Clamp01(t / 3f);
			if (!reverse) {
				ControlledCamera.transform.position = Vector3.Slerp(start, end, nt);
			} else {
				ControlledCamera.transform.position = Vector3.Slerp(end, start, nt);
			}
			if (nt >= 1f) {
				t = _tapAccuracy;
				reverse = !reverse;
			}
			ControlledCamera.transform.LookAt(lookAtPoint);

			yield return 0;
		}
	}

	/// <summary>
	/// A blend of 0.75 s. Vector3.Slerp interpolates direction and length from the world origin, so
	/// the path curves instead of following a straight line.
	/// </summary>
	public IEnumerator FocusOn (Vector3 focusOn, Vector3 endPos, float fow = 0) {
		Vector3 start = ControlledCamera.transform.position;
		float startFOV = ControlledCamera.fieldOfView;
		float time = 0.75f;
		float endFow = fow > 0 ? fow : _actionCameraFoV;

		if (time == 0)
			yield break;
		
		for(float t = 0f; t < time; t += Time.deltaTime) {
			float nt = Mathf.Clamp01(t / time);
			ControlledCamera.fieldOfView = Mathf.Lerp(startFOV, endFow, nt);
			ControlledCamera.transform.position = Vector3.Slerp(start, endPos, nt);
			ControlledCamera.transform.LookAt(focusOn);
			yield return 0;
		}
		// The loop stops before nt reaches 1, so the end pose is set exactly here.
		ControlledCamera.transform.position = endPos;
		ControlledCamera.transform.LookAt(focusOn); 
		ControlledCamera.fieldOfView = endFow;
		yield break;
	}

	/// <summary>
	/// Returns at once if a blend is already running, so repeated double taps do not stack. If the
	/// camera is already at max-size field of view, it only re-enables controls and leaves position
	/// and _inActionMode as they are. Rotation always goes to the default rotation from settings.
	/// </summary>
	public IEnumerator UnFocus (Vector3 endPos, float endFov) {
		if (_unFocusing)
			yield break;
		Vector3 start = ControlledCamera.transform.position;
		float startFOV = ControlledCamera.fieldOfView;
		Quaternion startRotation = ControlledCamera.transform.rotation;
		Quaternion endRotation = Quaternion.Euler(_settings.DefaultRotation);
		if (startFOV == _settings.MaxSize.FieldOfView) {
			ControlsEnabled(true);
			yield break;
		}
		ControlsEnabled(false);
		_unFocusing = true;
		float time = 0.5f;
		for(float t = 0f; t < time; t += Time.deltaTime) {
			float nt = Mathf.Clamp01(t / time);
			ControlledCamera.fieldOfView = Mathf.Lerp(startFOV, endFov, nt);
			ControlledCamera.transform.position = Vector3.Slerp(start, endPos, nt);
			ControlledCamera.transform.rotation = Quaternion.Slerp(startRotation, endRotation, nt);
			yield return 0;
		}
		ControlledCamera.transform.position = endPos;
		ControlledCamera.fieldOfView = endFov;
		ControlledCamera.transform.rotation = endRotation;
		_unFocusing = false;
		_inActionMode = false;
		ControlsEnabled(true);
	}
	#endregion

	/// <summary>
	/// Clamps x and z into [border.x, border.y]; y is not changed.
	/// </summary>
	public Vector3 MergeWithBorders(Vector3 pos, Vector2 xBorder, Vector2 zBorder) {
		if (pos.z > zBorder.y) {
			pos.z = zBorder.y;
		}
		else if (pos.z < zBorder.x) {
			pos.z = zBorder.x;
		}
		
		if (pos.x > xBorder.y) {
			pos.x = xBorder.y;
		}
		else if (pos.x < xBorder.x) { 
			pos.x = xBorder.x;
		}
		
		return pos;
	}

    /// <summary>
    /// Raycasts the touch through the UI camera against the "2D" layer; a hit cancels the pending
    /// tap and tells the caller to ignore the gesture.
    /// </summary>
    bool HasUITouch(Vector3 touchPos) {
        touchPos.z = 0;
        Ray ray = BattleCore.UiCamera.GetComponent<Camera>().ScreenPointToRay(touchPos);
        LayerMask mask = new LayerMask();
        mask.value = LayerMask.GetMask("2D");
        if (Physics.Raycast(ray, Mathf.Infinity, mask)) {
            _tapInProgress = false;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the first element RaycastAll gives on the "CameraRay" layer, within 100 units, or
    /// Vector3.zero when nothing is hit.
    /// </summary>
    public Vector3 GetWorldTouchPos(Vector3 input) {
        input.z = 0;
        Ray middleplane = ControlledCamera.ScreenPointToRay(input);

        int cameraRayMask = LayerMask.GetMask("CameraRay");
        RaycastHit[] hits = Physics.RaycastAll(middleplane, 100, cameraRayMask);
        foreach (RaycastHit hit in hits) {
            return hit.point;
        }

        return Vector3.zero;
    }

    public void Update() {
        if (!_controlsEnabled) {
            return;
        }

		if (_sceneDragLocked) {
			return;
		}

        // Touches are ignored while the long-press indicator shows or when CampaignIndex is 1, and
        // the else branch then handles it as a release.
        if (Input.touchCount > 0 && !BattleCore.InterfaceManager.LongPressIndicator.IsVisible && MenuLoader.CampaignIndex != 1) {
            oldUITouchPosition = Input.touches[0].position;

            if (Input.touchCount < 2) {
                // Maps the field of view to 0..1: with min 30, max 60 and current 45, xZoom is 0.5
                // and each border lies midway between its min and max sizes. A value of 0 becomes
                // 0.001.
                float xZoom = (ControlledCamera.fieldOfView - _settings.MinSize.FieldOfView) / _foVdelta;
                if (xZoom == 0) { xZoom = 0.001f; }
                Vector2 zBorders = new Vector2(Mathf.Lerp(_settings.MinSize.ZBorders.x, _settings.MaxSize.ZBorders.x, xZoom), Mathf.Lerp(_settings.MinSize.ZBorders.y, _settings.MaxSize.ZBorders.y, xZoom));
                Vector2 xBorders = new Vector2(Mathf.Lerp(_settings.MinSize.XBorders.x, _settings.MaxSize.XBorders.x, xZoom), Mathf.Lerp(_settings.MinSize.XBorders.y, _settings.MaxSize.XBorders.y, xZoom));

                scalingStarted = false;
                Vector3 touchPosition = Input.touches[0].position;
                // First frame of a single touch: sets the world anchor, the tap start and whether
                // the touch began on UI.
                if (!dragStarted) {
                    dragStarted = true;
                    oldTouchPosition = GetWorldTouchPos(touchPosition);
                    oldCamerPosition = ControlledCamera.transform.position;

                    _tapStartTime = Time.time;
                    _tapStartPosition = touchPosition;
                    _tapInProgress = true;

                    _dragOnGO = false;
                    _ignoreTap = HasUITouch(touchPosition);
                }

                if (dragStarted && !_ignoreTap) {
                    Vector3 worldTouchPos = GetWorldTouchPos(touchPosition);

                    // For example, a _dragBorder of 0.05 on a 1080-pixel-wide screen needs 54
                    // pixels of travel before panning starts.
                    if (_dragOnGO || ((touchPosition - _tapStartPosition).magnitude / Screen.width) > _dragBorder) {
                        _dragOnGO = true;
                        // The camera moves by minus the world delta so the ground follows the
                        // finger; y is zeroed to keep height, and the anchor is read again because
                        // the camera has moved.
                        Vector3 delta = (worldTouchPos - oldTouchPosition);
                        delta.y = 0;
                        Vector3 newPos = ControlledCamera.transform.position - delta;
                        newPos = MergeWithBorders(newPos, xBorders, zBorders);
                        ControlledCamera.transform.position = newPos;
                        oldCamerPosition = ControlledCamera.transform.position;
                        oldTouchPosition = GetWorldTouchPos(Input.touches[0].position); 
                    } else {
                        // Below the threshold the anchor is refreshed each frame, so the camera
                        // does not jump when panning begins.
                        oldCamerPosition = ControlledCamera.transform.position;
                        oldTouchPosition = GetWorldTouchPos(Input.touches[0].position);
                    }
                }
			} else if (Input.touchCount < 3) {
                // Resets the drag so that a later single touch sets a new anchor.
                _dragOnGO = false;
                dragStarted = false;
                Vector3 p1 = Input.touches[0].position;
                Vector3 p2 = Input.touches[1].position;

                if (!scalingStarted) {
                    scalingStarted = true;
                    oldMagnitude = (p1 - p2).magnitude;
                    _ignoreTap = HasUITouch(p1) || HasUITouch(p2);
                }

                if (scalingStarted && !_ignoreTap) {
                    float newMagnitude = (p1 - p2).magnitude;
                    // Spreading the fingers by half the screen height narrows the field of view by
                    // 10 degrees. Borders are computed before the clamp below, and Mathf.Lerp
                    // clamps an out-of-range xZoom.
                    float zoom = 20 * (newMagnitude - oldMagnitude) / Screen.height;
                    ControlledCamera.fieldOfView -= zoom;
                    float xZoom = (ControlledCamera.fieldOfView - _settings.MinSize.FieldOfView) / _foVdelta;
                    Vector2 zBorders = new Vector2(Mathf.Lerp(_settings.MinSize.ZBorders.x, _settings.MaxSize.ZBorders.x, xZoom), Mathf.Lerp(_settings.MinSize.ZBorders.y, _settings.MaxSize.ZBorders.y, xZoom));
                    Vector2 xBorders = new Vector2(Mathf.Lerp(_settings.MinSize.XBorders.x, _settings.MaxSize.XBorders.x, xZoom), Mathf.Lerp(_settings.MinSize.XBorders.y, _settings.MaxSize.XBorders.y, xZoom));
                    Vector3 pos = ControlledCamera.transform.position;
                    pos = MergeWithBorders(pos, xBorders, zBorders);
                    ControlledCamera.transform.position = pos;
                    if (ControlledCamera.fieldOfView > _settings.MaxSize.FieldOfView) {
                        ControlledCamera.fieldOfView = _settings.MaxSize.FieldOfView;
                    }
                    else if (ControlledCamera.fieldOfView < _settings.MinSize.FieldOfView) {
                        ControlledCamera.fieldOfView = _settings.MinSize.FieldOfView;
                    }
                    oldMagnitude = newMagnitude;
                }
            } else {
                // Three or more touches cancel every gesture and the pending tap.
                _dragOnGO = false;
                _tapInProgress = false;
                scalingStarted = false;
                dragStarted = false;
            }
        } else {
            if (_tapInProgress) {
                float curTime = Time.time;
                // A double tap is a release within 1% of screen height of the start, under 0.2 s
                // after the press, and under 0.3 s after the previous tap's release.
                if ((_tapStartPosition - oldUITouchPosition).magnitude < (Screen.height * _tapAccuracy) &&
                    curTime - _tapStartTime < _tapTime && curTime - _tapEndTime < _doubleTapTime) {

                    OnDoubleTap();
                }

                // Every release that ends a tap records its time, so a single tap only sets up the
                // next check.
                _tapEndTime = Time.time;
            }

            _dragOnGO = false;
            _tapInProgress = false;
            scalingStarted = false;
            dragStarted = false;
        }
    }

    /// <summary>
    /// Blends to the default position at max-size field of view, fully zoomed out.
    /// </summary>
    private void OnDoubleTap() {
        StartCoroutine(UnFocus(_settings.DefaultPosition, _settings.MaxSize.FieldOfView));
    }

	#region Lock/Unlock
	/// <summary>
	/// While locked, Update skips all touch handling whatever _controlsEnabled is.
	/// </summary>
	bool _sceneDragLocked;
	public void LockSceneDrag() {
		_sceneDragLocked = true;
	}
	public void UnlockSceneDrag() {
		_sceneDragLocked = false;
	}
	#endregion
}
