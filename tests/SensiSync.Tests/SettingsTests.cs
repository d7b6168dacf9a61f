/*
 * Checks that AppSettings round-trips every public property through settings.ini, falls back to
 * defaults on a missing or broken file, and fails quietly when its folder cannot be made. Each
 * test points the data-home variable at a fresh temp folder, where the settings file lands under
 * SensiSync, and Dispose restores the previous value.
 */
using System;
using System.IO;
using System.Linq;
using SensiSync.Core;
using Xunit;

namespace SensiSync.Tests
{
    /// <summary>
    /// AppSettings as MainForm and CursorPage use it. Under Mono LocalApplicationData follows
    /// $XDG_DATA_HOME, which each test points at its own temporary folder.
    /// </summary>
    public sealed class SettingsTests : IDisposable
    {
        readonly string home = Path.Combine(Path.GetTempPath(), "sensisync-settings-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Read before the constructor changes it, so Dispose can put the caller's value back,
        /// including null.
        /// </summary>
        readonly string previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public SettingsTests()
        {
            Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
            // Deletion errors are ignored so cleanup never fails a test.
            try { Directory.Delete(home, true); } catch (IOException) { }
        }

        string SettingsFile => Path.Combine(home, "SensiSync", "settings.ini");

        static void AssertSame(AppSettings expected, AppSettings actual)
        {
            // Compares every public property with object.Equals on the boxed values, so a property
            // missed by Save or Load shows up by name.
            foreach (var p in typeof(AppSettings).GetProperties())
                Assert.True(Equals(p.GetValue(expected), p.GetValue(actual)), p.Name + ": " + p.GetValue(expected) + " != " + p.GetValue(actual));
        }

        [Fact]
        public void KeepsWhatWasSaved()
        {
            var saved = AppSettings.Load();
            // Nine decimals check that ManualSens is saved without rounding.
            saved.Dpi = 1600; saved.ManualSens = 0.123456789; saved.AccountId = "12345678";
            // unchecked lets the ARGB literal above int.MaxValue wrap to a negative int.
            saved.CursorStyle = "mix"; saved.CursorColor = unchecked((int)0xFF3B6BFF); saved.CursorSecondary = -1;
            saved.CursorGlow = true; saved.CursorShadow = false; saved.CursorBadge = false; saved.CursorMotion = "Pulse";
            // The mix holds '=' inside its value.
            saved.CursorMix = "Arrow=cad;Hand=neon"; saved.CursorRoles = "Arrow,Hand";
            saved.CadCrosshair = true; saved.CadCrosshairPercent = 35;
            saved.Save();

            Assert.True(File.Exists(SettingsFile));
            AssertSame(saved, AppSettings.Load());
        }

        [Fact]
        public void MissingOrBrokenFileGivesTheDefaults()
        {
            var defaults = new AppSettings();
            AssertSame(defaults, AppSettings.Load());

            Directory.CreateDirectory(Path.GetDirectoryName(SettingsFile));
            // Every line here is unusable (non-numbers, NaN, a negative Dpi, a non-boolean, a
            // fraction for an int, an empty key, an unknown key), so all values stay at their
            // defaults.
            File.WriteAllText(SettingsFile, "\0\u00ff garbage\nDpi=abc\nManualSens=NaN\nDpi=-5\nCadCrosshair=maybe\nCursorColor=1.5\n=x\nNoSuchKey=1\n");
            AssertSame(defaults, AppSettings.Load());
        }

        [Fact]
        public void SaveAndLogNeverThrowWhenTheFolderCannotBeMade()
        {
            // A file where the SensiSync folder should be.
            File.WriteAllText(Path.Combine(home, "SensiSync"), "");
            new AppSettings { Dpi = 400 }.Save();
            Log.Write("nada");
            // Neither call above throws, and Load falls back to the default Dpi of 800 because the
            // 400 was never saved.
            Assert.Equal(800, AppSettings.Load().Dpi);
        }
    }
}
