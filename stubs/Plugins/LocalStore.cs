// Not a stand-in itself: the small JSON file store under LocalApplicationData/SyvoLio that the Essentials and
// Plugin.DeviceInfo stand-ins keep their values in, so they last across restarts of the app like on a phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Plugins
{
    internal static class LocalStore
    {
        private static readonly object gate = new object();

        public static string PathOf(string fileName)
        {
            var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (string.IsNullOrEmpty(root))
                root = System.IO.Path.GetTempPath();
            return System.IO.Path.Combine(root, "SyvoLio", fileName);
        }

        // Reads the file, lets change alter the values, and writes them back when change says so.
        public static T Use<T>(string fileName, Func<Dictionary<string, string>, (T Result, bool Changed)> change)
        {
            lock (gate)
            {
                var path = PathOf(fileName);
                var values = File.Exists(path)
                    ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                    : new Dictionary<string, string>();
                var (result, changed) = change(values);
                if (changed)
                {
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                    File.WriteAllText(path, JsonSerializer.Serialize(values));
                }
                return result;
            }
        }
    }
}
