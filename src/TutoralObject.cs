using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A hint of the tutorial campaign's current step; the step goes on when the player does what it asks,
/// or, where the hint only explains, when the player taps it.
/// </summary>
public class TutoralObject : MonoBehaviour
{
	private static readonly List<TutoralObject> Shown = new List<TutoralObject>();

	public static bool alreadystarted;
	public static int startwith;
	public static bool showImmediately;

	[SerializeField] private UILabel _text;

	public static void StartTutfrom(int part)
	{
		startwith = part;
		alreadystarted = false;
		showImmediately = true;
	}

	/// <summary>
	/// Removes the shown hints; with <paramref name="nextStep"/> the tutorial moves to its next step,
	/// shown at once with <paramref name="immediately"/>, else once no window is open.
	/// </summary>
	public static void DestroyObjects(bool nextStep = false, bool immediately = false)
	{
		foreach (var hint in Shown)
		{
			if (hint != null)
			{
				Destroy(hint.gameObject);
			}
		}
		Shown.Clear();
		if (nextStep)
		{
			GlobalTutorial.tutorialcount++;
			startwith = 0;
			alreadystarted = false;
			showImmediately = immediately;
		}
	}

	public void Show(string key)
	{
		_text.text = GlobalSettings.Localization.LocalizeString(key);
		Shown.Add(this);
		alreadystarted = true;
	}

	private void OnClick()
	{
		if (GlobalTutorial.HintOnlyExplains)
		{
			DestroyObjects(true, true);
		}
	}

	private void OnDestroy()
	{
		Shown.Remove(this);
	}
}
