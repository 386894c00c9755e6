// Stand-in for Plugin.Settings (Xam.Plugins.Settings, not served): keys persist as key=value lines in <MyDocuments>/settings.properties, read fresh on every get.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings.Abstractions
{
    /// <summary>
    /// Only the string and bool overloads exist here, unlike the plugin's ISettings, which also
    /// covers other value types such as int, long, double and DateTime, and has Remove, Clear and
    /// Contains.
    /// </summary>
    public interface ISettings
    {
        string GetValueOrDefault(string key, string defaultValue);
        bool GetValueOrDefault(string key, bool defaultValue);
        bool AddOrUpdateValue(string key, string value);
        bool AddOrUpdateValue(string key, bool value);
    }
}

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    class FileSettings : ISettings
    {
        public const string FileName = "settings.properties";
        static readonly object gate = new object();

        // The app's data folder is looked up on each call, so a changed HOME is followed. Create: .NET gives ""
        // for MyDocuments while $HOME/Documents does not exist, where Android always has the app's folder.
        static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create), FileName);

        public string GetValueOrDefault(string key, string defaultValue)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value) ? value : defaultValue;
            }
        }

        public bool GetValueOrDefault(string key, bool defaultValue)
        {
            lock (gate)
            {
                return Load().TryGetValue(key, out var value) && bool.TryParse(value, out var result)
                    ? result : defaultValue;
            }
        }

        /// <summary>
        /// The plugin stores values in the platform's preferences store. This stub instead rewrites
        /// the whole settings.properties file on each call, and a null value is saved as an empty
        /// string.
        /// </summary>
        public bool AddOrUpdateValue(string key, string value)
        {
            lock (gate)
            {
                var values = Load();
                values[key] = value ?? "";
                Save(values);
                return true;
            }
        }

        public bool AddOrUpdateValue(string key, bool value)
        {
            return AddOrUpdateValue(key, value ? "True" : "False");
        }

        static Dictionary<string, string> Load()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
                return values;
            foreach (var line in File.ReadAllLines(FilePath, Encoding.UTF8))
            {
                var separator = line.IndexOf('=');
                if (separator <= 0)
                    continue;
                values[Unescape(line.Substring(0, separator))] = Unescape(line.Substring(separator + 1));
            }
            return values;
        }

        static void Save(Dictionary<string, string> values)
        {
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add(Escape(pair.Key).Replace("=", "\\e") + "=" + Escape(pair.Value));
            File.WriteAllLines(FilePath, lines, new UTF8Encoding(false));
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        static string Unescape(string text)
        {
            var result = new StringBuilder(text.Length);
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] != '\\' || i + 1 == text.Length)
                {
                    result.Append(text[i]);
                    continue;
                }
                i++;
                switch (text[i])
                {
                    case 'n': result.Append('\n'); break;
                    case 'r': result.Append('\r'); break;
                    case 'e': result.Append('='); break;
                    default: result.Append(text[i]); break;
                }
            }
            return result.ToString();
        }
    }
}
