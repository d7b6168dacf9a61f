using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SensiSync.Core;

namespace SensiSync.UI
{
    /// <summary>
    /// Mira em "cruz" com o tamanho do ponteiro, sobre os apps do Windows.
    ///
    /// Os apps desenham o próprio cursor, então a engrenagem do SensiSync não chega a eles.
    /// O que um sistema de desenho (CAD) entrega pela engrenagem chega aqui.
    ///
    /// Só aparece onde o cursor é uma seta ou a cruz do Windows: dentro de qualquer campo
    /// de texto o cursor muda, e a mira some.
    ///
    /// As janelas do recurso são TRANSPARENTES A CLIQUE: o mouse passa direto por elas.
    /// </summary>
    internal sealed class CrosshairOverlay : IDisposable
    {
        /// <summary>
        /// Win32 insert-after value that keeps the bars above every non-topmost window.
        /// </summary>
        static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
        const int WS_EX_LAYERED = 0x80000, WS_EX_TRANSPARENT = 0x20, WS_EX_TOOLWINDOW = 0x80, WS_EX_TOPMOST = 0x08, WS_EX_NOACTIVATE = 0x08000000;
        const uint SWP_NOACTIVATE = 0x0010, SWP_SHOWWINDOW = 0x0040;
        const int SW_HIDE = 0;
        const int CURSOR_SHOWING = 0x1;
        const int IDC_ARROW = 32512, IDC_CROSS = 32515;

        [StructLayout(LayoutKind.Sequential)]
        struct CURSORINFO { public int cbSize; public int flags; public IntPtr hCursor; public Point ptScreenPos; }
        [DllImport("user32.dll")] static extern bool GetCursorInfo(ref CURSORINFO info);
        [DllImport("user32.dll")] static extern IntPtr LoadCursor(IntPtr instance, IntPtr name);
        [DllImport("user32.dll")] static extern bool SetWindowPos(IntPtr hwnd, IntPtr after, int x, int y, int w, int h, uint flags);
        [DllImport("user32.dll")] static extern bool ShowWindow(IntPtr hwnd, int cmd);

        /// <summary>Uma tira da cruz: transparente a clique, nunca se apodera do foco.</summary>
        sealed class Bar : Form
        {
            public bool OnScreen;
            public Rectangle Last;

            public Bar()
            {
                FormBorderStyle = FormBorderStyle.None;
                ShowInTaskbar = false;
                StartPosition = FormStartPosition.Manual;
                Opacity = 0.9;
            }
            protected override bool ShowWithoutActivation => true;
            protected override CreateParams CreateParams
            {
                get
                {
                    var p = base.CreateParams;
                    // WS_EX_TRANSPARENT: sem região — não tem onde clicar
                    p.ExStyle |= WS_EX_LAYERED | WS_EX_TRANSPARENT | WS_EX_TOOLWINDOW | WS_EX_TOPMOST | WS_EX_NOACTIVATE;
                    return p;
                }
            }
        }

        readonly Bar[] bars = new Bar[4];
        readonly Timer timer =
            new Timer { Interval = 8 };
        int percent = 100, gap = 4, thickness = 1;

        public bool Running => timer.Enabled;

        public CrosshairOverlay()
        {
            timer.Tick += (s, e) => Tick();
        }

        /// <summary>
        /// The four bars are created once and reused. Forcing Handle creates each window, so
        /// SetWindowPos works on a form that was never shown. Alpha is forced to 255 because a Form
        /// does not accept a transparent BackColor. Clearing Last makes the first Tick place every
        /// bar.
        /// </summary>
        public void Start(Color color, int percentOfScreen, int cursorPixels)
        {
            percent = percentOfScreen;
            gap = CrosshairGeometry.Gap(cursorPixels);
            thickness = CrosshairGeometry.Thickness(cursorPixels);
            for (int i = 0; i < bars.Length; i++)
            {
                if (bars[i] == null) bars[i] = new Bar();
                bars[i].BackColor = Color.FromArgb(255, color);
                _ = bars[i].Handle;
                bars[i].Last = Rectangle.Empty;
            }
            timer.Start();
            // Runs once at once, so the cross appears without waiting an interval.
            Tick();
        }

        public void Stop()
        {
            timer.Stop();
            foreach (var b in bars) Hide(b);
        }

        /// <summary>
        /// Any failure while reading settings or starting is logged and falls back to Stop.
        /// </summary>
        public void Sync(AppSettings settings)
        {
            try
            {
                // Um esquema importado pode vir sem flag nenhuma; `CAD` é o nome, não a fonte.
                if (settings.CadCrosshair && IsCadApplied(settings))
                    Start(Color.FromArgb(settings.CursorColor), settings.CadCrosshairPercent,
                        CursorPack.DrawnPixels(CursorSchemes.SizeStep(), Theme.Scale));
                else Stop();
            }
            catch (Exception ex) { Log.Write("Mira em tela toda: " + ex.Message); Stop(); }
        }

        /// <summary>
        /// Mira CAD só vale se o esquema ativo é mesmo o do CAD.
        ///
        /// Escolher "CAD" no Ponteiro troca o cursor do Windows pelo esquema do CAD; a mira é dele.
        /// </summary>
        public static bool IsCadApplied(AppSettings settings)
        {
            // The mix is a ';'-separated list of Name=style pairs. Wrapping it in ';' lets the
            // first and last pairs match, and keeps a longer name ending in "Arrow" from matching.
            // Style names compare case-sensitively; the active scheme name does not.
            return (settings.CursorStyle == CrosshairGeometry.CadStyleId || (settings.CursorStyle == CursorPage.MixId && (";" + settings.CursorMix + ";").Contains(";Arrow=" + CrosshairGeometry.CadStyleId + ";"))) && CursorSchemes.ActiveName().Equals(CursorSchemes.OwnSchemeName, StringComparison.OrdinalIgnoreCase);
        }

        void Tick()
        {
            // cbSize must be set before GetCursorInfo, or the call fails.
            var info = new CURSORINFO { cbSize = Marshal.SizeOf(typeof(CURSORINFO)) };
            Rectangle[] rects;
            // Bars hide when the call fails, the cursor is hidden, or the cursor is anything but
            // the system's current arrow or cross handle. This makes the cross vanish over text
            // fields.
            if (!GetCursorInfo(ref info) || (info.flags & CURSOR_SHOWING) == 0 || info.hCursor == IntPtr.Zero
                || info.hCursor != LoadCursor(IntPtr.Zero, new IntPtr(IDC_ARROW)) && info.hCursor != LoadCursor(IntPtr.Zero, new IntPtr(IDC_CROSS)))
            {
                foreach (var b in bars) Hide(b);
                return;
            }
            // Uses the bounds of the monitor under the cursor, so the cross stays on that screen.
            rects = CrosshairGeometry.Bars(info.ptScreenPos, Screen.FromPoint(info.ptScreenPos).Bounds, percent, gap, thickness);
            for (int i = 0; i < bars.Length; i++)
            {
                var b = bars[i];
                var bounds = rects[i];
                // A bar is moved only when its rectangle changed or it was hidden, so a still
                // cursor costs no window calls.
                if (bounds.IsEmpty) Hide(b);
                else if (!b.OnScreen || bounds != b.Last)
                {
                    SetWindowPos(b.Handle, HWND_TOPMOST, bounds.X, bounds.Y, bounds.Width, bounds.Height,
                        SWP_NOACTIVATE | SWP_SHOWWINDOW);
                    b.OnScreen = true;
                    b.Last = bounds;
                }
            }
        }

        static void Hide(Bar bar)
        {
            // No-op for a bar never created or already hidden, so Stop may run before Start.
            if (bar == null || !bar.OnScreen) return;
            ShowWindow(bar.Handle, SW_HIDE);
            bar.OnScreen = false;
        }

        /// <summary>
        /// Bars may still be null if Start never ran.
        /// </summary>
        public void Dispose() { timer.Dispose(); foreach (var b in bars) b?.Dispose(); }
    }
}
