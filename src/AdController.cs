/*
 * Keeps ad settings in PlayerPrefs. Cache picks the rewarded-video network from a stored flag, and
 * SetAdBonusToZero clears the stored bonus and saves at once.
 */
using UnityEngine;

public static class AdController
{
    private const string AdNetworkKey = "adselectonline";
    private const string AdBonusKey = "ad_bonus";

    public static string CachedNetwork { get; private set; }

    public static void Cache()
    {
        // Only a stored 1 selects chartboost; a missing key or any other value gives admob.
        CachedNetwork = PlayerPrefs.GetInt(AdNetworkKey, 0) == 1 ? "chartboost" : "admob";
        Debug.Log("Rewarded video requested from " + CachedNetwork);
    }

    public static void SetAdBonusToZero()
    {
        PlayerPrefs.SetInt(AdBonusKey, 0);
        PlayerPrefs.Save();
    }
}
