/*
 * Holds the fixed list of supported games as GameDef entries. Each entry pairs a sensitivity model
 * with limits, menu instructions and, when the game keeps a readable local file, a ConfigValue and
 * a path resolver that takes a ScanContext. Overwatch 2, Call of Duty, Fortnite and the Manual
 * entries set no Value or ConfigPath, so they carry only the conversion and the instructions.
 * SourceGame and Manual build repeated entry shapes. Newest and EpicInstalled back the path and
 * install lambdas, which are only stored here and run later, when a caller invokes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace SensiSync.Core
{
    /// <summary>
    /// Jogos suportados.
    ///
    /// Formatos:
    ///   Source:              sensitivity 3.000000      em config.cfg
    ///   Source (decimal):    mouse_sensitivity "2.50"  em settings.cfg (Apex)
    ///   KeyValues:           "sensitivity" "1.200000"  em *.vcfg (Deadlock)
    ///   Rainbow Six:         MouseYawSensitivity / MousePitchSensitivity em GameSettings.ini
    ///   Valorant:            EAresFloatSettingName::MouseSensitivity=0.37 em RiotUserSettings.ini
    ///   Minecraft:           mouseSensitivity:0.5      em options.txt
    ///
    /// Quando o jogo expõe várias chaves para o mesmo eixo, todas são tocadas
    /// (Rainbow) e, para jogos Source, o autoexec.cfg é olhado porque ele
    /// vence o config.cfg.
    /// </summary>
    static class GameCatalog
    {
        /// <summary>
        /// Turns the Rainbow Six radian-based scale into degrees. The default Rainbow model
        /// 0.005729577951308232 equals a file unit of 0.02: 0.02 × 0.005 × 57.2958.
        /// </summary>
        const double RadToDeg = 180.0 / Math.PI;

        /// <summary>
        /// Built once when the type is first used. The delegates inside each entry capture nothing
        /// mutable except the appId and modDir arguments of SourceGame.
        /// </summary>
        public static readonly IReadOnlyList<GameDef> All = new List<GameDef>
        {
            // ---------------------------------------------------------------
            // Riot Games
            // ---------------------------------------------------------------
            new GameDef
            {
                // ReadOnly marks this entry for reading only. Newest picks the most recently
                // written RiotUserSettings.ini, because the recursive search can find more than
                // one. Detection accepts either a fixed install folder on C: or the local app data
                // folder.
                Id = "valorant", Name = "Valorant", Platform = "Riot",
                Model = new LinearSens(0.07, ""),
                Decimals = 3, Min = 0.01, Max = 10,
                Value = new ConfigValue("EAresFloatSettingName::MouseSensitivity", ValueFormat.Ini),
                ConfigPath = _ => Newest(Path.Combine(KnownFolders.LocalAppData, "VALORANT", "Saved", "Config"), "RiotUserSettings.ini"),
                ReadOnly = true,
                DetectInstalled = _ => Directory.Exists("C:\\Riot Games\\VALORANT") || Directory.Exists(Path.Combine(KnownFolders.LocalAppData, "VALORANT")),
                HowTo = "Configurações › Geral › Mouse › Sensibilidade: Mira",
                Note = "A Riot guarda a sensibilidade na sua conta (nuvem). O app só lê a cópia local para mostrar o valor atual."
            },

            // ---------------------------------------------------------------
            // Respawn
            // ---------------------------------------------------------------
            new GameDef
            {
                Id = "apex", Name = "Apex Legends", Platform = "Steam / EA",
                SteamAppId = 1172470,
                // yaw/pitch = 0.022: Apex usa a escala do Source.
                Model = new LinearSens(0.022, ""),
                Decimals = 2, Min = 0.1, Max = 20,
                Processes = new[] { "r5apex", "r5apex_dx12" },
                // Apex grava valores decimais com aspas (ex.: "2.50") e aceita
                // o mesmo `mouse_sensitivity` do Source.
                Value = new ConfigValue("mouse_sensitivity", ValueFormat.SourceCfg),
                ConfigPath = ctx => Path.Combine(KnownFolders.SavedGames, "Respawn", "Apex", "local", "settings.cfg"),
                HowTo = "Configurações › Mouse/Teclado › Sensibilidade do mouse",
                Note = "Mira sem zoom. As sensibilidades de mira (ADS) não são alteradas."
            },

            // ---------------------------------------------------------------
            // Battle.net
            // ---------------------------------------------------------------
            new GameDef
            {
                Id = "ow2", Name = "Overwatch 2", Platform = "Battle.net / Steam",
                SteamAppId = 2357570,
                Model = new LinearSens(0.0066, ""),
                Decimals = 2, Min = 0.01, Max = 100, Step = 0,
                HowTo = "Opções › Controles › Geral › Sensibilidade",
                Note = "A Blizzard guarda os controles na sua conta, não no computador."
            },
            new GameDef
            {
                Id = "cod", Name = "Call of Duty (BO6 / MW / Warzone)", Platform = "Battle.net / Steam",
                SteamAppId = 1938090,
                // BO6 e Black Ops Cold War usam a curva padrão da Treyarch
                // (e ela vale também para Warzone): 0.0066.
                Model = new LinearSens(0.0066, ""),
                Decimals = 2, Min = 0.01, Max = 100, Step = 0,
                HowTo = "Configurações › Teclado e mouse › Sensibilidade do mouse",
                Note = "Mira sem zoom, com o multiplicador de mira (ADS) no padrão."
            },
            new GameDef
            {
                Id = "r6", Name = "Rainbow Six Siege", Platform = "Steam / Ubisoft",
                SteamAppId = 359550,
                // O jogo calcula:  graus = valor * unit * 0.005 * (180 / π)
                // A unidade vem do próprio GameSettings.ini quando existe.
                Model = new LinearSens(0.005729577951308232, ""),
                Step = 1,
                ModelFromFile = text =>
                {
                    // Reads MouseSensitivityMultiplierUnit from the same GameSettings.ini text
                    // that holds the yaw value, using a throwaway Ini-format ConfigValue.
                    double? unit = new ConfigValue("MouseSensitivityMultiplierUnit", ValueFormat.Ini).Read(text);
                    // A missing, zero or negative unit yields null instead of a model. A unit of
                    // 0.02 gives 0.02 × 0.005 × 57.2958 ≈ 0.00573, the same as the default.
                    return unit.HasValue && unit.Value > 0 ? new LinearSens(unit.Value * 0.005 * RadToDeg, "") : null;
                },
                Value = new ConfigValue("MouseYawSensitivity", ValueFormat.Ini),
                Linked = new[] { new ConfigValue("MousePitchSensitivity", ValueFormat.Ini) },
                ConfigPath = ctx => Newest(Path.Combine(KnownFolders.Documents, "My Games", "Rainbow Six - Siege"), "GameSettings.ini"),
                Processes = new[] { "RainbowSix", "RainbowSix_Vulkan", "RainbowSix_BE" },
                Decimals = 0, Min = 1, Max = 100,
                HowTo = "Opções › Controles › Sensibilidade horizontal e vertical",
                Note = "O jogo só aceita números inteiros, então o valor é arredondado. A vertical muda na mesma proporção."
            },

            // ---------------------------------------------------------------
            // Epic Games
            // ---------------------------------------------------------------
            new GameDef
            {
                Id = "fortnite", Name = "Fortnite", Platform = "Epic Games",
                SteamAppId = 0,
                // X e Y rotam a câmera da mesma forma, então basta um valor.
                Model = new LinearSens(0.005555, "%"),
                Decimals = 1, Min = 0.1, Max = 100, Step = 0,
                DetectInstalled = _ => EpicInstalled("Fortnite"),
                HowTo = "Configurações › Mouse e teclado › Sensibilidade X e Y (as duas iguais)",
                Note = "A Epic guarda as configurações na sua conta (nuvem)."
            },

            // ---------------------------------------------------------------
            // Netease
            // ---------------------------------------------------------------
            Manual("rivals", "Marvel Rivals", "Steam", new LinearSens(0.0175, ""), 2,
                "Configurações › Teclado e mouse › Sensibilidade", null,
                2767030, null, 0.01, 100, 0),

            // ---------------------------------------------------------------
            // Valve
            // ---------------------------------------------------------------
            new GameDef
            {
                Id = "deadlock", Name = "Deadlock", Platform = "Steam",
                SteamAppId = 1422450,
                Model = new LinearSens(0.044, ""),
                Decimals = 3, Min = 0.0001, Max = 100,
                Value = new ConfigValue("sensitivity", ValueFormat.KeyValues),
                ConfigPath = ctx => {
                    // The path depends on a Steam account in the context. Without one there is no
                    // user data folder, so no path is returned.
                    if (ctx.Account == null) return null;
                    // Builds userdata/<account>/1422450/local/cfg/user_convars_0_slot0.vcfg. The
                    // folder number repeats the SteamAppId literal, so both must change together.
                    return Path.Combine(ctx.Account.UserDataDir, "1422450", "local", "cfg", "user_convars_0_slot0.vcfg");
                },
                Processes = new[] { "deadlock", "project8" },
                HowTo = "Configurações › Mouse › Sensibilidade",
                Note = "Se o Steam Cloud trouxer o valor antigo de volta, use Copiar e ajuste no jogo."
            },

            Manual("pubg", "PUBG: Battlegrounds", "Steam", new ExponentialSens(0.05), 0,
                "Configurações › Controles › Mouse › Sensibilidade geral",
                "Aproximado: no PUBG a sensação muda com o campo de visão (FOV).",
                578080, null, 1, 100, 1),
            Manual("finals", "The Finals", "Steam", new LinearSens(0.001, ""), 1,
                "Configurações › Controles › Sensibilidade do mouse",
                "Valor estimado a partir de conversores de sensibilidade.",
                2073850, null, 0.1, 1000, 0),

            SourceGame("tf2", "Team Fortress 2", 440, "tf", "tf_win64", "tf", "hl2"),
            SourceGame("l4d2", "Left 4 Dead 2", 550, "left4dead2", "left4dead2"),
            SourceGame("gmod", "Garry's Mod", 4000, "garrysmod", "gmod", "hl2"),

            // ---------------------------------------------------------------
            // Mojang
            // ---------------------------------------------------------------
            new GameDef
            {
                Id = "minecraft", Name = "Minecraft (Java)", Platform = "Minecraft Launcher",
                // O valor salvo vai de 0.0 a 1.0.
                Model = new MinecraftSens(),
                Decimals = 4, Min = 0, Max = 1,
                Processes = new[] { "javaw" },
                WindowTitle = "Minecraft",
                Value = new ConfigValue("mouseSensitivity", ValueFormat.Colon),
                ConfigPath = ctx => Path.Combine(KnownFolders.AppData, ".minecraft", "options.txt"),
                HowTo = "Opções › Controles › Controles do mouse › Sensibilidade",
                Note = "Feche o Minecraft antes de aplicar: ele regrava options.txt ao sair."
            }
        };

        /// <summary>Jogo Source da Steam: config.cfg na pasta do mod, com autoexec.cfg por cima.</summary>
        static GameDef SourceGame(string id, string name, int appId, string modDir, params string[] processes)
        {
            // Every Source entry shares the 0.022 yaw, 3 decimals, a 0.0001–1000 range, a default
            // of 3 and a quoted-or-bare "sensitivity" line. Only the id, name, app id, mod folder
            // and process names vary.
            return new GameDef
            {
                Id = id, Name = name, Platform = "Steam",
                SteamAppId = appId,
                Model = new LinearSens(0.022, ""),
                Decimals = 3, Min = 0.0001, Max = 1000,
                // Um m_yaw no arquivo substitui a escala padrão.
                ModelFromFile = text =>
                {
                    // Looks for an m_yaw line in the same config text, matched case-insensitively
                    // like any SourceCfg key. When several appear, the last one wins.
                    double? yaw = new ConfigValue("m_yaw", ValueFormat.SourceCfg).Read(text);
                    // A positive m_yaw becomes the yaw directly, so "m_yaw 0.0165" yields
                    // LinearSens(0.0165). A missing or non-positive value returns null.
                    return yaw.HasValue && yaw.Value > 0 ? new LinearSens(yaw.Value, "") : null;
                },
                DefaultValue = 3,
                Processes = processes,
                Value = new ConfigValue("sensitivity", ValueFormat.SourceCfg),
                ConfigPath = ctx =>
                {
                    // Both a missing Steam locator in the context and an app that FindApp does not
                    // locate give a null directory.
                    string dir = ctx.Steam?.FindApp(appId);
                    if (dir == null) return null;
                    // For Team Fortress 2 this gives <install>\tf\cfg\config.cfg. The autoexec.cfg
                    // override is then resolved next to that same file.
                    return Path.Combine(dir, modDir, "cfg", "config.cfg");
                },
                Overrides = cfg => new[] { Path.Combine(Path.GetDirectoryName(cfg), "autoexec.cfg") },
                HowTo = "Opções › Mouse › Sensibilidade",
                Note = "Se o Steam Cloud perguntar qual versão manter, escolha a do computador."
            };
        }

        /// <summary>Jogo sem arquivo editável: só conversão e instruções.</summary>
        static GameDef Manual(string id, string name, string platform, SensModel model, int decimals,
            string howTo, string note, int steamAppId = 0, Func<ScanContext, bool> detect = null,
            double min = 0.001, double max = 1000, double step = 0)
        {
            // Leaves Value, ConfigPath, Processes and ModelFromFile unset. The defaults give min
            // 0.001, max 1000 and step 0, and DetectInstalled stays null unless a detect delegate
            // is passed.
            return new GameDef
            {
                Id = id, Name = name, Platform = platform,
                Model = model,
                Decimals = decimals, Step = step, Min = min, Max = max,
                HowTo = howTo, Note = note,
                SteamAppId = steamAppId,
                DetectInstalled = detect
            };
        }

        /// <summary>
        /// Searches the whole tree under root for fileName and returns the path with the latest UTC
        /// write time. The result is null when root is absent or nothing matches.
        /// </summary>
        static string Newest(string root, string fileName)
        {
            // Any exception during enumeration or while reading timestamps, such as a folder that
            // cannot be accessed, is swallowed and reported as null.
            try
            {
                if (!Directory.Exists(root)) return null;
                // OrderByDescending computes each key once per file, so every candidate's
                // timestamp is read a single time before FirstOrDefault takes the newest.
                return Directory.EnumerateFiles(root, fileName, SearchOption.AllDirectories)
                                .OrderByDescending(File.GetLastWriteTimeUtc)
                                .FirstOrDefault();
            }
            catch { return null; }
        }

        /// <summary>
        /// Reports whether any Epic launcher manifest (*.item) names appName in its "AppName"
        /// field. The match ignores case and allows whitespace around the colon.
        /// </summary>
        static bool EpicInstalled(string appName)
        {
            try
            {
                // The manifest folder sits under ProgramData rather than a per-user folder.
                string manifests = Path.Combine(KnownFolders.ProgramData, "Epic", "EpicGamesLauncher", "Data", "Manifests");
                // A launcher that was never installed leaves no manifest folder, which counts as
                // not installed.
                if (!Directory.Exists(manifests)) return false;
                // Escaping appName makes characters such as '.' match literally. The quotes around
                // the value stop a longer name that merely starts with appName from matching.
                var pattern = new Regex("\"AppName\"\\s*:\\s*\"" + Regex.Escape(appName) + "\"", RegexOptions.IgnoreCase);
                // Any stops at the first manifest that matches, so later files are not read. Each
                // file is read whole as text, and a read failure on any one of them makes the
                // whole check return false through the catch.
                return Directory.EnumerateFiles(manifests, "*.item").Any(f => pattern.IsMatch(File.ReadAllText(f)));
            }
            catch { return false; }
        }
    }
}
