/*
 * Tests for the SensiSync core and main form, run against a throwaway Steam tree that the
 * constructor builds in a temp folder. The registry's SteamPath is pointed at that tree, and the
 * data-home variable at its "local" folder, so the code under test finds accounts, games and
 * backups there. Each test reads or changes those files through SteamInstall, Cs2, GameScanner,
 * Backups or ConfigValue and checks the exact text or number that results. Dispose puts the old
 * SteamPath back and deletes the tree, and parallel runs are disabled because the registry value
 * and environment variable are shared across tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using SensiSync.Core;
using SensiSync.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SensiSync.Tests
{
    /// <summary>
    /// A fake Steam tree (one account with a CS2 config, Team Fortress 2 installed) in a temporary
    /// folder, with Mono's registry pointing SteamPath at it, and LocalAppData (the backups) moved
    /// there too.
    /// </summary>
    public sealed class SensitivityTests : IDisposable
    {
        /// <summary>
        /// A fresh GUID per test instance keeps each test's tree apart, so one test's leftover
        /// files cannot affect another.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "sensisync-" + Guid.NewGuid().ToString("N"));
        readonly string steam, tf2Cfg;
        /// <summary>
        /// Holds the SteamPath that was there before, or null if there was none, so Dispose can
        /// restore or remove it.
        /// </summary>
        readonly object oldSteamPath;

        public SensitivityTests()
        {
            steam = Path.Combine(root, "Steam");
            // Sends the backups (LocalAppData) into the temp tree so Backups.Root can be checked
            // and deleted along with it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "local"));
            Write(Path.Combine(steam, "config", "loginusers.vdf"),
                "\"users\"\n{\n\t\"76561197960265740\"\n\t{\n\t\t\"AccountName\"\t\"ana\"\n\t\t\"PersonaName\"\t\"Ana\"\n\t}\n}\n");
            Write(Path.Combine(steam, "userdata", "12", "730", "local", "cfg", "cs2_user_convars_0_slot0.vcfg"),
                "\"config\"\n{\n\t\"convars\"\n\t{\n\t\t\"sensitivity\"\t\t\"1.25\"\n\t\t\"m_yaw\"\t\t\"0.02\"\n\t}\n}\n");
            // Account 99 has no CS2 config, so Context's filter picks only account 12.
            Directory.CreateDirectory(Path.Combine(steam, "userdata", "99"));
            string library = Path.Combine(root, "Library");
            // Backslashes are doubled because the VDF text escapes them; without that a Windows
            // path would be read back wrong.
            Write(Path.Combine(steam, "steamapps", "libraryfolders.vdf"),
                "\"libraryfolders\"\n{\n\t\"1\"\n\t{\n\t\t\"path\"\t\t\"" + library.Replace("\\", "\\\\") + "\"\n\t}\n}\n");
            Write(Path.Combine(library, "steamapps", "appmanifest_440.acf"), "\"AppState\"\n{\n\t\"appid\"\t\t\"440\"\n\t\"installdir\"\t\t\"Team Fortress 2\"\n}\n");
            tf2Cfg = Path.Combine(library, "steamapps", "common", "Team Fortress 2", "tf", "cfg", "config.cfg");
            Write(tf2Cfg, "bind w +forward\r\nsensitivity \"2.5\"\r\nm_yaw 0.0165\r\n");
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Valve\Steam"))
            {
                oldSteamPath = key.GetValue("SteamPath");
                key.SetValue("SteamPath", steam);
            }
        }

        public void Dispose()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(@"Software\Valve\Steam"))
                if (oldSteamPath != null) key.SetValue("SteamPath", oldSteamPath); else key.DeleteValue("SteamPath", false);
            Directory.Delete(root, true);
        }

        static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        static GameDef Game(string id) => GameCatalog.All.First(g => g.Id == id);

        ScanContext Context()
        {
            var steamInstall = SteamInstall.Find();
            // Single throws unless exactly one account has a CS2 config, which the tree above
            // ensures.
            return new ScanContext { Steam = steamInstall, Account = steamInstall.Accounts().Where(Cs2.HasConfig).Single() };
        }

        [Fact]
        public void ReadsCs2FromTheSteamAccountThatHasAConfig()
        {
            var ctx = Context();
            Assert.Equal("Ana (12)", ctx.Account.Label);
            var cs2 = Cs2.Read(ctx.Account);
            Assert.Equal(1.25, cs2.Sensitivity);
            Assert.Equal(0.02, cs2.Yaw);
            Assert.Null(Cs2.Read(ctx.Steam.Accounts().Single(a => a.AccountId == "99")));
            Assert.Null(Cs2.Read(null));
        }

        [Fact]
        public void SwitchingTheAccountRescansTheGamesForIt()
        {
            Write(Path.Combine(steam, "userdata", "99", "730", "local", "cfg", "cs2_user_convars_0_slot0.vcfg"),
                "\"config\"\n{\n\t\"convars\"\n\t{\n\t\t\"sensitivity\"\t\t\"2\"\n\t}\n}\n");
            foreach (var id in new[] { "12", "99" })
                Write(Path.Combine(steam, "userdata", id, "1422450", "local", "cfg", "user_convars_0_slot0.vcfg"), "\"sensitivity\" \"1\"\n");
            const BindingFlags own = BindingFlags.NonPublic | BindingFlags.Instance;
            using (var form = new MainForm())
            {
                // FullScan, accountDrop, menu and scans are private, so they are reached through
                // reflection with these flags.
                typeof(MainForm).GetMethod("FullScan", own).Invoke(form, null);
                var drop = (DropButton)typeof(MainForm).GetField("accountDrop", own).GetValue(form);
                var menu = (ContextMenuStrip)typeof(DropButton).GetField("menu", own).GetValue(drop);
                var before = (SteamAccount)drop.SelectedTag;
                // Clicks whichever of the first two menu items is not the current account, so the
                // test works in either menu order.
                menu.Items[menu.Items[0].Text == before.Label ? 1 : 0].PerformClick();
                var after = (SteamAccount)drop.SelectedTag;
                var scans = (List<GameScan>)typeof(MainForm).GetField("scans", own).GetValue(form);
                Assert.NotEqual(before.AccountId, after.AccountId);
                // The deadlock config path must now lie under the newly chosen account's userdata
                // folder, which shows the scan was redone for it.
                Assert.StartsWith(after.UserDataDir, scans.Single(s => s.Game.Id == "deadlock").ConfigPath);
            }
        }

        [Fact]
        public void ScanTakesTheOverrideFileAndTheYawFromTheConfig()
        {
            Write(Path.Combine(Path.GetDirectoryName(tf2Cfg), "autoexec.cfg"), "sensitivity 3.1\n");
            // The autoexec value (3.1) becomes Current, but ConfigPath stays config.cfg and the
            // yaw (0.0165) still comes from it.
            var scan = GameScanner.Scan(Game("tf2"), Context());
            Assert.True(scan.Installed);
            Assert.Equal(tf2Cfg, scan.ConfigPath);
            Assert.Equal(3.1, scan.Current);
            Assert.Equal(0.0165 * 2, scan.Model.DegreesPerCount(2), 9);
            Assert.True(scan.CanApply);
        }

        [Fact]
        public void ApplyBacksUpWritesTheOverrideAndRestoreUndoesIt()
        {
            string autoexec = Path.Combine(Path.GetDirectoryName(tf2Cfg), "autoexec.cfg");
            Write(autoexec, "sensitivity 3.1\n");
            string before = File.ReadAllText(tf2Cfg);
            var scan = GameScanner.Scan(Game("tf2"), Context());

            // Target 1.25 × 0.022 = 0.0275 degrees per count; at tf2's yaw 0.0165 that gives
            // 0.0275 / 0.0165 = 1.666667, written to both files.
            var made = GameScanner.Apply(scan, scan.Target(1.25 * 0.022));

            // One backup for each file written: config.cfg and autoexec.cfg.
            Assert.Equal(2, made.Count);
            Assert.Equal("bind w +forward\r\nsensitivity \"1.666667\"\r\nm_yaw 0.0165\r\n", File.ReadAllText(tf2Cfg));
            Assert.Equal("sensitivity 1.666667\n", File.ReadAllText(autoexec));
            Assert.All(made, b => Assert.StartsWith(Backups.Root, b.Copy));
            // Restored in reverse order of creation, so each file goes back to its state before
            // Apply.
            foreach (var b in made.AsEnumerable().Reverse()) Backups.Restore(b);
            Assert.Equal(before, File.ReadAllText(tf2Cfg));
            Assert.Equal("sensitivity 3.1\n", File.ReadAllText(autoexec));
        }

        [Fact]
        public void ApplyScalesTheLinkedValueByTheStep()
        {
            string ini = Path.Combine(root, "GameSettings.ini");
            Write(ini, "[INPUT]\nMouseYawSensitivity=40\nMousePitchSensitivity=21 ; vertical\n");
            var scan = new GameScan { Game = Game("r6"), Model = Game("r6").Model, ConfigPath = ini, Current = 40 };

            GameScanner.Apply(scan, 25);

            // The pitch line is scaled by the same ratio: 21 × 25 / 40 = 13.125, rounded to the
            // step as 13; its trailing comment is kept.
            Assert.Equal("[INPUT]\nMouseYawSensitivity=25\nMousePitchSensitivity=13 ; vertical\n", File.ReadAllText(ini));
        }

        [Fact]
        public void ApplyRollsBackEveryFileWhenTheRereadDoesNotMatch()
        {
            // A typo after the number survives the write ("3" + ".5"), so the reread gives 3.5.
            string autoexec = Path.Combine(Path.GetDirectoryName(tf2Cfg), "autoexec.cfg");
            Write(autoexec, "sensitivity 1.5.5\n");
            string before = File.ReadAllText(tf2Cfg);
            var scan = GameScanner.Scan(Game("tf2"), Context());

            // The reread gives 3.5 rather than 3, so Apply throws, and both files must then be
            // back as they were.
            Assert.Throws<InvalidOperationException>(() => GameScanner.Apply(scan, 3));

            Assert.Equal(before, File.ReadAllText(tf2Cfg));
            Assert.Equal("sensitivity 1.5.5\n", File.ReadAllText(autoexec));
        }

        [Fact]
        public void ApplyRefusesAFileWithoutTheKeyBeforeTouchingIt()
        {
            string vcfg = Path.Combine(root, "user_convars_0_slot0.vcfg");
            Write(vcfg, "\"config\"\n{\n}\n");
            var scan = new GameScan { Game = Game("deadlock"), Model = Game("deadlock").Model, ConfigPath = vcfg, Current = 1 };

            Assert.Throws<InvalidOperationException>(() => GameScanner.Apply(scan, 2));
            // The missing key is found before any backup is made, so no deadlock backup folder
            // exists.
            Assert.False(Directory.Exists(Path.Combine(Backups.Root, "deadlock")));
        }

        [Fact]
        public void ScanReportsADefaultOrAMissingValue()
        {
            File.WriteAllText(tf2Cfg, "bind w +forward\n");
            var tf2 = GameScanner.Scan(Game("tf2"), Context());
            // With no sensitivity line, tf2 reports its default of 3 and flags UsingDefault.
            Assert.Equal(3, tf2.Current);
            Assert.True(tf2.UsingDefault);

            string deadlock = Path.Combine(Context().Account.UserDataDir, "1422450", "local", "cfg", "user_convars_0_slot0.vcfg");
            Write(deadlock, "\"config\" { }\n");
            var scan = GameScanner.Scan(Game("deadlock"), Context());
            // A config without the key gives no Current value, so the scan cannot apply and
            // carries a Problem instead.
            Assert.Null(scan.Current);
            Assert.False(scan.CanApply);
            Assert.NotNull(scan.Problem);
        }

        [Fact]
        public void TargetRoundsToTheStepAndChecksTheRoundedValueAgainstTheRange()
        {
            var r6 = new GameScan { Game = Game("r6"), Model = Game("r6").Model };
            double dpc = 0.005729577951308232 * 12.4;
            // 12.4 times the test's r6 factor rounds to the whole step 12.
            Assert.Equal(12, r6.Target(dpc));
            Assert.True(r6.InRange(dpc));
            // A NaN target is never in range.
            Assert.False(r6.InRange(0.005729577951308232 * 0.4));
            Assert.False(r6.InRange(double.NaN));
        }

        [Fact]
        public void MatchesWithinHalfAStepOrHalfAPercent()
        {
            var r6 = new GameScan { Game = Game("r6"), Model = Game("r6").Model, Current = 12 };
            // 12.4 lies within half a step of the current 12, but 12.6 does not.
            Assert.True(r6.Matches(0.005729577951308232 * 12.4));
            Assert.False(r6.Matches(0.005729577951308232 * 12.6));

            var tf2 = new GameScan { Game = Game("tf2"), Model = Game("tf2").Model, Current = 1 };
            // Against 0.022 at sensitivity 1, 0.0221 is about 0.45% off and matches, while 0.0222
            // is about 0.9% off and does not.
            Assert.True(tf2.Matches(0.0221));
            Assert.False(tf2.Matches(0.0222));
            // A scan with no Current value never matches.
            Assert.False(new GameScan { Game = Game("tf2"), Model = Game("tf2").Model }.Matches(0.022));
        }

        [Fact]
        public void ModelsConvertBothWays()
        {
            // Each model must turn 0.037 degrees per count into a sensitivity and back without
            // loss, to nine decimals.
            foreach (var model in new SensModel[] { new LinearSens(0.022, ""), new ExponentialSens(0.05), new MinecraftSens() })
                Assert.Equal(0.037, model.DegreesPerCount(model.SensFor(0.037)), 9);
            Assert.Equal(50, new ExponentialSens(0.05).SensFor(0.05), 9);
            Assert.Equal("100%", new MinecraftSens().Display(0.5, 4));
            // 360 / 0.0275 ≈ 13090.9 counts, divided by 800 DPI gives ≈ 16.36 inches, which is ≈
            // 41.56 cm.
            Assert.Equal(41.56, SensMath.Cm360(800, 0.0275), 2);
        }

        [Fact]
        public void SourceFormatMatchesOnlyItsKeyAndAppendsWhenMissing()
        {
            var v = new ConfigValue("sensitivity", ValueFormat.SourceCfg);
            // The result 2 shows that zoom_sensitivity and sensitivity2 are not taken and that the
            // earlier "SENSITIVITY" line gives way to the later one.
            Assert.Equal(2.0, v.Read("zoom_sensitivity 9\r\n  SENSITIVITY \"1\"\r\nsensitivity 2\r\nsensitivity2 7\r\n"));
            string text = "zoom_sensitivity 9\r\nsensitivity 1 // x";
            // The value is replaced in place, with no quotes added and the trailing comment kept.
            Assert.True(v.Write(ref text, 0.5));
            Assert.Equal("zoom_sensitivity 9\r\nsensitivity 0.5 // x", text);
            text = "bind a b\r\n";
            Assert.True(v.Write(ref text, 1.234567891));
            // With no line to replace, a quoted line with six decimals and the file's \r\n ending
            // is appended.
            Assert.Equal("bind a b\r\nsensitivity \"1.234568\"\r\n", text);
        }

        [Fact]
        public void OtherFormatsNeedTheirKeyAndKeepTheirQuoting()
        {
            var kv = new ConfigValue("sensitivity", ValueFormat.KeyValues);
            // KeyValues matches the key case-sensitively, so "Sensitivity" reads as null.
            Assert.Null(kv.Read("\"Sensitivity\" \"1\""));
            string text = "\t\"sensitivity\"\t\"1.200000\"";
            Assert.True(kv.Write(ref text, 0.8));
            // The quotes stay and the value is written as 0.8, not padded to six decimals.
            Assert.Equal("\t\"sensitivity\"\t\"0.8\"", text);

            var colon = new ConfigValue("mouseSensitivity", ValueFormat.Colon);
            text = "fov:0.0\nmouseSensitivity:0.5\n";
            Assert.True(colon.Write(ref text, 0.25));
            Assert.Equal("fov:0.0\nmouseSensitivity:0.25\n", text);
            text = "fov:0.0\n";
            // Unlike SourceCfg, Colon appends nothing when the key is missing: Write returns false
            // and leaves the text untouched.
            Assert.False(colon.Write(ref text, 0.25));
            Assert.Equal("fov:0.0\n", text);
            // Ini reading accepts spaces around '=' and exponent notation.
            Assert.Equal(1e-3, new ConfigValue("K", ValueFormat.Ini).Read("K = 1e-3"));
        }

        [Fact]
        public void TextFileKeepsItsEncoding()
        {
            string path = Path.Combine(root, "utf16.ini");
            Directory.CreateDirectory(root);
            File.WriteAllText(path, "a=1\r\nnome=ação\r\n", Encoding.Unicode);
            var tf = TextFile.Load(path);
            tf.Text = tf.Text.Replace("a=1", "a=2");
            tf.Save();
            // The bytes must begin with the UTF-16 LE preamble, so the encoding and BOM survive
            // Load and Save.
            Assert.Equal(Encoding.Unicode.GetPreamble().Concat(Encoding.Unicode.GetBytes("a=2\r\nnome=ação\r\n")), File.ReadAllBytes(path));
        }
    }
}
