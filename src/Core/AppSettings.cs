using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SensiSync.Core
{
    /// <summary>
    /// What the app remembers between runs, kept as "Name=value" lines (invariant culture) in
    /// LocalAppData\SensiSync\settings.ini. A missing file, an unknown line or a value that does
    /// not parse leaves that setting at its default.
    /// </summary>
    internal sealed class AppSettings
    {
        // Sensitivity page.
        public double Dpi { get; set; } = 800;
        /// <summary>The sensitivity typed by hand, used when CS2's config cannot be read (CS2's default).</summary>
        public double ManualSens { get; set; } = 1.25;
        public string AccountId { get; set; } = "";

        // Pointer page.
        /// <summary>Id of the applied style, "mix" for a mix, "" for none.</summary>
        public string CursorStyle { get; set; } = "";
        /// <summary>ARGB of the pointer colour; the first swatch by default.</summary>
        public int CursorColor { get; set; } = unchecked((int)0xFFFAB327);
        /// <summary>ARGB of the secondary colour; 0 means the style's own.</summary>
        public int CursorSecondary { get; set; }
        public bool CursorGlow { get; set; }
        public bool CursorShadow { get; set; } = true;
        public bool CursorBadge { get; set; } = true;
        /// <summary>A CursorMotion name; "" gives the first entry (no animation).</summary>
        public string CursorMotion { get; set; } = "";
        /// <summary>"Role=styleId" pairs joined by ';'.</summary>
        public string CursorMix { get; set; } = "";
        /// <summary>Role names joined by ','; "" means every role.</summary>
        public string CursorRoles { get; set; } = "";
        public bool CadCrosshair { get; set; }
        /// <summary>Length of the crosshair bars in percent of the screen (5..100).</summary>
        public int CadCrosshairPercent { get; set; } = 100;

        private static string FilePath => Path.Combine(KnownFolders.LocalAppData, "SensiSync", "settings.ini");

        public static AppSettings Load()
        {
            var settings = new AppSettings();
            string[] lines;
            try { lines = File.ReadAllLines(FilePath); }
            catch (Exception) { return settings; }

            var props = typeof(AppSettings).GetProperties().ToDictionary(p => p.Name);
            foreach (var line in lines)
            {
                // Split at the first '=' only: values such as CursorMix hold '=' themselves.
                int eq = line.IndexOf('=');
                if (eq <= 0 || !props.TryGetValue(line.Substring(0, eq).Trim(), out var prop)) continue;
                string text = line.Substring(eq + 1);
                var inv = CultureInfo.InvariantCulture;
                if (prop.PropertyType == typeof(string)) prop.SetValue(settings, text);
                else if (prop.PropertyType == typeof(bool) && bool.TryParse(text, out var b)) prop.SetValue(settings, b);
                else if (prop.PropertyType == typeof(int) && int.TryParse(text, NumberStyles.Integer, inv, out var i)) prop.SetValue(settings, i);
                // DPI and sensitivity are positive numbers; anything else keeps the default.
                else if (prop.PropertyType == typeof(double) && double.TryParse(text, NumberStyles.Float, inv, out var d)
                    && d > 0 && !double.IsInfinity(d)) prop.SetValue(settings, d);
            }
            return settings;
        }

        /// <summary>Never throws: a settings file that cannot be written is only logged.</summary>
        public void Save()
        {
            try
            {
                var lines = new List<string>();
                foreach (var prop in typeof(AppSettings).GetProperties())
                {
                    object value = prop.GetValue(this);
                    lines.Add(prop.Name + "=" + (value is double d ? d.ToString("R", CultureInfo.InvariantCulture)
                        : Convert.ToString(value, CultureInfo.InvariantCulture)));
                }
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllLines(FilePath, lines);
            }
            catch (Exception ex) { Log.Write("Não foi possível salvar as configurações: " + ex.Message); }
        }
    }
}
