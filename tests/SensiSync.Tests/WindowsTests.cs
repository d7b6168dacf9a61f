using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using SensiSync.Core;
using Xunit;

namespace SensiSync.Tests
{
    /// <summary>
    /// The code that calls Windows itself (the pointer speed, the check that Windows loads every
    /// pointer file, the pointer effects), run here through the user32/kernel32 stand-ins of
    /// stubs/ that the build puts beside the tests.
    /// </summary>
    public sealed class WindowsTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "sensisync-windows-" + Guid.NewGuid().ToString("N"));

        public WindowsTests() => Directory.CreateDirectory(dir);

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        [Fact]
        public void PointerSpeedAndAccelerationReadBackWhatWasWritten()
        {
            WindowsMouse.Write(new MouseSettings { Speed = 14, Acceleration = true });
            var read = WindowsMouse.Read();
            Assert.Equal((14, true), (read.Speed, read.Acceleration));

            // "Padrão para jogos": speed 10 and no acceleration.
            WindowsMouse.Write(new MouseSettings { Speed = 10, Acceleration = false });
            read = WindowsMouse.Read();
            Assert.Equal((10, false), (read.Speed, read.Acceleration));

            // Windows refuses a speed outside 1..20; ApplyWindows shows the exception's message.
            Assert.Throws<Win32Exception>(() => WindowsMouse.Write(new MouseSettings { Speed = 21 }));
            Assert.Equal(10, WindowsMouse.Read().Speed);
        }

        [Theory]
        [InlineData(2, 0.0625)]
        [InlineData(6, 0.5)]
        [InlineData(20, 3.5)]
        [InlineData(0, 0.03125)]
        public void MultiplierFollowsWindowsPointerSpeedSteps(int speed, double factor)
            => Assert.Equal(factor, WindowsMouse.Multiplier(speed), 10);

        [Fact]
        public void PointerEffectsReadBackWhatWasSet()
        {
            // Trails and wheel lines go in uiParam, the sonar switch in pvParam.
            PointerEffects.SetTrails(5);
            PointerEffects.SetWheelLines(7);
            PointerEffects.Set(PointerEffect.Sonar, true);
            var read = PointerEffects.Read();
            Assert.Equal((5, 7, true), (read.Trails, read.WheelLines, read.Sonar));

            PointerEffects.Set(PointerEffect.Sonar, false);
            Assert.False(PointerEffects.Read().Sonar);
        }

        [Fact]
        public void UnloadableNamesOnlyTheFilesWindowsRefuses()
        {
            byte[] cur;
            using (var bmp = new Bitmap(32, 32))
            {
                bmp.SetPixel(3, 3, Color.Red);
                cur = CursorFiles.Cur(new[] { (bmp, new Point(3, 3)) });
            }
            var good = Path.Combine(dir, "arrow.cur");
            var ani = Path.Combine(dir, "wait.ani");
            var truncated = Path.Combine(dir, "help.cur");
            var text = Path.Combine(dir, "hand.cur");
            File.WriteAllBytes(good, cur);
            File.WriteAllBytes(ani, CursorFiles.Ani(new[] { cur, cur }, 6, 32));
            File.WriteAllBytes(truncated, cur.Take(40).ToArray());
            File.WriteAllText(text, "not a cursor");

            var refused = CursorSchemes.Unloadable(new[] { good, "", ani, truncated, text });

            Assert.Equal(2, refused.Count);
            Assert.StartsWith("help.cur (erro ", refused[0]);
            Assert.StartsWith("hand.cur (erro ", refused[1]);
            // The code is the one Windows gave for that file, not 0 left from an earlier call.
            Assert.DoesNotContain("(erro 0)", string.Join(";", refused));
            Assert.Empty(CursorSchemes.Unloadable(new[] { good, ani }));
        }
    }
}
