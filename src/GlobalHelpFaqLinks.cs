/*
 * Shows a localized FAQ string on the attached label and opens the same string as a URL from the
 * matching click handler.
 */
using System;
using UnityEngine;

public class GlobalHelpFaqLinks : MonoBehaviour
{
	public bool url1bool;

	public bool url2bool;

	private string url1 = GlobalSettings.Localization.LocalizeString("metro_helper_faq_7a");

	private string url2 = GlobalSettings.Localization.LocalizeString("metro_helper_faq_8a");

	public void Awake()
	{
		if (this.url1bool)
		{
			base.GetComponent<UILabel>().text = this.url1 + Environment.NewLine;
		}
		// With both flags set, this overwrites the url1 text.
		if (this.url2bool)
		{
			base.GetComponent<UILabel>().text = this.url2 + Environment.NewLine;
		}
	}

	public void ClickOnLink1()
	{
		Application.OpenURL(this.url1);
	}

	public void ClickOnLink2()
	{
		Application.OpenURL(this.url2);
	}
}
