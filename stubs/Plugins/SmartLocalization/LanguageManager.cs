// Stands in for Smart Localization's LanguageManager: LanguageManager.Instance gives the text of a key in the current
// language, read from a string table in Resources: Localization/<language code> (a JSON object {"key": "text"}).
// The supported languages are the TextAssets in Resources/Localization; the default is "en". GetTextValue returns null
// for a key the table lacks. Leaves out cultures, asset types other than text, and change events.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager
    {
        private const string DefaultLanguage = "en";
        private const string TablesFolder = "Localization";

        private static LanguageManager _instance;
        private readonly List<string> _languages;
        private Dictionary<string, string> _texts = new Dictionary<string, string>();

        private LanguageManager()
        {
            _languages = Resources.LoadAll<TextAsset>(TablesFolder).Select(table => table.name).ToList();
            ChangeLanguage(DefaultLanguage);
        }

        public static LanguageManager Instance
        {
            get { return _instance ?? (_instance = new LanguageManager()); }
        }

        public bool IsLanguageSupported(string languageCode)
        {
            return _languages.Contains(languageCode);
        }

        /// <summary>
        /// Loads the table of the language; returns false and keeps the current one when there is none.
        /// </summary>
        public bool ChangeLanguage(string languageCode)
        {
            TextAsset table = Resources.Load<TextAsset>(TablesFolder + "/" + languageCode);
            if (table == null)
            {
                Debug.LogWarning("LanguageManager: no string table for language " + languageCode);
                return false;
            }
            _texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(table.text) ?? new Dictionary<string, string>();
            return true;
        }

        public string GetTextValue(string key)
        {
            string text;
            return key != null && _texts.TryGetValue(key, out text) ? text : null;
        }
    }
}
