using Microsoft.Win32;
using SensiSync.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace SensiSync.Core
{
    /// <summary>
    /// Esquema de cursor, na ordem em que o Windows guarda os 17 caminhos.
    /// É a mesma ordem dos papéis do Windows, então não há conversão: a lista de caminhos vai direto para o registro.
    /// </summary>
    internal static class CursorSchemes
    {
        public const string OwnSchemeName = "SensiSync";
        /// <summary>
        /// Enum.GetNames lists names by enum value, and every path array here is indexed in that
        /// order. Apply writes paths[i] to RoleNames[i], so callers must keep paths in the same
        /// order.
        /// </summary>
        public static readonly string[] RoleNames = Enum.GetNames(typeof(CursorRole));
        const string CursorsKey = @"Control Panel\Cursors";
        const string UserSchemesKey = @"Control Panel\Cursors\Schemes";
        const string SystemSchemesKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Control Panel\Cursors\Schemes";
        const string AccessibilityKey = @"Software\Microsoft\Accessibility";
        const uint SPI_SETCURSORS = 0x0057;    // 87  anuncia a troca a todos
        const uint SPIF_UPDATEINIFILE = 0x01;  // grava nos padrões do usuário: sobrevive ao reinício
        /// <summary>
        /// Combined with SPIF_UPDATEINIFILE, this broadcasts the change so running programs pick up
        /// the new cursors.
        /// </summary>
        const uint SPIF_SENDCHANGE = 0x02;

        // Como o Windows guarda os caminhos: o valor do esquema é uma lista SEPARADA POR VÍRGULA
        // de caminhos, na mesma ordem dos papéis.
        const uint IMAGE_CURSOR = 2;
        /// <summary>
        /// Makes LoadImage treat the name as a file path, which is why the instance handle passed
        /// is zero.
        /// </summary>
        const uint LR_LOADFROMFILE = 0x0010;

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        private static extern bool SystemParametersInfo(uint action, uint param, IntPtr value, uint winIni);
        [DllImport("user32.dll", EntryPoint = "LoadCursorFromFileW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadCursorFromFile(string path);
        [DllImport("user32.dll", EntryPoint = "DestroyCursor")]
        private static extern bool DestroyCursor(IntPtr cursor);
        [DllImport("user32.dll", EntryPoint = "LoadImageW", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadImage(IntPtr instance, string name, uint type, int cx, int cy, uint flags);
        /// <summary>
        /// Resets the thread's last error before each load, so the code reported for a failed file
        /// comes from that load and not from an earlier call.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
        private static extern void ClearLastError(uint code = 0);

        /// <summary>Esquemas instalados (do registro, sem encostar nos arquivos), do sistema e os do usuário.</summary>
        public static List<CursorScheme> Installed()
        {
            var found = new List<CursorScheme>();
            // System schemes are read before user ones. A name present in both hives appears twice
            // in the list.
            Read(Registry.LocalMachine, SystemSchemesKey, system: true, found);
            Read(Registry.CurrentUser, UserSchemesKey, system: false, found);

            // The app's own scheme is hidden from the choices. The order is system schemes first,
            // then names starting with "Windows Default", then display name in the current
            // culture.
            return found.Where(s => !s.Name.Equals(OwnSchemeName, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(s => s.IsSystem ? 0 : 1)          // do sistema primeiro
                        .ThenBy(s => s.Name.StartsWith("Windows Default", StringComparison.OrdinalIgnoreCase) ? 0 : 1)
                        .ThenBy(s => s.Display, StringComparer.CurrentCultureIgnoreCase)
                        .ToList();
        }

        /// <summary>
        /// Any failure, including a missing key, adds nothing and keeps the schemes already found.
        /// </summary>
        static void Read(RegistryKey hive, string path, bool system, List<CursorScheme> into)
        {
            try
            {
                using (var key = hive.OpenSubKey(path))
                {
                    if (key == null) return;
                    foreach (var name in key.GetValueNames())
                    {
                        // Skips the unnamed default value, which is not a scheme.
                        if (string.IsNullOrWhiteSpace(name)) continue;
                        // DoNotExpand: lê o texto cru e expande cada caminho à parte.
                        if (key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames)
                                is string raw)
                        {
                            // caminhos na ordem dos papéis
                            var paths = raw.Split(',').Select(p => Environment.ExpandEnvironmentVariables(p.Trim())).ToArray();
                            // A value with no usable path is dropped, since an empty string splits
                            // into one empty path. The array length follows the comma count, not
                            // the role count.
                            if (!paths.All(string.IsNullOrEmpty)) into.Add(new CursorScheme { Name = name, Display = Translate(name), Paths = paths, IsSystem = system });
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// O Windows guarda "Windows Default" etc. em inglês fixo; traduz para mostrar em português.
        /// O sufixo "(system scheme)" é removido.
        /// </summary>
        public static string Translate(string name)
        {
            // Example: "Windows Default (system scheme)" becomes "Windows Default", then "Windows
            // padrão". Replacements are case-sensitive.
            var display = name.Replace("(system scheme)", "").Trim();
            foreach (var (from, to) in new[] { ("Windows Default", "Windows padrão"), ("Windows Black", "Windows preto"),
                                               ("Windows Inverted", "Windows invertido"), ("Windows Standard", "Windows clássico"),
                                               ("Magnified", "Ampliado"), ("(extra large)", "(extra grande)"), ("(large)", "(grande)") })
                display = display.Replace(from, to);
            return display;
        }

        /// <summary>Os 17 caminhos do esquema ativo, na ordem dos papéis.</summary>
        public static string[] CurrentPaths()
        {
            // There is always one entry per role and never null. A missing key or value, or a
            // non-string value, gives "".
            var paths = new string[RoleNames.Length];
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(CursorsKey))
                    for (var i = 0; i < RoleNames.Length; i++)
                        paths[i] = key?.GetValue(RoleNames[i]) is string s ? Environment.ExpandEnvironmentVariables(s) : "";
            }
            catch { for (var i = 0; i < paths.Length; i++) paths[i] ??= ""; }
            return paths;
        }

        /// <summary>Nome na prévia: a forma ativa de cada papel.</summary>
        public static string Label(CursorRole role) => role switch
        {
            CursorRole.Arrow => "Seta normal",
            CursorRole.Help => "Ajuda",
            CursorRole.AppStarting => "Segundo plano",
            CursorRole.Wait => "Ocupado",
            CursorRole.Crosshair => "Precisão",
            CursorRole.IBeam => "Texto",
            CursorRole.NWPen => "Caneta",
            CursorRole.No => "Indisponível",
            CursorRole.SizeNS => "Redimensionar vertical",
            CursorRole.SizeWE => "Redimensionar horizontal",
            CursorRole.SizeNWSE => "Redimensionar diagonal 1",
            CursorRole.SizeNESW => "Redimensionar diagonal 2",
            CursorRole.SizeAll => "Mover",
            CursorRole.UpArrow => "Seleção alternativa",
            CursorRole.Hand => "Link (mãozinha)",
            CursorRole.Pin => "Localização",
            _ => "Pessoa",
        };

        /// <summary>Nome do esquema que o Windows diz estar ativo agora (vazio se não há).</summary>
        public static string ActiveName()
        {
            try
            {
                // The active scheme name is the key's unnamed default value.
                using (var key = Registry.CurrentUser.OpenSubKey(CursorsKey))
                    return key?.GetValue("") as string ?? "";
            }
            catch { return ""; }
        }

        // ---------------- Gravar ----------------

        /// <summary>Registra um esquema na lista do usuário; o caminho fica gravado como veio.</summary>
        public static void Register(string name, IList<string> paths)
        {
            // Stored as ExpandString so variables such as %SystemRoot% expand on read. Read splits
            // on commas, so a path must not contain one.
            using (var key = Registry.CurrentUser.CreateSubKey(UserSchemesKey))
                key.SetValue(name, string.Join(",", paths), RegistryValueKind.ExpandString);
        }

        /// <summary>Grava os caminhos de cada papel e o nome do esquema ativo; caminho ausente fica vazio.</summary>
        public static void Apply(string schemeName, IList<string> paths, int source)
        {
            // Only writes the registry. The change shows after Reload.
            using (var key = Registry.CurrentUser.CreateSubKey(CursorsKey))
            {
                for (var i = 0; i < RoleNames.Length; i++)
                    key.SetValue(RoleNames[i], i < paths.Count ? paths[i] ?? "" : "", RegistryValueKind.ExpandString);
                key.SetValue("", schemeName ?? "");  // REG_SZ, e não ExpandString: não expande caminhos
                // The callers here pass 2 for a system scheme and 0 when no scheme is named.
                key.SetValue("Scheme Source", source, RegistryValueKind.DWord);
            }
        }

        /// <summary>Volta ao cursor padrão do Windows: um clique.</summary>
        public static void ApplyWindowsDefault()
        {
            // Only a system scheme qualifies. Without one, the name and every role are written
            // empty.
            var win = Installed().FirstOrDefault(s => s.IsSystem && s.Name.StartsWith("Windows Default", StringComparison.OrdinalIgnoreCase));
            if (win != null) Apply(win.Name, win.Paths, 2);
            else Apply("", new string[0], 0);
        }

        // ---------------- Tamanho (1 a 15; o mesmo controle destravado do Windows) ----------------

        /// <summary>Tamanho de 1 a 15, como o slider do Windows: lê CursorSize em Accessibility; sem ele,
        /// deduz de CursorBaseSize (32 px é 1 e cada ponto soma 16 px).</summary>
        public static int SizeStep()
        {
            try
            {
                // Only 1..15 is taken; any other CursorSize falls through to the pixel size.
                using (var key = Registry.CurrentUser.OpenSubKey(AccessibilityKey))
                    if (key?.GetValue("CursorSize") is int step && step >= 1 && step <= 15) return step;   // o que o slider destravado pede
                // Example: 48 px gives (48-32)/16+1 = 2, and 288 px would give 16, capped to 15.
                // Below 32 or absent falls back to 1.
                using (var key = Registry.CurrentUser.OpenSubKey(CursorsKey))
                    if (key?.GetValue("CursorBaseSize") is int px && px >= 32) return Math.Min(15, (px - 32) / 16 + 1);
            }
            catch { }
            return 1;
        }

        /// <summary>Grava o tamanho nos dois lugares que o Windows usa: CursorSize em
        /// Software\Microsoft\Accessibility (o valor 1..15 do slider) e
        /// CursorBaseSize (em pixels) em Control Panel\Cursors.</summary>
        public static void SetSizeStep(int step)
        {
            // Input is clamped, so 0 becomes 1 and 20 becomes 15. Both places get the same step,
            // so SizeStep reads it back unchanged.
            step = Math.Max(1, Math.Min(15, step));
            using (var key = Registry.CurrentUser.CreateSubKey(CursorsKey))
                key.SetValue("CursorBaseSize", CursorPack.PixelsForStep(step), RegistryValueKind.DWord);
            using (var key = Registry.CurrentUser.CreateSubKey(AccessibilityKey))
                key.SetValue("CursorSize", step, RegistryValueKind.DWord);
        }

        /// <summary>Anuncia a troca. É o que aplica no ato, sem reiniciar.</summary>
        public static void Reload()
        {
            // A Win32Exception built without arguments carries the last Win32 error from this
            // call.
            if (!SystemParametersInfo(SPI_SETCURSORS, 0, IntPtr.Zero, SPIF_UPDATEINIFILE | SPIF_SENDCHANGE))
                throw new Win32Exception();
        }

        /// <summary>
        /// null se a API está indisponível; true/false é a resposta do Windows ao arquivo.
        /// Aceita como válido se LoadCursorFromFile carrega o arquivo e se cada tamanho pedido
        /// também carrega com LoadImage.
        /// </summary>
        public static bool? WindowsAccepts(string path, params int[] sizes)
        {
            // Only a missing library or entry point yields null; other exceptions propagate.
            try
            {
                var handle = LoadCursorFromFile(path);
                // This is a load at the default size. With no sizes passed, it alone decides the
                // result.
                if (handle == IntPtr.Zero) return false;     // arquivo que o Windows não lê
                // Each handle is destroyed at once; only success or failure is kept.
                DestroyCursor(handle);
                // Distinct avoids loading the same size twice.
                foreach (var size in sizes.Distinct())
                {
                    handle = LoadImage(IntPtr.Zero, path, IMAGE_CURSOR, size, size, LR_LOADFROMFILE);
                    if (handle == IntPtr.Zero) return false;
                    DestroyCursor(handle);
                }
                return true;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { return null; }
        }

        /// <summary>Arquivos da lista que o próprio Windows não consegue carregar, com o código de erro.</summary>
        public static List<string> Unloadable(IList<string> paths)
        {
            var refused = new List<string>();
            foreach (var path in paths)
            {
                // Empty roles are skipped, not reported.
                if (string.IsNullOrEmpty(path)) continue;
                ClearLastError();
                var handle = LoadCursorFromFile(path);
                if (handle == IntPtr.Zero)
                    refused.Add(Path.GetFileName(path) + " (erro " + Marshal.GetLastWin32Error() + ")");
                else
                    DestroyCursor(handle);
            }
            return refused;
        }

        // ---------------- Backup ----------------

        /// <summary>Guarda tudo que denunciaria o cursor anterior: 17 caminhos e tamanho.</summary>
        public static CursorSnapshot Capture()
        {
            var s = new CursorSnapshot();
            // A missing key gives an empty snapshot, and Restore then deletes every role value and
            // CursorBaseSize. DoNotExpand keeps %variables% as written, so Restore puts back the
            // same text.
            using (var key = Registry.CurrentUser.OpenSubKey(CursorsKey))
                if (key != null)
                    foreach (var name in key.GetValueNames())
                        // Só valores legíveis: texto e DWORD. Tipo estranho volta como null,
                        // e gravá-lo de novo falharia no meio da restauração.
                        if (key.GetValueKind(name) is RegistryValueKind kind
                            && key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames) is object legivel
                            && (kind == RegistryValueKind.String || kind == RegistryValueKind.ExpandString
                                || kind == RegistryValueKind.DWord))
                            s.Values.Add((name, kind, legivel));
            // This is null when the value is absent or not a DWORD, and Restore then deletes
            // CursorSize.
            using (var key = Registry.CurrentUser.OpenSubKey(AccessibilityKey))
                s.AccessibilitySize = key?.GetValue("CursorSize") as int?;
            return s;
        }

        /// <summary>Volta ao exato que estava: valores ausentes são removidos, não zerados.</summary>
        public static void Restore(CursorSnapshot snap)
        {
            // Além dos papéis, CursorBaseSize também é removido quando não está no backup.
            using (var key = Registry.CurrentUser.CreateSubKey(CursorsKey))
            {
                // Registry value names are case-insensitive, so the lookup is too.
                var savedNames = new HashSet<string>(snap.Values.Select(v => v.Name), StringComparer.OrdinalIgnoreCase);
                // Other values missing from the snapshot, such as the scheme name and "Scheme
                // Source", are left as they are.
                foreach (var name in key.GetValueNames())
                    if (!savedNames.Contains(name) && (RoleNames.Contains(name, StringComparer.OrdinalIgnoreCase)
                        || name == "CursorBaseSize"))
                        key.DeleteValue(name, throwOnMissingValue: false);
                // Each value goes back with its captured kind, so ExpandString paths stay
                // expandable. Reload is not called here.
                foreach (var (name, kind, value) in snap.Values) key.SetValue(name, value, kind);
            }
            using (var key = Registry.CurrentUser.CreateSubKey(AccessibilityKey))
                if (snap.AccessibilitySize is int size) key.SetValue("CursorSize", size, RegistryValueKind.DWord);
                else key.DeleteValue("CursorSize", throwOnMissingValue: false);
        }

        static string OriginalFile => Path.Combine(KnownFolders.LocalAppData, OwnSchemeName, "cursor-original.txt");
        public static bool HasOriginal => File.Exists(OriginalFile);

        /// <summary>O original do PRIMEIRO aplique: é o que o "restaurar" devolve, nunca o que estava aplicado então.</summary>
        public static void SaveOriginalOnce(CursorSnapshot snap)
        {
            // Written once and never replaced, so later applies cannot overwrite the first state.
            if (HasOriginal) return;
            Directory.CreateDirectory(Path.GetDirectoryName(OriginalFile));
            // Writes one tab-separated line per value, e.g. "CursorBaseSize\tDWord\t32"; the
            // default value's line starts with a tab. Values must not contain tabs or line breaks.
            var lines = snap.Values.Select(v => v.Name + "\t" + v.Kind + "\t" + Convert.ToString(v.Value, System.Globalization.CultureInfo.InvariantCulture)).ToList();
            if (snap.AccessibilitySize is int size) lines.Add("#size\t" + size);
            File.WriteAllLines(OriginalFile, lines);
        }

        public static CursorSnapshot LoadOriginal()
        {
            var snap = new CursorSnapshot();
            // Throws if the file is missing, so check HasOriginal first.
            foreach (var line in File.ReadAllLines(OriginalFile))
            {
                var parts = line.Split('\t');
                // The "#size" line has two fields and every other line has three. Lines with
                // another count or an unknown kind are skipped.
                if (parts.Length == 2 && parts[0] == "#size" && int.TryParse(parts[1], out var size)) { snap.AccessibilitySize = size; continue; }
                if (parts.Length != 3 || !Enum.TryParse<RegistryValueKind>(parts[1], out var kind)) continue;
                // DWORD text is parsed in the invariant culture it was written in. A non-numeric
                // value throws and aborts the whole load.
                object value = kind == RegistryValueKind.DWord ? int.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture) : parts[2];
                snap.Values.Add((parts[0], kind, value));
            }
            return snap;
        }
    }
}
