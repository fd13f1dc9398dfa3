// Stand-in for I2 Localization: terms come from <Resources>/I2Languages.json if it ships, else the term itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static bool _loaded;
        private static string _loadedPath;
        private static Dictionary<string, Dictionary<string, string>> _languages = new Dictionary<string, Dictionary<string, string>>();
        private static List<string> _languageNames = new List<string>();
        private static string _currentLanguage;

        public static event Action OnLocalizeEvent;

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return _currentLanguage;
            }
            set
            {
                Load();
                if (string.IsNullOrEmpty(value) || value == _currentLanguage)
                {
                    return;
                }
                if (_languageNames.Count > 0 && !_languages.ContainsKey(value))
                {
                    return;
                }
                _currentLanguage = value;
                OnLocalizeEvent?.Invoke();
            }
        }

        public static string GetTranslation(string term)
        {
            Load();
            if (term != null && _currentLanguage != null
                && _languages.TryGetValue(_currentLanguage, out Dictionary<string, string> terms)
                && terms.TryGetValue(term, out string text))
            {
                return text;
            }
            return term;
        }

        public static List<string> GetTermsList(string category = null)
        {
            Load();
            List<string> result = new List<string>();
            HashSet<string> seen = new HashSet<string>();
            foreach (string language in _languageNames)
            {
                foreach (string term in _languages[language].Keys)
                {
                    int slash = term.LastIndexOf('/');
                    string termCategory = slash < 0 ? string.Empty : term.Substring(0, slash);
                    if ((category == null || termCategory == category) && seen.Add(term))
                    {
                        result.Add(term);
                    }
                }
            }
            return result;
        }

        // Reads the terms file once per resources folder (a new folder means a fresh start).
        private static void Load()
        {
            string path = Engine.ResourcesPath == null ? null : Path.Combine(Engine.ResourcesPath, "I2Languages.json");
            if (_loaded && path == _loadedPath)
            {
                return;
            }
            _loaded = true;
            _loadedPath = path;
            _languages = new Dictionary<string, Dictionary<string, string>>();
            _languageNames = new List<string>();
            if (path != null && File.Exists(path))
            {
                using JsonDocument document = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty language in document.RootElement.EnumerateObject())
                {
                    Dictionary<string, string> terms = new Dictionary<string, string>();
                    foreach (JsonProperty term in language.Value.EnumerateObject())
                    {
                        terms[term.Name] = term.Value.GetString();
                    }
                    _languages[language.Name] = terms;
                    _languageNames.Add(language.Name);
                }
            }
            _currentLanguage = _languageNames.Count > 0 ? _languageNames[0] : "English";
        }
    }

    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return LocalizationManager.GetTranslation(term);
        }
    }

    // Shows the translation of its term in the text component beside it, again on each language change.
    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set { SetTerm(value); }
        }

        public void SetTerm(string primary)
        {
            mTerm = primary;
            OnLocalize();
        }

        /// <summary>
        /// In this stub force is ignored and the text is set again on every call, whereas I2's
        /// Localize skips the update when the term and language are unchanged unless force is set.
        /// </summary>
        public void OnLocalize(bool force = false)
        {
            if (string.IsNullOrEmpty(mTerm))
            {
                return;
            }
            string text = ScriptLocalization.Get(mTerm);
            // In this stub only a TMP_Text, or failing that a UI Text, is filled; I2's Localize
            // also drives other targets, such as sprites, fonts and audio.
            TMPro.TMP_Text tmpText = GetComponent<TMPro.TMP_Text>();
            if (tmpText != null)
            {
                tmpText.text = text;
                return;
            }
            UnityEngine.UI.Text uiText = GetComponent<UnityEngine.UI.Text>();
            if (uiText != null)
            {
                uiText.text = text;
            }
        }

        private void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += LocalizationManager_OnLocalizeEvent;
            OnLocalize();
        }

        private void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= LocalizationManager_OnLocalizeEvent;
        }

        private void LocalizationManager_OnLocalizeEvent()
        {
            OnLocalize();
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class TermsPopup : Attribute
    {
        public string Filter;

        public TermsPopup(string filter = "")
        {
            Filter = filter;
        }
    }
}
