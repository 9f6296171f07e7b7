/*
 * Stores string and int arrays in Unity PlayerPrefs as a "<key>_count" entry plus one entry per
 * element named "<key>_<index>". The setters write the count, then each element, then save. The
 * getters size the result from the stored count and read that many elements.
 */
using UnityEngine;

public static class PlayerPrefsArray
{
    public static void SetStringArray(string key, string[] values)
    {
        PlayerPrefs.SetInt(key + "_count", values.Length);
        for (int i = 0; i < values.Length; i++)
        {
            PlayerPrefs.SetString(key + "_" + i, values[i]);
        }
        PlayerPrefs.Save();
    }

    public static string[] GetStringArray(string key)
    {
        // A missing count reads as 0, so an unknown key gives an empty array rather than null.
        var values = new string[PlayerPrefs.GetInt(key + "_count", 0)];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = PlayerPrefs.GetString(key + "_" + i);
        }
        return values;
    }

    public static void SetIntArray(string key, int[] values)
    {
        PlayerPrefs.SetInt(key + "_count", values.Length);
        for (int i = 0; i < values.Length; i++)
        {
            PlayerPrefs.SetInt(key + "_" + i, values[i]);
        }
        PlayerPrefs.Save();
    }

    public static int[] GetIntArray(string key)
    {
        var values = new int[PlayerPrefs.GetInt(key + "_count", 0)];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = PlayerPrefs.GetInt(key + "_" + i);
        }
        return values;
    }
}
