// Stand-in for Xam.Plugins.Settings (Plugin.Settings), which no registry here serves.
// Keeps the app's whole-number settings in a file under the local application data folder, so
// they outlive the run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static Settings Current { get; } = new Settings();
    }

    /// <summary>
    /// Only ints are kept here, in a text file; Xam.Plugins.Settings takes other types too and
    /// keeps them in the platform's preferences, SharedPreferences on Android.
    /// </summary>
    public class Settings
    {
        private static string FilePath(string fileName) => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            (fileName ?? "Settings") + ".txt");

        public int GetValueOrDefault(string key, int defaultValue, string fileName = null)
        {
            return Read(fileName).TryGetValue(key, out int value) ? value : defaultValue;
        }

        public bool AddOrUpdateValue(string key, int value, string fileName = null)
        {
            Dictionary<string, int> values = Read(fileName);
            values[key] = value;
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath(fileName)));
            File.WriteAllLines(FilePath(fileName), values.Select(v => v.Key + "=" + v.Value));
            return true;
        }

        private static Dictionary<string, int> Read(string fileName)
        {
            if (!File.Exists(FilePath(fileName)))
            {
                return new Dictionary<string, int>();
            }

            return File.ReadAllLines(FilePath(fileName))
                .Select(line => line.Split('='))
                .ToDictionary(parts => parts[0], parts => int.Parse(parts[1]));
        }
    }
}
