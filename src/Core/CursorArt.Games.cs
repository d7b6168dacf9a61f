/*
 * Procedurally draws game-themed animated cursor glyphs: a cracking block, palette-driven pixel
 * sprites, a spinning coin, a sword, a bubbling potion, a bouncing map pin, a swaying airdrop, a
 * soccer ball, a waving checkered flag and a speedometer. Each Add method appends GraphicsPaths to
 * a Glyph, tagging each one with a Part role, a fill, an optional outline and a stroke width. The
 * frame index f, usually taken as a fraction of Frames, drives the motion. Some of these methods
 * also set g.Hot. Poly, RoundedPoly, Pentagon, DoubleArrow and Line build the raw paths that the
 * drawing methods use.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SensiSync.Core
{
    /// <summary>Procedurally drawn cursors.</summary>
    internal static partial class CursorArt
    {
        /// <summary>
        /// Draws an 18x18-unit block centred on (cx, cy), with every unit offset multiplied by s.
        /// The block has a brown base, a top band in colour c with six drips below it, and dark and
        /// light speckles. When cracks is true, cracks build up as f grows, and from f = 10 onward
        /// eight fragments fly outward.
        /// </summary>
        static void AddBlock(Glyph g, float cx, float cy, float s, Color c, int f, bool cracks)
        {
            // One outline colour is shared by the base and every Block piece, so all the edges
            // match.
            Color outline = Color.FromArgb(26, 18, 11);
            g.Add(RoundRect(cx - 9f * s, cy - 9f * s, 18f * s, 18f * s, 0.8f * s), Part.Shape,
                  Solid(Color.FromArgb(139, 90, 43)), outline, 0.6f * s + 0.15f).NoGlow = true;
            // x, y, w and h are in unit coordinates relative to the centre and are scaled by s
            // here.
            void Block(float x, float y, float w, float h, Color col)
            {
                g.Add(RoundRect(cx + x * s, cy + y * s, w * s, h * s, 0.8f * s), Part.Shape, Solid(col), outline, 0.6f * s + 0.15f).NoGlow = true;
            }
            // Takes a flat x,y list, so Crack(0,-9,-1.5,-4,1,-1) gives three points. A trailing
            // odd value is dropped by the integer division.
            GraphicsPath Crack(params float[] pts)
            {
                var pp = new PointF[pts.Length / 2];
                for (int k = 0; k < pp.Length; k++) pp[k] = new PointF(cx + pts[k * 2] * s, cy + pts[k * 2 + 1] * s);
                var cp = new GraphicsPath(); cp.AddLines(pp); return cp;
            }
            Block(-9f, -9f, 18f, 5f, c);
            // The drips sit at x = -9, -6, -3, 0, 3, 6, each with its top at y = -4, directly
            // under the band that ends there. Even i gets width 1.5 and odd i gets width 3.
            for (int i = 0; i < 6; i++) Block(-9 + i * 3, -4f, i % 2 == 0 ? 1.5f : 3f, 1.5f, c);
            foreach (var p in new[] { new PointF(-6f, 0f), new PointF(-1f, 3f), new PointF(4f, -1f), new PointF(5f, 5f), new PointF(-5f, 6f), new PointF(1f, -2f) })
                Block(p.X, p.Y, 2f, 2f, Color.FromArgb(107, 66, 38));
            foreach (var p in new[] { new PointF(2f, 6f), new PointF(-8f, 3f), new PointF(6f, 1f) })
                Block(p.X, p.Y, 2f, 2f, Color.FromArgb(160, 112, 60));
            if (!cracks) return;
            // f / 3 capped at 3 gives these levels: f 0-2 is 0, f 3-5 is 1, f 6-8 is 2 and f 9 or
            // more is 3. The tests use >=, so each level keeps the cracks of the levels below it.
            int crackLevel = Math.Min(3, f / 3);
            var crack = Color.FromArgb(13, 9, 5);
            if (crackLevel >= 1)
                g.Add(Crack(0f, -9f, -1.5f, -4f, 1f, -1f), Part.Line, null, crack, 0.7f * s);
            if (crackLevel >= 2)
            {
                // These cracks start at points of the level-1 crack, (1,-1) and (-1.5,-4), so the
                // damage branches from lines already drawn.
                g.Add(Crack(1f, -1f, -2f, 3f, 3f, 6f), Part.Line, null, crack, 0.7f * s);
                g.Add(Crack(-1.5f, -4f, -5f, -2f), Part.Line, null, crack, 0.6f * s);
            }
            if (crackLevel >= 3)
            {
                g.Add(Crack(1f, -1f, 6f, -3f, 8.5f, 0f), Part.Line, null, crack, 0.6f * s);
                g.Add(Crack(-2f, 3f, -6f, 8.5f), Part.Line, null, crack, 0.6f * s);
            }
            // Fragments sit at angles 20°, 65°, 110° and so on, 45° apart. Their radius is 10.5 +
            // 2.5*extra units and their alpha is 230 - 90*extra. So f = 10 gives radius 10.5 and
            // alpha 230, f = 11 gives 13 and 140, and f = 12 gives 15.5 and 50.
            if (f >= 10)
            {
                int extra = f - 10;
                for (int i = 0; i < 8; i++)
                {
                    double a = (i * 45 + 20) * Math.PI / 180.0;
                    float rr = (10.5f + extra * 2.5f) * s, sz = 2f * s;
                    var fragment = new GraphicsPath(); fragment.AddRectangle(new RectangleF(cx + (float)Math.Cos(a) * rr - sz / 2, cy + (float)Math.Sin(a) * rr - sz / 2, sz, sz));
                    // Fragments alternate between the top colour c and the base brown.
                    g.Add(fragment, Part.Dot, Solid(Color.FromArgb(230 - extra * 90, i % 2 == 0 ? c : Color.FromArgb(139, 90, 43)))).Crisp = true;
                }
            }
        }

        /// <summary>
        /// Renders a character grid as px-sized squares with the top-left corner at (x, y). Each
        /// palette entry collects every cell with its character into one path, so palette order is
        /// drawing order. Characters that are not in the palette stay transparent, and an entry
        /// that matches no cell has its path disposed instead of added.
        /// </summary>
        static void AddSprite(Glyph g, string[] rows, float x, float y, float px, params (char, Color)[] palette)
        {
            foreach (var (k, col) in palette)
            {
                var p = new GraphicsPath(); bool any = false;
                for (int j = 0; j < rows.Length; j++)
                    for (int i = 0; i < rows[j].Length; i++)
                        if (rows[j][i] == k) { p.AddRectangle(new RectangleF(x + i * px, y + j * px, px, px)); any = true; }
                if (any) g.Add(p, Part.Dot, Solid(col)).Crisp = true; else p.Dispose();
            }
        }
        static void AddCoin(Glyph g, float cx, float cy, float r, Color c, int f)
        {
            // |cos(2πf/Frames)| goes 1 → 0 → 1 → 0 → 1 over one cycle, which narrows the coin
            // edge-on twice per cycle like a spin. rx is clamped to 0.16r so the coin never
            // collapses to zero width.
            float thick = (float)Math.Abs(Math.Cos(2 * Math.PI * f / Frames));
            float rx = Math.Max(0.16f, thick) * r;
            // Layers from back to front are a slightly larger dark rim, a darkened body, the face
            // at 0.8 scale and a light highlight bar. The bar's width is at least 0.6 so it stays
            // visible when the coin is narrow.
            g.Add(Ellipse(cx, cy, rx + 0.6f, r + 0.6f), Part.FxBack, Solid(Color.FromArgb(26, 18, 5))).Crisp = true;
            g.Add(Ellipse(cx, cy, rx, r), Part.FxBack, Solid(Mix(c, Color.Black, 0.4f))).Crisp = true;
            g.Add(Ellipse(cx, cy, rx * 0.8f, r * 0.8f), Part.FxBack, Solid(c)).Crisp = true;
            var gl = new GraphicsPath(); gl.AddRectangle(new RectangleF(cx - rx * 0.35f, cy - r * 0.5f, Math.Max(0.6f, rx * 0.22f), r));
            g.Add(gl, Part.FxBack, Solid(Mix(c, Color.White, 0.6f))).Crisp = true;
            // The sparkle only shows near face-on, when the coin is more than 85% of full width.
            if (thick > 0.85f)
                g.Add(Star(cx + r * 0.85f, cy - r * 0.85f, r * 0.35f + 0.6f, 15), Part.Dot, Solid(Color.White), null, null, c);
        }

        /// <summary>
        /// Builds each piece in local coordinates along +x, with the point at the origin and the
        /// pommel at x = 23.6. Each piece then goes through P, which hands it to Move with the tip
        /// position, 45 and 1.
        /// </summary>
        static void AddSword(Glyph g, PointF tip, Color c, int f)
        {
            GraphicsPath P(GraphicsPath p) { return Move(p, tip.X, tip.Y, 45f, 1f); }
            var ol = Color.FromArgb(15, 23, 42);
            g.Add(P(Poly(0, 0, 3.2f, -1.5f, 15, -1.5f, 15, 1.5f, 3.2f, 1.5f)), Part.Shape, Linear(Color.FromArgb(248, 250, 252), Color.FromArgb(148, 163, 184), 90f), ol, 0.7f).NoGlow = true;
            g.Add(P(Line(3.5f, 0, 14.5f, 0)), Part.Line, null, Color.FromArgb(100, 116, 139), 0.5f);
            g.Add(P(RoundRect(15f, -4.2f, 2.2f, 8.4f, 0.8f)), Part.Shape, Linear(Color.FromArgb(253, 230, 138), Color.FromArgb(180, 83, 9), 90f), ol, 0.7f).NoGlow = true;
            g.Add(P(RoundRect(17.2f, -1.2f, 5.2f, 2.4f, 0.6f)), Part.Shape, Solid(Color.FromArgb(124, 45, 18)), ol, 0.7f).NoGlow = true;
            foreach (var x in new[] { 18.5f, 20f, 21.5f })
                g.Add(P(Line(x, -1.2f, x, 1.2f)), Part.Line, null, Color.FromArgb(59, 20, 8), 0.4f);
            g.Add(P(Circle(23.6f, 0f, 1.7f)), Part.Shape, Solid(c), ol, 0.7f);
            // For f 0 to 8, a glint slides from x = 14 to x = 1 toward the point. Its size is 1.2
            // at both ends and peaks at 2.0 at f = 4. From f = 9 on there is no glint.
            if (f <= 8)
                g.Add(P(Star(14f - 13f * f / 8f, 0f, 1.2f + 0.8f * (float)Math.Sin(Math.PI * f / 8), 45)), Part.Dot, Solid(Color.White), null, null, Color.White);
            g.Hot = tip;
        }

        /// <summary>
        /// Draws a round flask whose body has radius 8s and is centred 3s below cy, with a neck,
        /// lip and cork above it. Inside it draws a liquid fill with a bobbing surface, a highlight
        /// arc and three rising bubbles.
        /// </summary>
        static void AddPotion(Glyph g, float cx, float cy, float s, Color c, int f)
        {
            Color ol = Color.FromArgb(15, 23, 42);
            var glass = Solid(Color.FromArgb(70, 210, 230, 255));
            float th = 0.6f * s + 0.15f;
            float ny = cy + 3f * s, nr = 8f * s;
            g.Add(RoundRect(cx - 2.6f * s, ny - 13.6f * s, 5.2f * s, 7f * s, 0.8f * s), Part.Shape, glass, ol, th).NoGlow = true;
            g.Add(Circle(cx, ny, nr), Part.Shape, glass, ol, th).NoGlow = true;
            g.Add(RoundRect(cx - 3.4f * s, ny - 14.4f * s, 6.8f * s, 1.6f * s, 0.6f * s), Part.Shape, glass, ol, th).NoGlow = true;
            g.Add(RoundRect(cx - 2.2f * s, ny - 17.2f * s, 4.4f * s, 3f * s, 0.8f * s), Part.Shape, Linear(Color.FromArgb(192, 138, 85), Color.FromArgb(122, 78, 45), 90f), ol, th).NoGlow = true;
            // liquid surface
            float waterY = ny - 1.2f * s + 0.6f * s * (float)Math.Sin(2 * Math.PI * f / Frames);
            float lr = nr - 0.8f * s;
            // (waterY - ny)/lr is the sine of the surface's angle below horizontal, clamped so
            // Asin stays defined. Starting at halfAngle and sweeping 180 - 2*halfAngle covers the
            // circle below the surface. With waterY = ny - 1.2s and lr = 7.2s, halfAngle is about
            // -9.6° and the sweep is about 199°.
            float halfAngle = (float)(Math.Asin(Math.Max(-1.0, Math.Min(1.0, (waterY - ny) / lr))) * 180.0 / Math.PI);
            var liquid = new GraphicsPath();
            liquid.AddArc(cx - lr, ny - lr, lr * 2, lr * 2, halfAngle, 180 - 2 * halfAngle);
            // Closing the arc adds the chord between its ends, and that chord is the flat liquid
            // surface.
            liquid.CloseFigure();
            g.Add(liquid, Part.Dot, Linear(Mix(c, Color.White, 0.25f), Mix(c, Color.Black, 0.3f), 90f));
            var arc = new GraphicsPath(); arc.AddArc(cx - nr + 1.6f * s, ny - nr + 1.6f * s, (nr - 1.6f * s) * 2, (nr - 1.6f * s) * 2, 200, 55);
            g.Add(arc, Part.Line, null, Color.FromArgb(180, 255, 255, 255), 0.7f * s);
            for (int i = 0; i < 3; i++)
            {
                // The three bubbles are a third of a cycle apart and wrap from 0 to 1. Each one
                // rises from ny + 5s to ny - 9s, growing from 0.6s to 1.2s while its alpha fades
                // from 220 to 88.
                float u = (f / (float)Frames + i / 3f) % 1f;
                float bx = cx + (i - 1) * 2.6f * s + (float)Math.Sin(u * 6) * 0.6f * s;
                float by = ny + 5f * s - u * 14f * s;
                g.Add(Circle(bx, by, (0.6f + 0.6f * u) * s), Part.Fx, Solid(Color.FromArgb((int)(220 * (1f - u * 0.6f)), Mix(c, Color.White, 0.55f))));
            }
            g.Hot = new PointF(cx, cy);
        }

        static void AddPing(Glyph g, float cx, float groundY, float s, Color c, int f)
        {
            // |sin(πf/6)| repeats every 6 frames and lifts the pin up to 3.2s. The shadow on the
            // ground gets narrower as the pin rises.
            float lift = (float)Math.Abs(Math.Sin(Math.PI * f / 6)) * 3.2f * s;
            g.Add(Ellipse(cx, groundY, 2.8f * s - lift * 0.25f, 0.85f * s), Part.FxBack, Solid(Color.FromArgb(90, 0, 0, 0)));
            float ty = groundY - 1.2f * s - lift;
            var ol = Color.FromArgb(17, 24, 39);
            g.Add(Circle(cx, ty - 5.4f * s, 3.5f * s), Part.Shape, Solid(c), ol, 0.6f * s + 0.15f);
            // The head circle and the triangle meet so the pin's point rests at ty, just above the
            // shadow.
            g.Add(Poly(cx - 2.7f * s, ty - 4f * s, cx + 2.7f * s, ty - 4f * s, cx, ty), Part.Shape, Solid(c), ol, 0.6f * s + 0.15f);
            g.Add(Circle(cx, ty - 5.4f * s, 1.35f * s), Part.Dot, Solid(Color.White));
        }

        /// <summary>
        /// Uses fixed 32-unit coordinates and swings the whole parachute and crate by up to ±9°
        /// about (16, 2).
        /// </summary>
        static void AddAirdrop(Glyph g, Color c, int f)
        {
            Color ol = Color.FromArgb(17, 24, 39);
            float sway = 9f * (float)Math.Sin(2 * Math.PI * f / Frames);
            PointF pivot = new PointF(16f, 2f);
            Func<GraphicsPath, GraphicsPath> Place = p =>
            {
                // The path is transformed in place and returned. The Matrix is disposed on every
                // call.
                using (var m = new Matrix()) { m.RotateAt(sway, pivot); p.Transform(m); }
                return p;
            };
            // Each PointF holds two x values here, not a point: a cord runs from (X, 11) down to
            // (Y, 19.2).
            foreach (var line in new[] { new PointF(6.5f, 11.5f), new PointF(12.5f, 14.5f), new PointF(19.5f, 17.5f), new PointF(25.5f, 20.5f) })
                g.Add(Place(Line(line.X, 11f, line.Y, 19.2f)), Part.Line, null, Color.FromArgb(210, 40, 40, 48), 0.45f);
            // The four 45° wedges start at 180, 225, 270 and 315. With y pointing down, they cover
            // the upper half of the canopy and alternate between c and white.
            for (int i = 0; i < 4; i++)
                g.Add(Place(Pie(16f, 11.5f, 10.5f, 180 + i * 45, 45)), Part.Shape, Solid(i % 2 == 0 ? c : Color.White), ol, 0.55f).NoGlow = true;
            g.Add(Place(RoundRect(10.5f, 19f, 11, 9.5f, 1f)), Part.Shape, Linear(Color.FromArgb(91, 127, 42), Color.FromArgb(47, 67, 20), 90f), ol, 0.6f).NoGlow = true;
            g.Add(Place(RoundRect(15.2f, 19f, 1.6f, 9.5f, 0.2f)), Part.Dot, Solid(Color.FromArgb(250, 204, 21)));
            g.Add(Place(RoundRect(10.5f, 22.9f, 11f, 1.6f, 0.2f)), Part.Dot, Solid(Color.FromArgb(250, 204, 21)));
            g.Hot = new PointF(16f, 16f);
        }

        /// <summary>
        /// Draws a central pentagon of radius 0.34r and five spokes out to 0.72r, each ending in a
        /// smaller pentagon turned a further 180°. Everything follows spin, so changing spin
        /// rotates the whole pattern.
        /// </summary>
        static void AddBall(Glyph g, float cx, float cy, float r, float spin)
        {
            Color ink = Color.FromArgb(11, 11, 11);
            g.Add(Circle(cx, cy, r), Part.Shape, Linear(Color.White, Color.FromArgb(203, 213, 225), 90f), ink, 0.1f * r + 0.25f).NoGlow = true;
            g.Add(Pentagon(cx, cy, 0.34f * r, spin), Part.Dot, Solid(ink));
            for (int i = 0; i < 5; i++)
            {
                double a = (spin + i * 72 - 90) * Math.PI / 180.0;
                float px = cx + (float)Math.Cos(a) * 0.72f * r, py = cy + (float)Math.Sin(a) * 0.72f * r;
                g.Add(Line(cx + (float)Math.Cos(a) * 0.34f * r, cy + (float)Math.Sin(a) * 0.34f * r, px, py), Part.Line, null, ink, 0.06f * r + 0.15f);
                g.Add(Pentagon(px, py, 0.2f * r, spin + i * 72 + 180), Part.Dot, Solid(ink));
            }
        }
        static GraphicsPath Pentagon(float cx, float cy, float r, float rotation)
        {
            var pts = new PointF[5];
            for (int i = 0; i < 5; i++)
            {
                // The -90 puts vertex 0 straight up when rotation is 0, because y points down.
                double a = (rotation + i * 72 - 90) * Math.PI / 180.0;
                pts[i] = new PointF(cx + (float)Math.Cos(a) * r, cy + (float)Math.Sin(a) * r);
            }
            var gp = new GraphicsPath(); gp.AddPolygon(pts); return gp;
        }

        /// <summary>
        /// Draws a 5-column by 4-row checkered cloth with cells cw = 1.9s square. Every column
        /// boundary is shifted vertically by Dy(col), a sine wave with 0.9 rad of phase per column,
        /// so the outline and the squares ripple together.
        /// </summary>
        static void AddFlag(Glyph g, float x, float y, float s, int f)
        {
            float Dy(int col) { return 0.9f * s * (float)Math.Sin(2 * Math.PI * f / Frames + col * 0.9); }
            float cw = 1.9f * s;
            var cloth = new List<PointF>();
            // Six column boundaries for five columns. The top edge goes left to right and the
            // bottom edge right to left, so the polygon closes cleanly.
            for (int col = 0; col <= 5; col++) cloth.Add(new PointF(x + col * cw, y + Dy(col)));
            for (int col = 5; col >= 0; col--) cloth.Add(new PointF(x + col * cw, y + 4f * cw + Dy(col)));
            var gp = new GraphicsPath(); gp.AddPolygon(cloth.ToArray());
            g.Add(gp, Part.Shape, Solid(Color.White), Color.FromArgb(17, 24, 39), 0.45f).NoGlow = true;
            var chk = new GraphicsPath();
            for (int col = 0; col < 5; col++)
                for (int row = 0; row < 4; row++)
                    if ((col + row) % 2 == 0)
                    {
                        float x0 = x + col * cw, x2 = x0 + cw, y0 = y + row * cw, y2 = y0 + cw;
                        chk.AddPolygon(new[] { new PointF(x0, y0 + Dy(col)), new PointF(x2, y0 + Dy(col + 1)), new PointF(x2, y2 + Dy(col + 1)), new PointF(x0, y2 + Dy(col)) });
                    }
            g.Add(chk, Part.Dot, Solid(Color.FromArgb(17, 17, 17)));
            // The pole starts just above the cloth's first column and runs down to y + 13s.
            g.Add(Line(x, y + Dy(0) - 0.6f * s, x, y + 13f * s), Part.Line, null, Color.FromArgb(31, 41, 55), 0.9f * s);
        }

        static void AddSpeedometer(Glyph g, Color c, int f)
        {
            Color ol = Color.FromArgb(11, 15, 25);
            g.Add(Circle(16f, 18f, 12.2f), Part.Shape, Solid(Color.FromArgb(235, 15, 20, 32)), ol, 0.7f).NoGlow = true;
            g.Add(Sector(16f, 18f, 11.2f, 9.4f, 150, 180), Part.Dot, Solid(Color.FromArgb(51, 65, 85)));
            g.Add(Sector(16f, 18f, 11.2f, 9.4f, 330, 60), Part.Dot, Solid(c));
            // Nine ticks run every 30° from 150° to 390° (which is 30°), spanning the 240° dial.
            for (int i = 0; i <= 8; i++)
            {
                double a = (150 + i * 30) * Math.PI / 180.0;
                g.Add(Line(16f + (float)Math.Cos(a) * 7.4f, 18f + (float)Math.Sin(a) * 7.4f, 16f + (float)Math.Cos(a) * 8.8f, 18f + (float)Math.Sin(a) * 8.8f), Part.Line, null, Color.FromArgb(229, 231, 235), 0.5f);
            }
            // (0.5 - 0.5cos) goes from 0 to 1 and back once per cycle. The needle sits at 150° at
            // f = 0 and at 390° at f = Frames/2.
            float ang = 150f + 240f * (float)(0.5 - 0.5 * Math.Cos(2 * Math.PI * f / Frames));
            // The needle points along +x from a tail at -1.6 to a tip at 10.2, then is moved to
            // the dial centre and rotated by ang.
            g.Add(Move(Poly(-1.6f, 0f, 0f, -0.75f, 10.2f, 0f, 0f, 0.75f), 16f, 18f, ang, 1f), Part.Shape, Solid(c), ol, 0.4f, c);
            g.Add(Circle(16f, 18f, 1.7f), Part.Shape, Solid(Color.FromArgb(229, 231, 235)), ol, 0.4f).NoGlow = true;
            g.Hot = new PointF(16f, 16f);
        }

        /// <summary>
        /// Builds a vertical arrow with heads at both ends and its points at y = ±half. With the
        /// defaults, each head is 10.4 wide, reaching x = ±5.2, and ends 5.6 from its point at y =
        /// ±5.4. Between the heads runs a shaft 3 wide.
        /// </summary>
        static GraphicsPath DoubleArrow(float half = 11f, float head = 5.6f, float headHalf = 5.2f, float shaftHalf = 1.5f)
        {
            return Poly(0, -half, headHalf, -half + head, shaftHalf, -half + head, shaftHalf, half - head,
                        headHalf, half - head, 0, half, -headHalf, half - head, -shaftHalf, half - head,
                        -shaftHalf, -half + head, -headHalf, -half + head);
        }

        static GraphicsPath Poly(params float[] xy)
        {
            var pts = new PointF[xy.Length / 2];
            for (int i = 0; i < pts.Length; i++) pts[i] = new PointF(xy[i * 2], xy[i * 2 + 1]);
            var p = new GraphicsPath(); p.AddPolygon(pts); return p;
        }

        /// <summary>
        /// Rounds vertices 1 through n-1 with a cubic Bezier whose two control points both sit on
        /// the corner. Vertex 0 is reached by a straight closing edge and stays sharp.
        /// </summary>
        static GraphicsPath RoundedPoly(float radius, params float[] xy)
        {
            int n = xy.Length / 2;
            Func<int, PointF> P = i => new PointF(xy[(i % n) * 2], xy[(i % n) * 2 + 1]);
            Func<PointF, PointF, float, PointF> Toward = (a, b, d) =>
            {
                float dx = b.X - a.X, dy = b.Y - a.Y;
                float len = (float)Math.Sqrt(dx * dx + dy * dy);
                // The cut along each edge is capped at 45% of the edge's length, so two roundings
                // on a short edge never overlap. On a 10-long edge, radius 2 cuts 2, but radius 6
                // only cuts 4.5. The 0.001 floor avoids dividing by zero on zero-length edges.
                float t = Math.Min(0.45f, d / Math.Max(0.001f, len));
                return new PointF(a.X + dx * t, a.Y + dy * t);
            };
            var g = new GraphicsPath();
            PointF first = P(0), prev = first;
            for (int i = 1; i <= n; i++)
            {
                var c = P(i);
                if (i == n) { g.AddLine(prev, first); break; }
                var s = Toward(c, P(i - 1), radius);
                var e = Toward(c, P(i + 1), radius);
                g.AddLine(prev, s);
                g.AddBezier(s, c, c, e);
                prev = e;
            }
            g.CloseFigure(); return g;
        }

        static GraphicsPath Line(float x1, float y1, float x2, float y2)
        {
            var gp = new GraphicsPath(); gp.AddLine(x1, y1, x2, y2); return gp;
        }
    }
}
