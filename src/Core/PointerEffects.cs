using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SensiSync.Core
{
    /// <summary>
    /// Os efeitos do painel "Mouse\Pointers" que são parâmetros desta máquina: rastro, sombra do cursor,
    /// indicador de posição com Ctrl, ocultar ao digitar, ir para o botão padrão nas caixas de diálogo,
    /// trava de clique e linhas por giro da roda.
    /// </summary>
    internal sealed class PointerEffectsState
    {
        public int Trails { get; set; }            // 0 = sem rastro; 2..16 = persistência
        public bool Shadow { get; set; }           // sombra sob o cursor
        public bool Sonar { get; set; }            // CTRL mostra a localização do cursor
        public bool Vanish { get; set; }           // some enquanto digita
        public bool SnapToDefault { get; set; }    // pula direto para o botão sugerido nas caixas de diálogo
        public bool ClickLock { get; set; }        // segura o botão ao arrastar sem manter o clique fisicamente
        public int WheelLines { get; set; }        // linhas por giro de scroll do mouse
    }

    internal enum PointerEffect { ClickLock, Shadow, Sonar, Vanish, SnapToDefault }

    internal static class PointerEffects
    {
        const uint SPI_SETMOUSETRAILS = 0x005D;
        const uint SPI_GETMOUSETRAILS = 0x005E;
        const uint SPI_GETSNAPTODEFBUTTON = 0x005F;
        const uint SPI_SETSNAPTODEFBUTTON = 0x0060;
        const uint SPI_GETWHEELSCROLLLINES = 0x0068;
        const uint SPI_SETWHEELSCROLLLINES = 0x0069;
        const uint SPI_GETCURSORSHADOW = 0x101A;
        const uint SPI_SETCURSORSHADOW = 0x101B;
        const uint SPI_GETMOUSESONAR = 0x101C;
        const uint SPI_SETMOUSESONAR = 0x101D;
        const uint SPI_GETMOUSECLICKLOCK = 0x101E;
        const uint SPI_SETMOUSECLICKLOCK = 0x101F;
        const uint SPI_GETMOUSEVANISH = 0x1020;
        const uint SPI_SETMOUSEVANISH = 0x1021;
        const uint Persist = 0x01 | 0x02;  // grava em CurrentUser e anuncia a mudança

        /// <summary>
        /// The same API is declared twice because getters fill an int through a pointer, while
        /// setters pass their value in uiParam or pvParam.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        private static extern bool SpiGet(uint action, uint param, ref int value, uint winIni);
        [DllImport("user32.dll", EntryPoint = "SystemParametersInfoW", SetLastError = true)]
        private static extern bool SpiSet(uint action, uint param, System.IntPtr value, uint winIni);

        /// <summary>
        /// Any failed read throws, so Read returns all seven values or none.
        /// </summary>
        static int Get(uint action)
        {
            var v = 0;
            return SpiGet(action, 0, ref v, 0) ? v : throw new Win32Exception();
        }
        static void Check(bool ok) { if (!ok) throw new Win32Exception(); }

        public static PointerEffectsState Read() => new PointerEffectsState
        {
            Trails = Get(SPI_GETMOUSETRAILS),
            Shadow = Get(SPI_GETCURSORSHADOW) != 0,
            Sonar = Get(SPI_GETMOUSESONAR) != 0,
            Vanish = Get(SPI_GETMOUSEVANISH) != 0,
            SnapToDefault = Get(SPI_GETSNAPTODEFBUTTON) != 0,
            ClickLock = Get(SPI_GETMOUSECLICKLOCK) != 0,
            WheelLines = Get(SPI_GETWHEELSCROLLLINES),
        };

        /// <summary>
        /// Lengths below 2 become 0 (off) and lengths above 16 are capped, so 1 becomes 0 and 20
        /// becomes 16.
        /// </summary>
        public static void SetTrails(int length)
            => Check(SpiSet(SPI_SETMOUSETRAILS, (uint)(length < 2 ? 0 : System.Math.Min(16, length)), System.IntPtr.Zero, Persist));

        /// <summary>
        /// Values below 1, including 0 and negatives, are sent as 1.
        /// </summary>
        public static void SetWheelLines(int lines)
            => Check(SpiSet(SPI_SETWHEELSCROLLLINES, (uint)System.Math.Max(1, lines), System.IntPtr.Zero, Persist));

        public static void Set(PointerEffect effect, bool on)
        {
            // Shadow, sonar, vanish and click-lock take the flag in pvParam. Snap-to-default takes
            // it in uiParam with pvParam zero, and any other enum value also falls to that arm.
            var ligado = new System.IntPtr(on ? 1 : 0);
            Check(effect switch
            {
                PointerEffect.Shadow => SpiSet(SPI_SETCURSORSHADOW, 0, ligado, Persist),
                PointerEffect.Sonar => SpiSet(SPI_SETMOUSESONAR, 0, ligado, Persist),
                PointerEffect.Vanish => SpiSet(SPI_SETMOUSEVANISH, 0, ligado, Persist),
                PointerEffect.ClickLock => SpiSet(SPI_SETMOUSECLICKLOCK, 0, ligado, Persist),
                _ => SpiSet(SPI_SETSNAPTODEFBUTTON, (uint)(on ? 1 : 0), System.IntPtr.Zero, Persist),
            });
        }
    }
}
