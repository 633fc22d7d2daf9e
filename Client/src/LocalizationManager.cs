/*
 * Loads every .dat file under the streaming assets localization folder and answers text lookups by
 * category and key. The first instance to wake becomes the static instance. With autoLoad on, it
 * parses all the files and selects the language saved in PlayerPrefs, falling back to the first
 * file loaded. Languages are addressed by their index in load order, and SetLocatization saves the
 * chosen file name for the next start.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    /// <summary>
    /// type is the file name without its extension and serves as the saved language id; name is the
    /// file's first line, returned by GetLocalizaionsNames.
    /// </summary>
    private class LocalizationData
    {
        public string type;
        public string name;
        public Dictionary<string, Dictionary<string, string>> category;
    }

    public bool autoLoad;
    public static LocalizationManager instance;
    private List<LocalizationData> localizations;
    private LocalizationData selectedLocalization;

    private void Awake()
    {
        // A later instance leaves the existing one in place and loads nothing.
        if (instance != null)
            return;
        instance = this;
        if (autoLoad)
        {
            localizations = new List<LocalizationData>();
            var files = Directory.GetFiles(Path.Combine(Application.streamingAssetsPath, "localization"), "*.dat");
            foreach (var file in files) LoadLocalizedText(file);

            var loc = PlayerPrefs.GetString("language", null);
            if (loc != null && loc.Length > 0)
            {
                // An unknown saved language maps to index 0 through GetLocalizaionId, the same as
                // having none saved.
                selectedLocalization = localizations[GetLocalizaionId(loc)];
                Debug.Log("setting " + selectedLocalization.type);
            }
            else
            {
                selectedLocalization = localizations[0];
                Debug.Log("reseting");
            }
        }
    }

    /// <summary>
    /// Parses the file line by line. The first line is the display name. A line starting with "--"
    /// opens a category named by that line with the dashes trimmed, so "--UI--" gives "UI". After
    /// that, lines pair up as a key followed by its value.
    /// </summary>
    public void LoadLocalizedText(string path)
    {
        var count = 0;
        Dictionary<string, string> currentCategory = null;
        var data = new LocalizationData();
        data.category = new Dictionary<string, Dictionary<string, string>>();
        data.type = Path.GetFileNameWithoutExtension(path);

        if (File.Exists(path))
        {
            string key = null;
            var first = true;
            foreach (var line in File.ReadAllLines(path))
            {
                if (first)
                {
                    data.name = line;
                    first = false;
                }
                else if (line.StartsWith("--"))
                {
                    currentCategory = new Dictionary<string, string>();
                    data.category.Add(line.Trim('-'), currentCategory);
                }
                else if (key == null)
                {
                    key = line;
                }
                else
                {
                    count++;
                    // Dictionary.Add throws on a repeated key within a category; data.category.Add
                    // above also throws on a repeated category name.
                    currentCategory.Add(key, line);
                    key = null;
                }
            }

            Debug.Log("Data loaded, dictionary contains: " + data.category.Count + " categories and " + count +
                      " entries");
            localizations.Add(data);
        }
        else
        {
            Debug.LogError("Cannot find file!");
        }
    }

    public string[] GetLocalizaionsNames()
    {
        var ret = new string[localizations.Count];
        for (var i = 0; i < localizations.Count; i++) ret[i] = localizations[i].name;

        return ret;
    }

    public int GetLocalizaionId(string loc)
    {
        for (var i = 0; i < localizations.Count; i++)
            if (loc.Equals(localizations[i].type))
                return i;
        return 0;
    }

    public bool IsCurrentLoc(int id)
    {
        return GetLocalizaionId(selectedLocalization.type) == id;
    }

    public void SetLocatization(int id)
    {
        selectedLocalization = localizations[id];
        PlayerPrefs.SetString("language", selectedLocalization.type);
    }

    public string GetValue(string category, string key)
    {
        // A missing category or key returns the key itself and logs an error, so untranslated text
        // shows its tag.
        var ret = key;
        if (selectedLocalization.category.ContainsKey(category) &&
            selectedLocalization.category[category].ContainsKey(key))
            ret = selectedLocalization.category[category][key];
        else
            Debug.LogError("Missing key for " + key);
        return ret;
    }
}
