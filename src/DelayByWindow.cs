/*
 * Hides the widget at start, then shows it whenever no interface is open, either once or every
 * frame.
 */
using UnityEngine;

public class DelayByWindow : MonoBehaviour
{
	[SerializeField]
	private UIWidget _controlledWidget;

	[SerializeField]
	private bool _delayOnce = true;

	private bool _isActive;

	void Start()
	{
		_controlledWidget.alpha = 0;
		_isActive = false;
	}

	// Update is called once per frame
	void Update () 
	{
		if (_delayOnce)
		{
			// _isActive limits this to one reveal, so later openings never hide the widget again.
			if (!MapCore.InterfaceManager.InterfaceOpened && !_isActive)
			{
				_controlledWidget.alpha = 1;
				_isActive = true;
			}
		}
		else
		{
			_controlledWidget.alpha = MapCore.InterfaceManager.InterfaceOpened ? 0 : 1;
		}
	}
}
