using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SensiSync.UI
{
    /// <summary>The colour of a StatusLine message.</summary>
    internal enum Tone { Neutral, Info, Success, Warning, Danger }

    /// <summary>Primary is the filled accent button; Secondary is outlined; Ghost has no fill until hovered.</summary>
    internal enum ButtonKind { Primary, Secondary, Ghost }

    /// <summary>A control that takes the mouse wheel while the pointer is over it (see WheelRouter).</summary>
    internal interface IWheelTarget
    {
        void OnWheel(int delta);
    }

    /// <summary>
    /// Dark caption for a window: immersive dark mode (Windows 10 20H1+, attribute 19 before
    /// that) and, on Windows 11, the caption colour itself. Older Windows just refuse the
    /// attributes; where dwmapi does not exist at all, nothing happens.
    /// </summary>
    internal static class DarkTitleBar
    {
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE_OLD = 19;
        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;
        private const int DWMWA_CAPTION_COLOR = 35;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        public static void Apply(IntPtr handle, Color caption)
        {
            try
            {
                int on = 1;
                if (DwmSetWindowAttribute(handle, DWMWA_USE_IMMERSIVE_DARK_MODE, ref on, sizeof(int)) != 0)
                    DwmSetWindowAttribute(handle, DWMWA_USE_IMMERSIVE_DARK_MODE_OLD, ref on, sizeof(int));
                // COLORREF is 0x00BBGGRR.
                int colorRef = caption.R | (caption.G << 8) | (caption.B << 16);
                DwmSetWindowAttribute(handle, DWMWA_CAPTION_COLOR, ref colorRef, sizeof(int));
            }
            catch (DllNotFoundException) { }
            catch (EntryPointNotFoundException) { }
        }
    }
}
