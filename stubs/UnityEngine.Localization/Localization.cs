// Stand-in for Unity's Localization package (UnityEngine.Localization, .Settings, .Tables): locales and
// string tables read from the data files shipped with the game, Resources/Localization/<locale code>/
// <Table Name>.txt, one `key<TAB>value` entry a line (\n, \t and \\ escapes in the value). The
// available locales are the sub-folders of Resources/Localization, "en" first.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine.Localization.Tables;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.Localization
{
    public struct LocaleIdentifier
    {
        public string Code { get; }
        public LocaleIdentifier(string code) { Code = code ?? ""; }
        public override string ToString() => Code;
    }

    public class Locale
    {
        internal Locale(string code)
        {
            Identifier = new LocaleIdentifier(code);
            string name;
            try { name = CultureInfo.GetCultureInfo(code).EnglishName; }
            catch (CultureNotFoundException) { name = code; }
            LocaleName = $"{name} ({code})";
        }
        public LocaleIdentifier Identifier { get; }
        public string LocaleName { get; }
        public override string ToString() => LocaleName;
    }
}

namespace UnityEngine.Localization.Tables
{
    public class StringTableEntry
    {
        internal StringTableEntry(string value) { Value = value; }
        public string Value { get; }
    }

    public class StringTable
    {
        readonly Dictionary<string, StringTableEntry> m_Entries = new Dictionary<string, StringTableEntry>();

        internal StringTable(string text)
        {
            foreach (var raw in text.Split('\n'))
            {
                string line = raw.TrimEnd('\r');
                int tab = line.IndexOf('\t');
                if (tab <= 0) continue;
                m_Entries[line.Substring(0, tab)] = new StringTableEntry(Unescape(line.Substring(tab + 1)));
            }
        }
        /// <summary>The entry for the key, or null when the table has none.</summary>
        public StringTableEntry GetEntry(string key) => key != null && m_Entries.TryGetValue(key, out var e) ? e : null;

        static string Unescape(string s)
        {
            if (s.IndexOf('\\') < 0) return s;
            var sb = new StringBuilder(s.Length);
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\\' && i + 1 < s.Length && (s[i + 1] == 'n' || s[i + 1] == 't' || s[i + 1] == '\\'))
                {
                    char n = s[++i];
                    sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : '\\');
                }
                else sb.Append(c);
            }
            return sb.ToString();
        }
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    /// <summary>A yieldable operation; the stand-in's operations are done when made.</summary>
    public class AsyncOperationHandle<TObject> : AsyncOperation
    {
        internal AsyncOperationHandle() { Complete(); }
        public bool IsDone => isDone;
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        internal LocalesProvider(List<Locale> locales) { Locales = locales; }
        public List<Locale> Locales { get; }
        /// <summary>The available locale with this code, or null.</summary>
        public Locale GetLocale(string code) => Locales.FirstOrDefault(l => l.Identifier.Code == code);
    }

    public class LocalizedStringDatabase
    {
        readonly Dictionary<(string, string), StringTable> m_Tables = new Dictionary<(string, string), StringTable>();

        /// <summary>The table in the locale (the selected one by default), or null when it does not exist.</summary>
        public StringTable GetTable(string tableReference, Locale locale = null)
        {
            locale ??= LocalizationSettings.SelectedLocale;
            if (locale == null || string.IsNullOrEmpty(tableReference)) return null;
            string code = locale.Identifier.Code;
            if (m_Tables.TryGetValue((code, tableReference), out var table)) return table;
            var asset = Resources.Load<TextAsset>($"Localization/{code}/{tableReference}");
            table = asset != null ? new StringTable(asset.text) : null;
            m_Tables[(code, tableReference)] = table;
            return table;
        }

        /// <summary>The entry's text in the locale (the selected one by default); null for a missing table or key.</summary>
        public string GetLocalizedString(string tableReference, string tableEntryReference, Locale locale = null)
            => GetTable(tableReference, locale)?.GetEntry(tableEntryReference)?.Value;
    }

    public sealed class LocalizationSettings
    {
        static LocalesProvider s_Locales;
        static LocalizedStringDatabase s_StringDatabase;
        static Locale s_Selected;

        LocalizationSettings() { }

#pragma warning disable CA2255 // forgets the loaded locales, tables and choice when the engine stand-in starts a new world
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register() => Engine.OnReset(() => { s_Locales = null; s_StringDatabase = null; s_Selected = null; });

        public static LocalesProvider AvailableLocales
        {
            get
            {
                if (s_Locales != null) return s_Locales;
                string root = Path.Combine(Resources.Root, "Localization");
                var codes = Directory.Exists(root) ? Directory.GetDirectories(root).Select(Path.GetFileName).ToList() : new List<string>();
                codes = codes.OrderBy(c => c == "en" ? 0 : 1).ThenBy(c => c, StringComparer.Ordinal).ToList();
                return s_Locales = new LocalesProvider(codes.Select(c => new Locale(c)).ToList());
            }
        }

        public static LocalizedStringDatabase StringDatabase => s_StringDatabase ??= new LocalizedStringDatabase();

        /// <summary>The locale the text is shown in: "en" (or the first available) until one is chosen.</summary>
        public static Locale SelectedLocale
        {
            get => s_Selected ??= AvailableLocales.GetLocale("en") ?? AvailableLocales.Locales.FirstOrDefault();
            set => s_Selected = value;
        }

        /// <summary>Loads the locales and selects the first one; done at once.</summary>
        public static AsyncOperationHandle<LocalizationSettings> InitializationOperation
        {
            get { _ = SelectedLocale; return new AsyncOperationHandle<LocalizationSettings>(); }
        }

        public static AsyncOperationHandle<Locale> SelectedLocaleAsync
        {
            get { _ = SelectedLocale; return new AsyncOperationHandle<Locale>(); }
        }
    }
}
