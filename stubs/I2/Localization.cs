// Stand-in for I2 Localization: one language source whose terms come from Data/Localization.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<LanguageSource> sources;

        public static List<LanguageSource> Sources
        {
            get
            {
                if (sources == null)
                    sources = new List<LanguageSource> { new GameObject("I2Languages", false).AddComponent<LanguageSource>() };
                return sources;
            }
        }

        // Kept in PlayerPrefs; the first language of the file until one is chosen. Labels with a term follow the change.
        public static string CurrentLanguage
        {
            get { return PlayerPrefs.GetString("I2 Language", LanguageSource.Table.languages[0]); }
            set { PlayerPrefs.SetString("I2 Language", value); Localize.LocalizeAll(); }
        }

        public static List<string> GetAllLanguages() { return new List<string>(LanguageSource.Table.languages); }
    }

    public class LanguageSource : MonoBehaviour
    {
        internal class Data
        {
            public List<string> languages { get; set; }
            public Dictionary<string, List<string>> terms { get; set; }
        }

        static Data table;
        internal static Data Table
        {
            get
            {
                if (table == null)
                    table = JsonSerializer.Deserialize<Data>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "Localization.json")));
                return table;
            }
        }

        // A term with no translation in the current language reads as its key.
        public string GetTermTranslation(string term)
        {
            int index = Table.languages.IndexOf(LocalizationManager.CurrentLanguage);
            List<string> translations;
            if (term != null && Table.terms.TryGetValue(term, out translations) && index >= 0 && index < translations.Count && !string.IsNullOrEmpty(translations[index]))
                return translations[index];
            return term;
        }
    }

    public class Localize : MonoBehaviour
    {
        static readonly List<Localize> localized = new List<Localize>();
        string term;

        public void SetTerm(string primary) { SetTerm(primary, null); }

        /// <summary>
        /// The secondary term is ignored in this stub, while I2 Localization keeps it as the
        /// component's second term.
        /// </summary>
        public void SetTerm(string primary, string secondary)
        {
            term = primary;
            if (!localized.Contains(this)) localized.Add(this);
            Apply();
        }

        void Apply()
        {
            UILabel label = GetComponent<UILabel>();
            // Only a UILabel on the same object receives the text; I2 Localization can also drive
            // other kinds of target.
            if (label != null) label.text = LocalizationManager.Sources[0].GetTermTranslation(term);
        }

        internal static void LocalizeAll()
        {
            localized.RemoveAll(l => l == null);
            foreach (Localize l in localized) l.Apply();
        }
    }
}
