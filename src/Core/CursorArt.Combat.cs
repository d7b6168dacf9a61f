/*
 * Draws the combat-themed animated cursor glyphs. Each routine appends paths to a Glyph with g.Add
 * in back-to-front order, and tags each one with a Part layer, a brush, and an optional stroke
 * color and width. All motion comes from the frame index f alone, through sine waves of f/Frames,
 * lookups into Flicker, or per-frame tables, so a given f always gives the same frame. Shared path
 * helpers such as Move, RoundRect, Circle, Ring and AddArrow build the shapes, and several
 * routines set g.Hot to a fixed point.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SensiSync.Core
{
    // Animated cursor art: each Add* method draws one frame f (0..Frames-1)
    // of a cursor glyph, tinted with the wheel color c.
    internal static partial class CursorArt
    {
        // Scope: dim circular backing, dark ring with white edge, four finder
        // ticks with rim dots, and a pulsing colored center dot.
        private static void AddScope(Glyph g, float cx, float cy, float s, Color c, int f)
        {
            Color hudLine = Hex(0x0B0D10);
            g.Add(Circle(cx, cy, 12.2f * s),
                  Part.FxBack, Solid(Color.FromArgb(34, 20, 40, 60)));
            g.Add(Ring(cx, cy, 13.2f * s, 12f * s), Part.Shape,
                  Solid(hudLine), Color.FromArgb(220, 255, 255, 255),
                  0.45f).NoGlow = true;
            // Four finder ticks (N/E/S/W) hugging the rim
            for (int t = 0; t < 360; t += 90)
            {
                // The tick spans 7.6 to 12.4 from the center along its own axis, so after rotation
                // by t it sits on the ring band between radii 12 and 13.2.
                g.Add(Move(RoundRect(7.6f, -1f, 4.8f, 2f, 0.3f), cx, cy, t, s), Part.Shape,
                      Solid(hudLine), Color.FromArgb(220, 255, 255, 255), 0.45f).NoGlow = true;
                // A thinner hairline runs inward from 2.3 to 7.7, and the two dots below sit on it
                // at 4.2 and 6.1.
                g.Add(Move(RoundRect(2.3f, -0.35f, 5.4f, 0.7f, 0.2f), cx, cy, t, s), Part.Shape,
                      Solid(hudLine), Color.FromArgb(220, 255, 255, 255), 0.3f).NoGlow = true;
                foreach (float m in new[] { 4.2f, 6.1f })
                    g.Add(Move(Circle(m, 0f, 0.55f), cx, cy, t, s), Part.Shape,
                          Solid(hudLine), Color.FromArgb(220, 255, 255, 255), 0.3f).NoGlow = true;
            }
            // Pulsing colored center dot
            float b = 0.5f + 0.5f * (float)Math.Sin(2 * Math.PI * f / Frames);
            // b swings between 0 and 1 once per loop, so the radius runs from 1.1s to 1.65s; at f
            // = 0, b = 0.5 and the radius is 1.375s.
            g.Add(Circle(cx, cy, (1.1f + 0.55f * b) * s), Part.Dot, Solid(c), null, null, c);
            g.Hot = new PointF(cx, cy);
        }

        // Saber: flickering colored bloom backing, white blade core, metal
        // guard and ridged grip, and a hilt dot.
        private static void AddSaber(Glyph g, PointF origin, float angle, float s,
                                     float shift, Color c, int f)
        {
            GraphicsPath Place(GraphicsPath p)
            {
                // Move is called here only for its effect on p, so the shift is applied along the
                // blade's own axis before the rotation by angle and the scaling by s.
                if (shift != 0) Move(p, -shift, 0, 0, 1);
                return Move(p, origin.X, origin.Y, angle, s);
            }
            // A flick of 1 gives a bloom alpha of 70 + 70 = 140 and a half-height of 2.4 + 0.7 =
            // 3.1.
            float flick = Flicker[f];
            // Bloom backing: width and alpha follow the flicker
            g.Add(Place(RoundRect(-1.2f, -(2.4f + flick * 0.70f), 15.8f,
                  (2.4f + flick * 0.70f) * 2f, 2.4f + flick * 0.7f)), Part.FxBack,
                  Solid(Color.FromArgb((int)(70f + 70f * flick), c)));
            // White blade core + dark metal guard and grip
            g.Add(Place(RoundRect(0f, -1.15f, 14.6f, 2.3f, 1.15f)), Part.Shape,
                  Solid(Color.White), c, 0.85f, c);
            Color metal = Hex(0x111111);
            g.Add(Place(RoundRect(14.2f, -1.9f, 1.5f, 3.8f, 0.4f)), Part.Shape,
                  Solid(Hex(0x9AA3AF)), metal, 0.6f);
            g.Add(Place(RoundRect(15.4f, -1.6f, 8.2f, 3.2f, 0.7f)), Part.Shape,
                  Linear(Hex(0xD1D5DB), Hex(0x4B5563), 90), metal, 0.6f);
            foreach (float lx in new[] { 17.4f, 18.8f, 20.2f, 21.6f })
                g.Add(Place(Line(lx, -1.6f, lx, 1.6f)), Part.Line, null,
                      Hex(0x1F2937), 0.45f * s + 0.1f);
            // Hilt dot
            g.Add(Place(Circle(16.3f, 0f, 0.6f)), Part.Dot, Solid(Hex(0xE11D48)));
        }

        // Fire arrow: flame teardrops drifting off the tail behind a classic
        // arrow with an ember-to-wheel-color gradient.
        private static void AddFireArrow(Glyph g, Color c, int f)
        {
            PointF origin = new PointF(7, 8);
            Color ember = Hex(0xFFE066);
            PointF[] drifts = {
                new PointF(7.3f, 8.6f), new PointF(7, 12), new PointF(7, 17),
                new PointF(7, 22), new PointF(10.6f, 11.8f), new PointF(14.4f, 15.6f),
                new PointF(18.4f, 19.6f)
            };
            for (int i = 0; i < drifts.Length; i++)
            {
                // Flame length breathes in and out, phase-staggered per flame
                float len = 4.6f + 3.4f * (0.5f + 0.5f * (float)Math.Sin(2 * Math.PI * f / Frames * (1 + i % 3) + i * 1.7));
                PointF d = drifts[i];
                // Coordinates here are fixed at scale 1, and every flame is tilted by -28 degrees.
                g.Add(Move(Teardrop(3.4f, len), d.X, d.Y, -28f, 1), Part.FxBack,
                      Linear(Color.FromArgb(150, ember), Color.FromArgb(245, c), 90));
                // A smaller, brighter inner flame sits 0.3 lower inside each outer one.
                g.Add(Move(Teardrop(1.7f, len * 0.55f), d.X, d.Y + 0.3f, -28f, 1), Part.FxBack,
                      Solid(Color.FromArgb(235, ember)));
            }
            GlyphPart p = AddArrow(g, ArrowShape.Classic, origin.X, origin.Y);
            p.NoGlow = true;
            // AddArrow returns the arrow's part, so its brush, stroke and width are replaced after
            // it has been created.
            p.Brush = Stops(90, new []{ (0f, ember), (0.45f, c), (1f, Hex(0x7F1D1D)) });
            p.Stroke = Hex(0x1A0A05);
            p.Width = 1.1f;
        }

        // Fireball: eight flame teardrops orbiting a radial-gradient core.
        private static void AddFireball(Glyph g, float cx, float cy, float s, Color c, int f)
        {
            for (int i = 0; i < 8; i++)
            {
                // Each frame turns the ring by 15 degrees; for example, flame 2 at f = 3 sits at
                // 90 + 45 = 135 degrees.
                float deg = i * 45 + f * 15;
                double a = deg * Math.PI / 180;
                // Each flame reads a different Flicker entry, so the flames do not pulse together;
                // (f + i) % Frames keeps the index below Frames.
                float len = (4.2f + 2.2f * Flicker[(f + i) % Frames]) * s;
                // Size and offset already include s, so Move uses scale 1; each flame sits at
                // radius 4.6s and is rotated 90 degrees past its radial angle.
                g.Add(Move(Teardrop(3.4f * s, len),
                           cx + (float)Math.Cos(a) * 4.6f * s, cy + (float)Math.Sin(a) * 4.6f * s, deg + 90f, 1),
                      Part.FxBack, Solid(Color.FromArgb(215, c)), null, null, c);
            }
            g.Add(Circle(cx, cy, 5.6f * s), Part.Shape, r =>
                  {
                      GraphicsPath outline = new GraphicsPath();
                      // The ellipse is inflated by half a unit so the gradient also covers the
                      // stroked edge of the core.
                      outline.AddEllipse(RectangleF.Inflate(r, 0.5f, 0.5f));
                      PathGradientBrush brush = new PathGradientBrush(outline);
                      outline.Dispose();
                      brush.CenterColor = Hex(0xFFF3B0);
                      brush.SurroundColors = new[] { c };
                      return brush;
                  }, Hex(0x7F1D1D), 0.7f * s + 0.15f);
        }

        // Radar arrow: two expanding, fading rings behind a small arrow.
        private static void AddRadarArrow(Glyph g, Color c, int f)
        {
            PointF origin = new PointF(8.5f, 8.5f);
            for (int i = 0; i < 2; i++)
            {
                // The two rings are half a cycle apart; at f = Frames/4, t is 0.25 and 0.75, which
                // gives radii of 2.9 and 6.3.
                float t = (f / (float)Frames + i * 0.5f) % 1f;
                float r = 1.2f + 6.8f * t;
                // The ring is 0.9 thick around r, and its alpha falls from 230 to 0 as it grows.
                g.Add(Ring(origin.X, origin.Y, r + 0.45f, Math.Max(0.1f, r - 0.45f)), Part.FxBack,
                      Solid(Color.FromArgb((int)(230f * (1f - t)), c)), null, null, c);
            }
            AddArrow(g, ArrowShape.Small, origin.X, origin.Y);
        }

        // Radar scope: dark dial with range rings and cross, a rotating sweep
        // with trailing wedges, and blips that fade after the sweep passes.
        private static void AddRadarScope(Glyph g, float cx, float cy, float s, Color c, int f)
        {
            g.Add(Circle(cx, cy, 12f * s), Part.Shape,
                  Solid(Color.FromArgb(240, 6, 20, 14)), c, 0.8f * s + 0.1f);
            foreach (float r in new[] { 8f, 4f })
                g.Add(Circle(cx, cy, r * s), Part.Line, null, Color.FromArgb(90, c), 0.45f * s);
            g.Add(Line(cx - 12f * s, cy, cx + 12f * s, cy), Part.Line, null, Color.FromArgb(70, c), 0.4f * s);
            g.Add(Line(cx, cy - 12f * s, cx, cy + 12f * s), Part.Line, null, Color.FromArgb(70, c), 0.4f * s);

            // The sweep advances 30 degrees per frame, and -90 makes frame 0 point straight up in
            // y-down coordinates.
            float sweep = f * 30 - 90;
            // The two wedges trail behind the sweep line, from sweep-55 to sweep-25 and from
            // sweep-25 to sweep, and the nearer one is denser.
            g.Add(Pie(cx, cy, 11.6f * s, sweep - 55f, 30f), Part.Dot, Solid(Color.FromArgb(35, c)));
            g.Add(Pie(cx, cy, 11.6f * s, sweep - 25f, 25f), Part.Dot, Solid(Color.FromArgb(85, c)));
            double rad = sweep * Math.PI / 180;
            g.Add(Line(cx, cy, cx + (float)Math.Cos(rad) * 11.6f * s, cy + (float)Math.Sin(rad) * 11.6f * s),
                  Part.Line, null, c, 0.7f * s);

            foreach ((float angle, float dist) in new[] { (40f, 6f), (200f, 9f), (300f, 4.5f) })
            {
                // The result is the number of degrees the sweep has passed the blip, kept in
                // 0..360 because C# % keeps the sign of the dividend. At f = 0, blip 40 gives
                // (-130 % 360 + 360) % 360 = 230; at f = 5, it gives 20.
                float since = ((sweep - angle) % 360f + 360f) % 360f;
                // The blip fades linearly over 140 degrees; 20 degrees gives fade ≈ 0.857 and
                // alpha 40 + 184 = 224, and beyond 140 degrees the alpha stays at 40.
                float fade = since < 140f ? 1f - since / 140f : 0f;
                double a = angle * Math.PI / 180;
                g.Add(Circle(cx + (float)Math.Cos(a) * dist * s, cy + (float)Math.Sin(a) * dist * s, 0.9f * s),
                      Part.Dot, Solid(Color.FromArgb((int)(40f + 215f * fade), c)), null, null, c);
            }
            g.Hot = new PointF(cx, cy);
        }

        // Explosive charge: three bars with two straps, a display whose lit
        // cells drain over the loop, two wires, and a blinking alert LED.
        private static void AddC4(Glyph g, float cx, float cy, float s, Color c, int f)
        {
            Color trim = Hex(0x1A1A14);
            // The constant 0.15 keeps outlines visible at small scales.
            float hair = 0.55f * s + 0.15f;
            // The bars step 4.4s apart but are 4.2s tall, which leaves 0.2s gaps; the stack spans
            // cy-6s to cy+7s.
            for (int i = 0; i < 3; i++)
                g.Add(RoundRect(cx - 10 * s, cy - 6 * s + i * 4.4f * s, 20 * s, 4.2f * s, 1.2f * s),
                      Part.Shape, Linear(Hex(0xE2D3A5), Hex(0xA8946A), 90), trim, hair).NoGlow = true;
            // The straps span cy-6.6s to cy+7s, so each crosses all three bars.
            foreach (float mx in new[] { -6.5f, 4.9f })
                g.Add(RoundRect(cx + mx * s, cy - 6.6f * s, 1.6f * s, 13.6f * s, 0.3f * s),
                      Part.Shape, Solid(Hex(0x2A2A2A)), trim, hair).NoGlow = true;
            g.Add(RoundRect(cx - 4.2f * s, cy - 10.2f * s, 8.4f * s, 4.6f * s, 0.8f * s),
                  Part.Shape, Solid(Hex(0x0E1A12)), trim, hair).NoGlow = true;
            // For f = 0..11 this gives 4 lit cells at f 0-2, 3 at f 3-5, 2 at f 6-8 and 1 at f
            // 9-11.
            int cells = 4 - f / 3;            // display: lit cells drain 4 -> 1
            for (int i = 0; i < 4; i++)
            {
                GraphicsPath dot = new GraphicsPath();
                dot.AddRectangle(new RectangleF(cx - 3.3f * s + i * 1.75f * s, cy - 8.8f * s, 1.3f * s, 1.8f * s));
                g.Add(dot, Part.Dot, Solid(i < cells ? Hex(0x39FF88) : Hex(0x1F3A2A)));
            }
            g.Add(Line(cx - 4.2f * s, cy - 6.9f * s, cx - 8f * s, cy - 10f * s),
                  Part.Line, null, Hex(0xE11D48), 0.6f * s + 0.1f);
            g.Add(Line(cx - 4.2f * s, cy - 8.6f * s, cx - 6.6f * s, cy - 11.5f * s),
                  Part.Line, null, Hex(0x3B82F6), 0.6f * s + 0.1f);
            // Alert LED: lit for two frames, dim for two (4-frame loop)
            bool lit = f % 4 < 2;
            // The final color argument is passed only while the LED is lit, and the dim state is
            // the wheel color mixed toward black.
            g.Add(Circle(cx + 7.4f * s, cy - 8.4f * s, 1.4f * s), Part.Dot,
                  Solid(lit ? c : Mix(c, Color.Black, 0.65f)), null, null, lit ? (Color?)c : null);
        }

        // Pickaxe: wooden haft, curved steel head and collar, swinging about a
        // pivot near the handle; chips fly off the tip after the swing.
        private static void AddPickaxe(Glyph g, Color c, int f)
        {
            // Converts an angle in degrees and a radius into a point around (16,16), with the y
            // axis pointing down.
            PointF Polar(float deg, float radius)
            {
                return new PointF(16f + radius * (float)Math.Cos(deg * Math.PI / 180),
                                  16f + radius * (float)Math.Sin(deg * Math.PI / 180));
            }
            // The table is indexed directly by f, so f must be 0..11; the head swings out to -11
            // degrees at f = 4 and is back at rest from f = 7.
            float[] swing = { 0, 0, -3, -7, -11, -7, -3, 0, 0, 0, 0, 0 };
            Color edge = Hex(0x1A1A1A);
            PointF pivot = new PointF(25, 25);
            // Place rotates p in place about the pivot and returns the same path; the Matrix is
            // disposed by the using block.
            GraphicsPath Place(GraphicsPath p)
            {
                using (Matrix m = new Matrix())
                {
                    m.RotateAt(swing[f], pivot);
                    p.Transform(m);
                    return p;
                }
            }

            // Haft
            g.Add(Place(Move(RoundRect(0f, -1.5f, 19f, 3f, 1.2f), 8.5f, 8.5f, 45, 1)), Part.Shape,
                  Linear(Hex(0xC08A55), Hex(0x6B4423), 45), edge, 0.7f).NoGlow = true;

            // Head: curved band between an outer and an inner arc
            List<PointF> head = new List<PointF> { Polar(166f, 12.2f) };
            // The outer arc runs at radius 13.6 with 13 points, and the single points at 166 and
            // 284 degrees, at radius 12.2, taper the two tips.
            for (float a = 174f; a <= 270f; a += 8f)
                head.Add(Polar(a, 13.6f));
            head.Add(Polar(284f, 12.2f));
            // The inner arc runs back from 266 to 178 degrees at radius 10.4, so the 27-point
            // polygon closes into a curved band.
            for (float a = 266f; a >= 178f; a -= 8f)
                head.Add(Polar(a, 10.4f));
            GraphicsPath headPath = new GraphicsPath();
            headPath.AddPolygon(head.ToArray());
            g.Add(Place(headPath), Part.Shape,
                  Linear(Hex(0xE5E7EB), Hex(0x6B7280), 45), edge, 0.7f).NoGlow = true;

            // Collar
            g.Add(Place(Move(RoundRect(-2.2f, -2.2f, 4.4f, 4.4f, 0.8f), 8.9f, 8.9f, 45, 1)), Part.Shape,
                  Solid(Hex(0x4B5563)), edge, 0.6f).NoGlow = true;

            // The tip is not passed through Place; chips appear only at f 7..10, when swing is 0
            // and the drawn head is at rest on it.
            PointF tip = new PointF(6.4f, 6.4f);
            if (f >= 7 && f <= 10)
            {
                // Chips flying outward from the tip, shrinking and fading
                int step = f - 7;
                for (int i = 0; i < 5; i++)
                {
                    // The five chips spread across 150 to 278 degrees in 32-degree steps.
                    double a = (150 + i * 32) * Math.PI / 180;
                    float dist = 1.8f + step * 2.1f;
                    float size = 1.9f - step * 0.3f;
                    GraphicsPath chip = new GraphicsPath();
                    chip.AddRectangle(new RectangleF(tip.X + (float)Math.Cos(a) * dist - size / 2f,
                                                     tip.Y + (float)Math.Sin(a) * dist - size / 2f, size, size));
                    // Even chips use the wheel color and odd ones use a second fixed color.
                    g.Add(chip, Part.Dot,
                          Solid(Color.FromArgb(255 - step * 55, i % 2 == 0 ? c : Hex(0x8B5A2B)))).Crisp = true;
                }
            }

            g.Hot = tip;
        }
    }
}
