// Stands in for the Google Analytics V4 plug-in: records each hit in Hits and prints it; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV4 : MonoBehaviour
{
	public static GoogleAnalyticsV4 instance;

	public readonly List<string> Hits = new List<string>();

	private void Awake()
	{
		instance = this;
	}

	private void Record(string hit)
	{
		Hits.Add(hit);
		Debug.Log("GoogleAnalytics: " + hit);
	}

	public void StartSession() { Record("session start"); }

	public void DispatchHits() { Debug.Log("GoogleAnalytics: dispatch of " + Hits.Count + " hits kept on this machine"); }

	public void LogScreen(string title) { Record("screen " + title); }

	public void LogEvent(string category, string action, string label, double value)
	{
		Record("event " + category + " | " + action + " | " + label + " | " + value);
	}

	public void LogTiming(string category, long interval, string name, string label)
	{
		Record("timing " + category + " | " + interval + " | " + name + " | " + label);
	}
}
