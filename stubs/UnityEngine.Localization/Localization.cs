// Stand-in for Unity's Localization package (UnityEngine.Localization and its .Settings, .Tables, .Components,
// .Events): the available locales en and ja with a selected one (the first when none is set) whose Formatter is
// its CultureInfo; string tables looked up by table name and the selected locale's code; LocalizedString and
// LocalizeStringEvent, which send the entry's text to OnUpdateString when enabled, when the reference is set
// and when the selected locale changes.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Localization.Events;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public string Code;

        public CultureInfo CultureInfo => CultureInfo.GetCultureInfo(Code);
    }

    public class Locale
    {
        public LocaleIdentifier Identifier;

        public IFormatProvider Formatter => Identifier.CultureInfo;

        public static Locale CreateLocale(string code)
        {
            return new Locale { Identifier = new LocaleIdentifier { Code = code } };
        }
    }

    [Serializable]
    public class LocalizedString
    {
        public delegate void ChangeHandler(string value);

        public string TableReference;
        public string TableEntryReference;
        [NonSerialized] private ChangeHandler handlers;

        public event ChangeHandler StringChanged
        {
            add
            {
                if (handlers == null)
                {
                    LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
                }
                handlers += value;
                if (!string.IsNullOrEmpty(TableEntryReference))
                {
                    value(GetLocalizedString());
                }
            }
            remove
            {
                handlers -= value;
                if (handlers == null)
                {
                    LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
                }
            }
        }

        private void OnLocaleChanged(Locale locale)
        {
            handlers?.Invoke(GetLocalizedString());
        }

        public void SetReference(string table, string entry)
        {
            TableReference = table;
            TableEntryReference = entry;
            handlers?.Invoke(GetLocalizedString());
        }

        public string GetLocalizedString()
        {
            return LocalizationSettings.StringDatabase.GetLocalizedString(TableReference, TableEntryReference);
        }
    }
}

namespace UnityEngine.Localization.Settings
{
    public static class LocalizationSettings
    {
        private static Locale selected;

        static LocalizationSettings()
        {
            StubRuntime.Resetting += () => selected = null;
        }

        public static event Action<Locale> SelectedLocaleChanged;

        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();

        public static LocalizedStringDatabase StringDatabase { get; } = new LocalizedStringDatabase();

        /// <summary>
        /// With none set, this stub falls back to the first available locale; Unity asks its
        /// startup locale selectors instead.
        /// </summary>
        public static Locale SelectedLocale
        {
            get { return selected ?? (AvailableLocales.Locales.Count > 0 ? AvailableLocales.Locales[0] : null); }
            set
            {
                if (selected != value)
                {
                    selected = value;
                    SelectedLocaleChanged?.Invoke(SelectedLocale);
                }
            }
        }
    }

    public class LocalesProvider
    {
        /// <summary>
        /// This stub always offers en and ja; in Unity the list comes from the project's locale
        /// assets.
        /// </summary>
        public List<Locale> Locales = new List<Locale> { Locale.CreateLocale("en"), Locale.CreateLocale("ja") };
    }

    public class LocalizedStringDatabase
    {
        // Stand-in only: the string tables, one per table name and locale (Unity loads them as assets).
        public List<StringTable> Tables = new List<StringTable>();

        public string GetLocalizedString(string table, string entry)
        {
            string code = LocalizationSettings.SelectedLocale?.Identifier.Code;
            var found = Tables.Find(t => t.TableCollectionName == table && t.LocaleIdentifier.Code == code)?.GetEntry(entry);
            return found != null ? found.Value : $"No translation found for '{entry}' in {table}";
        }
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        public string Value;
    }

    public class StringTable
    {
        public string TableCollectionName;
        public LocaleIdentifier LocaleIdentifier;
        private readonly Dictionary<string, StringTableEntry> entries = new Dictionary<string, StringTableEntry>();

        public StringTableEntry AddEntry(string key, string localized)
        {
            return entries[key] = new StringTableEntry { Value = localized };
        }

        public StringTableEntry GetEntry(string key)
        {
            return key != null && entries.TryGetValue(key, out var e) ? e : null;
        }
    }
}

namespace UnityEngine.Localization.Events
{
    [Serializable]
    public class UnityEventString : UnityEngine.Events.UnityEvent<string>
    {
    }
}

namespace UnityEngine.Localization.Components
{
    public class LocalizeStringEvent : MonoBehaviour
    {
        [SerializeField] private LocalizedString m_StringReference = new LocalizedString();
        [SerializeField] private UnityEventString m_UpdateString = new UnityEventString();

        public LocalizedString StringReference => m_StringReference;

        public UnityEventString OnUpdateString => m_UpdateString;

        protected virtual void OnEnable()
        {
            m_StringReference.StringChanged += UpdateString;
        }

        protected virtual void OnDisable()
        {
            m_StringReference.StringChanged -= UpdateString;
        }

        protected virtual void UpdateString(string value)
        {
            m_UpdateString.Invoke(value);
        }
    }
}
