/*
 * Draws a set of small animated icon motifs, one static method per motif, each painting into the
 * MotifPen it is given. Each method reads the pen's frame index F, its cycle phase T, its accent
 * colour C and, for some, its Large flag, and uses them to choose positions, sizes and which
 * pieces appear. Calls run in painting order, so a shape drawn later covers the ones drawn before
 * it. The methods share no fields, and each rebuilds every path and brush on each call.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;

namespace SensiSync.Core
{
    internal static partial class CursorArt
    {
        /// <summary>
        /// Shows a box with a mast and a wire down to a ground rod. Frames 0 to 2 show only this
        /// scene. Frames 3 to 5 flash a bolt at the mast tip, frames 6 to 9 move a spark along the
        /// route, and from frame 10 on two rings widen by 1.6 per frame at the rod.
        /// </summary>
        static void DrawSpda(MotifPen m)
        {
            m.Shape(RoundRect(-7.5f, 1f, 15f, 9.5f, 0.8f), Linear(Hex(0xCBD5E1), Hex(0x64748B), 90), null, 0.7f);
            foreach (float sx in new[] { -4.5f, 0f, 4.5f })
                m.Dot(RoundRect(sx - 1.2f, 3.2f, 2.4f, 2.6f, 0.3f), Hex(0x1E293B));
            m.Shape(RoundRect(-0.7f, -8.5f, 1.4f, 9.8f, 0.5f), SteelBrush(), null, 0.7f);
            m.Shape(Circle(0f, -9f, 1.5f), SteelBrush(), null, 0.7f);
            var bar = new GraphicsPath();
            bar.AddLines(new PointF[] { new PointF(0.7f, 0.8f), new PointF(8.8f, 0.8f), new PointF(8.8f, 10.4f) });
            m.Stroke(bar, Hex(0x94A3B8), 0.55f);
            // Three dashes, each shorter than the last, are centred on the wire end at x 8.8, so a
            // span of 4.4 runs from 6.6 to 11.0.
            foreach ((float span, float yy) in new[] { (4.4f, 10.6f), (2.8f, 11.6f), (1.2f, 12.6f) })
                m.Stroke(Line(8.8f - span / 2, yy, 8.8f + span / 2, yy), Hex(0x94A3B8), 0.5f);
            int f = m.F;
            if (f >= 3 && f <= 5) // lightning strikes the mast
            {
                // Frame 4 gets the larger bolt scale (0.48 against 0.42) and the larger glow
                // radius (4 against 2.8), so the flash peaks in the middle of its three frames.
                m.Shape(Move(Bolt(), 5.4f, -10.7f, 69, f == 4 ? 0.48f : 0.42f),
                    Solid(Color.White), m.C, 0.5f, m.C);
                m.Fill(Circle(0f, -9f, f == 4 ? 4f : 2.8f), Color.FromArgb(150, m.C), false, m.C);
            }
            else if (f >= 6 && f <= 9) // spark running down the mast and along the wire
            {
                // d is the distance along a 27.5-unit route: 9.8 down the mast from y -9 to 0.8,
                // then 8.1 along the wire to x 8.8, then 9.6 down to y 10.4. For frame 8, d is
                // 18.33, which is past 17.9, so the spark sits at (8.8, 1.23).
                float d = 27.5f * (f - 6) / 3f;
                PointF pos = d < 9.8f ? new PointF(0, -9 + d)
                           : d < 17.9f ? new PointF(d - 9.8f, 0.8f)
                           : new PointF(8.8f, 0.8f + (d - 17.9f));
                m.Fill(Circle(pos.X, pos.Y, 1.7f), Color.White, true, m.C);
            }
            else if (f >= 10) // discharge rings at the ground rod
                for (int i = 0; i < 2; i++)
                    m.Stroke(Ellipse(8.8f, 11.4f, 2.6f + (f - 10 + i) * 1.6f, 0.7f + i * 0.3f),
                             Color.FromArgb(200 - i * 70, m.C), 0.45f);
        }

        /// <summary>
        /// Eight switches sit in two columns of four. Switch i is on once F passes i, so one more
        /// switch flips on each frame.
        /// </summary>
        static void DrawPanel(MotifPen m)
        {
            m.Shape(RoundRect(-9f, -11f, 18f, 22f, 1.4f), Linear(Hex(0xE5E7EB), Hex(0x9CA3AF), 90), null, 0.7f);
            m.Dot(RoundRect(-7.2f, -8.6f, 14.4f, 17.6f, 0.8f), Hex(0x1F2937));
            for (int i = 0; i < 8; i++)
            {
                int col = i % 2;
                float x = col == 0 ? -5.8f : 1f;
                // Integer division gives the row 0 to 3. For i = 5 this is column 1, row 2, at y
                // 0.8.
                float y = -7.4f + (i / 2) * 4.1f;
                bool on = i < m.F;
                m.Dot(RoundRect(x, y, 4.8f, 3.2f, 0.5f), Hex(0xF3F4F6));
                // The knob sits near the top of its slot when on and near the bottom when off.
                m.Dot(RoundRect(x + 1.7f, on ? y + 0.35f : y + 1.65f, 1.4f, 1.2f, 0.3f),
                      on ? m.C : Hex(0x6B7280));
            }
            bool bright = m.F >= 8 && m.F % 2 == 0;
            // The cast to Color? gives both branches one type, so null is passed in place of the
            // accent while the lamp is dark. The lamp is lit only on even frames from 8 on.
            m.Fill(Circle(6.6f, -9.8f, 0.9f), bright ? m.C : Hex(0x374151), true, bright ? m.C : (Color?)null);
        }

        static void DrawMultimeter(MotifPen m)
        {
            m.Shape(RoundRect(-8f, -11f, 16f, 22f, 2.6f), Shade(m.C), null, 0.7f);
            m.Dot(RoundRect(-6.4f, -9.4f, 12.8f, 18.8f, 1.4f), Hex(0x374151));
            m.Dot(RoundRect(-5f, -8f, 10f, 5.4f, 0.6f), Hex(0xB7C49A));
            m.Dot(Move(TextPath("220", 3.6f, 1f), -0.6f, -6.1f, 0f, 1f), Hex(0x1F2937));
            // If Wave stays within -1 to 1, this gives 2 to 8 segments; a mid value of 0.5 rounds
            // to 5. Eight segments at a spacing of 1.05 end at x 3.75, inside the display.
            int bars = 2 + (int)Math.Round(6f * (0.5f + 0.5f * Wave(m.F, 1f)));
            for (int i = 0; i < bars; i++)
                m.Dot(RoundRect(-4.3f + i * 1.05f, -4.1f, 0.7f, 0.9f, 0.1f), Hex(0x1F2937));
            // Four dial marks sit at radius 4.4 around the dial centre (0, 2.4). With y growing
            // downward, these negative angles put them on the upper arc.
            foreach (int k in new[] { -150, -110, -70, -30 })
            {
                double ang = k * Math.PI / 180.0;
                m.Dot(Circle((float)Math.Cos(ang) * 4.4f, 2.4f + (float)Math.Sin(ang) * 4.4f, 0.4f), Hex(0xE5E7EB));
            }
            m.Dot(Circle(0f, 2.4f, 3.2f), Hex(0x6B7280));
            // Integer division moves the needle only once every three frames. Frames 0 to 2 point
            // at -150°, frames 3 to 5 at -110°, and frames 9 to 11 at -30°, matching the marks.
            double needleAngle = (-150 + 40 * (m.F / 3)) * Math.PI / 180.0;
            m.Stroke(Line(0f, 2.4f, (float)Math.Cos(needleAngle) * 2.8f, 2.4f + (float)Math.Sin(needleAngle) * 2.8f), Color.White, 0.7f);
            for (int i = 0; i < 3; i++)
            {
                float x = -3.6f + i * 3.6f;
                m.Dot(Circle(x, 7.4f, 1.2f), Hex(0x9CA3AF));
                // The middle jack is dark and the two outer ones are red.
                m.Dot(Circle(x, 7.4f, 0.7f), Hex(i == 1 ? 0x111827 : 0xEF4444));
            }
        }

        /// <summary>
        /// Leg gives the tower's half-width at height y, growing linearly from 1.1 at y -10 to 5.4
        /// at y 11. The cross-bracing uses it to meet the slanted legs. Two sagging lines each
        /// carry two moving dots.
        /// </summary>
        static void DrawTower(MotifPen m)
        {
            // transmission tower
            float Leg(float y) => 1.1f + 4.3f * (y + 10f) / 21f;
            Func<RectangleF, Brush> pole = Linear(Hex(0xCBD5E1), Hex(0x64748B), 90);
            m.Shape(Poly(-1.6f, -10f, -0.6f, -10f, -4.6f, 11f, -6.2f, 11f), pole, null, 0.7f);
            m.Shape(Poly(0.6f, -10f, 1.6f, -10f, 6.2f, 11f, 4.6f, 11f), pole, null, 0.7f);
            m.Shape(Poly(-1.6f, -10f, 0f, -11.8f, 1.6f, -10f), pole, null, 0.7f);
            m.Shape(RoundRect(-8.6f, -7.4f, 17.2f, 1.2f, 0.3f), pole, null, 0.7f);
            m.Shape(RoundRect(-7f, -2.6f, 14f, 1.1f, 0.3f), pole, null, 0.7f);
            // Steps of 5.25 give four bays, starting at -10, -4.75, 0.5 and 5.75. These are exact
            // in binary, so the loop stops after the fourth.
            for (float y = -10f; y < 11f; y += 5.25f)
            {
                // The two strokes cross in an X from one leg to the opposite leg of the next bay.
                m.Stroke(Line(-Leg(y), y, Leg(y + 5.25f), y + 5.25f), Hex(0x94A3B8), 0.35f);
                m.Stroke(Line(Leg(y), y, -Leg(y + 5.25f), y + 5.25f), Hex(0x94A3B8), 0.35f);
            }
            foreach ((float ix, float iy) in new[] { (-8.1f, -6.2f), (8.1f, -6.2f), (-6.5f, -1.5f), (6.5f, -1.5f) })
                m.Dot(RoundRect(ix - 0.45f, iy, 0.9f, 2.2f, 0.3f), Hex(0x93C5FD));
            foreach ((float x0, float y0) in new[] { (-4f, 8.1f), (0.7f, 6.5f) })
            {
                // x swings about x0 by the sine of the point index. The index-driven y is used
                // only to scale the vertical offset n, and the returned Y is y0 plus that offset.
                Func<int, PointF> ropePoint = i =>
                {
                    double x = x0 + (float)Math.Sin(i / 22.0 * 2 * Math.PI * 1.75 - Math.PI * 0.12);
                    double y = -9.9 + 19.8 * i / 22.0;
                    double n = 0.25 + Math.Cos(((11.5 - y) / 11.9) * Math.PI * 0.5) * 1.8;
                    return new PointF((float)x, y0 + (float)(x0 < 0 ? x : -x) * (float)n * 0.24f);
                };
                var rope = new GraphicsPath();
                rope.AddLines(Enumerable.Range(0, 23).Select(ropePoint).ToArray());
                m.Stroke(rope, Hex(0xCBD5E1), 0.4f);
                // Maps a horizontal position to the nearest rope sample index. For example, v = 0
                // gives round(10.89) = 11.
                float RopeY(float v) => ropePoint((int)Math.Round((v + 10) / 20.2 * 22.0)).Y;
                for (int i = 0; i < 2; i++)
                {
                    // Each line carries two dots half a cycle apart, and the line at x0 0.7 is
                    // shifted a further quarter cycle. Each dot sweeps v from -11 to 11 once per T
                    // cycle.
                    float v = -11f + 22f * ((m.T + i * 0.5f + (x0 > -1f ? 0.25f : 0f)) % 1f);
                    m.Fill(Circle(v, RopeY(v), 1.1f), Color.White, true, m.C);
                }
            }
        }

        /// <summary>
        /// Three orbit ellipses are turned by 0, 60 and 120 degrees. Each electron is placed on the
        /// unturned ellipse and then given the same turn, so it stays on its own orbit.
        /// </summary>
        static void DrawAtom(MotifPen m)
        {
            Color halo = Mix(m.C, Color.White, 0.25f);
            for (int i = 0; i < 3; i++)
                m.Stroke(Move(Ellipse(0f, 0f, 10.5f, 3.9f), 0, 0, i * 60, 1), halo, 0.75f);
            Color c = m.C;
            m.Shape(Circle(0f, 0f, 2.9f),
                rc =>
                {
                    var p = new GraphicsPath();
                    // The gradient path is inflated by 0.5 past the circle's bounds, so the outer
                    // colour reaches the very edge of the nucleus.
                    p.AddEllipse(RectangleF.Inflate(rc, 0.5f, 0.5f));
                    var b = new PathGradientBrush(p);
                    b.CenterColor = Color.White;
                    b.SurroundColors = new[] { c };
                    return b;
                }, null, 0.7f, c);
            for (int i = 0; i < 3; i++)
            {
                // The middle electron runs the other way, and the i/3 term spaces the three
                // electrons a third of a turn apart.
                double a = 2 * Math.PI * (m.T * (i == 1 ? -1 : 1) + i / 3.0);
                m.Fill(Move(Circle((float)Math.Cos(a) * 10.5f, (float)Math.Sin(a) * 3.9f, 1.6f), 0, 0, i * 60, 1),
                    Color.White, true, c);
            }
        }

        static void DrawEqualizer(MotifPen m)
        {
            // The bars fade from a hue-shifted peak colour at the top to the accent colour at the
            // bottom.
            Color peak = HueShift(m.C, 40);
            for (int i = 0; i < 5; i++)
            {
                float speed = i % 2 == 0 ? 1f : 2f;
                // Even bars move at speed 1 and odd bars at speed 2, and the phase i*1.3 keeps
                // neighbouring bars out of step. Each bar's base stays on y 10.
                float hh = 5f + 14f * (0.5f + 0.5f * Wave(m.F, speed, i * 1.3f));
                float x = -10.2f + i * 4.3f;
                m.Shape(RoundRect(x, 10f - hh, 3.4f, hh, 0.8f), Linear(peak, m.C, 90), null, 0.7f, m.C);
                // cap above the bar
                m.Dot(RoundRect(x, 8.3f - hh, 3.4f, 1.1f, 0.4f), Color.White);
            }
            // A translucent baseline is drawn just under the bars.
            m.Stroke(Line(-11f, 10.8f, 11f, 10.8f), Color.FromArgb(160, m.C), 0.6f);
        }

        static void DrawBubbles(MotifPen m)
        {
            Color inner = Mix(m.C, Color.White, 0.35f);
            for (int i = 0; i < 6; i++)
            {
                // Each of the six bubbles is a sixth of a cycle ahead of the one before it.
                float t = (m.T + i / 6f) % 1f;
                // i*7%5 yields 0, 2, 4, 1, 3, 0, which gives radii of 1.7, 3.1, 4.5, 2.4, 3.8 and
                // 1.7.
                float r = 1.7f + (i * 7 % 5) * 0.7f;
                // Precedence makes this ((i*5)%6)*3, so the bubbles rest at x offsets 0, 15, 12,
                // 9, 6 and 3 from -7.5, each swaying ±1.5.
                float xv = -7.5f + i * 5 % 6 * 3f + 1.5f * (float)Math.Sin(2 * Math.PI * (t * 2 + i * 0.3));
                // The centre rises from 10 - r, with the bubble resting on y 10, to -9 over one
                // cycle.
                float yy = 10f - r - t * (19f - r);
                // Opacity drops linearly over the last 15% of the cycle; for example, t = 0.925
                // gives half strength.
                float fade = t > 0.85f ? (1f - t) / 0.15f : 1f;
                m.Shape(Circle(xv, yy, r), Solid(Color.FromArgb((int)(95 * fade), m.C)),
                    Color.FromArgb((int)(255 * fade), inner), 0.42f);
                m.Dot(Circle(xv - r * 0.35f, yy - r * 0.38f, r * 0.27f), Color.FromArgb((int)(230 * fade), 255, 255, 255));
            }
        }

        /// <summary>
        /// The flake turns 5° per frame. On each of the six arms, the inner Move places and tilts a
        /// short branch by ±42° at y -5.8, and the outer Move turns it with its arm.
        /// </summary>
        static void DrawSnowflake(MotifPen m)
        {
            float spin = m.F * 5;
            Func<RectangleF, Brush> ice = Linear(Color.White, Mix(m.C, Color.White, 0.15f), 90);
            Color rim = Mix(m.C, Color.Black, 0.5f);
            for (int i = 0; i < 6; i++)
            {
                float a = spin + i * 60;
                m.Shape(Move(RoundRect(-0.75f, -10.6f, 1.5f, 10.6f, 0.7f), 0, 0, a, 1), ice, rim, 0.4f);
                foreach (float d in new[] { -42f, 42f })
                    m.Shape(Move(Move(RoundRect(-0.55f, -3.8f, 1.1f, 3.8f, 0.5f), 0, -5.8f, d, 1), 0, 0, a, 1),
                        ice, rim, 0.4f);
            }
            m.Shape(Circle(0f, 0f, 2.3f), ice, rim, 0.4f);
            // orbiting star
            double o = (spin + m.F / 2 * 60 - 90) * Math.PI / 180.0;
            // F/2 is integer division, so the star jumps 60° every two frames on top of the
            // flake's own spin. The -90 starts it at the top, and the star itself turns 15° per
            // frame.
            m.Fill(Star((float)Math.Cos(o) * 10.5f, (float)Math.Sin(o) * 10.5f, 2.2f, m.F * 15),
                Color.White, true, m.C);
        }

        /// <summary>
        /// Three groups of four arcs sit 120° apart and turn 30° per frame. Each inner arc is
        /// smaller, starts 38° further on and is 40 alpha fainter, and neighbours alternate between
        /// the accent and its 60° hue shift.
        /// </summary>
        static void DrawPortal(MotifPen m)
        {
            Color shifted = HueShift(m.C, 60);
            m.Shape(Circle(0f, 0f, 10.6f), Solid(Hex(0x0B0820)), m.C, 0.9f, m.C);
            float spin = m.F * 30;
            for (int r = 0; r < 3; r++)
                for (int i = 0; i < 4; i++)
                {
                    // The outer radii are 9.8, 7.6, 5.4 and 3.2, each arc 1.5 thick.
                    float ro = 9.8f - i * 2.2f;
                    m.Fill(Sector(0f, 0f, ro, ro - 1.5f, spin + r * 120 + i * 38, 80),
                        Color.FromArgb(230 - i * 40, (r + i) % 2 == 0 ? m.C : shifted), true);
                }
            // spiraling entering points
            for (int i = 0; i < 4; i++)
            {
                // Over one cycle each particle turns 400° while its radius shrinks from 10 to 0,
                // its size from 1.2 to 0.5 and its alpha from 255 to 102.
                float u = (m.T + i / 4f) % 1f;
                double ang = (u * 400 + i * 90) * Math.PI / 180.0;
                float rr = 10f * (1 - u);
                m.Fill(Circle((float)Math.Cos(ang) * rr, (float)Math.Sin(ang) * rr, 0.5f + 0.7f * (1 - u)),
                    Color.FromArgb((int)(255 * (1 - u * 0.6f)), 255, 255, 255), true);
            }
            m.Fill(Circle(0f, 0f, 1.8f + 0.7f * (0.5f + 0.5f * Wave(m.F, 2f))), Color.White, true, m.C);
        }

        static void DrawChart(MotifPen m)
        {
            m.Shape(RoundRect(-11f, -10f, 22f, 20f, 2.2f), Linear(Color.White, Hex(0xE2E8F0), 90), null, 0.7f);
            float[] target = { 5.5f, 8.5f, 11f, 14.5f };
            for (int i = 0; i < target.Length; i++)
            {
                // Bar i starts growing at frame 1.2*i and reaches full height 3.5 frames later. At
                // F = 3 the grow values are 0.86, 0.51 and 0.17, and bar 3 is negative and clamped
                // to 0.
                float grow = Math.Max(0f, Math.Min(1f, (m.F - i * 1.2f) / 3.5f));
                // Later bars start later, so once one bar has not begun, none after it has, and
                // the loop can stop.
                if (grow <= 0) break;
                float hh = target[i] * grow;
                // The lightening amount steps 0.36, 0.24, 0.12 and 0 across the bars.
                m.Dot(RoundRect(-8.2f + i * 4.3f, 7.5f - hh, 3.2f, hh, 0.5f),
                      Mix(m.C, Color.White, 0.36f - i * 0.12f));
            }
            m.Stroke(Line(-9.5f, 7.6f, 9.5f, 7.6f), Hex(0x94A3B8), 0.4f);
            // The trend line and arrowhead appear only from frame 6 on, after most bars have
            // grown.
            if (m.F < 6)
                return;
            var line = new GraphicsPath();
            line.AddLines(new[] { new PointF(-8.5f, 2.4f), new PointF(-6.6f, 0.6f), new PointF(-2.3f, -2.4f),
                                  new PointF(2f, -4.9f), new PointF(7.6f, -9.4f) });
            m.Stroke(line, Hex(0x111827), 0.75f);
            m.Dot(Poly(9.8f, -11.2f, 5.6f, -10.6f, 9.1f, -7f), Hex(0x111827));
        }

        static void DrawCoin(MotifPen m)
        {
            // The coin turns about its vertical axis once per T cycle. At T = 0.25, cs is 0, so
            // the width is held at its 0.12 floor and the lean is 1.6, showing mostly the dark
            // edge ellipse behind it.
            double a = 2 * Math.PI * m.T;
            float cs = (float)Math.Cos(a);
            float w = Math.Max(0.12f, Math.Abs(cs));
            float lean = 1.6f * (float)Math.Sin(a);
            m.Shape(Ellipse(lean, 0f, 9.6f * w + Math.Abs(lean) * 0.25f, 9.6f),
                Solid(Mix(m.C, Color.Black, 0.4f)), null, 0.7f);
            m.Shape(Ellipse(0f, 0f, 9.6f * w, 9.6f),
                Linear(Mix(m.C, Color.White, 0.5f), Mix(m.C, Color.Black, 0.25f), 60), null, 0.7f, m.C);
            if (w > 0.35f)
            {
                m.Stroke(Ellipse(0f, 0f, 7.6f * w, 7.6f), Color.FromArgb(150, Mix(m.C, Color.Black, 0.35f)), 0.5f);
                // The rim ring and symbol appear only once the face is wider than 0.35 of full.
                // The width passed carries the sign of cs, so the symbol is mirrored while the
                // back faces.
                m.Dot(TextPath("$", 11f, cs < 0 ? -w : w), Mix(m.C, Color.Black, 0.45f));
            }
            // The glint shows only when the coin is within about 18° of facing front or back.
            if (Math.Abs(cs) > 0.95f)
                m.Fill(Star(5.2f, -5.2f, 2.4f, 15), Color.White, true, Color.White);
        }

        static void DrawBriefcase(MotifPen m)
        {
            // With alternate fill, the inner rounded rectangle nested in the outer one cuts a
            // hole, which forms the handle's loop.
            var handle = new GraphicsPath(FillMode.Alternate);
            handle.AddPath(RoundRect(-4.2f, -10.5f, 8.4f, 5.6f, 2f), false);
            handle.AddPath(RoundRect(-2.6f, -9f, 5.2f, 4f, 1.2f), false);
            m.Shape(handle, Solid(Mix(m.C, Color.Black, 0.35f)), null, 0.7f);
            // The body is drawn after the handle, so its top edge at y -6 covers the handle's
            // lower end.
            m.Shape(RoundRect(-11f, -6f, 22f, 15.5f, 2.4f), Shade(m.C), null, 0.7f);
            m.Stroke(Line(-11f, -0.4f, 11f, -0.4f), Color.FromArgb(120, 0, 0, 0), 0.5f);
            foreach (float lx in new[] { -6.5f, 6.5f })
                m.Dot(RoundRect(lx - 0.8f, -6f, 1.6f, 15.5f, 0.3f), Color.FromArgb(70, 0, 0, 0));
            m.Dot(RoundRect(-2.4f, -2f, 4.8f, 3.4f, 0.8f), Hex(0xFDE68A));
            m.Dot(RoundRect(-0.8f, -1.2f, 1.6f, 1.6f, 0.3f), Hex(0xB45309));
            // For the first 60% of the cycle a spinning sparkle slides across the top from x -9 to
            // 9.
            if (m.T < 0.6f)
                m.Fill(Star(-9f + 18f * m.T / 0.6f, -5.6f, 1.9f, m.F * 20), Color.White, true, Hex(0xFDE68A));
        }

        static void DrawMail(MotifPen m)
        {
            float u = m.T;
            // The letter is drawn before the envelope, so the envelope body covers whatever part
            // has slid below y -7. It travels from y -15 to -3 over the first half of the cycle.
            if (m.Large && u < 0.5f) // a letter sliding down into the envelope
            {
                float d = -15f + 12f * (u / 0.5f);
                m.Shape(RoundRect(-6.5f, d, 13f, 9f, 0.8f), Solid(Color.White), null, 0.7f);
                for (int i = 0; i < 2; i++)
                {
                    float yy = d + 2.4f + i * 2.2f;
                    // Text lines are drawn only while they are still above the envelope's top
                    // edge.
                    if (yy < -7.6f)
                        m.Stroke(Line(-4.5f, yy, 4.5f - i * 2f, yy), Hex(0x94A3B8), 0.4f);
                }
            }
            m.Shape(RoundRect(-11f, -7f, 22f, 15f, 1.8f), Linear(Color.White, Hex(0xE2E8F0), 90), null, 0.7f);
            var flap = new GraphicsPath();
            flap.AddLines(new[] { new PointF(-10.6f, -6.4f), new PointF(0f, 1.6f), new PointF(10.6f, -6.4f) });
            m.Stroke(flap, Hex(0x64748B), 0.55f);
            m.Stroke(Line(-10.6f, 7.4f, -3.6f, 1.6f), Hex(0xCBD5E1), 0.4f);
            m.Stroke(Line(10.6f, 7.4f, 3.6f, 1.6f), Hex(0xCBD5E1), 0.4f);
            // During the slide the large version leaves out the badge. The small version always
            // shows it.
            if (m.Large && u < 0.5f)
                return;
            float r = 0.5f + 0.5f * Wave(m.F, 2f);
            m.Shape(Circle(8.4f, -7.4f, 3.3f + 0.7f * r), Solid(m.C), null, 0.7f, m.C);
            m.Dot(Move(TextPath("1", 4.6f, 1f), 8.4f, -7.3f, 0, 1), Color.White);
        }

        static void DrawCalendar(MotifPen m)
        {
            m.Shape(RoundRect(-10f, -8f, 20f, 18.5f, 2f), Solid(Color.White), null, 0.7f);
            // The header is a rounded rectangle, and the plain strip drawn next squares off its
            // lower rounded corners.
            m.Shape(RoundRect(-10f, -8f, 20f, 6f, 2f), Solid(m.C), null, 0.7f);
            var bar = new GraphicsPath();
            bar.AddRectangle(new RectangleF(-10f, -4.5f, 20f, 2.5f));
            m.Shape(bar, Solid(m.C), null, 0.7f);
            m.Stroke(Line(-4f, -5f, 4f, -5f), Color.FromArgb(170, 255, 255, 255), 0.7f);
            foreach (float kx in new[] { -5.5f, 5.5f })
                m.Shape(RoundRect(kx - 1f, -10.8f, 2f, 4.6f, 1f), SteelBrush(), null, 0.7f);
            int f = m.F;
            // Frames cells sit four to a row, and the cell matching F is highlighted. For example,
            // i = 6 is column 2, row 1, at (0.2, 2.9).
            for (int i = 0; i < Frames; i++)
            {
                float cx = -8.4f + (i % 4) * 4.3f;
                float cy = -0.5f + (i / 4) * 3.4f;
                m.Dot(RoundRect(cx, cy, 3.3f, 2.5f, 0.5f), i == f ? m.C : Hex(0xE2E8F0));
            }
            if (!m.Large)
                return;
            // The check mark uses the same cell formula, so it lands inside the highlighted cell.
            float checkX = -8.4f + (f % 4) * 4.3f;
            float checkY = -0.5f + (f / 4) * 3.4f;
            var check = new GraphicsPath();
            check.AddLines(new[] { new PointF(checkX + 0.8f, checkY + 1.3f), new PointF(checkX + 1.5f, checkY + 2f), new PointF(checkX + 2.6f, checkY + 0.5f) });
            m.Stroke(check, Color.White, 0.45f);
        }

        static void DrawTarget(MotifPen m)
        {
            m.Shape(Circle(0f, 1f, 10f), Solid(Color.White), null, 0.7f);
            m.Shape(Circle(0f, 1f, 7.6f), Solid(m.C), null, 0.7f);
            m.Shape(Circle(0f, 1f, 5.2f), Solid(Color.White), null, 0.7f);
            m.Shape(Circle(0f, 1f, 2.8f), Solid(m.C), null, 0.7f);
            int f = m.F;
            // On the large version the arrow starts 13 units up and to the right at frame 0 and
            // reaches the target at frame 4. The small version keeps it in place.
            float away = m.Large ? Math.Max(0f, (4 - f) / 4f) : 0f;
            // rel makes the shaft wobble from frame 5, fading from 1 to 0 at frame 11. sin(f*π/2)
            // cycles through 0, 1, 0 and -1, so frame 5 tilts to -39° and frame 7 to -49°. The
            // small version wobbles ±3° by frame.
            float rel = m.Large ? (f >= 5 ? (11 - f) / 6f : 0f) : 0.5f;
            float ang = -45f + 6f * (float)Math.Sin(f * Math.PI / 2) * rel;
            float x = away * 13f, yy = 1f - away * 13f;
            // The shaft, fletching and tip share one offset and angle, so they move as a single
            // arrow.
            m.Shape(Move(RoundRect(0f, -0.55f, 13f, 1.1f, 0.5f), x, yy, ang, 1), Solid(Hex(0x1F2937)), null, 0.7f);
            m.Shape(Move(Poly(9.5f, 0f, 12.8f, -3.2f, 14.6f, -3.2f, 12.4f, 0f, 14.6f, 3.2f, 12.8f, 3.2f), x, yy, ang, 1), Solid(m.C), null, 0.7f);
            m.Shape(Move(Poly(-1.2f, 0f, 1.6f, -1.1f, 1.6f, 1.1f), x, yy, ang, 1), SteelBrush(), null, 0.7f);
            // A white ring flashes at the hit on frames 4 and 5, with radius 3.6 and then 6.2.
            if (m.Large && f >= 4 && f <= 5)
                m.Stroke(Circle(0f, 1f, 3.6f + (f - 4) * 2.6f), Color.FromArgb(220, Color.White), 0.6f);
        }
    }
}
