/*
 * Shows quest dialog lines one at a time, localizing each key. Initialize shows the first line and
 * needs a non-empty list. Each next click advances a line, and stepping past the last line closes
 * the panel through OnButtonBackPush.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A quest's dialog, one line at a time.
/// </summary>
public class QuestDialogPannel : BaseInterface
{
	[SerializeField] private UILabel _text;

	private List<QuestDialogData> _lines;
	private int _index;

	public void Initialize(List<QuestDialogData> lines)
	{
		_lines = lines;
		_index = 0;
		_text.text = GlobalSettings.Localization.LocalizeString(_lines[0].LocalKey);
	}

	public void OnNextClick()
	{
		_index++;
		if (_index >= _lines.Count)
		{
			OnButtonBackPush();
			return;
		}
		_text.text = GlobalSettings.Localization.LocalizeString(_lines[_index].LocalKey);
	}
}
