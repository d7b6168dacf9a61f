/*
 * Turns a cursor size in pixels into a crosshair thickness and gap, and Bars lays four rectangles
 * out around a center point, clipped to the screen.
 */
using System;
using System.Drawing;

namespace SensiSync.Core
{
    /// <summary>
    /// Geometria da mira: espessura e vão proporcionais ao tamanho do
    /// cursor, e as quatro barras em volta do centro.
    /// </summary>
    static class CrosshairGeometry
    {
        /// <summary>Id do estilo clone exclusivo do recurso.</summary>
        public const string CadStyleId = "cad";

        /// <summary>
        /// Scales 1.2 px per 32 px of cursor, with a floor of 1: 32 gives 1 and 64 gives round(2.4)
        /// = 2.
        /// </summary>
        public static int Thickness(int cursorPixels)
        {
            return Math.Max(1, (int)Math.Round(cursorPixels * 1.2 / 32.0));
        }

        /// <summary>
        /// Scales 3.4 px per 32 px, with a floor of 2: 32 gives 3 and 16 gives round(1.7) = 2.
        /// </summary>
        public static int Gap(int cursorPixels)
        {
            return Math.Max(2, (int)Math.Round(cursorPixels * 3.4 / 32.0));
        }

        public static Rectangle[] Bars(Point center, Rectangle screen, int percent, int gap, int thickness)
        {
            percent = Math.Max(1, Math.Min(100, percent));
            // Each arm spans percent/200 of the screen, so 1920 at 50 gives 480. At 100 the arm is
            // the full width, so the screen clip sets both ends.
            int halfW = percent >= 100 ? screen.Width : screen.Width * percent / 200;
            int halfH = percent >= 100 ? screen.Height : screen.Height * percent / 200;
            int hy = center.Y - thickness / 2;
            int vx = center.X - thickness / 2;
            Func<int, int, Rectangle> hBar = (x0, x1) => x1 <= x0 ? Rectangle.Empty : new Rectangle(x0, hy, x1 - x0, thickness);
            Func<int, int, Rectangle> vBar = (y0, y1) => y1 <= y0 ? Rectangle.Empty : new Rectangle(vx, y0, thickness, y1 - y0);
            // The order is left, right, top, bottom. The far sides start at gap+1, which leaves
            // 2·gap+1 clear pixels centered. Spans that collapse become Rectangle.Empty.
            return new[] {
                hBar(Math.Max(screen.Left, center.X - halfW), center.X - gap),
                hBar(center.X + gap + 1, Math.Min(screen.Right, center.X + halfW + 1)),
                vBar(Math.Max(screen.Top, center.Y - halfH), center.Y - gap),
                vBar(center.Y + gap + 1, Math.Min(screen.Bottom, center.Y + halfH + 1))
            };
        }
    }
}
