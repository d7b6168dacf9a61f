/*
 * Draws a set of small animated icons (easel chart, pie chart, upload cloud, padlock, buildings,
 * checklist, contract, wifi, chat, truck, spider, fist, wizard hat) onto a MotifPen, one private
 * method per icon. Each method draws in a local coordinate space centred on the origin, roughly
 * −12 to 12 on each axis, and reads only the pen's frame index F, cycle phase T, accent colour C
 * and Large flag. Shapes stack in call order, so later calls paint over earlier ones. Geometry and
 * brush helpers such as RoundRect, Move, Shade and Mix are shared by every icon method.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace SensiSync.Core
{
    internal static partial class CursorArt
    {
        private static void DrawPresentation(MotifPen m)
        {
            // One brush factory is shared by both legs. The two Move calls differ only in the sign
            // of the x offset and of the 25 argument, so the legs mirror each other.
            Func<RectangleF, Brush> metal = Solid(Hex(0x78350F));
            // back legs
            m.Shape(Move(RoundRect(-0.6F, 0F, 1.2F, 7F, 0.4F), -2, 4.5F, 25, 1),
                metal, null, 0.7F);
            m.Shape(Move(RoundRect(-0.6F, 0F, 1.2F, 7F, 0.4F), 2, 4.5F, -25, 1),
                metal, null, 0.7F);
            // screen + header + chart
            m.Shape(RoundRect(-11, -9.5F, 22, 15, 1.2F), Solid(Color.White),
                Hex(0x334155), 0.8F);
            // This bar forms the header strip across the top-left of the white screen.
            m.Dot(RoundRect(-9.4F, -8.2F, 7, 1.2F, 0.4F), Hex(0x94A3B8));
            // Six points give five line segments, rising left to right to form the chart.
            PointF[] pts =
            {
                new PointF(-9, 3.5F), new PointF(-5.6F, 0.4F), new PointF(-2.4F, 2),
                new PointF(0.6F, -2.2F), new PointF(3.4F, -0.8F), new PointF(6.6F, -5.4F),
            };
            // On large cursors the line grows over time: 1 + F·5/9 segments with integer division,
            // capped at 5. For example, F=0 gives 1, F=4 gives 1+20/9=3 and F=9 gives 6, which is
            // capped to 5. Small cursors always show the full line.
            int drawn = m.Large
                ? Math.Min(pts.Length - 1, 1 + (m.F * (pts.Length - 1)) / 9)
                : pts.Length - 1;
            for (int i = 0; i < drawn; i++)
                m.Stroke(Line(pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y), m.C, 0.9F);
            // drawn is at least 1, so pts[drawn] is the end of the last visible segment and the
            // marker dot rides on the growing tip.
            m.Fill(Circle(pts[drawn].X, pts[drawn].Y, 1.1F), m.C, true, m.C);
            m.Dot(Circle(7.8F, 1.6F, 2.4F), Hex(0xE2E8F0));
            // The mini pie fills in step with the frame: (360·(F+1))/Frames degrees, computed in
            // integer arithmetic. It never drops below 20° so the wedge stays visible on early
            // frames.
            m.Dot(Pie(7.8F, 1.6F, 2.4F, -90,
                Math.Max(20, (360 * (m.F + 1)) / Frames)), Mix(m.C, Color.Black, 0.2F));
        }

        private static void DrawPie(MotifPen m)
        {
            // On large cursors the whole pie sweeps open as (F+1)/8 and reaches full size at F=7.
            // Small cursors draw it full at once.
            float scale = m.Large ? Math.Min(1F, (m.F + 1) / 8F) : 1F;
            m.Shape(Circle(0, 0, 10), Solid(Hex(0xE2E8F0)), null, 0.7F);
            // The fractions sum to exactly 1.00, so at scale 1 the wedges close the full circle.
            var wedges = new (float frac, Color col)[]
            {
                (0.42F, m.C),
                (0.26F, Mix(m.C, Color.White, 0.42F)),
                (0.18F, Hex(0xFAB327)),
                (0.14F, Hex(0x64748B)),
            };
            // The angle starts at −90 so the first wedge begins at the top. Each loop pass then
            // advances start by the wedge's sweep.
            float start = -90;
            for (int i = 0; i < wedges.Length; i++)
            {
                var (frac, col) = wedges[i];
                float sweep = frac * 360 * scale;
                // Slivers under half a degree end the loop, and every later wedge is skipped with
                // them.
                if (sweep < 0.5F) break;
                // Only the first, accent-coloured wedge is pushed out, by an amount that pulses
                // with Wave(m.F, 1). The other wedges have push 0.
                float push = i == 0 ? 0.6F + 1.4F * (0.5F + 0.5F * Wave(m.F, 1)) : 0;
                // The push is applied along the wedge's bisector (start plus half the sweep), so
                // the slice slides straight out from the centre.
                double midRad = (start + sweep / 2) * Math.PI / 180;
                m.Shape(Move(Pie(0, 0, 10, start, sweep),
                    (float)Math.Cos(midRad) * push, (float)Math.Sin(midRad) * push, 0, 1),
                    Solid(col), null, 0.7F);
                double startRad = start * Math.PI / 180;
                // White divider lines are drawn only on the start edges of unpushed wedges,
                // because the pushed slice is already set apart by its gap.
                if (push == 0)
                    m.Stroke(Line(0, 0, (float)(Math.Cos(startRad) * 10), (float)(Math.Sin(startRad) * 10)),
                        Color.White, 0.45F);
                start += sweep;
            }
        }

        private static void DrawCloud(MotifPen m)
        {
            Func<RectangleF, Brush> cloudFill = Solid(Hex(0xF1F5F9));
            m.Shape(Circle(-5, 1.5F, 4.8F), cloudFill, null, 0.7F);
            m.Shape(Circle(1, -2.5F, 6.4F), cloudFill, null, 0.7F);
            m.Shape(Circle(6.4F, 2, 4.4F), cloudFill, null, 0.7F);
            m.Shape(RoundRect(-10, 1.5F, 20.5F, 6.8F, 3.4F), cloudFill, null, 0.7F);
            for (int s = 0; s < 2; s++)
            {
                // The two arrows run half a cycle apart, so one enters as the other leaves.
                float u = (m.T + s * 0.5F) % 1;
                // Opacity ramps up over the first 20% of u and down over the last 25%. For
                // example, u=0.1 gives min(0.5, 3.6)·255 = 127, and u=0.9 gives 0.4·255 = 102.
                int op = (int)(255 * Math.Min(1, Math.Min(u / 0.2, (1 - u) / 0.25)));
                // Arrows at near-zero opacity are skipped entirely.
                if (op <= 8) continue;
                GraphicsPath path = Poly(0, -4, 3.6F, 0, 1.3F, 0, 1.3F, 4, -1.3F, 4, -1.3F, 0, -3.6F, 0);
                // The arrow rises from y=6 to y=−3 as u goes from 0 to 1, passing up through the
                // cloud.
                m.Fill(Move(path, 0.8F, 6 - 9 * u, 0, 1), Color.FromArgb(op, m.C), true, m.C);
            }
        }

        private static void DrawLock(MotifPen m)
        {
            // The shackle starts raised and drops over F=3 and F=4, then stays shut from F=5. The
            // table has twelve entries, so F must lie in 0–11.
            float lift = new float[] { 3.2F, 3.2F, 3.2F, 2.4F, 1.2F, 0, 0, 0, 0, 0, 0, 0 }[m.F];
            Func<RectangleF, Brush> iron = Solid(Hex(0xCBD5E1));
            m.Shape(Sector(0, -3.5F - lift, 6.4F, 4, 180, 180), iron, null, 0.7F);
            // The right shackle leg lengthens by lift, so it stays joined to the body while
            // raised.
            m.Shape(RoundRect(4, -3.6F - lift, 2.4F, 4.6F + lift, 0), iron, null, 0.7F);
            // While lifted, the left leg is short (2.6) so it appears pulled out of its hole. Once
            // closed it matches the right leg at 4.6.
            m.Shape(RoundRect(-6.4F, -3.6F - lift, 2.4F, lift > 0 ? 2.6F : 4.6F, 0), iron, null, 0.7F);
            bool closed = lift == 0;
            // The accent colour goes into the optional last argument only once the lock is closed.
            m.Shape(RoundRect(-8.6F, -0.5F, 17.2F, 11.5F, 2.2F), Shade(m.C),
                null, 0.7F, closed ? m.C : (Color?)null);
            m.Dot(Circle(0, 3.8F, 1.7F), Hex(0x111827));
            m.Dot(Poly(-0.8F, 4.2F, 0.8F, 4.2F, 1.2F, 8, -1.2F, 8), Hex(0x111827));
            // The sparkle shows for frames 5–8, right after the shackle closes, and its size
            // follows Flicker[m.F].
            if (m.F >= 5 && m.F <= 8)
                m.Fill(Star(7.4F, -6.5F, 1.4F + 1.6F * Flicker[m.F], 15),
                    Color.White, true, m.C);
        }

        private static void DrawBuilding(MotifPen m)
        {
            m.Shape(RoundRect(3, -3, 8, 14, 0.6F), Linear(Hex(0x475569), Hex(0x1E293B), 90), null, 0.7F);
            m.Shape(RoundRect(-8, -10, 12, 21, 0.8F), Linear(Hex(0x64748B), Hex(0x1E293B), 90), null, 0.7F);
            m.Shape(RoundRect(-2.6F, -12.6F, 0.9F, 3, 0.3F), Solid(Hex(0x94A3B8)), null, 0.7F);
            // The roof beacon is bright for two frames and dim for two (F mod 4 is 0 or 1).
            bool beacon = m.F % 4 < 2;
            m.Fill(Circle(-2.15F, -12.8F, 0.85F),
                beacon ? Hex(0xEF4444) : Hex(0x7F1D1D), true,
                beacon ? Hex(0xEF4444) : (Color?)null);
            Color dark = Hex(0x0F172A);
            for (int row = 0; row < 5; row++)
                for (int col = 0; col < 3; col++)
                {
                    // A window is dark when (row·5 + col·3 + F) mod 4 is 0. For example, at F=0
                    // the window at row 0, column 0 is dark, and at F=1 it is lit. Each frame
                    // shifts which windows are off.
                    bool lit = (row * 5 + col * 3 + m.F) % 4 != 0;
                    m.Dot(RoundRect(-6.6F + col * 3.5F, -8 + row * 3.1F, 2.2F, 2, 0.3F),
                        lit ? m.C : dark);
                }
            for (int row = 0; row < 4; row++)
                for (int col = 0; col < 2; col++)
                {
                    // The smaller building uses F/2, so its window pattern changes only every
                    // second frame.
                    bool lit = (row * 3 + col + m.F / 2) % 3 != 0;
                    m.Dot(RoundRect(4.6F + col * 3.1F, -1 + row * 2.9F, 1.9F, 1.8F, 0.3F),
                        lit ? Mix(m.C, Color.White, 0.2F) : dark);
                }
            m.Dot(RoundRect(-3.6F, 7.4F, 3.2F, 3.6F, 0.3F), dark);
        }

        private static void DrawChecklist(MotifPen m)
        {
            m.Shape(RoundRect(-8.6F, -9.5F, 17.2F, 20.5F, 1.6F), Linear(Hex(0xC08A4A), Hex(0x8A5A2B), 90), null, 0.7F);
            m.Shape(RoundRect(-3.6F, -11.2F, 7.2F, 3.8F, 1.2F), SteelBrush(), null, 0.7F);
            m.Dot(RoundRect(-6.8F, -7, 13.6F, 16.4F, 0.8F), Color.White);
            for (int i = 0; i < 3; i++)
            {
                float y = -4.2F + i * 4.6F;
                m.Stroke(RoundRect(-5.2F, y - 1.5F, 3, 3, 0.5F), Hex(0x94A3B8), 0.4F);
                m.Stroke(Line(-1, y - 0.6F, 4.8F, y - 0.6F), Hex(0xCBD5E1), 0.5F);
                m.Stroke(Line(-1, y + 0.9F, 2.6F, y + 0.9F), Hex(0xE2E8F0), 0.5F);
                // Large cursors tick item i at F ≥ 2+3i, which is frames 2, 5 and 8. Small cursors
                // tick when F/3 > i, which is frames 3, 6 and 9.
                bool done = m.Large ? m.F >= 2 + i * 3 : (m.F / 3) > i;
                if (done)
                {
                    // The tick is three connected points, a short down stroke then a long up
                    // stroke, placed inside the box at this row's y.
                    GraphicsPath tick = new GraphicsPath();
                    tick.AddLines(new[]
                    {
                        new PointF(-5.1F, y - 0.2F), new PointF(-3.9F, y + 1.1F), new PointF(-1.4F, y - 2.4F),
                    });
                    m.Stroke(tick, m.C, 0.8F);
                }
            }
        }

        private static void DrawContract(MotifPen m)
        {
            m.Shape(Poly(-8, -11, 4.5F, -11, 8.5F, -7, 8.5F, 10.5F, -8, 10.5F),
                Solid(Color.White), null, 0.7F);
            m.Dot(Poly(4.5F, -11, 4.5F, -7, 8.5F, -7), Hex(0xCBD5E1));
            // The first line ends at x=2 instead of 5.6, so it reads as a shorter title line.
            for (int i = 0; i < 4; i++)
                m.Stroke(Line(-5.6F, -7.5F + i * 2.6F,
                    i == 0 ? 2 : 5.6F, -7.5F + i * 2.6F), Hex(0xCBD5E1), 0.5F);
            // This darker line is the signature line the wave is written above.
            m.Stroke(Line(-5.6F, 7.6F, 5.6F, 7.6F), Hex(0x94A3B8), 0.4F);
            // handwritten wave S(i) = 5.6 − 1.6·sin(0.9i) − 0.15·max(0, 6 − i)
            PointF[] curve = Enumerable.Range(0, 25)
                .Select(i => new PointF(-5 + i * 0.45F,
                    5.6F - 1.6F * (float)Math.Sin(i * 0.9) - Math.Max(0, 6 - i) * 0.15F))
                .ToArray();
            // The signature is fully written at F=8 and stays complete after that.
            float frac = Math.Min(1, m.F / 8F);
            // stop is the index of the last curve point drawn. For example, F=1 gives 0.125·24 =
            // 3, and F≥8 gives 24.
            int stop = (int)(frac * (curve.Length - 1));
            // A stroke needs at least two points, so nothing is inked until stop reaches 1.
            if (stop >= 1)
            {
                GraphicsPath ink = new GraphicsPath();
                ink.AddLines(curve.Take(stop + 1).ToArray());
                m.Stroke(ink, m.C, 0.6F);
            }
            // While writing, the pencil sits at the current pen tip. Motif coordinates are turned
            // into device coordinates as Cx + x·S and Cy + y·S.
            if (frac < 1)
                AddPencil(m.G, new PointF(m.Cx + curve[stop].X * m.S, m.Cy + curve[stop].Y * m.S),
                    -55, m.S * 0.55F, Hex(0x1F2937));
            else
            {
                // Once the signature is complete, the pencil is replaced by a seal with a star.
                m.Fill(Circle(5, -1.2F, 2.8F), Color.FromArgb(230, m.C), true, m.C);
                m.Fill(Star(5, -1.2F, 1.7F, 0), Color.White, true, null);
            }
        }

        private static void DrawWifi(MotifPen m)
        {
            // One more arc lights every three frames: F 0–2 lights none, 3–5 one, 6–8 two, 9 and
            // up all three.
            int lit = m.F / 3;
            Color off = Mix(m.C, Hex(0x1F2937), 0.65F);
            // The base dot is always lit.
            m.Shape(Circle(0, 7.5F, 2.2F), Solid(m.C), null, 0.7F, m.C);
            for (int i = 0; i < 3; i++)
            {
                float o = 6.2F + i * 4.6F;
                // Each arc is a band 2.8 thick around radius o, starting at 225° and sweeping 90°,
                // so all three arcs open upward around the dot.
                m.Shape(Sector(0, 7.5F, o + 1.4F, o - 1.4F, 225, 90),
                    Solid(lit > i ? m.C : off), null, 0.7F, lit > i ? m.C : (Color?)null);
            }
        }

        private static void DrawChat(MotifPen m)
        {
            Func<RectangleF, Brush> bubble = Shade(m.C);
            m.Shape(RoundRect(-11, -10, 18, 12.5F, 4.5F), bubble, null, 0.7F);
            m.Shape(Poly(-7.5F, 1.5F, -9, 6.5F, -2.5F, 1.8F), bubble, null, 0.7F);
            for (int i = 0; i < 3; i++)
            {
                // Each typing dot bounces twice per cycle. Each dot lags the previous one by 0.22
                // of a bounce, and the sine is clamped at 0 so dots only rise above their rest
                // line.
                float b = 1.3F * (float)Math.Max(0, Math.Sin(2 * Math.PI * (m.T * 2 - i * 0.22)));
                m.Dot(Circle(-6.4F + i * 4.4F, -3.8F - b, 1.35F), Color.White);
            }
            if (m.Large && m.F < 6) return;  // reply bubble not written yet
            // The reply bubble is drawn after the typing dots, so it overlaps the main bubble's
            // lower right.
            m.Shape(RoundRect(-0.5F, 1.6F, 11.5F, 8.4F, 3.6F), Solid(Color.White), null, 0.7F);
            m.Shape(Poly(6.5F, 9, 9.8F, 11.8F, 9.4F, 8.2F), Solid(Color.White), null, 0.7F);
            m.Stroke(Line(2.3F, 4.6F, 8.2F, 4.6F), Hex(0xCBD5E1), 0.6F);
            m.Stroke(Line(2.3F, 7, 6.2F, 7), Hex(0xCBD5E1), 0.6F);
        }

        private static void DrawTruck(MotifPen m)
        {
            // Road dashes are 3 long every 6 units and shift left 0.5 per frame. They start at −14
            // − scroll so a dash is already entering from the left, and both ends are clamped into
            // [−11, 11].
            float scroll = m.F * 0.5F;
            for (float x = -14 - scroll; x < 11; x += 6)
                m.Stroke(Line(Math.Max(-11, x), 10.7F,
                    Math.Max(-11, Math.Min(11, x + 3)), 10.7F), Hex(0x94A3B8), 0.6F);
            if (m.Large)
                for (int i = 0; i < 3; i++)
                {
                    // Speed lines wrap within a 6-unit band through the modulo, so they keep
                    // streaming behind the truck.
                    float px = -11 + (m.F * 1.5F + i * 4) % 6;
                    m.Stroke(Line(px - 3, -4 + i * 3, px - 0.5F, -4 + i * 3),
                        Color.FromArgb(150, m.C), 0.5F);
                }
            Func<RectangleF, Brush> crate = Shade(m.C);
            m.Shape(RoundRect(-11, -6.5F, 14.5F, 11.5F, 1.2F), crate, null, 0.7F);
            m.Shape(Poly(3.5F, -2.8F, 7.6F, -2.8F, 11, 1, 11, 5, 3.5F, 5),
                Linear(Hex(0xF1F5F9), Hex(0xCBD5E1), 90), null, 0.7F);
            m.Dot(Poly(5, -1.6F, 7.1F, -1.6F, 9.4F, 1.2F, 5, 1.2F), Hex(0x1E3A8A));
            m.Dot(RoundRect(-9, -3.6F, 9.5F, 1.2F, 0.5F), Color.FromArgb(110, 255, 255, 255));
            foreach (float wx in new[] { -6.5F, 6.5F })
            {
                m.Shape(Circle(wx, 6.2F, 2.8F), Solid(Hex(0x111827)), null, 0.7F);
                m.Dot(Circle(wx, 6.2F, 1.2F), Hex(0x9CA3AF));
                foreach (int s in new[] { 0, 90 })
                    m.Stroke(Move(Line(-2.2F, 0, 2.2F, 0), wx, 6.2F, m.F * 30 + s, 1),
                        Hex(0x6B7280), 0.4F);
            }
        }

        private static void DrawSpider(MotifPen m)
        {
            Color silk = Color.FromArgb(200, 0x9C, 0xA3, 0xAF);
            PointF c = new PointF(0, -3);
            // Eight spokes sit at 22.5° + k·45°, so none lies on an axis. The rings reuse these
            // angles, which makes them octagons through the spokes.
            double[] angs = Enumerable.Range(0, 8).Select(k => (k * 45 + 22.5) * Math.PI / 180).ToArray();
            foreach (double a in angs)
                m.Stroke(Line(c.X, c.Y, c.X + (float)(Math.Cos(a) * 11), c.Y + (float)(Math.Sin(a) * 11)), silk, 0.3F);
            foreach (float r in new[] { 3.4F, 6.6F, 9.8F })      // rings
            {
                GraphicsPath gp = new GraphicsPath();
                gp.AddPolygon(angs.Select(a => new PointF(c.X + (float)(Math.Cos(a) * r), c.Y + (float)(Math.Sin(a) * r))).ToArray());
                m.Stroke(gp, silk, 0.3F);
            }
            // t = sin²(π·F/Frames) is 0 at F=0 and peaks at 1 halfway through the cycle. This
            // moves the body from y=−1 down to y=6 and back.
            float t = (float)Math.Pow(Math.Sin(Math.PI * m.F / Frames), 2);
            float bodyCy = -1 + 7 * t;
            // The thread always runs from the top edge to just above the head, so it stretches
            // with the descent.
            m.Stroke(Line(0, -11, 0, bodyCy - 3), Color.FromArgb(230, 229, 231, 235), 0.35F);
            Color legc = Mix(m.C, Color.Black, 0.45F);
            // The leg bend flips sign each frame, so the legs twitch. Multiplying by s mirrors it
            // for the opposite side.
            float bend = m.F % 2 == 0 ? 0.6F : -0.6F;
            foreach (float s in new[] { -1F, 1 })
                for (int i = 0; i < 4; i++)
                {
                    float y = bodyCy - 0.6F + i * 0.9F;
                    // The two middle legs on each side reach 0.6 further than the outer pair.
                    float width = 3.4F + (i == 1 || i == 2 ? 0.6F : 0);
                    GraphicsPath leg = new GraphicsPath();
                    leg.AddLines(new[]
                    {
                        new PointF(s * 1.2F, y),
                        new PointF(s * width, y - 2.2F + i * 0.9F + bend * s),
                        new PointF(s * (width + 1.6F), y + 1.4F + i * 1.1F),
                    });
                    m.Stroke(leg, legc, 0.55F);
                }
            m.Shape(Ellipse(0, bodyCy + 1.9F, 2.5F, 3), Shade(m.C), null, 0.7F);
            m.Shape(Circle(0, bodyCy - 1.6F, 1.7F),
                Solid(Mix(m.C, Color.Black, 0.2F)), null, 0.7F);
            m.Dot(Circle(-0.6F, bodyCy - 1.9F, 0.4F), Color.White);
            m.Dot(Circle(0.6F, bodyCy - 1.9F, 0.4F), Color.White);
            m.Dot(Ellipse(0, bodyCy + 1.4F, 0.8F, 1.2F), Color.FromArgb(150, 0, 0, 0));
        }

        private static void DrawGreenFist(MotifPen m)
        {
            // The fist rises to −6 by F=3, slams down to +5 at F=5, then eases back to 1. The
            // table has twelve entries, so F must lie in 0–11.
            float dy = new float[] { 0, -2, -4, -6, 2, 5, 5, 5, 4, 3, 2, 1 }[m.F];
            m.Stroke(Line(-11, 10.6F, 11, 10.6F), Hex(0x78716C), 0.6F);
            if (m.F >= 5 && m.F <= 9)            // impact: ground ring and cracks
            {
                // wave counts 0–4 over the impact frames. The ring widens by 2.2 per step, and its
                // alpha falls from 230 to 50.
                int wave = m.F - 5;
                m.Stroke(Ellipse(0, 10.6F, 4 + wave * 2.2F, 0.9F + wave * 0.35F),
                    Color.FromArgb(230 - wave * 45, m.C), 0.55F);
                foreach (var (dx, ex, ey) in new[] { (-1.5F, -4.5F, 11.8F), (1.5F, 5F, 11.6F), (-3F, -8F, 11.2F) })
                    m.Stroke(Line(dx, 10.6F, ex, ey), Hex(0x57534E), 0.45F);
                for (int i = 0; i < 4; i++)      // flung pebbles
                {
                    // k goes from 0 to 1 over the impact. Pebbles spread outward from the centre,
                    // rise by up to 5 units, and fade to alpha 0 at k=1.
                    float k = wave / 4F, px = (i - 1.5F) * (2.5F + 4 * k);
                    m.Fill(RoundRect(px, 9 - 5 * k + (i % 2) * 1.5F, 1.1F, 1.1F, 0.2F),
                        Color.FromArgb((int)(220 * (1 - k)), 0xA8, 0xA2, 0x9E), true, null);
                }
            }
            Func<RectangleF, Brush> knucks = Shade(m.C);
            m.Shape(RoundRect(-6, dy - 4, 12, 9.5F, 2.6F), knucks, null, 0.7F);
            for (int i = 0; i < 4; i++)
                m.Shape(Circle(-4.4F + i * 2.95F, dy - 4.2F, 1.75F), knucks, null, 0.7F);
            // The thumb is a small rounded bar moved to the fist's left side and tilted by the 25
            // argument.
            m.Shape(Move(RoundRect(-2, -1.4F, 5, 2.8F, 1.4F), -6, dy, 25, 1), knucks, null, 0.7F);
            // These three dark lines separate the four knuckle circles.
            for (int i = 0; i < 3; i++)
                m.Stroke(Line(-2.95F + i * 2.95F, dy - 5, -2.95F + i * 2.95F, dy - 1.2F),
                    Color.FromArgb(120, 0, 0, 0), 0.4F);
            m.Stroke(Line(-6, dy + 1.4F, 6, dy + 1.4F), Color.FromArgb(90, 0, 0, 0), 0.35F);
            m.Shape(RoundRect(-4.6F, dy + 5, 9.2F, 6, 1.4F),
                Solid(Mix(m.C, Color.Black, 0.25F)), null, 0.7F);
        }

        private static void DrawWizardHat(MotifPen m)
        {
            Func<RectangleF, Brush> hat = Shade(m.C);
            m.Shape(Ellipse(0, 6, 10.6F, 2.8F), Solid(Mix(m.C, Color.Black, 0.3F)), null, 0.7F);
            m.Shape(Poly(-6.6F, 5.4F, 6.6F, 5.4F, 2.6F, -3.8F, 5.6F, -9.4F, -0.4F, -6.4F),
                hat, null, 0.7F);
            m.Dot(Poly(-5.6F, 3, 5.6F, 3, 6.3F, 4.8F, -6.3F, 4.8F), Hex(0xFACC15));
            m.Dot(Star(-1.6F, -1, 1.5F, 0), Hex(0xFDE68A));
            m.Dot(Star(2.4F, 1.1F, 1, 20), Hex(0xFDE68A));
            // The tip star's size pulses with Flicker[m.F], and its rotation advances 15° per
            // frame.
            float tip = 1.2F + 1.3F * Flicker[m.F];
            m.Fill(Star(5.8F, -9.6F, tip, m.F * 15), Color.White, true, m.C);
            for (int k = 0; k < 4; k++)          // sparkle particles drifting from the tip
            {
                // The four sparkles are staggered a quarter cycle apart. As u goes from 0 to 1
                // each sparkle climbs, swings sideways, shrinks from 1.8 to 0.5, and fades out.
                float u = (m.T + k / 4F) % 1;
                float px = 5.8F + (float)Math.Sin(2 * Math.PI * (u + k * 0.2)) * 2.4F - u * 3;
                float py = -9.6F - u * 3 + k % 2;
                Color col = k % 2 == 0 ? Mix(m.C, Color.White, 0.5F) : Hex(0xFDE68A);
                m.Fill(Star(px - 4 + k * 2, py + 2, 0.5F + 1.3F * (1 - u), k * 30 + m.F * 10),
                    Color.FromArgb((int)(255 * (1 - u)), col), true, m.C);
            }
        }
    }
}
