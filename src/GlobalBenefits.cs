/*
 * Fetches a remote plain-text benefit list, picks out the lines meant for this player, and turns
 * them into bullet or card-pack rewards shown on the menu. Start chooses the list by build flag
 * and, when PersistentStuffBehaviour.Canshowbenefit allows, runs the DownloadFile coroutine. A
 * successful reply goes to SetBenefit, which stores rewards and usage counters in PlayerPrefs and
 * calls ChangeLogoToBonus to swap the logo for the bonus art. The pending flags set there become
 * the static havebulletbenefit and havecardbenefit only when the player closes the panel through
 * OnButtonBack.
 */
using System;
using System.Collections;
using UnityEngine;

public class GlobalBenefits : BaseInterface
{
	[SerializeField]
	private UITweener _closeTween;

	/// <summary>
	/// Pack number from the last card line granted or checked: 1 for cards, and 2 to 4 for
	/// cardspack2 to cardspack4.
	/// </summary>
	public static int benefitcardspack = 0;

	/// <summary>
	/// Seconds DownloadFile waits for the reply, counted in Time.time from the start of the
	/// request.
	/// </summary>
	private const float timeout = 2f;

	public UILabel BulletsCountLabel;

	public UISprite LogoSprite;

	public UISprite BonusSprite;

	public static bool havebulletbenefit;

	public static bool havecardbenefit;

	/// <summary>
	/// Pending card grant from SetBenefit, kept per instance, while the pending bullet flag below
	/// is static.
	/// </summary>
	private bool havecardbenefittemp;

	public static bool havebulletbenefittemp;

	private string benefitstring;

	public GameObject BenefitGo;

	public GameObject WinBullets;

	public GameObject WinCards;

	private bool isDownloading;

	private float timeStarted;

	private string benefitdocument = "https://docs.google.com/uc?export=download&id=BENEFIT_DOCUMENT_ID";

	private string benefitdocumentspain = "https://docs.google.com/uc?export=download&id=BENEFIT_DOCUMENT_SPAIN_ID";

	private string benefitdocumentpolish = "https://docs.google.com/uc?export=download&id=BENEFIT_DOCUMENT_POLISH_ID";

	private string benefitdocumentpremium = "https://docs.google.com/uc?export=download&id=BENEFIT_DOCUMENT_PREMIUM_ID";

	private void Start()
	{
		// Spain, Polish and Premium builds each read their own list; any other build keeps the
		// default field value.
		if (Constants.IsSpainVersion)
		{
			this.benefitdocument = this.benefitdocumentspain;
		}
		else if (Constants.IsPolishVersion)
		{
			this.benefitdocument = this.benefitdocumentpolish;
		}
		else if (Constants.IsPremium)
		{
			this.benefitdocument = this.benefitdocumentpremium;
		}
		if (PersistentStuffBehaviour.Canshowbenefit)
		{
			this.CheckBenefits();
		}
	}

	public void OpenInterface()
	{
		this._closeTween.PlayForward();
	}

	/// <summary>
	/// With both rewards pending, only the bullet flag is published, which matches
	/// ChangeLogoToBonus showing only the bullet art in that case; otherwise each pending reward is
	/// published on its own.
	/// </summary>
	public void OnButtonBack()
	{
		if (GlobalBenefits.havebulletbenefittemp && this.havecardbenefittemp)
		{
			GlobalBenefits.havebulletbenefit = true;
		}
		else
		{
			if (GlobalBenefits.havebulletbenefittemp)
			{
				GlobalBenefits.havebulletbenefit = true;
			}
			if (this.havecardbenefittemp)
			{
				GlobalBenefits.havecardbenefit = true;
			}
		}
		this.BonusSprite.gameObject.SetActive(false);
		this.LogoSprite.gameObject.SetActive(true);
		this._closeTween.PlayReverse();
	}

	private void CheckBenefits()
	{
		base.StartCoroutine(this.DownloadFile(this.benefitdocument));
	}

	private void ChangeLogoToBonus()
	{
		// Clearing this stops later Start calls from downloading again until something sets it
		// back.
		PersistentStuffBehaviour.Canshowbenefit = false;
		this.LogoSprite.gameObject.SetActive(false);
		this.BonusSprite.gameObject.SetActive(true);
		if (GlobalBenefits.havebulletbenefittemp && this.havecardbenefittemp)
		{
			this.WinCards.SetActive(false);
			this.WinBullets.SetActive(true);
		}
		else
		{
			if (GlobalBenefits.havebulletbenefittemp)
			{
				this.WinBullets.SetActive(true);
			}
			if (this.havecardbenefittemp)
			{
				this.WinCards.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Each line is split on underscores; field 0 names a global setting, or field 1 holds a player
	/// id. A player line needs at least six fields: field 3 is the type, field 4 the bullet count
	/// and field 5 the maximum uses, and a non-number in a needed field skips the line.
	/// </summary>
	private void SetBenefit()
	{
		string benefitType = string.Empty;
		// Splitting on both CR and LF leaves an empty entry between each CRLF pair, and the length
		// check below drops it.
		string[] array = this.benefitstring.Split(new char[]
		{
			'\r',
			'\n'
		});
		foreach (string text2 in array)
		{
			string[] array2 = text2.Split(new char[]
			{
				'_'
			});
			if (array2.Length < 2)
			{
				continue;
			}
			if (array2[0] == "booksgift")
			{
				if (array2[1] == "yes")
				{
					PlayerPrefs.SetInt("booksgift", 1);
				}
				// A "no" value leaves any stored gift flag as it was.
				if (array2[1] == "no")
				{
				}
			}
			// The two recognised values of field 1 store 0 and 1, and any other value stores
			// nothing.
			if (array2[0] == "adselectonline")
			{
				if (array2[1] == "admob")
				{
					PlayerPrefs.SetInt("adselectonline", 0);
				}
				if (array2[1] == "chartboost")
				{
					PlayerPrefs.SetInt("adselectonline", 1);
				}
			}
			// Field 1 must equal the text form of GoogleAnalytics.id, which SetUniqueID sets, so a
			// line can target a single player.
			if (array2[1] == GoogleAnalytics.id.ToString() && array2.Length > 5)
			{
				benefitType = array2[3];
				if (benefitType == "bullets")
				{
					int bullets;
					int maxUses;
					if (!int.TryParse(array2[4], out bullets) || !int.TryParse(array2[5], out maxUses))
					{
						continue;
					}
					this.BulletsCountLabel.text = array2[4];
					PlayerPrefs.SetInt("Benefits_bullets", bullets);
					// This method only ever writes 1 to the local counter, and the grant holds
					// while the counter is at most maxUses; e.g. a stored 1 with field 5 "0" gives
					// 1 > 0 and no bullets, while "3" grants them.
					if (PlayerPrefs.HasKey("Benefits_bullets_local"))
					{
						int timesUsed = PlayerPrefs.GetInt("Benefits_bullets_local");
						if (timesUsed <= maxUses)
						{
							GlobalBenefits.havebulletbenefittemp = true;
							this.ChangeLogoToBonus();
						}
						else
						{
							GlobalBenefits.havebulletbenefittemp = false;
						}
					}
					else
					{
						// On first sight, the counter is created and saved at once so the key
						// exists on the next launch.
						PlayerPrefs.SetInt("Benefits_bullets_local", 1);
						PlayerPrefs.Save();
						GlobalBenefits.havebulletbenefittemp = true;
						this.ChangeLogoToBonus();
					}
				}
				if (benefitType == "cards")
				{
					int maxUses;
					if (!int.TryParse(array2[5], out maxUses))
					{
						continue;
					}
					// The pack number is set before the use check, so it changes even when this
					// grant is then refused.
					GlobalBenefits.benefitcardspack = 1;
					if (PlayerPrefs.HasKey("Benefits_cards_local"))
					{
						int timesUsed = PlayerPrefs.GetInt("Benefits_cards_local");
						if (timesUsed <= maxUses)
						{
							this.havecardbenefittemp = true;
							this.ChangeLogoToBonus();
						}
						else
						{
							this.havecardbenefittemp = false;
						}
					}
					else
					{
						PlayerPrefs.SetInt("Benefits_cards_local", 1);
						PlayerPrefs.Save();
						this.havecardbenefittemp = true;
						this.ChangeLogoToBonus();
					}
				}
				if (benefitType == "cardspack2")
				{
					int maxUses;
					if (!int.TryParse(array2[5], out maxUses))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 2;
					if (PlayerPrefs.HasKey("Benefits_cardspack2_local"))
					{
						int timesUsed = PlayerPrefs.GetInt("Benefits_cardspack2_local");
						if (timesUsed <= maxUses)
						{
							this.havecardbenefittemp = true;
							this.ChangeLogoToBonus();
						}
						else
						{
							this.havecardbenefittemp = false;
						}
					}
					else
					{
						PlayerPrefs.SetInt("Benefits_cardspack2_local", 1);
						PlayerPrefs.Save();
						this.havecardbenefittemp = true;
						this.ChangeLogoToBonus();
					}
				}
				if (benefitType == "cardspack3")
				{
					int maxUses;
					if (!int.TryParse(array2[5], out maxUses))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 3;
					if (PlayerPrefs.HasKey("Benefits_cardspack3_local"))
					{
						int timesUsed = PlayerPrefs.GetInt("Benefits_cardspack3_local");
						if (timesUsed <= maxUses)
						{
							this.havecardbenefittemp = true;
							this.ChangeLogoToBonus();
						}
						else
						{
							this.havecardbenefittemp = false;
						}
					}
					else
					{
						PlayerPrefs.SetInt("Benefits_cardspack3_local", 1);
						PlayerPrefs.Save();
						this.havecardbenefittemp = true;
						this.ChangeLogoToBonus();
					}
				}
				if (benefitType == "cardspack4")
				{
					int maxUses;
					if (!int.TryParse(array2[5], out maxUses))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 4;
					if (PlayerPrefs.HasKey("Benefits_cardspack4_local"))
					{
						int timesUsed = PlayerPrefs.GetInt("Benefits_cardspack4_local");
						if (timesUsed <= maxUses)
						{
							this.havecardbenefittemp = true;
							this.ChangeLogoToBonus();
						}
						else
						{
							this.havecardbenefittemp = false;
						}
					}
					else
					{
						PlayerPrefs.SetInt("Benefits_cardspack4_local", 1);
						PlayerPrefs.Save();
						this.havecardbenefittemp = true;
						this.ChangeLogoToBonus();
					}
				}
			}
		}
	}

	/// <summary>
	/// Polls once per frame and drops the request with no retry after two seconds; an error reply
	/// also ends with nothing parsed.
	/// </summary>
	private IEnumerator DownloadFile(string url)
	{
		this.isDownloading = true;
		this.timeStarted = Time.time;
		WWW benefitwww = new WWW(url);
		while (!benefitwww.isDone)
		{
			if (Time.time - this.timeStarted > timeout)
			{
				this.isDownloading = false;
				benefitwww.Dispose();
				yield break;
			}
			yield return null;
		}
		if (!string.IsNullOrEmpty(benefitwww.error))
		{
			this.isDownloading = false;
			benefitwww.Dispose();
		}
		else
		{
			this.benefitstring = benefitwww.text;
			benefitwww.Dispose();
			// A reply holding an HTML doctype is a web page rather than the list, so it is not
			// parsed.
			if (this.benefitstring != null && !this.benefitstring.Contains("<!DOCTYPE html>"))
			{
				this.SetBenefit();
			}
		}
		yield break;
	}
}
