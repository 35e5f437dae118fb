// Stand-in for Plugin.Settings' CrossSettings: the settings live in settings.json in the app's
// data folder, read and written on every call, so they survive a restart.
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Plugin.Settings.Abstractions;

namespace Plugin.Settings
{
    public static class CrossSettings
    {
        public static ISettings Current { get; } = new FileSettings();
    }

    internal sealed class FileSettings : ISettings
    {
        private static readonly object Gate = new object();

        public T GetValueOrDefault<T>(string key, T defaultValue)
        {
            lock (Gate)
            {
                var values = Read();
                if (!values.TryGetValue(key, out var token))
                    return defaultValue;
                return token.ToObject<T>();
            }
        }

        public void AddOrUpdateValue<T>(string key, T value)
        {
            lock (Gate)
            {
                var values = Read();
                values[key] = value == null ? JValue.CreateNull() : JToken.FromObject(value);
                Write(values);
            }
        }

        // The data folder is asked for on every call: the host may point it elsewhere.
        private static string FilePath =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "settings.json");

        private static JObject Read()
        {
            var path = FilePath;
            if (!File.Exists(path))
                return new JObject();
            using (var reader = new JsonTextReader(new StreamReader(path)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        private static void Write(JObject values)
        {
            var path = FilePath;
            var folder = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(folder))
                Directory.CreateDirectory(folder);
            var temp = path + ".tmp";
            File.WriteAllText(temp, values.ToString(Formatting.Indented));
            File.Move(temp, path, true);
        }
    }
}
