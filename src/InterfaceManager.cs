using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Opens the scene's windows: the window the scene holds under this object (a copy of it while it is in use),
/// or a new window with its component where the scene has none. A window shown over another hides it until
/// it is closed, unless it is shown as a popup.
/// </summary>
public class InterfaceManager : MonoBehaviour
{
	public LongPressIndicator LongPressIndicator;

	private readonly List<BaseInterface> _opened = new List<BaseInterface>();
	private readonly Dictionary<BaseInterface, BaseInterface> _hiddenBy = new Dictionary<BaseInterface, BaseInterface>();
	private List<BaseInterface> _sceneWindows;

	public bool InterfaceOpened
	{
		get { return _opened.Count > 0; }
	}

	private void Awake()
	{
		_sceneWindows = GetComponentsInChildren<BaseInterface>(true).ToList();
		foreach (var window in _sceneWindows)
		{
			window.gameObject.SetActive(false);
		}
	}

	public T ShowInterface<T>(bool hidePrevious = true) where T : BaseInterface
	{
		BaseInterface template = _sceneWindows.FirstOrDefault(x => x.GetType() == typeof(T));
		T window;
		if (template != null)
		{
			window = (T)(template.Showing ? Create(template) : template);
		}
		else
		{
			var go = new GameObject(typeof(T).Name);
			go.transform.parent = transform;
			window = go.AddComponent<T>();
		}
		Open(window, hidePrevious);
		return window;
	}

	public BaseInterface ShowInterface(string interfaceName, bool hidePrevious = false)
	{
		BaseInterface template = _sceneWindows.FirstOrDefault(x => x.name == interfaceName);
		if (template == null)
		{
			Debug.LogError("no such interface " + interfaceName);
			return null;
		}
		BaseInterface window = template.Showing ? Create(template) : template;
		Open(window, hidePrevious);
		return window;
	}

	public T GetInterface<T>() where T : BaseInterface
	{
		return _opened.OfType<T>().FirstOrDefault();
	}

	/// <summary>
	/// Shows the windows opened so far one after another, each once the previous one is closed.
	/// </summary>
	public IEnumerator ShowWindowRoutine()
	{
		List<BaseInterface> waiting = _opened.ToList();
		foreach (var window in waiting)
		{
			window.gameObject.SetActive(false);
		}
		foreach (var window in waiting)
		{
			if (!window.Showing)
			{
				continue;
			}
			window.gameObject.SetActive(true);
			while (window.Showing)
			{
				yield return null;
			}
		}
	}

	public void OnInterfaceClosed(BaseInterface window)
	{
		_opened.Remove(window);
		BaseInterface hidden;
		if (_hiddenBy.TryGetValue(window, out hidden))
		{
			_hiddenBy.Remove(window);
			if (hidden != null && hidden.Showing)
			{
				hidden.gameObject.SetActive(true);
			}
		}
		if (!_sceneWindows.Contains(window))
		{
			Destroy(window.gameObject);
		}
		if (MapCameraControlls.Instance != null)
		{
			MapCameraControlls.Instance.ControlsEnabled(!InterfaceOpened);
		}
	}

	private BaseInterface Create(BaseInterface template)
	{
		BaseInterface window = Instantiate(template);
		window.name = template.name;
		window.transform.parent = transform;
		return window;
	}

	private void Open(BaseInterface window, bool hidePrevious)
	{
		BaseInterface top = _opened.LastOrDefault(x => x.gameObject.activeSelf);
		if (hidePrevious && top != null)
		{
			top.gameObject.SetActive(false);
			_hiddenBy[window] = top;
		}
		_opened.Add(window);
		window.Show(this);
		if (MapCameraControlls.Instance != null)
		{
			MapCameraControlls.Instance.ControlsEnabled(false);
		}
	}
}
