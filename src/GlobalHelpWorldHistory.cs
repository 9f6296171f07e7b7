/*
 * Shows the localized world-history text in a scrollable table, turning literal backslash-n pairs
 * into indented line breaks, then lays out the table and scrolls to the top.
 */
using System;
using UnityEngine;

public class GlobalHelpWorldHistory : MonoBehaviour
{
	public UILabel maintext;

	private string parsetext;

	public UITable MainTable;

	public void Awake()
	{
		this.parsetext = GlobalSettings.Localization.LocalizeString("metro_helper_story_0");
		this.maintext.text = "        " + this.Parse(this.parsetext);
		this.MainTable.Reposition();
		base.GetComponentInChildren<UIScrollBar>().value = 0f;
	}

	private string Parse(string text)
	{
		if (text.Contains("\\n"))
		{
			text = text.Replace("\\n", Environment.NewLine + "        ");
		}
		return text;
	}
}
