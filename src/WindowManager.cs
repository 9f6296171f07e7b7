/*
 * Opens windows by pulling from a pool the first registered prefab that carries component T,
 * parented under UIRoot. Each new window is placed one unit nearer in z than the current top
 * window, and is tracked in _showedWindows. Map camera controls are turned off whenever a window
 * opens and turned back on when the last tracked window is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

public class WindowManager : MonoBehaviour {

	[SerializeField]
	private List<GameObject> _windows;

	private List<GameObject> _showedWindows = new List<GameObject>();

	public Transform UIRoot;

	public Camera   UICamera;

	public Camera   MapCamera;
 
	public int VisibleWindowCount {	get { return _showedWindows.Count; }	}

	public T ShowWindow<T>() where T: Component {
		// If several prefabs carry T, the first one in _windows wins.
		foreach (var window in _windows) {
			if(window.GetComponent<T>() != null) {
				var showedWindow =  Pool.Pull(window, UIRoot.transform);
				showedWindow.transform.localPosition = Vector3.zero;
				var topWindow =  GetTopWindow();
				if(topWindow != null) {
  					// The lowest z counts as on top, so the new window lands 1 unit in front of
  					// it.
  					showedWindow.transform.position = new Vector3(showedWindow.transform.position.x,  showedWindow.transform.position.y , topWindow.transform.position.z - 1f);
					}
				_showedWindows.Add(showedWindow);

				MapCameraControlls.Instance.ControlsEnabled (false);

                return showedWindow.GetComponent<T>();
			}
		}
		Debug.LogError("no such window " );
		return null;
	}

	public GameObject GetTopWindow() {
		if(_showedWindows == null || _showedWindows.Count < 1) {
			return null;
		}
		// On equal z, the window shown earliest stays on top.
		var topWindow = _showedWindows[0];
		foreach (var showedWindow in _showedWindows) {
			if(showedWindow.transform.position.z < topWindow.transform.position.z) {
				topWindow = showedWindow;
			}
		}
		return topWindow;
	}

	public void HideWindow(GameObject  window) {
		GameObject windowToHide = null;
		foreach (var showedWindow in _showedWindows) {
			if(showedWindow == window) {
				windowToHide =  showedWindow;
				break;
			}
		}
		if(windowToHide != null) {
			_showedWindows.Remove(windowToHide);
			Pool.ReturnToPool(windowToHide);
		}
		// Runs even when the window was not tracked, so hiding an unknown window can still
		// re-enable the controls.
		if(_showedWindows == null || _showedWindows.Count == 0) {
			MapCameraControlls.Instance.ControlsEnabled (true);
		}
	}

}
