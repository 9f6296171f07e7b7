// Stands in for the AppsFlyer, UniRate and WindowsPhoneSplash plug-ins: they record what they are given and print it; nothing leaves the machine.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static readonly List<string> Events = new List<string>();

	public static void trackAppLaunch() { Record("app launch"); }

	public static void trackEvent(string eventName, string eventValue) { Record(eventName + " = " + eventValue); }

	private static void Record(string entry)
	{
		Events.Add(entry);
		Debug.Log("AppsFlyer: " + entry);
	}
}

public class UniRate : MonoBehaviour
{
	private static UniRate _instance;

	public event Action OnPromptedForRating;

	public int PromptCount { get; private set; }

	public static UniRate Instance
	{
		get
		{
			if (!_instance)
			{
				_instance = new GameObject("UniRateManager").AddComponent<UniRate>();
				DontDestroyOnLoad(_instance.gameObject);
			}
			return _instance;
		}
	}

	/// <summary>
	/// This stub shows no dialog; it only counts the call and raises OnPromptedForRating, unlike
	/// the UniRate plug-in, which opens a rating prompt.
	/// </summary>
	public void ShowPrompt()
	{
		PromptCount++;
		Debug.Log("UniRate: prompted for rating");
		if (OnPromptedForRating != null) { OnPromptedForRating(); }
	}
}

public static class WindowsPhoneSplash
{
	public static readonly List<string> LockScreens = new List<string>();

	public static void AssignLockScreen(object image)
	{
		LockScreens.Add(image.ToString());
		Debug.Log("WindowsPhoneSplash: lock screen set to " + image);
	}
}
