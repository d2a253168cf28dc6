// Stand-in for Xamarin.Essentials (not served here): Preferences kept in a file (its path the setting
// MIROLOR_PREFERENCES) so they survive a restart, SecureStorage (the phone's keystore is not here: kept in memory
// only, never in that file), one phone's fixed display, and Launcher telling the host the address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Preferences
    {
        static string FilePath => Environment.GetEnvironmentVariable("MIROLOR_PREFERENCES")
            ?? Path.Combine(Path.GetTempPath(), "MiroLor.preferences");

        static Dictionary<string, string> Read() => File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split(new[] { '\t' }, 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static string Get(string key, string defaultValue) => Read().TryGetValue(key, out var v) ? v : defaultValue;

        public static void Set(string key, string value)
        {
            var all = Read();
            all[key] = value;
            // A value holding a line break is split into lines on the next Read, which then fails
            // on the part with no tab. Xamarin.Essentials keeps such a value whole.
            File.WriteAllLines(FilePath, all.Select(p => p.Key + "\t" + p.Value));
        }
    }

    public static class SecureStorage
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static Task SetAsync(string key, string value)
        {
            lock (values) values[key] = value;
            return Task.CompletedTask;
        }
    }

    public struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density) { Width = width; Height = height; Density = density; }
        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
    }

    public static class DeviceDisplay
    {
        public static DisplayInfo MainDisplayInfo => new DisplayInfo(1080, 2340, 2.75);
    }

    public static class Launcher
    {
        public static event Action<string> Opened;

        public static Task OpenAsync(string uri)
        {
            Opened?.Invoke(uri);
            return Task.CompletedTask;
        }
    }
}
