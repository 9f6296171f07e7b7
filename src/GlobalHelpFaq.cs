/*
 * Runs a help window with three panes, FAQ, random hints and economy text, and each Open method
 * shows one pane and hides the other two. Awake opens the FAQ, whose rows are built only once from
 * localized strings keyed "metro_helper_faq_" plus the row index. Hints come from TipsRandom,
 * which keeps its last three draws in key1 to key3 so that each refresh shows different tips.
 */
using System;
using UnityEngine;

public class GlobalHelpFaq : MonoBehaviour
{
	public UILabel[] HintLabels;

	public GameObject HintsGo;

	private int _dailykey;

	private int key1;

	private int key2;

	private int key3;

	public UILabel hintslabel;

	public GameObject FaqPrefab;

	public int faqcount;

	public GameObject gridgo;

	public GameObject FaqLinkPrefab1;

	public GameObject FaqLinkPrefab2;

	public GameObject FaqMainGo;

	public GameObject EconomyGo;

	private bool isFaqInstance;

	private int step = 1;

	public GameObject scroll;

	public UILabel economyLabel;

	public void Awake()
	{
		this.OpenFaq();
	}

	public void InitializeHints()
	{
		for (int i = 0; i < this.HintLabels.Length; i++)
		{
			this.HintLabels[i].text = GlobalSettings.Localization.LocalizeString(this.TipsRandom());
		}
	}

	/// <summary>
	/// Hints hide the scrollbar; the FAQ and economy panes show it again and move it to the top.
	/// </summary>
	private void ResetScroll()
	{
		this.scroll.SetActive(true);
		this.scroll.GetComponent<UIScrollBar>().value = 0f;
	}

	public void OpenHints()
	{
		this.scroll.SetActive(false);
		this.InitializeHints();
		this.hintslabel.text = GlobalSettings.Localization.LocalizeString("metro_helper_tip_show_more");
		this.HintsGo.SetActive(true);
		this.EconomyGo.SetActive(false);
		this.FaqMainGo.SetActive(false);
	}

	public void OpenEconomy()
	{
		this.ResetScroll();
		this.hintslabel.text = GlobalSettings.Localization.LocalizeString("metro_helper_title_tip");
		string text = GlobalSettings.Localization.LocalizeString("metro_helper_economics_0");
		// Eight leading spaces indent the first paragraph like the ones Parse indents after each
		// break.
		this.economyLabel.text = "        " + this.Parse(text);
		this.EconomyGo.SetActive(true);
		this.FaqMainGo.SetActive(false);
		this.HintsGo.SetActive(false);
	}

	/// <summary>
	/// Localized text holds line breaks as a literal backslash followed by n; each becomes a real
	/// break plus the same eight-space indent.
	/// </summary>
	private string Parse(string text)
	{
		if (text.Contains("\\n"))
		{
			text = text.Replace("\\n", Environment.NewLine + "        ");
		}
		return text;
	}

	public void OpenFaq()
	{
		this.ResetScroll();
		this.hintslabel.text = GlobalSettings.Localization.LocalizeString("metro_helper_title_tip");
		if (!this.isFaqInstance)
		{
			this.InitializeFaq();
		}
		this.FaqMainGo.SetActive(true);
		this.EconomyGo.SetActive(false);
		this.HintsGo.SetActive(false);
	}

	/// <summary>
	/// step cycles 2, 3, 1, and each draw from 1 to 59 goes into the matching key, with a redraw
	/// while any two keys match. On the first call key1 is still 0 and equals key3, so the method
	/// draws again at step 3 and returns that value. The returned key starts with a space.
	/// </summary>
	public string TipsRandom()
	{
		this.step++;
		this._dailykey = UnityEngine.Random.Range(1, 60);
		if (this.step == 4)
		{
			this.step = 1;
		}
		if (this.step == 1)
		{
			this.key1 = this._dailykey;
		}
		else if (this.step == 2)
		{
			this.key2 = this._dailykey;
		}
		else if (this.step == 3)
		{
			this.key3 = this._dailykey;
		}
		if (this.key1 == this.key2 || this.key1 == this.key3 || this.key2 == this.key3)
		{
			return this.TipsRandom();
		}
		return " metro_helper_tip_" + this._dailykey;
	}

	public void InitializeFaq()
	{
		this.isFaqInstance = true;
		GameObject[] faqItems = new GameObject[this.faqcount];
		for (int i = 0; i < this.faqcount; i++)
		{
			// On Android, rows 7 and 8 are each followed by a link prefab; on other platforms both
			// rows are skipped and their array slots stay null.
			if (Application.platform == RuntimePlatform.Android)
			{
				faqItems[i] = NGUITools.AddChild(this.gridgo, this.FaqPrefab);
				if (i == 7)
				{
					NGUITools.AddChild(this.gridgo, this.FaqLinkPrefab1);
				}
				if (i == 8)
				{
					NGUITools.AddChild(this.gridgo, this.FaqLinkPrefab2);
				}
				string text = GlobalSettings.Localization.LocalizeString("metro_helper_faq_" + i);
				faqItems[i].GetComponent<UILabel>().text = this.Parse(text, i);
			}
			else if (i != 7 && i != 8)
			{
				faqItems[i] = NGUITools.AddChild(this.gridgo, this.FaqPrefab);
				string text = GlobalSettings.Localization.LocalizeString("metro_helper_faq_" + i);
				faqItems[i].GetComponent<UILabel>().text = this.Parse(text, i);
			}
		}
		// The table is laid out only after every row exists, and then the scrollbar goes back to
		// the top.
		this.gridgo.GetComponent<UITable>().Reposition();
		base.gameObject.GetComponentInChildren<UIScrollBar>().value = 0f;
	}

	/// <summary>
	/// Converts breaks without the indent; every row except 7 and 8 whose text has a break gets one
	/// extra trailing break to space it from the next row.
	/// </summary>
	private string Parse(string text, int faqIndex)
	{
		if (text.Contains("\\n"))
		{
			text = text.Replace("\\n", Environment.NewLine);
			if (faqIndex != 7 && faqIndex != 8)
			{
				text += Environment.NewLine;
			}
		}
		return text;
	}
}
