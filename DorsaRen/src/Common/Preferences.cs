/*
 * Stores every static field marked [FTPreference] in any type of this assembly as text in an ini
 * file, keyed by the attribute's section and its name or else the field's own name. Load turns
 * each stored text back into the field's type, and Save writes every current value. Both find the
 * fields by reflection through GetPreferenceFields, so a new preference needs only the attribute.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using DorsaRen;

namespace ValneTix.Common
{
    /// <summary>
    /// Keeps every static field marked [FTPreference] in Preferences.ini under PathManager.AppDataPath.
    /// </summary>
    public static class Preferences
    {
        public static string FilePath => Path.Combine(PathManager.AppDataPath, "Preferences.ini");

        /// <summary>
        /// Reads the file into the fields; a missing file or an empty value keeps the field's default.
        /// </summary>
        public static void Load()
        {
            if (!File.Exists(FilePath))
                return;

            IniFile ini = new IniFile();
            ini.Load(FilePath, true);
            foreach (var pref in GetPreferenceFields())
            {
                // This is the same key that Save writes, so renaming a field whose attribute gives
                // no name leaves its stored value unread.
                string text = ini.GetValue(pref.Item2.Section, pref.Item2.Name ?? pref.Item1.Name);
                // Parsing uses the invariant culture, as Save does, so 0.5 reads back alike where
                // the culture writes 0,5. Text the type can't take makes ChangeType throw, which
                // stops the load.
                if (!string.IsNullOrEmpty(text))
                    pref.Item1.SetValue(null, Convert.ChangeType(text, pref.Item1.FieldType, CultureInfo.InvariantCulture));
            }
        }

        public static void Save()
        {
            IniFile ini = new IniFile();
            foreach (var pref in GetPreferenceFields())
            {
                ini.SetValue(pref.Item2.Section, pref.Item2.Name ?? pref.Item1.Name,
                    Convert.ToString(pref.Item1.GetValue(null), CultureInfo.InvariantCulture) ?? "");
            }
            ini.Save(FilePath);
        }

        private static IEnumerable<Tuple<FieldInfo, FTPreferenceAttribute>> GetPreferenceFields()
        {
            return typeof(Preferences).Assembly.GetTypes()
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Select(f => Tuple.Create(f, f.GetCustomAttribute<FTPreferenceAttribute>()))
                .Where(p => p.Item2 != null);
        }
    }
}
