/*
 * Builds the vector artwork for a set of themed animated sprites. Each Draw method takes a
 * MotifPen and issues shapes, strokes, fills and dots in sprite-local coordinates, picks its
 * geometry from m.F and adds extra detail when m.Large is set. Shared helpers build reusable
 * pieces: FivePointStar and ShieldPath for DrawHero, SkullShape for DrawSkull, DrawPirate and
 * DrawCalavera, and AddRocket, which DrawOrbit uses to add rocket parts straight to m.G. Motion
 * comes from m.F and m.T driving rotation angles, blink masks, a lookup table and Wave phases.
 * None of the methods here stores state between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SensiSync.Core
{
    internal static partial class CursorArt
    {
        // ════════════════════════════════════════════════════════════════
        // THEME PETS (12 frames each). Body sprites: positive Y = down.
        // ════════════════════════════════════════════════════════════════

        /* ---------------------------------------------------- Sun Corona */
        private static void DrawSolar(MotifPen m)
        {
            // When Large, the whole sun is lifted 3.5 units, leaving room for the slanted panel
            // drawn below it between y = 6.5 and 11.
            float liftY = m.Large ? -3.5f : 0f;
            // The eight rays are 45 degrees apart and turn a further 7.5 degrees per step of m.F;
            // because the pattern repeats every 45 degrees, six steps bring it back to the same
            // look.
            for (int a = 0; a < 8; a++)        // straight rays
                m.Shape(Move(RoundRect(6.2f, -0.7f, 3.6f, 1.4f, 0.6f), 0, liftY, a * 45f + m.F * 7.5f),
                    Solid(m.C), width: 0.7f);
            m.Shape(Circle(0, liftY, 5f), Linear(Mix(m.C, Color.White, 0.4f), m.C, 90f), width: 0.7f, glow: m.C);
            // The small variant ends here with only the rays and the disc.
            if (!m.Large) return;
            // In this slanted quad the top edge spans -9 to 9 at y = 6.5 and the bottom edge spans
            // -11 to 7 at y = 11, so it leans 2 units to the left.
            m.Shape(Poly(-9, 6.5f, 9, 6.5f, 7, 11, -11, 11), Solid(Hex(0x1E3A8A)), Hex(0xE5E7EB), 0.5f);
            // The horizontal divider sits at mid-height, since 8.75 is halfway between 6.5 and 11.
            m.Stroke(Line(-10f, 8.75f, 8f, 8.75f), Color.FromArgb(160, 255, 255, 255), 0.3f);
            // The three dividers follow the same lean: each drops 4.5 units while moving 1.9 left,
            // close to the 2-unit shift of the edges.
            foreach (float x in new[] { -4.5f, 0f, 4.5f })
                m.Stroke(Line(x, 6.5f, x - 1.9f, 11f), Color.FromArgb(160, 255, 255, 255), 0.3f);
        }

        /* -------------------------------------------------------- Hard Hat */
        private static void DrawHardHat(MotifPen m)
        {
            // One gradient factory is shared by the dome and the brim, so both shade alike.
            Func<RectangleF, Brush> dome = Linear(Mix(m.C, Color.White, 0.3f), m.C, 90f);
            var arc = new GraphicsPath();
            // A start angle of 180 with a sweep of 180 traces the upper half of the 16 by 15
            // ellipse, from y = -7.5 down to 0; CloseFigure adds the flat base.
            arc.AddArc(-8f, -7.5f, 16f, 15f, 180f, 180f);
            arc.CloseFigure();
            m.Shape(arc, dome);
            // The brim starts at y = -0.6, just above the dome's base at 0, so the two overlap
            // with no gap.
            m.Shape(RoundRect(-10.5f, -0.6f, 21f, 2.8f, 1.4f), dome);                    // brim
            m.Shape(RoundRect(-1.3f, -7.4f, 2.6f, 7f, 1.1f), Solid(Mix(m.C, Color.Black, 0.15f))); // ridge
            // The lamp blinks on a four-step cycle: m.F % 4 of 0 or 1 is lit and 2 or 3 is dark,
            // so m.F = 5 gives 1 and is lit.
            bool lit = m.F % 4 < 2;
            // Glow is passed only while the lamp is lit; the dark state passes a null glow.
            m.Fill(Circle(0, -9, 1.7f), lit ? Hex(0xEF4444) : Hex(0x7F1D1D),
                glow: lit ? Hex(0xEF4444) : (Color?)null);
        }

        /* ------------------------------------------------------- Clapper */
        private static void DrawClapper(MotifPen m)
        {
            // This table holds the bar angle for each m.F: open at -26, closing to 0 on steps 4
            // and 5, then swinging back open. Because it is indexed by m.F, m.F must lie within 0
            // to 11 when Large.
            float[] deg = { -26, -26, -18, -8, 0, 0, -4, -12, -20, -26, -26, -26 };
            // The small variant holds the bar part-open at -18 degrees.
            float d = m.Large ? deg[m.F] : -18f;
            // Arm rotates a path in place by d about the hinge at (-10, -3.5), the bar's left end,
            // and returns the same instance; the Matrix is disposed after use.
            GraphicsPath Arm(GraphicsPath p)
            {
                using (var mtx = new Matrix())
                {
                    mtx.RotateAt(d, new PointF(-10f, -3.5f));
                    p.Transform(mtx);
                    return p;
                }
            }
            m.Shape(RoundRect(-10f, -3f, 20f, 13f, 1f), Solid(Hex(0x111827)));           // body
            m.Stroke(Line(-7.5f, 2f, 7.5f, 2f), Color.FromArgb(150, 255, 255, 255), 0.4f);
            m.Stroke(Line(-7.5f, 5f, 3f, 5f), Color.FromArgb(150, 255, 255, 255), 0.4f);
            // The bar and its four stripes all go through Arm, so they tilt together with d.
            m.Shape(Arm(RoundRect(-10f, -7.6f, 20f, 4f, 0.6f)), Solid(Hex(0x111827)));   // top bar
            // Each stripe is a parallelogram 2.5 units wide that slants 2.5 units across the bar's
            // height, repeated every 5 units; for i = 0 its top spans x = -8 to -5.5.
            for (int i = 0; i < 4; i++)
                m.Dot(Arm(Poly(-8 + i * 5, -7.4f, -5.5f + i * 5, -7.4f, -7.5f + i * 5, -3.8f, -10 + i * 5, -3.8f)),
                    Color.White);
            // The same stripes are drawn on the body's top band, without rotation and coloured
            // with m.C instead of white.
            for (int i = 0; i < 4; i++)
                m.Dot(Poly(-8 + i * 5, -2.8f, -5.5f + i * 5, -2.8f, -7.5f + i * 5, -0.4f, -10 + i * 5, -0.4f), m.C);
            // Motion lines appear only on the two closed steps, where deg is 0; each runs from y =
            // -9 to -11.5 and fans outward to 1.3 times its x.
            if (m.Large && (m.F == 4 || m.F == 5))
                foreach (float x in new[] { -6f, 0f, 6f })
                    m.Stroke(Line(x, -9f, x * 1.3f, -11.5f), m.C, 0.7f);
        }

        /* ------------------------------------------------------- Popcorn */
        private static void DrawPopcorn(MotifPen m)
        {
            // The five kernels are issued before the bucket, and the bucket's top edge at y = -0.5
            // crosses their lower parts.
            foreach (var k in new[] { (-4.6f, -1.8f), (-1.6f, -4f), (1.8f, -3.2f), (4.8f, -1.6f), (0f, -0.8f) })
                m.Shape(Circle(k.Item1, k.Item2, 2.8f), Solid(Hex(0xFFF3C4)), Hex(0x8A6A1A), 0.45f);
            // The bucket tapers from 15 units wide at the top to 11.6 at y = 11.
            m.Shape(Poly(-7.5f, -0.5f, 7.5f, -0.5f, 5.8f, 11, -5.8f, 11), Solid(Color.White));
            // The three stripes start at x = -7.5, -2 and 3.5; each stripe's lower-left corner
            // moves 0.3 further right, following the taper.
            for (int i = 0; i < 3; i++)
            {
                float left = -7.5f + i * 5.5f;
                m.Dot(Poly(left + 0.2f, -0.2f, left + 2.5f, -0.2f, left + 1.9f, 10.7f, left + 0.6f + i * 0.3f, 10.7f),
                    m.C);
            }
            if (!m.Large) return;
            // The extra kernel rises by 7·sin(π·m.T) above y = -4: at m.T = 0.5 it reaches y =
            // -11, and at 0 or 1 it rests at -4.
            m.Shape(Circle(3f, -4f - 7f * (float)Math.Sin(Math.PI * m.T), 2.2f), Solid(Hex(0xFFF3C4)),
                Hex(0x8A6A1A), 0.45f);
        }

        /* ----------------------------------------------------------- UFO */
        private static void DrawUfo(MotifPen m)
        {
            // The same bob is added to the dome, saucer and lights so they move as one.
            float bob = 1.2f * Wave(m.F, 1f, 0f);
            // The beam's top corners follow bob while its bottom stays fixed at y = 11.5, so it
            // stretches and shrinks. The alpha term maps a Wave of -1 to 70 and a Wave of 1 to
            // 120.
            if (m.Large)
                m.Fill(Poly(-3.5f, 4f + bob, 3.5f, 4f + bob, 9f, 11.5f, -9f, 11.5f),
                    Color.FromArgb((int)(70 + 50 * (0.5f + 0.5f * Wave(m.F, 2f, 0f))), m.C), false);
            var dome = new GraphicsPath();
            dome.AddArc(-5f, -4.5f + bob, 10f, 10f, 180f, 180f);
            dome.CloseFigure();
            m.Shape(dome, Solid(Color.FromArgb(200, Mix(m.C, Color.White, 0.5f))));
            m.Shape(Ellipse(0, 1.8f + bob, 10.5f, 3.4f), Linear(Hex(0xE5E7EB), Hex(0x64748B), 90f));
            for (int i = 0; i < 5; i++)
            {
                // Two adjacent lights out of five are lit, and the pair moves one place toward
                // lower i per step: m.F = 0 lights i = 0 and 1, while m.F = 1 lights i = 4 and 0.
                bool on = (i + m.F) % 5 < 2;
                m.Fill(Circle(-6.6f + i * 3.3f, 2.2f + bob, 0.85f), on ? Hex(0xFDE047) : Hex(0x78716C),
                    glow: on ? Hex(0xFDE047) : (Color?)null);
            }
        }

        /* --------------------------------------------------------- Ghost */
        private static void DrawGhost(MotifPen m)
        {
            float bob = 1.3f * Wave(m.F, 1f, 0f);
            // The outline is one figure: the top half of a circle, the right side going down,
            // three scallops from right to left, then CloseFigure running up the left side.
            var body = new GraphicsPath();
            // This arc of the 14-unit circle centred at (0, -3 + bob) covers its top half and ends
            // at (7, -3 + bob), where the right side begins.
            body.AddArc(-7f, -10f + bob, 14f, 14f, 180f, 180f);
            body.AddLine(7f, -3f + bob, 7f, 7f + bob);
            // The phase advances 30 degrees per m.F step, which makes a full turn in twelve steps.
            float ph = m.F * 30f;
            for (int i = 0; i < 3; i++)
            {
                // Each scallop is 14/3 wide: they start at x = 7, 2.33 and -2.33 and end at 2.33,
                // -2.33 and -7, so each one begins where the previous one ended.
                float hx = 7f - i * (14f / 3f);
                float tx = hx - 14f / 3f;
                // The dip depth swings between 1.6 and 3.2, and the scallops are 120 degrees apart
                // in phase, so the hem ripples.
                float dip = 2.4f + 0.8f * (float)Math.Sin((ph + i * 120f) * Math.PI / 180.0);
                body.AddBezier(hx, 7f + bob, hx - 1.2f, 7f + dip + bob, tx + 1.2f, 7f + dip + bob, tx, 7f + bob);
            }
            body.CloseFigure();
            m.Shape(body, Linear(Color.White, Hex(0xD9DEE8), 90f));
            m.Dot(Ellipse(-2.6f, -3f + bob, 1.3f, 1.9f), Ink);
            m.Dot(Ellipse(2.6f, -3f + bob, 1.3f, 1.9f), Ink);
            m.Dot(Ellipse(0, 1.2f + bob, 1.3f, 1.6f), Ink);
            // The cheeks are half-transparent and tinted with m.C.
            m.Fill(Circle(-4.5f, 0.5f + bob, 1.0f), Color.FromArgb(120, m.C));
            m.Fill(Circle(4.5f, 0.5f + bob, 1.0f), Color.FromArgb(120, m.C));
        }

        /* ---------------------------------------------------------- Hero */
        private static GraphicsPath FivePointStar(float r, float inner, float rotation)
        {
            // Ten vertices alternate between the outer radius r and the inner radius, 36 degrees
            // apart. The -90 offset puts the first outer point straight up, at y = -r, when
            // rotation is 0.
            float[] pts = new float[20];
            for (int i = 0; i < 10; i++)
            {
                double ang = (rotation - 90 + i * 36) * Math.PI / 180.0;
                float rr = (i % 2 == 0) ? r : inner;
                pts[i * 2] = (float)Math.Cos(ang) * rr;
                pts[i * 2 + 1] = (float)Math.Sin(ang) * rr;
            }
            return Poly(pts);
        }

        /// <summary>
        /// The shield has a flat top from (-8, -9) to (8, -9) and two Bezier sides that meet at the
        /// point (0, 11). Every coordinate is multiplied by scale, so smaller shields share the
        /// same origin.
        /// </summary>
        private static GraphicsPath ShieldPath(float scale)
        {
            var p = new GraphicsPath();
            p.AddLine(-8f * scale, -9f * scale, 8f * scale, -9f * scale);
            p.AddBezier(8f * scale, -9f * scale, 8f * scale, 2f * scale,
                4f * scale, 8f * scale, 0f, 11f * scale);
            p.AddBezier(0f, 11f * scale, -4f * scale, 8f * scale,
                -8f * scale, 2f * scale, -8f * scale, -9f * scale);
            p.CloseFigure();
            return p;
        }

        private static void DrawHero(MotifPen m)
        {
            m.Shape(ShieldPath(1f), Linear(Mix(m.C, Color.White, 0.2f), Mix(m.C, Color.Black, 0.3f), 90f),
                glow: m.C);
            // A 0.78 copy stroked inside the full shield forms the inner border.
            m.Stroke(ShieldPath(0.78f), Color.FromArgb(200, 255, 255, 255), 0.6f);
            m.Dot(FivePointStar(4.6f, 1.9f, 0f), Color.White);
            // (m.F % 8) / 7f runs from 0 to 1 over steps 0 to 7, moving the glint from (-8, -10.8)
            // to (8, -1.2) along a line of slope 0.6.
            float sweep = -8f + 16f * (m.F % 8 / 7f);      // glint sliding across the shield
            // Steps 8 and up show no glint, which leaves a pause before the next sweep.
            if (m.F < 8)
                m.Fill(Star(sweep, -6f + sweep * 0.6f, 1.8f, 0f), Color.White, true, Color.White);
        }

        /* ------------------------------------------------------- Rocket */
        private static void AddRocket(Glyph g, PointF nose, float angle, float s, Color c, int f)
        {
            // Every part is built in rocket-local coordinates, with the pointed nose at the origin
            // and the tail at x = 17.5, and each one is passed through P with nose, angle and s.
            GraphicsPath P(GraphicsPath p) => Move(p, nose.X, nose.Y, angle, s);
            // The outline width follows s with a 0.1 floor, so s = 1 gives 0.8.
            float outlineW = 0.7f * s + 0.1f;
            // The flame length is 4 plus 2.2 times the Flicker entry at f, so f must be a valid
            // index into Flicker.
            float flare = 4f + 2.2f * Flicker[f];
            // The flame is moved to the tail at x = 17.5 and turned 90 degrees; it is the only
            // part that keeps glow, since the others set NoGlow on the part Add returns.
            g.Add(P(Move(Teardrop(3.6f, flare), 17.5f, 0, 90f)), Part.Dot, Linear(Hex(0xFDE047), Hex(0xF97316), 0f), glow: Hex(0xF97316));
            // The upper and lower fins mirror each other across y = 0 and reach out to y = ±7 near
            // the tail.
            g.Add(P(Poly(12f, -3.2f, 16.5f, -7f, 17.5f, -3.2f)), Part.Shape, Solid(c), Ink, outlineW).NoGlow = true;
            g.Add(P(Poly(12f, 3.2f, 16.5f, 7f, 17.5f, 3.2f)), Part.Shape, Solid(c), Ink, outlineW).NoGlow = true;
            var body = new GraphicsPath();
            // The body starts with a Bezier from the nose at (0, 0) out to a half-height of 3.4 at
            // x = 6, runs straight sides to the tail, and returns through a mirrored Bezier to the
            // nose.
            body.AddBezier(0f, 0f, 2f, -3.2f, 4f, -3.4f, 6f, -3.4f);
            body.AddLine(6f, -3.4f, 17.5f, -3.2f);
            body.AddLine(17.5f, -3.2f, 17.5f, 3.2f);
            body.AddLine(17.5f, 3.2f, 6f, 3.4f);
            body.AddBezier(6f, 3.4f, 4f, 3.4f, 2f, 3.2f, 0f, 0f);
            body.CloseFigure();
            g.Add(P(body), Part.Shape, Linear(Color.White, Hex(0xB6BECB), 90f), Ink, outlineW).NoGlow = true;
            // The window sits at x = 8.5 in a lighter mix of c, with a slightly thinner outline.
            g.Add(P(Circle(8.5f, 0f, 1.7f)), Part.Shape, Solid(Mix(c, Color.White, 0.3f)), Ink, outlineW * 0.8f).NoGlow = true;
        }

        private static void DrawOrbit(MotifPen m)
        {
            m.Shape(Circle(0, 0, 6.2f), Linear(Mix(m.C, Color.White, 0.3f), Mix(m.C, Color.Black, 0.3f), 45f));
            m.Stroke(Ellipse(0, 0, 9.5f, 2.6f), Color.FromArgb(210, 255, 255, 255), 0.6f);
            // The orbit angle steps 30 degrees per m.F; m.F = 0 gives -90, which puts the rocket
            // at (0, -8.6), straight above the planet.
            double a = (m.F * 30 - 90) * Math.PI / 180.0;
            float px = (float)Math.Cos(a) * 8.6f, py = (float)Math.Sin(a) * 8.6f;
            // The heading advances at the same 30 degrees per step as the orbit angle, so the
            // rocket keeps one orientation relative to its path.
            float orient = m.F * 30 + 180f;
            // AddRocket adds to m.G directly, so the nose position is converted by hand: the orbit
            // offset is multiplied by m.S and moved by m.Cx and m.Cy, and the rocket's scale is
            // m.S times 0.55.
            AddRocket(m.G, new PointF(m.Cx + px * m.S, m.Cy + py * m.S), orient, m.S * 0.55f, m.C, m.F);
        }

        /* ------------------------------------------------- Sheriff Star */
        private static void DrawSheriff(MotifPen m)
        {
            Func<RectangleF, Brush> gold = Linear(Hex(0xFDE68A), Hex(0xB45309), 45f);
            // Large badges turn 5 degrees per m.F step; small ones stay upright.
            float rot = m.Large ? m.F * 5f : 0f;
            // The points step 30 degrees with a radius alternating between 10 and 5.2, so the
            // outline closes a full turn with six tips when Frames is 12.
            float[] pts = new float[2 * Frames];
            for (int i = 0; i < Frames; i++)
            {
                double ang = (rot - 90 + i * 30) * Math.PI / 180.0;
                float rr = (i % 2 == 0) ? 10f : 5.2f;
                pts[i * 2] = (float)Math.Cos(ang) * rr;
                pts[i * 2 + 1] = (float)Math.Sin(ang) * rr;
            }
            m.Shape(Poly(pts), gold);
            // The balls at 60-degree steps land on the even, outer vertices, since i × 30 for an
            // even i equals j × 60.
            for (int i = 0; i < 6; i++)
            {
                double a = (rot - 90 + i * 60) * Math.PI / 180.0;
                m.Shape(Circle((float)Math.Cos(a) * 10f, (float)Math.Sin(a) * 10f, 1.4f), gold);
            }
            m.Shape(Circle(0, 0, 3.2f), Solid(Mix(Hex(0xB45309), Color.White, 0.25f)));
            // The sparkle's size grows by the Flicker entry at m.F.
            m.Fill(Star(4f, -5f, 1.6f + Flicker[m.F], 20f), Color.White, true, Hex(0xFDE68A));
        }

        /* -------------------------------------------------- Shuriken */
        private static void DrawShuriken(MotifPen m)
        {
            // The blade spins 30 degrees per m.F step; its four-way shape repeats every 90
            // degrees, so the look repeats every three steps.
            float rot = m.F * 30f;
            GraphicsPath blade;
            float[] pts = new float[16];
            // Eight vertices 45 degrees apart alternate between radius 10.5 and 3, which gives
            // four blades.
            for (int i = 0; i < 8; i++)
            {
                double ang = (rot + i * 45) * Math.PI / 180.0;
                float rr = (i % 2 == 0) ? 10.5f : 3f;
                pts[i * 2] = (float)Math.Cos(ang) * rr;
                pts[i * 2 + 1] = (float)Math.Sin(ang) * rr;
            }
            blade = Poly(pts);
            // With the Alternate fill rule, the small added circle overlaps the filled blade and
            // is left empty, which punches a hole in the centre.
            blade.FillMode = FillMode.Alternate;
            blade.AddEllipse(-1.4f, -1.4f, 2.8f, 2.8f);
            m.Shape(blade, Linear(Hex(0xE5E7EB), Hex(0x4B5563), 45f), glow: m.C);
            if (m.Large)
                m.Stroke(Sector(0, 0, 11.5f, 11f, rot + 200f, 90f), Color.FromArgb(120, m.C), 0.6f);
        }

        /* ----------------------------------------------------------- Magnifier */
        private static void DrawMagnifier(MotifPen m)
        {
            // The same wob is added to the X of the handle, lens, rim and glint so the whole glass
            // slides as one; the small variant stays still.
            float wob = m.Large ? 3.5f * Wave(m.F, 1f, 0f) : 0f;
            m.Shape(Move(RoundRect(0, -1.3f, 8f, 2.6f, 1.2f), wob + 3.6f, 2.6f, 45f), Solid(Hex(0x7C2D12)));
            // The lens radius of 5.8 matches the rim's inner radius, so the rim covers the lens
            // edge.
            m.Shape(Circle(wob - 1.5f, -2f, 5.8f), Solid(Color.FromArgb(90, Hex(0xBAE6FD))));
            m.Shape(Ring(wob - 1.5f, -2f, 7.2f, 5.8f), Linear(Mix(m.C, Color.White, 0.3f), m.C, 45f));
            // The glint sits 2.1 left of and 2.2 above the lens centre.
            m.Fill(Star(wob - 3.6f, -4.2f, 1.7f, 0f), Color.FromArgb(220, 255, 255, 255), true, null);
        }

        /* ---------------------------------------------------- Skull (base) */
        private static void SkullShape(MotifPen m, float dx, float dy, float k,
            Func<RectangleF, Brush> bone, Color stroke, Color sockets, Color? eyes, bool chatter)
        {
            // T passes every part through Move with dx, dy and k; the tooth stroke width is
            // multiplied by k by hand.
            GraphicsPath T(GraphicsPath p) => Move(p, dx, dy, 0f, k);
            // With chatter on, the jaw drops 0.9 when m.F % 4 is 2 or 3, and the teeth move down
            // with it.
            float jaw = (chatter && m.F % 4 >= 2) ? 0.9f : 0f;
            m.Shape(T(Circle(0f, -2.5f, 8.5f)), bone, stroke);
            m.Shape(T(RoundRect(-5f, 3f + jaw, 10f, 6.5f, 2f)), bone, stroke);
            m.Dot(T(Ellipse(-3.3f, -2.0f, 2.4f, 2.8f)), sockets);
            m.Dot(T(Ellipse(3.3f, -2.0f, 2.4f, 2.8f)), sockets);
            // Null eyes skip the glowing pupils and leave only the sockets.
            if (eyes.HasValue)
            {
                Color e = eyes.Value;
                // pulse maps a Wave of -1 to 0.6 and a Wave of 1 to 1, so the pupil radius ranges
                // from 0.66 to 1.1 before k is applied.
                float pulse = 0.6f + 0.4f * (0.5f + 0.5f * Wave(m.F, 1f, 0f));
                m.Fill(T(Circle(-3.3f, -1.8f, 1.1f * pulse)), e, true, e);
                m.Fill(T(Circle(3.3f, -1.8f, 1.1f * pulse)), e, true, e);
            }
            m.Dot(T(Poly(0f, 1.2f, -1.3f, 3.4f, 1.3f, 3.4f)), sockets);
            // The loop value is the X of four vertical tooth lines at -3, -1, 1 and 3, each
            // running from y = 5.6 to 8.8 plus jaw.
            foreach (float ty in new[] { -3f, -1f, 1f, 3f })
                m.Stroke(T(Line(ty, 5.6f + jaw, ty, 8.8f + jaw)), sockets, 0.45f * k);
        }

        private static void DrawSkull(MotifPen m, bool neon)
        {
            // The neon variant uses a dark bone with m.C as both outline and eye colour, and its
            // sockets share the bone's dark colour. Both variants chatter only when Large.
            if (neon)
                SkullShape(m, 0, 0, 1f, Solid(Color.FromArgb(240, 10, 14, 26)), m.C,
                    Color.FromArgb(240, 10, 14, 26), m.C, m.Large);
            else
                SkullShape(m, 0, 0, 1f, Linear(Hex(0xFAF6EC), Hex(0xD8CFBC), 90f), Ink, Hex(0x1F1B16), m.C, m.Large);
        }

        /* -------------------------------------------- Pirate skull crest */
        private static void DrawPirate(MotifPen m)
        {
            Func<RectangleF, Brush> bone = Linear(Hex(0xFAF6EC), Hex(0xD8CFBC), 90f);
            // Dy gives each flag column its own Wave phase, 0.9 apart, so the cloth ripples
            // across.
            float Dy(int col) => 1.2f * Wave(m.F, 1f, col * 0.9f);
            if (m.Large)                          // waving flag
            {
                var pts = new System.Collections.Generic.List<PointF>();
                // The top edge runs left to right at y = -8 and the bottom edge runs right to left
                // at y = 6, with x from -9 to 11.4. Both are shifted by the same Dy per column, so
                // the flag keeps a height of 14.
                for (int col = 0; col <= 6; col++) pts.Add(new PointF(-9f + col * 3.4f, -8f + Dy(col)));
                for (int col = 6; col >= 0; col--) pts.Add(new PointF(-9f + col * 3.4f, 6f + Dy(col)));
                var flag = new GraphicsPath();
                flag.AddPolygon(pts.ToArray());
                m.Shape(flag, Solid(Hex(0x111111)), Hex(0x3F3F46), 0.4f);
                m.Stroke(Line(-9.6f, -10f, -9.6f, 11f), Hex(0x78350F), 1.2f);   // mast
                // The crossbones and the skull follow Dy(3), the middle column at x = 1.2, so they
                // ride with the cloth.
                foreach (float a in new[] { 40f, -40f })
                    m.Shape(Move(RoundRect(-6f, -0.7f, 12f, 1.4f, 0.7f), 1.3f, -0.4f + Dy(3), a), bone, Ink, 0.35f);
                // The skull is shrunk to 0.42 with chatter off.
                SkullShape(m, 1.3f, -2.4f + Dy(3), 0.42f, bone, Ink, Hex(0x1F1B16), m.C, false);
                return;
            }
            // The small crest crosses two bones at ±40 degrees around (0, 3), each with four
            // knuckle balls.
            foreach (float ang in new[] { 40f, -40f })       // corner bones
            {
                m.Shape(Move(RoundRect(-11f, -1.3f, 22f, 2.6f, 1.3f), 0, 3f, ang), bone);
                foreach (float sx in new[] { -1f, 1f })
                    foreach (float sy in new[] { -1f, 1f })
                    {
                        double ra = ang * Math.PI / 180.0;   // knuckle, rotated with the bone
                        // This rotates the bone corner (sx·11, sy·1.3) by ang and moves it 3 down;
                        // for 40 degrees with sx = sy = 1 it gives about (7.59, 11.07).
                        float kx = sx * 11f * (float)Math.Cos(ra) - sy * 1.3f * (float)Math.Sin(ra);
                        float ky = 3f + sx * 11f * (float)Math.Sin(ra) + sy * 1.3f * (float)Math.Cos(ra);
                        m.Shape(Circle(kx, ky, 1.6f), bone);
                    }
            }
            SkullShape(m, 0f, -1f, 0.78f, bone, Ink, Hex(0x1F1B16), m.C, false);
        }

        /* ------------------------------------------ Calavera · Day of Dead */
        private static void DrawCalavera(MotifPen m)
        {
            // The skull is drawn without glowing eyes; its sockets at (±3.3, -2) are the points
            // the rhinestones below circle.
            SkullShape(m, 0, 0, 1f, Linear(Color.White, Hex(0xE2DCCF), 90f), Ink, Hex(0x1F1B16),
                null, m.Large);
            // spin turns 15 degrees per m.F step, and five petals spaced 72 degrees apart form a
            // ring of radius 1.9 around (0, -7.4).
            float spin = m.F * 15f;           // marigold flower up top
            for (int p = 0; p < 5; p++)
            {
                double a = (spin + p * 72) * Math.PI / 180.0;
                m.Dot(Circle((float)Math.Cos(a) * 1.9f, -7.4f + (float)Math.Sin(a) * 1.9f, 1.25f), m.C);
            }
            m.Dot(Circle(0, -7.4f, 0.9f), Hex(0xFACC15));
            // Each eye gets six stones at 60-degree steps on an ellipse 3.4 wide and 3.6 tall,
            // with colours alternating by p.
            for (int p = 0; p < 6; p++)       // rotating colored rhinestones
            {
                double a = (p * 60 + spin) * Math.PI / 180.0;
                foreach (float ox in new[] { -3.3f, 3.3f })
                    m.Dot(Circle(ox + (float)Math.Cos(a) * 3.4f, -2f + (float)Math.Sin(a) * 3.6f, 0.45f),
                        p % 2 == 0 ? Hex(0x2DD4BF) : m.C);
            }
            // The heart lies over the skull's triangular nose socket, which spans y = 1.2 to 3.4.
            m.Dot(Move(Poly(0, 3.6f, -1.5f, 1.8f, -0.8f, 1.1f, 0, 1.7f, 0.8f, 1.1f, 1.5f, 1.8f),
                0, 0, 0f), Hex(0xEF4444));            // red heart nose
        }

        /* ------------------------------------------------------ Paw print */
        private static void DrawPaw(MotifPen m, Color color)
        {
            // The main pad comes first, then four toes whose height is 1.2 times their width; the
            // outer toes are smaller and sit lower than the middle two.
            m.Shape(Ellipse(0, 3f, 6f, 5f), Solid(color));
            foreach (var t in new[] { (-6.2f, -2.6f, 2.2f), (-2.4f, -6.4f, 2.4f), (2.4f, -6.4f, 2.4f), (6.2f, -2.6f, 2.2f) })
                m.Shape(Ellipse(t.Item1, t.Item2, t.Item3, t.Item3 * 1.2f), Solid(color));
            Color inner = Mix(color, Color.White, 0.55f);     // soft inner pad
            m.Dot(Ellipse(0, 3.6f, 3.4f, 2.6f), inner);
        }
    }
}
