using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SensiSync.Core;
using Xunit;

namespace SensiSync.Tests
{
    /// <summary>
    /// The pointer art, the .cur/.ani pack and the registry scheme. Files go to a temporary
    /// folder that is also LocalAppData ($XDG_DATA_HOME); the registry keys the pointer page writes
    /// in Mono's registry, and the system schemes in its machine registry, are put back as they were.
    /// </summary>
    public sealed class CursorTests : IDisposable
    {
        const string CursorsKey = @"Control Panel\Cursors", AccessibilityKey = @"Software\Microsoft\Accessibility",
            UserSchemesKey = CursorsKey + @"\Schemes", SystemSchemesKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Control Panel\Cursors\Schemes";
        readonly string root = Path.Combine(Path.GetTempPath(), "sensisync-cursor-" + Guid.NewGuid().ToString("N"));
        readonly string previousData = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
        readonly Dictionary<(RegistryKey Hive, string Path), List<(string Name, RegistryValueKind Kind, object Value)>> savedKeys = new();
        readonly List<(RegistryKey Hive, string Path)> missingKeys = new();

        public CursorTests()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "local"));
            foreach (var (hive, path) in new[] { (Registry.CurrentUser, CursorsKey), (Registry.CurrentUser, UserSchemesKey),
                                                 (Registry.CurrentUser, AccessibilityKey), (Registry.LocalMachine, SystemSchemesKey) })
            {
                // A key that is not there is deleted at the end from its first missing parent on.
                string missing = null, top = path.Split('\\')[0];
                for (var p = path; p != top; p = p.Substring(0, p.LastIndexOf('\\')))
                    using (var key = hive.OpenSubKey(p))
                        if (key == null) missing = p;
                // The top key is looked up by name: Mono creates "Software" when it is opened.
                if (!hive.GetSubKeyNames().Contains(top, StringComparer.OrdinalIgnoreCase)) missing = top;
                if (missing != null) { missingKeys.Add((hive, missing)); continue; }
                using (var key = hive.OpenSubKey(path))
                    savedKeys[(hive, path)] = key.GetValueNames().Select(n => (n, key.GetValueKind(n),
                        key.GetValue(n, null, RegistryValueOptions.DoNotExpandEnvironmentNames))).ToList();
            }
        }

        public void Dispose()
        {
            foreach (var (hive, missing) in missingKeys) hive.DeleteSubKeyTree(missing, false);
            foreach (var saved in savedKeys)
                using (var key = saved.Key.Hive.CreateSubKey(saved.Key.Path))
                {
                    foreach (var name in key.GetValueNames()) key.DeleteValue(name, false);
                    foreach (var (name, kind, value) in saved.Value) key.SetValue(name, value, kind);
                }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousData);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        static CursorStyle Style(string id) => CursorArt.AllStyles.First(s => s.Id == id);

        static CursorLook Look(CursorStyle style) => new CursorLook { Style = style, Color = style.DefaultColor ?? Color.White, Glow = style.Glow };

        static int Opaque(Bitmap bmp)
        {
            int n = 0;
            for (int y = 0; y < bmp.Height; y++)
                for (int x = 0; x < bmp.Width; x++)
                    if (bmp.GetPixel(x, y).A > 40) n++;
            return n;
        }

        [Fact]
        public void EveryStyleDrawsEveryPointerInEveryFrameItPlays()
        {
            foreach (var (category, styles) in CursorArt.Categories())
                foreach (var style in styles)
                {
                    var look = Look(style);
                    foreach (CursorRole role in Enum.GetValues(typeof(CursorRole)))
                        for (int f = 0; f < (CursorArt.IsAnimated(look, role) ? CursorArt.Frames : 1); f++)
                            using (var bmp = CursorArt.Render(look, role, 32, f, out _))
                                Assert.True(Opaque(bmp) >= 30, $"{category} / {style.Name} / {role} / quadro {f}");
                }
        }

        [Fact]
        public void BuiltPackLoadsBackAtItsSizeWithTheDrawnHotspotAndPixels()
        {
            var look = Look(Style("varinha"));
            int step = 2, px = CursorPack.PixelsForStep(step);
            var built = CursorPack.Build(role => look, step, Path.Combine(root, "pack"),
                file => CursorSchemes.WindowsAccepts(file, px, px), 1f);

            Assert.Empty(built.Stilled);
            Assert.Equal(CursorSchemes.RoleNames.Select(n => n.ToLowerInvariant()), built.Paths.Select(Path.GetFileNameWithoutExtension));
            Assert.Equal(".ani", Path.GetExtension(built.Paths[(int)CursorRole.Arrow]));
            Assert.Equal(CursorArt.Frames, CursorFiles.AniFrames(File.ReadAllBytes(built.Paths[(int)CursorRole.Arrow])).Count);
            foreach (var role in new[] { CursorRole.Arrow, CursorRole.Wait, CursorRole.Help })
            {
                var bytes = File.ReadAllBytes(built.Paths[(int)role]);
                using (var read = CursorFiles.Decode(CursorFiles.IsAni(bytes) ? CursorFiles.AniFrames(bytes)[0] : bytes, px, out var hot))
                using (var drawn = CursorArt.Render(look, role, px, 0, out var drawnHot))
                {
                    Assert.Equal(new Size(px, px), read.Size);
                    Assert.Equal(drawnHot, hot);
                    for (int y = 0; y < px; y++)
                        for (int x = 0; x < px; x++)
                            Assert.Equal(drawn.GetPixel(x, y), read.GetPixel(x, y));
                }
            }
            using (var big = CursorFiles.Load(built.Paths[(int)CursorRole.Help], 64))
                Assert.Equal(64, big.Width);
        }

        [Fact]
        public void AnimationsWindowsRefusesBecomeStillPointers()
        {
            var built = CursorPack.Build(Look(Style("classico")), 1, root, file => !file.EndsWith(".ani"));

            Assert.Equal(new List<CursorRole> { CursorRole.AppStarting, CursorRole.Wait }, built.Stilled);
            Assert.Equal(4, built.Notes.Count(n => n.EndsWith("recusado pelo Windows")));
            Assert.Empty(Directory.GetFiles(root, "*.ani"));
            using (var wait = CursorFiles.Load(built.Paths[(int)CursorRole.Wait], 32))
                Assert.True(Opaque(wait) > 30);
        }

        [Fact]
        public void AppliedPointersGoBackToTheOriginalSavedAtTheFirstApply()
        {
            const string arrow = @"%SystemRoot%\cursors\aero_arrow.cur";
            using (var key = Registry.CurrentUser.CreateSubKey(CursorsKey))
            {
                foreach (var name in key.GetValueNames()) key.DeleteValue(name, false);
                key.SetValue("", "Windows Default");
                key.SetValue("Arrow", arrow, RegistryValueKind.ExpandString);
                key.SetValue("Wait", @"%SystemRoot%\cursors\aero_busy.ani", RegistryValueKind.ExpandString);
            }
            CursorSchemes.SetSizeStep(2);
            var before = CursorSchemes.Capture();
            CursorSchemes.SaveOriginalOnce(before);

            var paths = CursorSchemes.RoleNames.Select(n => Path.Combine(root, n + ".cur")).ToArray();
            CursorSchemes.Apply(CursorSchemes.OwnSchemeName, paths, 1);
            CursorSchemes.SetSizeStep(4);
            // A later apply keeps the first original.
            CursorSchemes.SaveOriginalOnce(CursorSchemes.Capture());

            Assert.Equal(paths, CursorSchemes.CurrentPaths());
            Assert.Equal(CursorSchemes.OwnSchemeName, CursorSchemes.ActiveName());
            Assert.Equal(4, CursorSchemes.SizeStep());
            Assert.True(CursorSchemes.HasOriginal);
            Assert.Equal(before.Values, CursorSchemes.LoadOriginal().Values);

            CursorSchemes.Restore(CursorSchemes.LoadOriginal());
            using (var key = Registry.CurrentUser.OpenSubKey(CursorsKey))
            {
                Assert.Equal(arrow, key.GetValue("Arrow", null, RegistryValueOptions.DoNotExpandEnvironmentNames));
                Assert.Equal(RegistryValueKind.ExpandString, key.GetValueKind("Arrow"));
                // Pointers the original did not name are removed, not left pointing at our files.
                Assert.Null(key.GetValue("Hand"));
                Assert.Equal(48, key.GetValue("CursorBaseSize"));
            }
            Assert.Equal(2, CursorSchemes.SizeStep());
            Assert.Equal("Windows Default", CursorSchemes.ActiveName());
        }

        [Fact]
        public void InstalledListsSystemSchemesFirstAndWindowsDefaultAppliesTheSystemOne()
        {
            const string arrow = @"C:\Windows\Cursors\aero_arrow.cur", help = @"C:\Windows\Cursors\aero_helpsel.cur";
            foreach (var (hive, path) in new[] { (Registry.LocalMachine, SystemSchemesKey), (Registry.CurrentUser, UserSchemesKey) })
                using (var key = hive.CreateSubKey(path))
                    foreach (var name in key.GetValueNames()) key.DeleteValue(name, false);
            using (var key = Registry.LocalMachine.CreateSubKey(SystemSchemesKey))
            {
                key.SetValue("Magnified", @"C:\Windows\Cursors\arrow_rm.cur", RegistryValueKind.ExpandString);
                key.SetValue("Windows Default", arrow + "," + help, RegistryValueKind.ExpandString);
            }
            CursorSchemes.Register("Aero", new[] { @"C:\Temas\aero.cur" });
            CursorSchemes.Register(CursorSchemes.OwnSchemeName, new[] { @"C:\Temas\nosso.cur" });
            CursorSchemes.Register("Vazio", new[] { "", "" });

            // "Windows Default" leads the system schemes although "Ampliado" sorts before it.
            Assert.Equal(new[] { "Windows Default", "Magnified", "Aero" }, CursorSchemes.Installed().Select(s => s.Name));

            CursorSchemes.ApplyWindowsDefault();
            Assert.Equal("Windows Default", CursorSchemes.ActiveName());
            Assert.Equal(new[] { arrow, help }.Concat(Enumerable.Repeat("", 15)), CursorSchemes.CurrentPaths());
            using (var key = Registry.CurrentUser.OpenSubKey(CursorsKey))
                Assert.Equal(2, key.GetValue("Scheme Source"));
        }

        static byte[] Cur(params int[] sizes)
        {
            var images = sizes.Select(s => (image: new Bitmap(s, s), hotspot: new Point(s / 8, s / 4))).ToList();
            try { return CursorFiles.Cur(images); }
            finally { images.ForEach(i => i.image.Dispose()); }
        }

        [Fact]
        public void DecodeTakesTheSmallestImageNotBelowTheSizeAndRefusesBrokenFiles()
        {
            var cur = Cur(64, 32, 256, 48);
            foreach (var (asked, got) in new[] { (16, 32), (40, 48), (64, 64), (100, 256), (300, 256) })
                using (var bmp = CursorFiles.Decode(cur, asked, out var hot))
                {
                    Assert.Equal(got, bmp.Width);
                    Assert.Equal(new Point(got / 8, got / 4), hot);
                }

            byte[] Patched(int at, params byte[] value) { var b = (byte[])cur.Clone(); value.CopyTo(b, at); return b; }
            var broken = new[]
            {
                null, new byte[5], Patched(0, 1), Patched(4, 0, 0), Patched(4, 0xFF, 0xFF),
                Patched(6 + 16 + 12, 0xF0, 0xFF, 0xFF, 0x7F),                // the 32 px image's data past the end
                Patched(BitConverter.ToInt32(cur, 6 + 16 + 12) + 4, 0, 0, 0, 0), // the 32 px image 0 wide
                cur.Take(6 + 4 * 16 + 20).ToArray(),                          // cut after the directory
            };
            foreach (var bytes in broken)
                Assert.Throws<InvalidDataException>(() => CursorFiles.Decode(bytes, 32, out _));
        }

        [Fact]
        public void AniFramesReadsTheIconChunksInOrderAndStopsAtABrokenOne()
        {
            var frames = new[] { new byte[] { 1, 2, 3 }, new byte[] { 4, 5 }, new byte[] { 6 } };
            var ani = CursorFiles.Ani(frames, 4, 32);
            Assert.True(CursorFiles.IsAni(ani));
            Assert.False(CursorFiles.IsAni(Cur(32)));
            Assert.Equal(frames, CursorFiles.AniFrames(ani));

            // The last chunk claims more bytes than the file holds: the frames before it remain.
            BitConverter.GetBytes(1000).CopyTo(ani, ani.Length - 2 - 4);
            Assert.Equal(frames.Take(2), CursorFiles.AniFrames(ani));

            var empty = Path.Combine(root, "empty.ani");
            Directory.CreateDirectory(root);
            File.WriteAllBytes(empty, CursorFiles.Ani(new byte[0][], 4, 32));
            Assert.Throws<InvalidDataException>(() => CursorFiles.Load(empty, 32));
        }

        [Fact]
        public void AnimatedRolesFollowTheStyleTheBadgeAndTheMotion()
        {
            CursorStyle plain = Style("classico"), wand = Style("varinha"), rainbow = Style("arco-iris"),
                sniper = Style("sniper"), bomb = Style("bomba"), rocket = Style("foguete");
            Assert.True(CursorArt.IsAnimated(plain, CursorRole.Wait));
            Assert.True(CursorArt.IsAnimated(plain, CursorRole.AppStarting));
            Assert.False(CursorArt.IsAnimated(plain, CursorRole.Arrow));
            Assert.True(CursorArt.IsAnimated(wand, CursorRole.Arrow));
            Assert.False(CursorArt.IsAnimated(wand, CursorRole.Hand));
            Assert.False(CursorArt.IsAnimated(rainbow, CursorRole.Arrow));
            Assert.True(CursorArt.IsAnimated(rainbow, CursorRole.Hand));
            Assert.False(CursorArt.IsAnimated(sniper, CursorRole.Arrow));
            Assert.True(CursorArt.IsAnimated(sniper, CursorRole.Crosshair));
            // With badges off the arrow still plays only where the style has no badge to hide.
            Assert.True(CursorArt.IsAnimated(bomb, CursorRole.Arrow, badge: true));
            Assert.False(CursorArt.IsAnimated(bomb, CursorRole.Arrow, badge: false));
            Assert.True(CursorArt.IsAnimated(wand, CursorRole.Arrow, badge: false));
            Assert.True(CursorArt.IsAnimated(rocket, CursorRole.Arrow, badge: false));
            // A motion effect plays on the roles it is painted on.
            var shine = new CursorLook { Style = plain, Color = Color.Red, Motion = CursorMotion.Shine };
            Assert.True(CursorArt.IsAnimated(shine, CursorRole.Hand));
            Assert.False(CursorArt.IsAnimated(shine, CursorRole.IBeam));
        }

        [Fact]
        public void CrosshairBarsStopAtTheGapAndAtTheScreenEdges()
        {
            var screen = new Rectangle(1920, 0, 1920, 1080);   // a second monitor
            Assert.Equal(new[] { new Rectangle(2400, 539, 477, 2), new Rectangle(2884, 539, 477, 2),
                                 new Rectangle(2879, 270, 2, 267), new Rectangle(2879, 544, 2, 267) },
                CrosshairGeometry.Bars(new Point(2880, 540), screen, 50, 3, 2));
            // Past 100% is 100%: the bars reach the edges; a bar with no room left is empty.
            Assert.Equal(new[] { Rectangle.Empty, new Rectangle(1925, 1, 1915, 1), Rectangle.Empty, new Rectangle(1921, 5, 1, 1075) },
                CrosshairGeometry.Bars(new Point(1921, 1), screen, 150, 3, 1));
        }
    }
}
