/*
 * Moves the map camera between the player's own view and chosen targets, and pins it to a followed
 * target each frame. The remembered user position is refreshed only while the camera is not
 * centred, so CentrateOn followed by UnCentrate returns to where the player was. Both coroutines
 * run the same eased, timed move. Update overrides that move while a focus target is set and
 * controls are enabled.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Moves the map camera: centres it on a target, follows a moving target and returns to the player's own view.
/// </summary>
public class MapCameraControlls : MonoBehaviour
{
	[SerializeField] private Camera _camera;
	[SerializeField] private float _centrateTime = 0.3f;

	private Transform _focusTarget;
	private Vector3 _userPosition;
	private bool _controlsEnabled = true;

	public static MapCameraControlls Instance { get; private set; }

	public bool IsCentrated { get; private set; }

	private void Awake()
	{
		Instance = this;
		_userPosition = _camera.transform.position;
	}

	private void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}

	public void ControlsEnabled(bool isEnabled)
	{
		_controlsEnabled = isEnabled;
	}

	public void RememberUserOrhtoSize()
	{
		// Skipped while centred, so a chained centring keeps the first return point.
		if (!IsCentrated)
		{
			_userPosition = _camera.transform.position;
		}
	}

	public void FocusOnTarget(Transform target)
	{
		_focusTarget = target;
	}

	public void CancelFocus()
	{
		_focusTarget = null;
	}

	public IEnumerator CentrateOn(Transform target, bool remember)
	{
		if (remember)
		{
			RememberUserOrhtoSize();
		}
		IsCentrated = true;
		yield return StartCoroutine(MoveTo(new Vector3(target.position.x, target.position.y, _camera.transform.position.z)));
	}

	public IEnumerator UnCentrate()
	{
		if (!IsCentrated)
		{
			yield break;
		}
		IsCentrated = false;
		yield return StartCoroutine(MoveTo(_userPosition));
	}

	private IEnumerator MoveTo(Vector3 position)
	{
		Vector3 start = _camera.transform.position;
		// SmoothStep eases the weight: at 0.15 of 0.3 seconds it is 0.5. The line after the loop
		// snaps to the exact goal.
		for (float time = 0f; time < _centrateTime; time += Time.deltaTime)
		{
			_camera.transform.position = Vector3.Lerp(start, position, Mathf.SmoothStep(0f, 1f, time / _centrateTime));
			yield return null;
		}
		_camera.transform.position = position;
	}

	private void Update()
	{
		if (_focusTarget != null && _controlsEnabled)
		{
			Vector3 position = _focusTarget.position;
			_camera.transform.position = new Vector3(position.x, position.y, _camera.transform.position.z);
		}
	}
}
