/*
 * Starts the analytics tracker matching the build flags and keeps launch, session-time and
 * purchase counters in static fields backed by PlayerPrefs. Start sets GoogleAnalytics.id through
 * SetUniqueID before Initialize puts it in event labels, and GlobalBenefits also matches benefit
 * lines against it. On platforms other than the three mobile ones, id keeps whatever value it
 * already holds.
 */
using System;
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
	public static float purchaseerrorcount;

	public static long timeinterval;

	public static float timebegin;

	public static bool playerbacktogame;

	private static float playerentercount;

	public GoogleAnalyticsV4 SpainAnalytics;

	public GoogleAnalyticsV4 PolishAnalytics;

	public GoogleAnalyticsV4 NormalAnalytics;

	public GoogleAnalyticsV4 PremiumAnalytics;

	private GoogleAnalyticsV4 activeAnalytics;

	public static float purchasecount;

	/// <summary>
	/// Per-install random float from 0 to 1000000, saved under "playeruniqueidnumber".
	/// </summary>
	public static float id;

	public void Start()
	{
		if (Constants.IsSpainVersion)
		{
			this.activeAnalytics = this.SpainAnalytics;
		}
		else if (Constants.IsPolishVersion)
		{
			this.activeAnalytics = this.PolishAnalytics;
		}
		else if (Constants.IsPremium)
		{
			this.activeAnalytics = this.PremiumAnalytics;
		}
		else
		{
			this.activeAnalytics = this.NormalAnalytics;
		}
		this.activeAnalytics.DispatchHits();
		this.activeAnalytics.StartSession();
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.WP8Player)
		{
			this.SetUniqueID();
		}
		this.Initialize();
	}

	public void SetUniqueID()
	{
		// Drawn once, and every later launch reads the saved value back.
		if (!PlayerPrefs.HasKey("playeruniqueidnumber"))
		{
			GoogleAnalytics.id = UnityEngine.Random.Range(0f, 1000000f);
			PlayerPrefs.SetFloat("playeruniqueidnumber", GoogleAnalytics.id);
		}
		else
		{
			GoogleAnalytics.id = PlayerPrefs.GetFloat("playeruniqueidnumber");
		}
	}

	/// <summary>
	/// With playerbacktogame false, this logs whole seconds since timebegin, e.g. timebegin 12.5
	/// and Time.time 80.9 logs 68. Otherwise it logs again the interval stored by the previous
	/// call.
	/// </summary>
	public static void TimeEvent()
	{
		if (!GoogleAnalytics.playerbacktogame)
		{
			if (GoogleAnalyticsV4.instance)
			{
				GoogleAnalytics.timeinterval = (long)(Time.time - GoogleAnalytics.timebegin);
				GoogleAnalyticsV4.instance.LogTiming("User with id: " + GoogleAnalytics.id + " session time:", GoogleAnalytics.timeinterval, " before application loose focus", string.Empty);
			}
		}
		else if (GoogleAnalyticsV4.instance)
		{
			GoogleAnalytics.playerbacktogame = true;
			GoogleAnalyticsV4.instance.LogTiming("User with id: " + GoogleAnalytics.id + " gamesession continue from: ", GoogleAnalytics.timeinterval, " And player still in the game", string.Empty);
		}
	}

	/// <summary>
	/// The launch count moves only while a tracker instance exists, e.g. a stored 4 becomes 5 and
	/// is logged as the event value 5. The purchase counters start at 0 when missing.
	/// </summary>
	public void Initialize()
	{
		if (PlayerPrefs.HasKey("playerentercount"))
		{
			if (GoogleAnalyticsV4.instance)
			{
				GoogleAnalytics.playerentercount = PlayerPrefs.GetFloat("playerentercount") + 1f;
				PlayerPrefs.SetFloat("playerentercount", GoogleAnalytics.playerentercount);
				GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Enter the game", "Game Start", (long)GoogleAnalytics.playerentercount);
			}
		}
		else if (GoogleAnalyticsV4.instance)
		{
			GoogleAnalytics.playerentercount = 1f;
			PlayerPrefs.SetFloat("playerentercount", GoogleAnalytics.playerentercount);
			GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, "Enter the game", "Game Start", (long)GoogleAnalytics.playerentercount);
		}
		GoogleAnalytics.timebegin = Time.time;
		if (PlayerPrefs.HasKey("purchasecount"))
		{
			GoogleAnalytics.purchasecount = PlayerPrefs.GetFloat("purchasecount");
		}
		else
		{
			GoogleAnalytics.purchasecount = 0f;
			PlayerPrefs.SetFloat("purchasecount", GoogleAnalytics.purchasecount);
		}
		if (PlayerPrefs.HasKey("purchaseerrorcount"))
		{
			GoogleAnalytics.purchaseerrorcount = PlayerPrefs.GetFloat("purchaseerrorcount");
		}
		else
		{
			GoogleAnalytics.purchaseerrorcount = 0f;
			PlayerPrefs.SetFloat("purchaseerrorcount", GoogleAnalytics.purchaseerrorcount);
		}
	}
}
