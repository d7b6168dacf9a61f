/*
 * GameDef describes where a game keeps its sensitivity, how to read and write it and how it maps
 * to degrees per count. GameScanner.Scan resolves install status and the config path through the
 * ScanContext, then reads the value, letting override files win over the main file. The result is
 * a GameScan, which converts a degrees-per-count target into the game's value and tests range and
 * match. GameScanner.Apply writes that value to the main file and to every override that holds it.
 * It backs up each file just before saving and rereads the file to check the value, restoring all
 * backups on any failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace SensiSync.Core
{
    /// <summary>
    /// Passed to each game's delegates; Scan only checks Steam for null.
    /// </summary>
    internal sealed class ScanContext
    {
        public SteamInstall Steam { get; set; }
        public SteamAccount Account { get; set; }
    }

    internal sealed class GameDef
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Platform { get; set; }
        public SensModel Model { get; set; }
        public ConfigValue Value { get; set; }
        /// <summary>
        /// Above zero, targets are rounded to multiples of Step and Matches accepts half a step of
        /// error; zero turns both off.
        /// </summary>
        public double Step { get; set; }
        public int Decimals { get; set; } = 3;
        public double Min { get; set; } = 0.001;
        public double Max { get; set; } = 1000;

        public int SteamAppId { get; set; }
        public string[] Processes { get; set; } = Array.Empty<string>();
        public string WindowTitle { get; set; }

        // Onde está o arquivo de configuração que o jogo lê e grava
        public Func<ScanContext, string> ConfigPath { get; set; }
        public string HowTo { get; set; }
        /// <summary>
        /// Other values that Apply scales in the same ratio as the main value.
        /// </summary>
        public ConfigValue[] Linked { get; set; } = Array.Empty<ConfigValue>();
        public string Note { get; set; }

        // Arquivos que podem sobrepor o valor do arquivo principal
        public Func<string, IEnumerable<string>> Overrides { get; set; }
        /// <summary>
        /// Fallback detection, consulted only when the Steam app id gives no hit.
        /// </summary>
        public Func<ScanContext, bool> DetectInstalled { get; set; }

        // Valor que se lê mas não se grava
        public bool ReadOnly { get; set; }
        /// <summary>
        /// Used when neither the main file nor any override holds the value; Scan then sets
        /// UsingDefault.
        /// </summary>
        public double? DefaultValue { get; set; }
        /// <summary>
        /// Lets the file text choose the model; a null result keeps Model.
        /// </summary>
        public Func<string, SensModel> ModelFromFile { get; set; }

        public bool Readable => Value != null && ConfigPath != null;
        public bool Writable => Readable && !ReadOnly;
    }

    internal sealed class GameScan
    {
        public GameDef Game { get; set; }
        public SensModel Model { get; set; }
        public bool Installed { get; set; }
        public string ConfigPath { get; set; }
        public double? Current { get; set; }
        public bool UsingDefault { get; set; }
        public string Problem { get; set; }

        /// <summary>
        /// A value taken from DefaultValue also counts as current here.
        /// </summary>
        public bool CanApply
        {
            get { return Game.Writable && Current.HasValue && ConfigPath != null; }
        }

        /// <summary>
        /// Example: Step 0.01 and SensFor giving 1.2345 gives 123.45, which rounds to 123, so the
        /// result is about 1.23.
        /// </summary>
        public double Target(double degreesPerCount)
        {
            var v = Model.SensFor(degreesPerCount);
            if (Game.Step > 0) v = Math.Round(v / Game.Step) * Game.Step;
            return v;
        }

        /// <summary>
        /// The check uses the rounded value, and NaN from the model always fails.
        /// </summary>
        public bool InRange(double degreesPerCount)
        {
            var v = Target(degreesPerCount);
            return !double.IsNaN(v) && v >= Game.Min && v <= Game.Max;
        }

        /// <summary>
        /// Without Step, the match is by relative error in degrees per count under 0.5%. For
        /// example, a target of 0.05 and a current value mapping to 0.0502 differ by 0.4%, so they
        /// match.
        /// </summary>
        public bool Matches(double degreesPerCount)
        {
            if (!Current.HasValue) return false;
            if (Game.Step > 0) return Math.Abs(Current.Value - Target(degreesPerCount)) < Game.Step / 2;
            return Math.Abs(Model.DegreesPerCount(Current.Value) - degreesPerCount) / degreesPerCount < 0.005;
        }
    }

    internal static class GameScanner
    {
        public static GameScan Scan(GameDef game, ScanContext ctx)
        {
            var scan = new GameScan { Game = game, Model = game.Model };
            try
            {
                // A Steam hit skips DetectInstalled; an existing config file below also marks the
                // game installed.
                if (game.SteamAppId != 0 && ctx.Steam != null && ctx.Steam.FindApp(game.SteamAppId) != null)
                    scan.Installed = true;
                else if (game.DetectInstalled != null && game.DetectInstalled(ctx))
                    scan.Installed = true;

                // Games without a value or a path report only their install status.
                if (!game.Readable) return scan;
                var path = game.ConfigPath(ctx);
                if (path == null || !File.Exists(path))
                {
                    // The hint is given only when the game is installed and writable.
                    if (scan.Installed && game.Writable)
                        scan.Problem = "Arquivo de configuração ainda não existe. Abra o jogo uma vez e feche.";
                    return scan;
                }
                scan.Installed = true;
                scan.ConfigPath = path;
                var text = TextFile.Load(path).Text;
                if (game.ModelFromFile != null) scan.Model = game.ModelFromFile(text) ?? game.Model;
                // Override files are read in order, so the last one holding the value wins. A file
                // without the value leaves the earlier result in place.
                var current = game.Value.Read(text);
                // Arquivos de sobreposição valem sobre o principal
                foreach (var file in OverrideFiles(game, path))
                {
                    var v = game.Value.Read(TextFile.Load(file).Text);
                    if (v.HasValue) current = v;
                }

                if (current == null && game.DefaultValue.HasValue)
                {
                    current = game.DefaultValue;
                    scan.UsingDefault = true;
                }
                scan.Current = current;
                // Any exception lands in Problem, and fields set before it stay in place.
                if (scan.Current == null && game.Writable)
                    scan.Problem = "A sensibilidade não aparece no arquivo. Mude a sensibilidade uma vez no jogo e feche.";
            }
            catch (Exception ex)
            {
                scan.Problem = "Não foi possível ler: " + ex.Message;
            }
            return scan;
        }

        public static IEnumerable<string> OverrideFiles(GameDef game, string configPath)
        {
            // Only override files that exist are returned.
            if (game.Overrides == null) return Enumerable.Empty<string>();
            return game.Overrides(configPath).Where(File.Exists);
        }

        /// <summary>Processo que confere com o jogo e está aberto agora, ou null.</summary>
        public static string RunningProcess(GameDef game)
        {
            // Names are given without extension, and ".exe" is appended to the returned name. A
            // null WindowTitle accepts any process with that name.
            foreach (var name in game.Processes)
            {
                try
                {
                    var hits = Process.GetProcessesByName(name);
                    var match = hits.Any(p => game.WindowTitle == null ||
                        TitleOf(p).IndexOf(game.WindowTitle, StringComparison.OrdinalIgnoreCase) >= 0);
                    foreach (var p in hits) p.Dispose();
                    if (match) return name + ".exe";
                }
                catch { }
            }
            return null;
        }

        static string TitleOf(Process p)
        {
            // Reading the title can throw, for example once the process has exited, so an empty
            // title is used instead.
            try { return p.MainWindowTitle ?? ""; }
            catch { return ""; }
        }

        /// <summary>
        /// Uma escrita por vez: backup na hora, grava, relê. Se algo falhar ou a releitura não der o
        /// valor escrito, restaura os backups já feitos e repassa o erro.
        /// </summary>
        public static List<BackupEntry> Apply(GameScan scan, double value)
        {
            var game = scan.Game;
            // Overrides that lack the key are left out, since Write would fail on them.
            var files = new List<string> { scan.ConfigPath };
            foreach (var file in OverrideFiles(game, scan.ConfigPath))
                if (game.Value.Read(TextFile.Load(file).Text) != null) files.Add(file);

            var made = new List<BackupEntry>();
            try
            {
                foreach (var file in files)
                {
                    var tf = TextFile.Load(file);
                    var text = tf.Text;
                    // A missing key aborts before this file is backed up or saved.
                    if (!game.Value.Write(ref text, value))
                        throw new InvalidOperationException("A chave \"" + game.Value.Key + "\" não foi encontrada em " + Path.GetFileName(file) + ".");
                    foreach (var link in game.Linked)
                    {
                        var otherValue = link.Read(text);
                        if (otherValue == null || scan.Current == null || scan.Current.Value <= 0) continue;
                        // Example: current 2, new value 1 and linked value 4 give 4 × 1 / 2 = 2.
                        // With Step, the result is never below one step.
                        var linkedValue = otherValue.Value * value / scan.Current.Value;
                        if (game.Step > 0) linkedValue = Math.Max(game.Step, Math.Round(linkedValue / game.Step) * game.Step);
                        link.Write(ref text, linkedValue);
                    }
                    // The backup is made right before the save, so made lists only files that were
                    // about to change.
                    made.Add(Backups.Create(game.Id, game.Name, file));
                    tf.Text = text;
                    tf.Save();

                    // The tolerance of 0.00001 absorbs formatting rounding done by Write.
                    var reread = game.Value.Read(TextFile.Load(file).Text);
                    if (reread == null || Math.Abs(reread.Value - value) > 0.00001)
                        throw new InvalidOperationException("O valor gravado não confere ao reler o arquivo.");
                }
            }
            catch
            {
                // Restore errors are swallowed so the original exception is the one rethrown.
                foreach (var entry in made)
                    try { Backups.Restore(entry); } catch { }
                throw;
            }
            return made;
        }
    }
}
