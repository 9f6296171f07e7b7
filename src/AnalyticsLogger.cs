/*
 * Sends one event, with its parameters joined as key=value pairs, to Google Analytics and to
 * AppsFlyer, each switchable by a flag.
 */
using System.Collections.Generic;
using System.Linq;

public static class AnalyticsLogger
{
    public static void LogEvent(string eventName, Dictionary<string, string> parameters, bool toGoogleAnalytics = true, bool toAppsFlyer = true)
    {
        // For example, parameters a=1 and b=2 give "a=1, b=2", in the dictionary's enumeration
        // order.
        string details = string.Join(", ", parameters.Select(x => x.Key + "=" + x.Value).ToArray());

        // Google Analytics is skipped when its instance is missing.
        if (toGoogleAnalytics && GoogleAnalyticsV4.instance)
        {
            GoogleAnalyticsV4.instance.LogEvent("User with id: " + GoogleAnalytics.id, eventName, details, 0);
        }

        if (toAppsFlyer)
        {
            AppsFlyer.trackEvent(eventName, details);
        }
    }
}
