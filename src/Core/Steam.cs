using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace SensiSync.Core
{
    internal sealed class SteamAccount
    {
        /// <summary>The 32-bit account id, which is also the folder name under userdata.</summary>
        public string AccountId { get; set; }
        public string Label { get; set; }
        public string UserDataDir { get; set; }
    }

    /// <summary>A Steam client folder, found through HKCU\Software\Valve\Steam "SteamPath".</summary>
    internal sealed class SteamInstall
    {
        /// <summary>The id Steam adds to an account id to make the 64-bit id used in loginusers.vdf.</summary>
        const long SteamId64Base = 76561197960265728;

        public string Root { get; }

        SteamInstall(string root) { Root = root; }

        /// <summary>Null when the key is missing or its folder does not exist.</summary>
        public static SteamInstall Find()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam"))
            {
                var path = key?.GetValue("SteamPath") as string;
                return !string.IsNullOrEmpty(path) && Directory.Exists(path) ? new SteamInstall(path) : null;
            }
        }

        /// <summary>
        /// The app's folder in whichever library holds appmanifest_&lt;id&gt;.acf, or null. The Steam
        /// folder itself is always a library; libraryfolders.vdf lists the others.
        /// </summary>
        public string FindApp(int appId)
        {
            var libraries = new List<string> { Root };
            string vdf = Path.Combine(Root, "steamapps", "libraryfolders.vdf");
            if (File.Exists(vdf))
                libraries.AddRange(Values(File.ReadAllText(vdf), "path"));
            foreach (var lib in libraries)
            {
                string manifest = Path.Combine(lib, "steamapps", "appmanifest_" + appId + ".acf");
                if (!File.Exists(manifest)) continue;
                string dir = Values(File.ReadAllText(manifest), "installdir").FirstOrDefault();
                if (dir == null) continue;
                string full = Path.Combine(lib, "steamapps", "common", dir);
                if (Directory.Exists(full)) return full;
            }
            return null;
        }

        /// <summary>Every numeric folder under userdata, named with its persona where loginusers.vdf has one.</summary>
        public IEnumerable<SteamAccount> Accounts()
        {
            string userdata = Path.Combine(Root, "userdata");
            if (!Directory.Exists(userdata)) return Enumerable.Empty<SteamAccount>();
            var personas = new Dictionary<long, string>();
            string login = Path.Combine(Root, "config", "loginusers.vdf");
            if (File.Exists(login))
                foreach (Match m in Regex.Matches(File.ReadAllText(login), @"""(\d+)""\s*\{([^}]*)\}"))
                {
                    string name = Values(m.Groups[2].Value, "PersonaName").FirstOrDefault();
                    if (name != null) personas[long.Parse(m.Groups[1].Value) - SteamId64Base] = name;
                }
            return Directory.GetDirectories(userdata)
                .Where(d => Regex.IsMatch(Path.GetFileName(d), @"^\d+$"))
                .Select(d =>
                {
                    string id = Path.GetFileName(d);
                    return new SteamAccount
                    {
                        AccountId = id,
                        Label = personas.TryGetValue(long.Parse(id), out var name) ? name + " (" + id + ")" : id,
                        UserDataDir = d
                    };
                }).ToList();
        }

        /// <summary>Every quoted value of a quoted key in a VDF text, with its \\ escapes undone.</summary>
        static IEnumerable<string> Values(string vdf, string key)
        {
            foreach (Match m in Regex.Matches(vdf, @"""" + Regex.Escape(key) + @"""\s+""((?:[^""\\]|\\.)*)""", RegexOptions.IgnoreCase))
                yield return Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1");
        }
    }

    /// <summary>Counter-Strike 2's per-account settings file, KeyValues like Deadlock's.</summary>
    internal static class Cs2
    {
        public static string ConfigPath(SteamAccount account) =>
            Path.Combine(account.UserDataDir, "730", "local", "cfg", "cs2_user_convars_0_slot0.vcfg");

        public static bool HasConfig(SteamAccount account) => File.Exists(ConfigPath(account));

        /// <summary>Null without an account, a config file or a sensitivity in it.</summary>
        public static Cs2Reading Read(SteamAccount account)
        {
            if (account == null || !HasConfig(account)) return null;
            string path = ConfigPath(account);
            string text = TextFile.Load(path).Text;
            double? sens = new ConfigValue("sensitivity", ValueFormat.KeyValues).Read(text);
            if (sens == null) return null;
            var reading = new Cs2Reading { Sensitivity = sens.Value, Path = path, SavedAt = File.GetLastWriteTime(path) };
            double? yaw = new ConfigValue("m_yaw", ValueFormat.KeyValues).Read(text);
            if (yaw.HasValue) reading.Yaw = yaw.Value;
            return reading;
        }
    }
}
