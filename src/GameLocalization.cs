/*
 * Loads per-language string and station-name tables from CSV data and answers lookups against
 * them. LoadLocalization turns the requested language into a concrete one, clears the three
 * tables, refills the station and string tables, and then raises LocalizationChanged. Rows come
 * from a .csv file on the Windows player and from a Unity TextAsset resource on every other
 * platform. Every lookup throws while CurrentLanguage is still None, so LoadLocalization must run
 * before any lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Metro2033.Parser;
using UnityEngine;
using SystemLanguage = UnityEngine.SystemLanguage;

public class GameLocalization
{
    /// <summary>
    /// None is the default value of CurrentLanguage and marks that nothing has been loaded yet.
    /// Each other member's lower-cased name is put into the locale paths, so Rus becomes "rus".
    /// </summary>
    public enum Language
    {
        None,
        En,
        Rus,
        Pol,
        Spa,
    }

    /// <summary>
    /// The station, string and item tables are all emptied on each language switch, so their
    /// entries always belong to CurrentLanguage.
    /// </summary>
    private Dictionary<string, string> _stations = new Dictionary<string, string>();
    private Dictionary<string, string> _strings = new Dictionary<string, string>();
    private Dictionary<string, LocalizableItem> _items = new Dictionary<string, LocalizableItem>();

    public class LocalizableItem
    {
        public string Name;
        public string ShortOverview;
        public string CompleteOverview;
    }

    /// <summary>
    /// Raised only after both tables have been refilled, with a null sender.
    /// </summary>
    public event EventHandler<EventArgs> LocalizationChanged;

    public Language CurrentLanguage { get; private set; }

    public string this[string key]
    {
        get { return LocalizeString(key); }
    }

    public void LoadLocalization(Language language)
    {
        // None means follow the operating system. Russian, Polish and Spanish map to their own
        // languages, and any other system language falls back to En.
        if (language == Language.None)
        {
            SystemLanguage systemLanguage = Application.systemLanguage;

            switch (systemLanguage)
            {
                case SystemLanguage.Russian:
                    {
                        language = Language.Rus;
                        break;
                    }
                case SystemLanguage.Polish:
                    {
                        language = Language.Pol;
                        break;
                    }
                case SystemLanguage.Spanish:
                    {
                        language = Language.Spa;
                        break;
                    }
                default:
                    {
                        language = Language.En;
                        break;
                    }
            }
        }

        // Asking again for the language already loaded does nothing: no reload, no preference
        // write and no event.
        if (CurrentLanguage == language)
        {
            return;
        }

        CurrentLanguage = language;
        // The chosen language is stored in the user preferences as its enum integer value.
        GlobalSettings.UserPreferences.Localization = (int) language;

        if (_stations != null)
        {
            _stations.Clear();
        }
        else
        {
            _stations = new Dictionary<string, string>();
        }

        if (_strings != null)
        {
            _strings.Clear();
        }
        else
        {
            _strings = new Dictionary<string, string>();
        }

        if (_items != null)
        {
            _items.Clear();
        }
        else
        {
            _items = new Dictionary<string, LocalizableItem>();
        }

        // This runs after CurrentLanguage is set, because both loaders build their file paths from
        // it.
        LoadStations();
        LoadStrings();

        if (LocalizationChanged != null)
        {
            LocalizationChanged.Invoke(null, EventArgs.Empty);
        }
    }

    public LocalizableItem LocalizeItem(string localKey)
    {
        // Unlike LocalizeString, a key that is not found throws instead of returning a
        // placeholder.
        if (CurrentLanguage == Language.None)
        {
            throw new Exception("Localization was not load!");
        }

        if (!_items.ContainsKey(localKey))
        {
            throw new Exception("There are no localized station with name: " + localKey);
        }

        return (_items[localKey]);
    }

    public string LocalizeStationName(string station)
    {
        if (CurrentLanguage == Language.None)
        {
            throw new Exception("Localization was not load!");
        }

        // Station keys are matched exactly as written in the station file, with no trimming or
        // case change.
        if (!_stations.ContainsKey(station))
        {
            throw new Exception("There are no localized station with name: " + station);
        }

        return (_stations[station]);
    }

    public string LocalizeString(string key)
    {
        if (CurrentLanguage == Language.None)
        {
            throw new Exception("Localization was not load!");
        }

        // The key is normalised the same way LoadStrings normalises keys, so " Menu_Start " and
        // "menu_start" find the same entry.
        string localKey = key.Trim().ToLower();

        // A missing key only logs a warning and returns the key wrapped in asterisks, for example
        // "*menu_start*", so the gap shows up in the UI.
        if (!_strings.ContainsKey(localKey))
        {
            Debug.LogWarning("There are no localized string with name: " + localKey);

            return (string.Format("*{0}*", localKey ?? string.Empty));
        }

        return (_strings[localKey]);
    }

    private void LoadStrings()
    {
        // Constants.Paths.Locale is a format string that takes the lower-cased language name.
        string path = string.Format(Constants.Paths.Locale, CurrentLanguage.ToString().ToLower());

        Stream dataStream = (Application.platform == RuntimePlatform.WindowsPlayer) ? GetFileStream(path) : GetResourceStream(path);
        StreamReader streamReader = new StreamReader(dataStream);

        // The first line is a header and is discarded.
        streamReader.ReadLine();

        string content = streamReader.ReadLine();
        int row = 1;

        // Reading stops at the first empty line, so any rows after a blank line are ignored.
        while (!string.IsNullOrEmpty(content))
        {
            string[] values = content.Split(GlobalParser.SeparatorColumns);
            string key = values[0].Trim().ToLower();
            // Each row needs at least two columns. The first is the key, the second is the value,
            // and any further columns are ignored.
            string value = values[1].Trim();

            if (!string.IsNullOrEmpty(key))
            {
                // When a key repeats, a later non-empty value replaces the earlier one, but a
                // later empty value keeps it. So "a;x" followed by "a;" leaves "x".
                if (_strings.ContainsKey(key))
                {
                    if (!string.IsNullOrEmpty(value))
                    {
                        _strings[key] = value;
                    }
                }
                else
                {
                    _strings.Add(key, value);
                }
            }

            content = streamReader.ReadLine();

            row++;
        }

        streamReader.Close();
        dataStream.Close();
    }

    private void LoadStations()
    {
        string path = string.Format(Constants.Paths.LocaleStations, CurrentLanguage.ToString().ToLower());

        Stream dataStream = (Application.platform == RuntimePlatform.WindowsPlayer) ? GetFileStream(path) : GetResourceStream(path);
        StreamReader streamReader = new StreamReader(dataStream);

        string header = streamReader.ReadLine();
        // Only the number of non-empty header cells is used. It sets how many key/value pairs each
        // row may hold.
        List<string> headers = header.Split(GlobalParser.SeparatorColumns, StringSplitOptions.RemoveEmptyEntries).ToList();

        string content = streamReader.ReadLine();

        while (!string.IsNullOrEmpty(content))
        {
            content = content.Trim();

            string[] values = content.Split(GlobalParser.SeparatorColumns);

            // Pair i sits in columns 2i and 2i+1. With three headers, a row of four cells yields
            // the pairs (0,1) and (2,3), and the loop stops before the third pair.
            for (int i = 0; i < headers.Count; i++)
            {
                if (values.Length < (i * 2) + 2)
                {
                    break;
                }

                string key = values[i * 2];
                string value = values[(i * 2) + 1];
                // The two-character sequence backslash-n in the file becomes a real line break in
                // the station name.
                value = value.Replace("\\n", "\n");

                // Pairs with an empty key or an empty value are skipped.
                if (!string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(value))
                {
                    // Dictionary.Add throws on a repeated key, so each station key may appear only
                    // once across the whole file.
                    _stations.Add(key, value);
                }
            }

            content = streamReader.ReadLine();
        }

        streamReader.Close();
        dataStream.Close();
    }

    private Stream GetResourceStream(string path)
    {
        Debug.Log("Loading locale from: " + path);

        // The path is loaded as a TextAsset, and its raw bytes are wrapped in a MemoryStream so
        // both loaders can read it through the same StreamReader code.
        TextAsset locale = Resources.Load(path) as TextAsset;

        MemoryStream stream = new MemoryStream(locale.bytes);

        return stream;
    }

    private Stream GetFileStream(string path)
    {
        string dataPath = string.Empty;

        // The file path is the locale path with ".csv" appended, combined with dataPath.
        string name = path + (".csv");
        string fullName = Path.Combine(dataPath, name);

        return (System.IO.File.OpenRead(fullName));
    }
}
