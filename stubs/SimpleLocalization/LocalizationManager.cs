// Stand-in for SimpleLocalization's LocalizationManager: reads one translation table (Localization.csv) per language folder under StreamingAssets/Localization and the Steam workshop folders, and localizes keys in the current language.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace Assets.SimpleLocalization
{
    /// <summary>
    /// Layout: a root folder holds one folder per language, named after the language
    /// ("English", "German" ...). A language folder holds its table, Localization.csv, and the
    /// subtitle files that LocalizeSubtitleDisplayer reads. The built-in root is
    /// StreamingAssets/Localization; each workshop item adds a root of its own.
    /// Localization.csv is CSV (RFC 4180, UTF-8): a header row, then one "key,text" row per key;
    /// text holding a comma, quote or line break is quoted, with inner quotes doubled.
    /// A language found in a later root (a workshop item) replaces the one of the same name before it.
    /// </summary>
    public static class LocalizationManager
    {
        public const string TableFileName = "Localization.csv";

        public static event Action LocalizationChanged;

        static string language = "English";
        static readonly List<string> workshopRoots = new List<string>();
        // Language name -> its folder, in the order found; null until scanned.
        static Dictionary<string, string> folders;
        static List<string> languageOrder;
        // Language name -> (key -> text); null until read.
        static Dictionary<string, Dictionary<string, string>> tables;

        static string BuiltInRoot => Path.Combine(Application.streamingAssetsPath, "Localization");

        // Called by the stand-in engine's Reset: a fresh start of the program.
        internal static void Reset()
        {
            language = "English";
            workshopRoots.Clear();
            folders = null; languageOrder = null; tables = null;
            LocalizationChanged = null;
        }

        /// <summary>Setting it raises LocalizationChanged, even when the value is the same.</summary>
        public static string Language
        {
            get => language;
            set
            {
                language = value;
                LocalizationChanged?.Invoke();
            }
        }

        /// <summary>Loads the tables of all languages in all folders.</summary>
        public static void Read()
        {
            Scan();
            tables = new Dictionary<string, Dictionary<string, string>>();
            foreach (var pair in folders)
                tables[pair.Key] = ReadTable(Path.Combine(pair.Value, TableFileName));
        }

        /// <summary>
        /// The text of the key in the current language; null when the key (or the language) is
        /// unknown. Reads the tables first if they are not read yet.
        /// </summary>
        public static string Localize(string key)
        {
            if (tables == null)
                Read();
            if (key != null && language != null
                && tables.TryGetValue(language, out var table) && table.TryGetValue(key, out var text))
                return text;
            return null;
        }

        /// <summary>
        /// The current language's folder. For an unknown language it is the folder the language
        /// would have among the built-in ones, which does not exist.
        /// </summary>
        public static string GetTranslationPath()
        {
            if (folders == null)
                Scan();
            if (language != null && folders.TryGetValue(language, out var folder))
                return folder;
            return Path.Combine(BuiltInRoot, language ?? string.Empty);
        }

        /// <summary>Adds a folder of languages (a workshop item); the tables are read again on next use.</summary>
        public static void AddWorkshopPath(string path)
        {
            if (string.IsNullOrEmpty(path) || workshopRoots.Contains(path))
                return;
            workshopRoots.Add(path);
            folders = null;
            languageOrder = null;
            tables = null;
        }

        /// <summary>Scans all folders again and lists their languages: built-in ones first, each root in name order.</summary>
        public static string[] GetLanguages()
        {
            Scan();
            return languageOrder.ToArray();
        }

        static void Scan()
        {
            folders = new Dictionary<string, string>();
            languageOrder = new List<string>();
            var roots = new List<string> { BuiltInRoot };
            roots.AddRange(workshopRoots);
            foreach (var root in roots)
            {
                if (!Directory.Exists(root))
                    continue;
                var dirs = Directory.GetDirectories(root);
                Array.Sort(dirs, StringComparer.Ordinal);
                foreach (var dir in dirs)
                {
                    if (!File.Exists(Path.Combine(dir, TableFileName)))
                        continue;
                    var name = Path.GetFileName(dir);
                    if (!folders.ContainsKey(name))
                        languageOrder.Add(name);
                    folders[name] = dir;
                }
            }
        }

        static Dictionary<string, string> ReadTable(string file)
        {
            var table = new Dictionary<string, string>();
            var rows = ParseCsv(File.ReadAllText(file, Encoding.UTF8));
            // The first row is the header.
            for (int i = 1; i < rows.Count; i++)
            {
                var row = rows[i];
                if (row.Count == 1 && row[0].Length == 0)
                    continue; // blank line
                if (row.Count != 2 || row[0].Length == 0)
                {
                    Debug.LogError(string.Format("{0}: row {1} is not \"key,text\"", file, i + 1));
                    continue;
                }
                table[row[0]] = row[1];
            }
            return table;
        }

        /// <summary>RFC 4180 CSV: rows end at an unquoted line break; quoted fields may hold commas, line breaks and doubled quotes.</summary>
        static List<List<string>> ParseCsv(string text)
        {
            var rows = new List<List<string>>();
            var row = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            int i = 0;
            if (text.Length > 0 && text[0] == '\uFEFF')
                i = 1;
            for (; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < text.Length && text[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == ',')
                {
                    row.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                        i++;
                    row.Add(field.ToString());
                    field.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else
                    field.Append(c);
            }
            if (field.Length > 0 || row.Count > 0)
            {
                row.Add(field.ToString());
                rows.Add(row);
            }
            return rows;
        }
    }
}
