using System;
using System.Collections;
using UnityEngine;

public class GlobalBenefits : BaseInterface
{
	[SerializeField]
	private UITweener _closeTween;

	public static int benefitcardspack = 0;

	private const float timeout = 2f;

	public UILabel BulletsCountLabel;

	public UISprite LogoSprite;

	public UISprite BonusSprite;

	public static bool havebulletbenefit;

	public static bool havecardbenefit;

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

	private string benefitdocumentam = "https://docs.google.com/uc?export=download&id=BENEFIT_DOCUMENT_PREMIUM_ID";

	private void Start()
	{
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
			this.benefitdocument = this.benefitdocumentam;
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

	private void SetBenefit()
	{
		string text = string.Empty;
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
				if (array2[1] == "no")
				{
				}
			}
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
			if (array2[1] == GoogleAnalytics.id.ToString() && array2.Length > 5)
			{
				text = array2[3];
				if (text == "bullets")
				{
					int num;
					int num2;
					if (!int.TryParse(array2[4], out num) || !int.TryParse(array2[5], out num2))
					{
						continue;
					}
					this.BulletsCountLabel.text = array2[4];
					PlayerPrefs.SetInt("Benefits_bullets", num);
					if (PlayerPrefs.HasKey("Benefits_bullets_local"))
					{
						int @int = PlayerPrefs.GetInt("Benefits_bullets_local");
						if (@int <= num2)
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
						PlayerPrefs.SetInt("Benefits_bullets_local", 1);
						PlayerPrefs.Save();
						GlobalBenefits.havebulletbenefittemp = true;
						this.ChangeLogoToBonus();
					}
				}
				if (text == "cards")
				{
					int num3;
					if (!int.TryParse(array2[5], out num3))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 1;
					if (PlayerPrefs.HasKey("Benefits_cards_local"))
					{
						int int2 = PlayerPrefs.GetInt("Benefits_cards_local");
						if (int2 <= num3)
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
				if (text == "cardspack2")
				{
					int num4;
					if (!int.TryParse(array2[5], out num4))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 2;
					if (PlayerPrefs.HasKey("Benefits_cardspack2_local"))
					{
						int int3 = PlayerPrefs.GetInt("Benefits_cardspack2_local");
						if (int3 <= num4)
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
				if (text == "cardspack3")
				{
					int num5;
					if (!int.TryParse(array2[5], out num5))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 3;
					if (PlayerPrefs.HasKey("Benefits_cardspack3_local"))
					{
						int int4 = PlayerPrefs.GetInt("Benefits_cardspack3_local");
						if (int4 <= num5)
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
				if (text == "cardspack4")
				{
					int num6;
					if (!int.TryParse(array2[5], out num6))
					{
						continue;
					}
					GlobalBenefits.benefitcardspack = 4;
					if (PlayerPrefs.HasKey("Benefits_cardspack4_local"))
					{
						int int5 = PlayerPrefs.GetInt("Benefits_cardspack4_local");
						if (int5 <= num6)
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

	private IEnumerator DownloadFile(string url)
	{
		this.isDownloading = true;
		this.timeStarted = Time.time;
		WWW benefitwww = new WWW(url);
		while (!benefitwww.isDone)
		{
			if (Time.time - this.timeStarted > 2f)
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
			if (this.benefitstring != null && !this.benefitstring.Contains("<!DOCTYPE html>"))
			{
				this.SetBenefit();
			}
		}
		yield break;
	}
}
