using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;

namespace SensiSync.Core;

/// <summary>
/// Paths is indexed by CursorRole value; Stilled holds animated roles that fell back to .cur; Notes
/// logs each .ani attempt.
/// </summary>
internal sealed class BuiltPack
{
    public string[] Paths;
    public List<CursorRole> Stilled = new();
    public List<string> Notes = new();
}

/// <summary>Generated cursor packs under the local application data folder.</summary>
internal static class CursorPack
{
    public static string Root
    {
        get
        {
            return Path.Combine(KnownFolders.LocalAppData, "SensiSync", "Cursors");
        }
    }

    /// <summary>Design size in pixels for a 1..15 step: 32 at step 1, 16 more per step.</summary>
    internal static int PixelsForStep(int step)
    {
        // Step clamped to 1..15, so step 1 gives 32 and step 15 gives 256.
        return 32 + 16 * (Math.Max(1, Math.Min(15, step)) - 1);
    }

    /// <summary>Sizes written into each .cur: the standard ones, the design size and 1.5 times it, capped at 256.</summary>
    private static int[] SizesFor(int step)
    {
        int design = PixelsForStep(step);
        // Step 3 (design 64) gives 32, 48, 64, 96, 128; step 15 gives 32, 48, 64, 96, 128, 256.
        var candidates = new[] { 32, 48, 64, 96, 128, design, Math.Min(256, design * 3 / 2) };
        return candidates.Where(s => s <= 256).Distinct().OrderBy(s => s).ToArray();
    }

    /// <summary>Design size multiplied by the display scale (never below 1), capped at 256.</summary>
    internal static int DrawnPixels(int step, float scale)
    {
        // Step 4 (80 px) at scale 1.5 gives 120; scales below 1 count as 1.
        return Math.Min(256, (int)Math.Round(PixelsForStep(step) * Math.Max(1f, scale)));
    }

    /// <summary>Preferred animated frame cells, first accepted by Windows becomes the bundled .ani.</summary>
    internal static List<int[]> AniLayouts(int step, float scale = 1)
    {
        var design = PixelsForStep(step);
        var scaled = DrawnPixels(step, scale);
        var classic = new[] { 32, 48, 64 };
        var layouts = new List<int[]>();
        // The classic multi-size set is tried first only when the scaled size fits in 64.
        if (scaled <= 64)
            layouts.Add(classic);
        layouts.Add(new[] { scaled });
        if (design <= 64)
            layouts.Add(classic);
        layouts.Add(new[] { design });
        layouts.Add(new[] { Math.Min(design, 64) });
        layouts.Add(new[] { 32 });
        // Drops repeated layouts, keeping the first; step 1 at scale 1 leaves {32,48,64} then
        // {32}.
        return layouts.Where((l, i) =>
        {
            for (var j = 0; j < i; j++)
                if (layouts[j].SequenceEqual(l))
                    return false;
            return true;
        }).ToList();
    }

    /// <summary>Render the full role set and write them into dir using role names as basenames (.ani or .cur).</summary>
    internal static BuiltPack Build(CursorLook look, int step, string dir,
        Func<string, bool?> accepts = null, float scale = 1)
    {
        return Build(_ => look, step, dir, accepts, scale);
    }

    internal static BuiltPack Build(Func<CursorRole, CursorLook> lookFor, int step, string dir,
        Func<string, bool?> accepts = null, float scale = 1)
    {
        Directory.CreateDirectory(dir);
        var sizes = SizesFor(step);
        // Paths[(int)role] relies on the role values running from 0 without gaps.
        var roles = (CursorRole[])Enum.GetValues(typeof(CursorRole));
        var built = new BuiltPack { Paths = new string[roles.Length] };
        foreach (var role in roles)
        {
            var look = lookFor(role);
            var baseName = Path.Combine(dir, role.ToString().ToLowerInvariant());
            string chosen = null;

            if (CursorArt.IsAnimated(look, role))
            {
                foreach (var layout in AniLayouts(step, scale))
                {
                    // 12 frames at 4 jiffies each loop every 0.8 s; each frame is a full .cur
                    // holding every layout size.
                    var frames = Enumerable.Range(0, CursorArt.Frames).Select(f => CurBytes(look, role, layout, f)).ToList();
                    File.WriteAllBytes(baseName + ".ani", CursorFiles.Ani(frames, 4,
                        layout.Length == 1 ? layout[0] : 0));
                    // Every attempt overwrites the same .ani; a null result (no check) counts as
                    // accepted.
                    var validation = accepts?.Invoke(baseName + ".ani");
                    built.Notes.Add($"{role}.ani {string.Join("/", layout)} px: " +
                        (validation == null ? "sem verificação" : validation == true ? "aceito pelo Windows" : "recusado pelo Windows"));
                    if (validation != false) { chosen = baseName + ".ani"; break; }
                }

                if (chosen == null)
                {
                    // If the delete fails, the refused .ani stays, but the role still gets a .cur.
                    try { File.Delete(baseName + ".ani"); }
                    catch (IOException) { }
                    built.Stilled.Add(role);
                }
            }

            if (chosen == null)
            {
                chosen = baseName + ".cur";
                // Still roles and refused animations get every size, frame 0.
                File.WriteAllBytes(chosen, CurBytes(look, role, sizes, 0));
            }
            built.Paths[(int)role] = chosen;
        }
        return built;
    }

    private static byte[] CurBytes(CursorLook look, CursorRole role, int[] sizes, int frame)
    {
        var images = new List<(Bitmap, Point)>();
        try
        {
            foreach (var s in sizes)
            {
                var bmp = CursorArt.Render(look, role, s, frame, out var hotspot);
                images.Add((bmp, hotspot));
            }
            return CursorFiles.Cur(images);
        }
        finally { foreach (var (bmp, _) in images) bmp.Dispose(); }
    }

    /// <summary>Delete all but the newest keep folders, sparing the folders of files in use.</summary>
    internal static void Cleanup(int keep, IEnumerable<string> inUse)
    {
        try
        {
            if (!Directory.Exists(Root)) return;
            // Folders holding an in-use file are spared, matched case-insensitively by full path.
            var keepDirs = new HashSet<string>(inUse.Where(p => !string.IsNullOrEmpty(p))
                .Select(p => Path.GetDirectoryName(p) ?? ""), StringComparer.OrdinalIgnoreCase);
            var folders = new DirectoryInfo(Root).GetDirectories()
                .OrderByDescending(d => d.CreationTimeUtc).ToList();
            // The newest keep folders by creation time are always spared.
            foreach (var d in folders.Skip(keep))
                if (!keepDirs.Contains(d.FullName)) d.Delete(true);
        }
        catch { }
    }
}

/// <summary>A cursor scheme: a name and one cursor file per role.</summary>
internal sealed class CursorScheme
{
    public string Name { get; set; }

    public string Display { get; set; }

    /// <summary>One .cur/.ani path per CursorRole, indexed by the enum value.</summary>
    public string[] Paths { get; set; }

    public bool IsSystem { get; set; }

    public string PathFor(CursorRole role)
    {
        int i = (int)role;
        // A role past the array yields null rather than throwing.
        return i < Paths.Length ? Paths[i] : null;
    }
}

/// <summary>The user's cursor values as found, for restore.</summary>
internal sealed class CursorSnapshot
{
    /// <summary>
    /// Each value keeps its registry kind so it can be written back unchanged.
    /// </summary>
    public List<(string Name, RegistryValueKind Kind, object Value)> Values { get; } = new();
    public int? AccessibilitySize { get; set; }
    /// <summary>The style id marked active when the snapshot went on the undo stack.</summary>
    public string Style { get; set; }

    /// <summary>The string values, i.e. the cursor files the values point at.</summary>
    public IEnumerable<string> Files => Values.Where(v => v.Value is string).Select(v => (string)v.Value);
}
