/*
 * Fills each hint label with a localized random tip key, retrying so the last three picks differ;
 * opening the panel refills them.
 */
using System;
using UnityEngine;

public class GlobalHelpHints : MonoBehaviour
{
	public UILabel[] Labels;

	public GameObject HintsGO;

	private int _dailykey;

	private int key1;

	private int key2;

	private int key3;

	private int step = 1;

	public void Awake()
	{
		this.Initialize();
	}

	public void Initialize()
	{
		for (int i = 0; i < this.Labels.Length; i++)
		{
			this.Labels[i].text = GlobalSettings.Localization.LocalizeString(this.TipsRandom());
		}
	}

	public void OpenHints()
	{
		this.HintsGO.SetActive(true);
		this.Initialize();
	}

	public void CloseHints()
	{
		this.HintsGO.SetActive(false);
	}

	public string TipsRandom()
	{
		this.step++;
		this._dailykey = UnityEngine.Random.Range(1, 60);
		// step cycles 1 to 3, so each draw overwrites one of three remembered keys in turn.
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
		// Equal remembered keys force a redraw; the first call always redraws because key1 and
		// key3 both start at 0.
		if (this.key1 == this.key2 || this.key1 == this.key3 || this.key2 == this.key3)
		{
			return this.TipsRandom();
		}
		return " metro_helper_tip_" + this._dailykey;
	}
}
