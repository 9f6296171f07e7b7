/*
 * Shows a title, a text and one button per answer, and hides the spare buttons. Answers beyond the
 * number of buttons can't be chosen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Message with a title and up to a few answer buttons; tells which answer was chosen.
/// </summary>
public class DialogWindowNGUI : BaseInterface
{
	[SerializeField] private UILabel _title;
	[SerializeField] private UILabel _text;
	[SerializeField] private List<UIButton> _buttons;

	private string[] _answers;

	public event Action<string> OnButtonClick;

	public void Initialize(string title, string text, params string[] answers)
	{
		_title.text = title;
		_text.text = text;
		_answers = answers;
		for (int i = 0; i < _buttons.Count; i++)
		{
			_buttons[i].gameObject.SetActive(i < answers.Length);
			if (i < answers.Length)
			{
				_buttons[i].GetComponentInChildren<UILabel>().text = answers[i];
			}
		}
	}

	public void OnButtonPressed(int index)
	{
		string answer = _answers[index];
		// Takes the handler and clears it before closing, so one press reports one answer and
		// later presses find no subscriber. The handler gets the answer text, not its index.
		Action<string> handler = OnButtonClick;
		OnButtonClick = null;
		StartCoroutine(Close());
		if (handler != null)
		{
			handler(answer);
		}
	}
}
