/*
 * Draws the animal and object motifs for the animated cursor, one static method per motif, each in
 * a small coordinate space centred on the origin. Each method reads the shared MotifPen for the
 * base colour (C), frame index (F), a continuous phase (T) and whether the cursor is large. From
 * these it builds GraphicsPaths with the shared shape, colour and transform helpers, then passes
 * them to the pen's Shape, Dot, Stroke or Fill calls. Calls are issued back to front, so moving
 * one changes which part covers which. Several motifs add extra motion only when Large is set.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SensiSync.Core
{
    /// <summary>Vector art for the animated cursor pieces.</summary>
    static partial class CursorArt
    {
        static void DrawPawPrints(MotifPen m)
        {
            // Small cursors get a single paw at the pen's own position. Large ones build up a
            // trail of paws over the frames.
            if (!m.Large) { DrawPaw(m, m.C); return; }
            var spots = new (float x, float y, float d)[]
            { (-6.5f, 7f, -20f), (1.5f, 3f, 10f), (-3.5f, -3f, -20f), (5f, -7.5f, 10f) };
            // Integer division reveals one more paw every three frames, capped at the four spots.
            // F = 0–2 shows 1, F = 7 shows 3, and F = 9 or later shows all 4.
            int shown = Math.Min(spots.Length, 1 + (m.F / 3));
            for (int i = 0; i < shown; i++)
            {
                var s = spots[i];
                // Each child pen is offset by the spot scaled by S and drawn at 0.42 of the size.
                // Only G, Cx, Cy, S, C and F are set here; Large and T are not copied from the
                // parent.
                var p = new MotifPen { G = m.G, Cx = m.Cx + s.x * m.S, Cy = m.Cy + s.y * m.S, S = m.S * 0.42f, C = m.C, F = m.F };
                // The newest paw in the trail is fully opaque, and the earlier ones are drawn at
                // alpha 170.
                DrawPaw(p, Color.FromArgb(i == shown - 1 ? 255 : 170, m.C));
            }
        }

        static void DrawCat(MotifPen m)
        {
            var sh = Linear(Mix(m.C, Color.White, 0.25f), Mix(m.C, Color.Black, 0.1f), 90);
            m.Shape(Poly(-8, -1, -6.5f, -10.5f, -1.5f, -5.5f), sh);   // ears
            m.Shape(Poly(8, -1, 6.5f, -10.5f, 1.5f, -5.5f), sh);
            m.Shape(Ellipse(0, 1.2f, 8.6f, 7.4f), sh);                // head
            m.Dot(Poly(-6.5f, -3, -6f, -8f, -3.2f, -5.2f), Hex(0xF9A8D4));
            m.Dot(Poly(6.5f, -3, 6f, -8f, 3.2f, -5.2f), Hex(0xF9A8D4));
            // On frames 5 and 6 each eye becomes a short horizontal stroke instead of a filled
            // ellipse.
            bool blink = m.F == 5 || m.F == 6;
            foreach (float ex in new[] { -3.2f, 3.2f })
            {
                if (blink) m.Stroke(Line(ex - 1.3f, 0.6f, ex + 1.3f, 0.6f), Ink, 0.6f);
                else m.Dot(Ellipse(ex, 0.4f, 1.25f, 1.8f), Ink);
            }
            m.Dot(Poly(-1.1f, 3.2f, 1.1f, 3.2f, 0, 4.4f), Hex(0xF472B6)); // nose
            foreach (float wy in new[] { 3.6f, 5f })                      // whiskers
            {
                m.Stroke(Line(-2.5f, wy, -8.5f, wy - 0.8f), Ink, 0.35f);
                m.Stroke(Line(2.5f, wy, 8.5f, wy - 0.8f), Ink, 0.35f);
            }
        }

        static void DrawYarn(MotifPen m)
        {
            // The ball's highlight loops turn 30 degrees per frame.
            float ang = m.F * 30;
            m.Stroke(Line(5, 6f, 11f, 10f), m.C, 0.6f);               // dangling thread
            m.Shape(Circle(0, 0, 8f), Linear(Mix(m.C, Color.White, 0.25f), Mix(m.C, Color.Black, 0.25f), 45), null);
            for (int i = 0; i < 4; i++)                               // wrapped loops
            {
                var p = new GraphicsPath();
                // Each loop is a 140-degree arc starting at 200 degrees, in a box that shrinks and
                // shifts with i. For i = 3 the box is 8.8 by 8.6, starting at (-4.4, -4.3).
                p.AddArc(-8f + i * 1.2f, -5.5f + i * 0.4f, 16 - i * 2.4f, 11 - i * 0.8f, 200, 140);
                // Each loop gets a further 45-degree offset, so the four loops fan out around the
                // ball.
                m.Stroke(Move(p, 0, 0, ang + i * 45, 1f), Color.FromArgb(150, 255, 255, 255), 0.45f);
            }
        }

        static void DrawDog(MotifPen m)
        {
            var body = Linear(Mix(m.C, Color.White, 0.2f), m.C, 90);
            var ear = Solid(Mix(m.C, Color.Black, 0.35f));
            // The ears swing only on large cursors. The right ear uses the negated angle, so the
            // two ears move as mirror images.
            float swing = m.Large ? 6f * Wave(m.F, 1) : 0;
            // The ears are drawn before the head so the head covers their inner ends.
            m.Shape(Move(Ellipse(0, 0, 2.6f, 5.6f), -7.2f, 0.5f, 18 + swing), ear);
            m.Shape(Move(Ellipse(0, 0, 2.6f, 5.6f), 7.2f, 0.5f, -18 - swing), ear);
            m.Shape(Ellipse(0, 0.5f, 7.4f, 7), body);
            m.Dot(Ellipse(0, 4, 4, 3), Mix(m.C, Color.White, 0.55f));  // muzzle
            m.Dot(Ellipse(-2.8f, -1f, 1.1f, 1.4f), Ink);
            m.Dot(Ellipse(2.8f, -1f, 1.1f, 1.4f), Ink);
            m.Dot(Ellipse(0, 2.4f, 1.7f, 1.2f), Ink);
            m.Dot(Ellipse(0, 6.6f, 1.3f, 1.6f), Hex(0xF472B6));        // tongue
        }

        static void DrawBone(MotifPen m)
        {
            // The shaft and all four knobs share this angle, which grows by 30 degrees per frame.
            float spin = m.F * 30;
            var ivory = Linear(Hex(0xFAF6EC), Hex(0xD8CFBC), 90);
            m.Shape(Move(RoundRect(-7, -1.8f, 14, 3.6f, 1.6f), 0, 0, spin), ivory);
            foreach (float sx in new[] { -1f, 1f })                   // knob ends
                foreach (float sy in new[] { -1f, 1f })
                {
                    // Each knob offset (±7.5, ±1.9) is rotated by spin degrees about the origin. At
                    // spin = 90 the (7.5, 1.9) knob lands at (-1.9, 7.5).
                    double a = spin * Math.PI / 180;
                    float x = sx * 7.5f * (float)Math.Cos(a) - sy * 1.9f * (float)Math.Sin(a);
                    float y = sx * 7.5f * (float)Math.Sin(a) + sy * 1.9f * (float)Math.Cos(a);
                    m.Shape(Circle(x, y, 2.6f), ivory);
                }
        }

        static void DrawFish(MotifPen m)
        {
            // The tail triangle's point sits at the origin and is moved to x = 5 and rotated by
            // swim, so it wags behind the body.
            float swim = 16f * Wave(m.F, 2);                          // head faces left
            var fin = Linear(Mix(m.C, Color.White, 0.35f), m.C, 90);
            m.Shape(Move(Poly(0, 0, 5.5f, -5.5f, 5.5f, 5.5f), 5, 0, swim), fin); // tail
            m.Shape(Poly(-1, -4.2f, 2.5f, -8.5f, 4, -4), fin);         // dorsal
            m.Shape(Ellipse(-1.5f, 0, 7.6f, 5.2f), fin);
            m.Dot(Circle(-5, -1.2f, 1.5f), Color.White);               // eye
            m.Dot(Circle(-5.3f, -1.2f, 0.8f), Ink);
            m.Stroke(Line(0.5f, -3.5f, 0.5f, 3.5f), Color.FromArgb(120, 0, 0, 0), 0.4f);
            for (int i = 0; i < 2; i++)                                // rising bubbles
            {
                // Each bubble has a phase t in [0, 1), and the two bubbles are half a cycle apart.
                // As t rises the bubble drifts up and left, grows and fades. At t = 0.5 it is
                // centred at (-10.25, -6) with radius 1.1 and alpha 110.
                float t = (m.T + i * 0.5f) % 1f;
                m.Stroke(Circle(-9.5f - t * 1.5f, -2f - t * 8f, 0.8f + t * 0.6f),
                    Color.FromArgb((int)(220 * (1 - t)), Hex(0x7DD3FC)), 0.4f);
            }
        }

        static void DrawButterfly(MotifPen m)
        {
            // |cos| makes open swing between 1 (wings spread) and 0.45 (at a quarter cycle), twice
            // per Frames-long cycle.
            float open = 0.45f + 0.55f * (float)Math.Abs(Math.Cos(2 * Math.PI * m.F / Frames));
            // Flap scales x by open about the vertical axis, so wings squeeze toward the body. It
            // changes the path in place and returns the same object.
            GraphicsPath Flap(GraphicsPath p)
            {
                using (var mx = new Matrix(open, 0, 0, 1, 0, 0)) p.Transform(mx);
                return p;
            }
            var wing = Linear(Mix(m.C, Color.White, 0.3f), Mix(m.C, Color.Black, 0.15f), 90);
            foreach (float side in new[] { -1f, 1f })
            {
                m.Shape(Flap(Move(Ellipse(0, 0, 5.6f, 6.4f), side * 5.4f, -3.4f, side * 25)), wing);
                m.Shape(Flap(Move(Ellipse(0, 0, 4.2f, 4.6f), side * 4.6f, 4.4f, -side * 25)), wing);
                // The spots also pass through Flap, so they stay on the wings as the wings narrow.
                m.Dot(Flap(Circle(side * 6.2f, -4.4f, 1.7f)), Color.FromArgb(230, 255, 255, 255));
                m.Dot(Flap(Circle(side * 5f, 4.8f, 1.1f)), Color.FromArgb(230, 255, 255, 255));
            }
            m.Shape(RoundRect(-0.9f, -6.5f, 1.8f, 13, 0.9f), Solid(Ink));
            m.Stroke(Line(-0.5f, -6.4f, -2.8f, -10.2f), Ink, 0.4f);  // antennae
            m.Stroke(Line(0.5f, -6.4f, 2.8f, -10.2f), Ink, 0.4f);
        }

        static void DrawBird(MotifPen m)
        {
            float flap = Wave(m.F, 2);
            var plum = Linear(Mix(m.C, Color.White, 0.3f), m.C, 90);
            m.Shape(Poly(-5.5f, 1.5f, -10.5f, -2.5f, -10.5f, 4), plum); // tail fan
            m.Shape(Ellipse(0, 1.5f, 6.2f, 4.6f), plum);
            m.Shape(Circle(5, -2.2f, 3.3f), plum);
            m.Shape(Poly(7.8f, -2.8f, 11, -1.8f, 7.8f, -0.8f), Solid(Hex(0xF59E0B)));
            m.Dot(Circle(5.8f, -2.8f, 0.8f), Ink);
            // The wing triangle's apex rises by 7 units times flap above its base line at y = 0.5.
            m.Shape(Poly(-3, 0.5f, 3, 0.5f, -1, 0.5f - 7 * flap), Solid(Mix(m.C, Color.Black, 0.2f)));
        }

        static void DrawBee(MotifPen m)
        {
            float bx = 0, by = 0;                                      // bees bob slightly
            // On large cursors the bee travels an ellipse of 3.2 by 2.2 units, advancing 30
            // degrees per frame. Every part below is offset by (bx, by).
            if (m.Large) { double a = m.F * 30 * Math.PI / 180; bx = (float)Math.Cos(a) * 3.2f; by = (float)Math.Sin(a) * 2.2f; }
            // The wing heights alternate between even and odd frames to give a buzzing effect.
            bool tallWings = m.F % 2 == 0;
            var wing = Color.FromArgb(170, 255, 255, 255);
            m.Fill(Ellipse(bx - 1, by - 5.6f, 3.2f, tallWings ? 2.4f : 1.4f), wing, false, null);
            m.Fill(Ellipse(bx + 2.2f, by - 5.2f, 2.6f, tallWings ? 2f : 1.2f), wing, false, null);
            m.Shape(Poly(bx + 6.4f, by - 0.8f, bx + 9.4f, by, bx + 6.4f, by + 0.8f), Solid(Ink)); // stinger
            m.Shape(Ellipse(bx, by, 6.8f, 4.6f), Solid(Hex(0xFACC15)));
            foreach (float s in new[] { -1.6f, 2f })
                m.Dot(Move(RoundRect(-0.8f, -4.2f, 1.6f, 8.4f, 0.6f), bx + s, by), Ink);
            m.Shape(Circle(bx - 7, by, 2.7f), Solid(Ink));             // head
            m.Dot(Circle(bx - 7.6f, by - 0.8f, 0.6f), Color.White);    // eye
        }

        static void DrawHeart(MotifPen m)
        {
            // Only the positive half of the sine is used, so the heart swells to at most 1.12 and
            // rests at 1. This gives two beats per Frames-long cycle. At F = Frames/8 the sine is
            // 1, so beat is 1.12.
            float beat = 1f + 0.12f * Math.Max(0f, (float)Math.Sin(Math.PI * 4 * m.F / Frames));
            var pink = Linear(Mix(m.C, Color.White, 0.3f), Mix(m.C, Color.Black, 0.2f), 90);
            // Both lobes, the point and the highlight are scaled by the same beat, so they stay
            // joined while pulsing.
            m.Shape(Move(Circle(-3.7f, -2.5f, 4.7f), 0, 0, 0, beat), pink, null, 0.7f, m.C);
            m.Shape(Move(Circle(3.7f, -2.5f, 4.7f), 0, 0, 0, beat), pink, null, 0.7f, m.C);
            m.Shape(Move(Poly(-8.3f, -1, 8.3f, -1, 0, 9.5f), 0, 0, 0, beat), pink, null, 0.7f, m.C);
            m.Fill(Move(Ellipse(-4.2f, -4, 1.4f, 2.1f), 0, 0, -30, beat),
                Color.FromArgb(170, 255, 255, 255), true, null);
        }

        static void DrawStar(MotifPen m)
        {
            // The star rotates 6 degrees per frame.
            m.Shape(FivePointStar(10.5f, 4.4f, m.F * 6),
                Linear(Mix(m.C, Color.White, 0.4f), Mix(m.C, Color.Black, 0.15f), 90), null, 0.7f, m.C);
            // The sparkle size is read from Flicker using the frame index, so Flicker needs an
            // entry for every frame value F can take.
            m.Fill(Star(5, -6, 1.2f + 1.4f * Flicker[m.F], 15f), Color.White, true, m.C);
        }

        static void DrawMusic(MotifPen m)
        {
            // The two stems bob on differently phased waves. The beam's left corners follow s1 and
            // its right corners follow s2, so the beam tilts as the notes move.
            float s1 = m.Large ? 1.5f * Wave(m.F, 1) : 0;
            float s2 = m.Large ? 1.5f * Wave(m.F, 1, 2.2f) : 0;
            var ink = Solid(m.C);
            m.Shape(Poly(-2.2f, -8 + s1, 7.4f, -10 + s2, 7.4f, -7.6f + s2, -2.2f, -5.6f + s1), ink);
            m.Shape(RoundRect(-2.6f, -8 + s1, 1.3f, 13, 0.4f), ink);
            m.Shape(RoundRect(6.6f, -10 + s2, 1.3f, 13, 0.4f), ink);
            m.Shape(Move(Ellipse(0, 0, 3, 2.1f), -4.6f, 5.2f + s1, -20), ink);
            m.Shape(Move(Ellipse(0, 0, 3, 2.1f), 4.4f, 3.2f + s2, -20), ink);
        }

        static void DrawCoffee(MotifPen m)
        {
            m.Shape(Ellipse(-1f, 9.4f, 10, 2), Solid(Hex(0xE5E7EB)));  // saucer
            // The handle is drawn before the cup body so the body hides the inner part of the
            // ring.
            m.Shape(Ring(6, 3.2f, 3.6f, 2), Solid(Mix(m.C, Color.Black, 0.1f))); // handle
            m.Shape(RoundRect(-8, -1.5f, 13, 10.5f, 2.2f), Linear(Mix(m.C, Color.White, 0.25f), m.C, 90));
            m.Dot(Ellipse(-1.5f, -1.2f, 6, 1.3f), Hex(0x6B3A1E));      // coffee surface
            for (int i = 0; i < 3; i++)                                // rising steam
            {
                // Each of the three wisps is 100 degrees apart in phase and advances 30 degrees
                // per frame. The sway of ±1.2 pushes the two Bezier control points in opposite
                // directions, bending the wisp into an S shape.
                float x = -5 + i * 3.5f, ph = m.F * 30 + i * 100;
                var s = new GraphicsPath();
                float sway = (float)Math.Sin(ph * Math.PI / 180) * 1.2f;
                s.AddBezier(x, -3, x + 1.5f + sway, -5.5f, x - 1.5f - sway, -7.5f, x, -10.5f);
                m.Stroke(s, Color.FromArgb(170, 255, 255, 255), 0.6f);
            }
        }

        static void DrawClock(MotifPen m)
        {
            m.Shape(Circle(0, 0, 10.5f), Solid(Color.White), m.C, 1.2f);
            // There is one tick per 30 degrees for each frame index. Every third tick starts at
            // radius 7.2 instead of 8.2, so it is drawn longer.
            for (int i = 0; i < Frames; i++)                           // hour ticks
            {
                double a = i * 30 * Math.PI / 180;
                float r = i % 3 == 0 ? 7.2f : 8.2f;
                m.Stroke(Line((float)Math.Cos(a) * r, (float)Math.Sin(a) * r,
                    (float)Math.Cos(a) * 9, (float)Math.Sin(a) * 9), Ink, 0.5f);
            }
            // The second hand turns 30 degrees per frame. The minute hand starts at 120 degrees
            // and creeps 2.5 degrees per frame.
            float sec = m.F * 30, min = 120 + m.F * 2.5f;              // hands
            m.Shape(Move(RoundRect(-0.6f, -6.2f, 1.2f, 7f, 0.5f), 0, 0, min), Solid(Ink), Ink, 0.2f);
            m.Shape(Move(RoundRect(-0.45f, -8.6f, 0.9f, 9.4f, 0.4f), 0, 0, sec), Solid(m.C), Ink, 0.2f);
            m.Dot(Circle(0, 0, 1.1f), Ink);
        }

        static void DrawBulb(MotifPen m)
        {
            // Small cursors keep glow at 1. On large cursors it follows the wave, which decides
            // whether the halo rays show (above 0.4) and whether the glass gets a coloured outline
            // (above 0.5).
            float glow = 0.5f + 0.5f * (m.Large ? Wave(m.F, 1) : 1f);
            if (glow > 0.4f)
                for (int i = 0; i < 7; i++)                            // halo flicker
                {
                    // The seven rays start at 200 degrees and step by 23.3 degrees, covering about
                    // 140 degrees over the top of the glass. Each ray runs from radius 9 to 11.5
                    // around the centre at (0, -3).
                    double a = (200 + i * 23.3) * Math.PI / 180;
                    m.Stroke(Line((float)Math.Cos(a) * 9, -3 + (float)Math.Sin(a) * 9,
                        (float)Math.Cos(a) * 11.5f, -3 + (float)Math.Sin(a) * 11.5f),
                        Color.FromArgb((int)(255 * glow), m.C), 0.8f);
                }
            m.Shape(Circle(0, -3, 6.8f),
                Solid(Color.FromArgb((int)(140 + 100 * glow), Mix(m.C, Color.White, 0.45f))),
                null, 0.7f, glow > 0.5f ? m.C : (Color?)null);
            m.Shape(RoundRect(-3.4f, 2.6f, 6.8f, 3f, 0.6f), Solid(Mix(m.C, Color.White, 0.3f)));
            m.Shape(RoundRect(-3f, 5.4f, 6, 4.4f, 1.2f), Linear(Hex(0xE5E7EB), Hex(0x6B7280), 90));
            m.Stroke(Line(-3, 7, 3, 7), Ink, 0.35f);
            // The filament is a zigzag of five points drawn as an open stroke inside the glass.
            var f = new GraphicsPath();
            f.AddLines(new[] { new PointF(-2, 2.4f), new PointF(-1, -2), new PointF(0, 0.5f),
                               new PointF(1, -2), new PointF(2, 2.4f) });
            m.Stroke(f, Hex(0xB45309), 0.5f);
        }

        static void DrawCrown(MotifPen m)
        {
            var gold = Linear(Hex(0xFDE68A), Hex(0xB45309), 90);
            m.Shape(Poly(-10f, 6f, -10f, -4f, -5f, 1f, 0f, -8f, 5f, 1f, 10f, -4f, 10f, 6f), gold);
            m.Shape(RoundRect(-10.5f, 4.5f, 21, 4.5f, 1), gold);
            foreach (float x in new[] { -6f, 0f, 6f })                 // gem bead band
                m.Shape(Circle(x, 6.8f, 1.4f), Solid(m.C));
            var peaks = new[] { (-10f, -4f), (0f, -8f), (10f, -4f) };
            // The sparkle jumps to the next peak every four frames. F = 0–3 uses the left peak,
            // 4–7 the centre peak, 8–11 the right peak, and F = 12 returns to the left.
            var p = peaks[(m.F / 4) % 3];
            m.Fill(Star(p.Item1, p.Item2, 2f + Flicker[m.F], 15f), Color.White, true, Hex(0xFDE68A));
        }

        static void DrawDiamond(MotifPen m)
        {
            var cut = Linear(Mix(m.C, Color.White, 0.55f), Mix(m.C, Color.Black, 0.2f), 90);
            m.Shape(Poly(-6.5f, -6f, 6.5f, -6f, 10f, -1.5f, 0f, 10f, -10f, -1.5f), cut, null, 0.7f, m.C);
            // Each tuple is a facet line given as x1, y1, x2, y2, drawn as a semi-transparent
            // white stroke across the gem.
            foreach (var f in new[] { (-10f, -1.5f, 10f, -1.5f), (-3f, -6f, -4.5f, -1.5f),
                                      (3f, -6f, 4.5f, -1.5f), (-4.5f, -1.5f, 0f, 10f),
                                      (4.5f, -1.5f, 0f, 10f) })
                m.Stroke(Line(f.Item1, f.Item2, f.Item3, f.Item4), Color.FromArgb(150, 255, 255, 255), 0.4f);
            // The shimmer moves linearly from x = -7 at T = 0 to x = 7 as T approaches 1.
            float sweep = -7 + 14 * m.T;                               // band shimmer
            m.Fill(Star(sweep, -3.8f, 1.6f, 0f), Color.White, true, Color.White);
        }

        /// <summary>
        /// Returns a gradient factory that takes a rectangle, lighter at one end and darker at the
        /// other, for colouring other motifs from a single base colour.
        /// </summary>
        static Func<RectangleF, Brush> Shade(Color c)
        {
            return Linear(Mix(c, Color.White, 0.3f), Mix(c, Color.Black, 0.18f), 90);
        }

        static Func<RectangleF, Brush> SteelBrush() { return Linear(Hex(0xE5E7EB), Hex(0x6B7280), 90); }

        /// <summary>
        /// Lays out bold text centred in a square of side 2 × size around the origin, then scales
        /// it horizontally by sx. With size 10 the layout box is (-10, -10, 20, 20), and sx = 0.8
        /// narrows the glyphs to 80 % width. The Matrix is disposed here, but the returned path
        /// belongs to the caller.
        /// </summary>
        static GraphicsPath TextPath(string text, float size, float sx = 1f)
        {
            var p = new GraphicsPath();
            var fam = QuestionFont();
            using (var sf = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                p.AddString(text, fam, (int)FontStyle.Bold, size,
                    new RectangleF(-size, -size, size * 2, size * 2), sf);
            using (var m = new Matrix())
            {
                m.Scale(sx, 1);                                // condense to fit cursor
                p.Transform(m);
                return p;
            }
        }
    }
}
