using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SensiSync.Core
{
    /// <summary>A velocidade do ponteiro do Windows (1 a 20, 10 é o neutro) e a aceleração.</summary>
    internal sealed class MouseSettings
    {
        public int Speed { get; set; } = 10;       // 1..20, o controle "Velocidade do ponteiro"
        public bool Acceleration { get; set; }     // "Aumentar precisão do ponteiro"
    }

    internal static class WindowsMouse
    {
        const uint SPI_GETMOUSE = 0x0003;
        const uint SPI_SETMOUSE = 0x0004;
        const uint SPI_GETMOUSESPEED = 0x0070;
        const uint SPI_SETMOUSESPEED = 0x0071;
        const uint Persist = 0x01 | 0x02;  // grava em CurrentUser e anuncia a mudança

        /// <summary>
        /// The acceleration is the third of three ints (threshold 1, threshold 2, acceleration), read
        /// and written through pvParam. The speed is read through a pointer but written as the value
        /// itself in pvParam.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        private static extern bool SpiMouse(uint action, uint param, [In, Out] int[] mouse, uint winIni);
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        private static extern bool SpiGet(uint action, uint param, ref int value, uint winIni);
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        private static extern bool SpiSet(uint action, uint param, System.IntPtr value, uint winIni);

        static void Check(bool ok) { if (!ok) throw new Win32Exception(); }

        public static MouseSettings Read()
        {
            var speed = 0;
            var mouse = new int[3];
            Check(SpiGet(SPI_GETMOUSESPEED, 0, ref speed, 0));
            Check(SpiMouse(SPI_GETMOUSE, 0, mouse, 0));
            return new MouseSettings { Speed = speed, Acceleration = mouse[2] != 0 };
        }

        /// <summary>
        /// Acceleration on is the triple the Windows panel writes, 6/10/1; off is 0/0/0. A speed
        /// outside 1..20 is refused by Windows and throws.
        /// </summary>
        public static void Write(MouseSettings settings)
        {
            Check(SpiSet(SPI_SETMOUSESPEED, 0, new System.IntPtr(settings.Speed), Persist));
            Check(SpiMouse(SPI_SETMOUSE, 0, settings.Acceleration ? new[] { 6, 10, 1 } : new[] { 0, 0, 0 }, Persist));
        }

        /// <summary>
        /// The factor Windows applies to the mouse movement at each speed without acceleration:
        /// 1/32 and 1/16 at 1 and 2, then steps of 1/8 up to 1.0 at 10, then steps of 1/4 up to 3.5
        /// at 20. Speeds outside 1..20 are taken as the nearest end.
        /// </summary>
        public static double Multiplier(int speed)
        {
            speed = System.Math.Max(1, System.Math.Min(20, speed));
            if (speed <= 2) return speed / 32.0;
            if (speed <= 10) return (speed - 2) / 8.0;
            return 1 + (speed - 10) / 4.0;
        }
    }
}
