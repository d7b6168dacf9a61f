using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SensiSync.Core
{
    // Animated theme art for Wand, Drums, Comet, Glitch and Hologram: each Add* method draws one
    // frame f (0..Frames-1) on the 32-unit grid, tinted with the wheel color c.
    internal static partial class CursorArt
    {
        // Wand: an ebony wand with white ends pointing by its star, which turns and pulses while
        // sparkles burst from it and fade.
        private static void AddWand(Glyph g, PointF tip, Color c, int f)
        {
            GraphicsPath P(GraphicsPath p) { return Move(p, tip.X, tip.Y, 45f, 1f); }
            // The stick runs along +x from just behind the star, so it points up-left at 45°.
            g.Add(P(RoundRect(3f, -1.25f, 19f, 2.5f, 1.2f)), Part.Shape,
                  Linear(Hex(0x3A3F4B), Hex(0x0B0D12), 90f), Color.White, 0.6f).NoGlow = true;
            // White ends: the front one is a body so the star drawn next covers it.
            g.Add(P(RoundRect(3f, -1.25f, 3.5f, 2.5f, 1.2f)), Part.Shape, Solid(Hex(0xF1F5F9)), Color.White, 0.6f).NoGlow = true;
            g.Add(P(RoundRect(18.5f, -1.25f, 3.5f, 2.5f, 1.2f)), Part.Dot, Solid(Hex(0xF1F5F9)));
            // The star turns 6° a frame, so twelve frames turn it 72°, one point over, and its
            // size swells and shrinks once per loop.
            float pulse = 1f + 0.12f * Wave(f);
            g.Add(Move(FivePointStar(4.6f, 2f, f * 6f), tip.X, tip.Y, 0f, pulse), Part.Shape,
                  Linear(Mix(c, Color.White, 0.6f), c, 90f), Mix(c, Color.Black, 0.55f), 0.55f, c);
            for (int i = 0; i < 5; i++)
            {
                // Five sparkles a fifth of a cycle apart fly out from the star along directions
                // 72° apart, shrinking and fading as they go, and start again once faded.
                float u = (f / (float)Frames + i / 5f) % 1f;
                double a = (i * 72 + 20) * Math.PI / 180;
                float dist = 3.5f + 5.5f * u;
                float x = tip.X + (float)Math.Cos(a) * dist, y = tip.Y + (float)Math.Sin(a) * dist;
                g.Add(Star(x, y, 1.9f * (1f - u) + 0.5f, f * 15 + i * 30), Part.Fx,
                      Solid(Color.FromArgb((int)(255 * (1f - u * 0.8f)), Mix(c, Color.White, i % 2 == 0 ? 0.7f : 0.2f))),
                      null, null, c);
            }
            g.Hot = tip;
        }

        // Magic circle: dark backing, a coloured outer ring, an inner ring with a star of
        // points turning one way and runes turning the other, and a spark running round the rim.
        // r sets the size, w the line weight; the hotspot is left to the caller.
        private static void AddMagicCircle(Glyph g, PointF center, float r, int points, float w, Color c, int f)
        {
            float cx = center.X, cy = center.Y;
            Color ink = Hex(0x140C24);
            g.Add(Circle(cx, cy, r * 0.98f), Part.FxBack, Solid(Color.FromArgb(150, 20, 12, 36)));
            g.Add(Ring(cx, cy, r, r * 0.86f), Part.Shape, Solid(c), ink, 0.35f * w + 0.1f, c);
            g.Add(Circle(cx, cy, r * 0.68f), Part.Line, null, Mix(c, Color.White, 0.3f), 0.45f * w);
            // The star steps round two of its own spacings in twelve frames (60/points degrees a
            // frame), so the loop closes without a jump.
            float spin = f * 60f / points;
            // Every third point (every second for six) is joined, giving {8/3} or two triangles.
            int skip = points == 6 ? 2 : 3;
            int loops = points % skip == 0 ? skip : 1;
            GraphicsPath star = new GraphicsPath();
            for (int start = 0; start < loops; start++)
            {
                List<PointF> pts = new List<PointF>();
                for (int k = 0, i = start; k < points / loops; k++, i = (i + skip) % points)
                {
                    double a = (spin + i * 360f / points - 90) * Math.PI / 180;
                    pts.Add(new PointF(cx + (float)Math.Cos(a) * r * 0.68f, cy + (float)Math.Sin(a) * r * 0.68f));
                }
                star.AddPolygon(pts.ToArray());
            }
            g.Add(star, Part.Line, null, Mix(c, Color.White, 0.45f), 0.5f * w);
            // Runes: 2 × points dots between the rings, turning backwards at the same rate.
            for (int i = 0; i < points * 2; i++)
            {
                double a = (-spin + i * 180f / points) * Math.PI / 180;
                float rr = (i % 2 == 0 ? 0.32f : 0.2f) * w + 0.15f;
                g.Add(Circle(cx + (float)Math.Cos(a) * r * 0.93f, cy + (float)Math.Sin(a) * r * 0.93f, rr),
                      Part.Dot, Solid(ink));
            }
            // The core glows brighter and dimmer once a loop.
            float glow = 0.5f + 0.5f * Wave(f);
            g.Add(Circle(cx, cy, r * (0.14f + 0.05f * glow)), Part.Dot,
                  Solid(Color.FromArgb((int)(170 + 85 * glow), Mix(c, Color.White, 0.5f))), null, null, c);
            // The spark goes once round the rim per loop, 30° a frame, with a fading trail.
            for (int k = 3; k >= 0; k--)
            {
                double a = (f * 30 - 90 - k * 14) * Math.PI / 180;
                float x = cx + (float)Math.Cos(a) * r * 0.93f, y = cy + (float)Math.Sin(a) * r * 0.93f;
                g.Add(Circle(x, y, (0.95f - k * 0.18f) * (0.4f + 0.6f * w)), Part.Fx,
                      Solid(Color.FromArgb(255 - k * 55, k == 0 ? Color.White : Mix(c, Color.White, 0.4f))), null, null, c);
            }
        }

        // Drumstick: a tapered wooden stick with a bead and a grip wrapped in the colour. It rises
        // and strikes twice a loop about a pivot at its butt; the hotspot stays on the bead's
        // resting place and hit lines burst from it on each strike.
        private static void AddDrumstick(Glyph g, PointF tip, Color c, int f)
        {
            // Positive angles turn clockwise on screen, lifting the bead up and to the right.
            float[] lift = { 0, 5, 10, 12, 8, 3, 0, 5, 10, 12, 8, 3 };
            PointF pivot = new PointF(tip.X + 16f, tip.Y + 16f);
            GraphicsPath Place(GraphicsPath p)
            {
                Move(p, tip.X, tip.Y, 45f, 1f);
                using (Matrix m = new Matrix())
                {
                    m.RotateAt(lift[f], pivot);
                    p.Transform(m);
                    return p;
                }
            }
            Color edge = Hex(0x1A1208);
            g.Add(Place(Poly(1.2f, -0.75f, 23f, -1.5f, 23f, 1.5f, 1.2f, 0.75f)), Part.Shape,
                  Linear(Hex(0xF3D7A6), Hex(0xB7844A), 90f), edge, 0.6f).NoGlow = true;
            g.Add(Place(RoundRect(15.5f, -1.75f, 7.8f, 3.5f, 1f)), Part.Shape,
                  Linear(Mix(c, Color.White, 0.25f), Mix(c, Color.Black, 0.3f), 90f), edge, 0.6f);
            foreach (float x in new[] { 17.4f, 19.4f, 21.4f })
                g.Add(Place(Line(x, -1.6f, x + 1f, 1.6f)), Part.Line, null, Color.FromArgb(120, 0, 0, 0), 0.4f);
            g.Add(Place(Ellipse(0.9f, 0f, 1.7f, 1.3f)), Part.Shape, Solid(Hex(0xF8E7C4)), edge, 0.6f).NoGlow = true;
            // Hit lines show on the strike frame and the one after, growing as they fade.
            int since = f % 6;
            if (since < 2)
                foreach (float deg in new[] { 180f, 225f, 270f })
                {
                    double a = deg * Math.PI / 180;
                    float r0 = 2.4f + since * 0.9f, r1 = r0 + 2.2f;
                    g.Add(Line(tip.X + (float)Math.Cos(a) * r0, tip.Y + (float)Math.Sin(a) * r0,
                               tip.X + (float)Math.Cos(a) * r1, tip.Y + (float)Math.Sin(a) * r1),
                          Part.Line, null, Color.FromArgb(since == 0 ? 255 : 150, c), 0.75f);
                }
            g.Hot = tip;
        }

        // Drum: a snare in the colour, a white head with chrome hoops and zigzag cords. The head
        // is struck twice a loop (left, then right), each hit sending a ripple over it; with
        // sticks two drumsticks play it. The hotspot is left to the caller.
        private static void AddDrum(Glyph g, float cx, float cy, float s, Color c, int f, bool sticks)
        {
            Color ol = Hex(0x111827);
            float th = 0.6f * s + 0.15f;
            float rx = 10f * s, ry = 3.2f * s, top = cy - 3f * s, bottom = cy + 6f * s;
            GraphicsPath shell = new GraphicsPath();
            shell.AddLine(cx + rx, top, cx + rx, bottom);
            shell.AddArc(cx - rx, bottom - ry, rx * 2f, ry * 2f, 0f, 180f);
            shell.AddLine(cx - rx, bottom, cx - rx, top);
            shell.CloseFigure();
            g.Add(shell, Part.Shape, Stops(0f, (0f, Mix(c, Color.Black, 0.4f)), (0.35f, Mix(c, Color.White, 0.3f)), (1f, Mix(c, Color.Black, 0.45f))), ol, th).NoGlow = true;
            // Zigzag cords between the two hoops, following the curve of the shell.
            float HoopY(float x, float baseY) { float k = (x - cx) / rx; return baseY + ry * (float)Math.Sqrt(Math.Max(0f, 1f - k * k)); }
            GraphicsPath cords = new GraphicsPath();
            List<PointF> zig = new List<PointF>();
            for (int i = 0; i <= 6; i++)
            {
                float x = cx - rx * 0.85f + i * rx * 1.7f / 6f;
                zig.Add(new PointF(x, i % 2 == 0 ? HoopY(x, top) + 0.6f * s : HoopY(x, bottom) - 0.9f * s));
            }
            cords.AddLines(zig.ToArray());
            g.Add(cords, Part.Line, null, Color.FromArgb(235, 255, 255, 255), 0.55f * s + 0.1f);
            GraphicsPath hoop = new GraphicsPath();
            hoop.AddArc(cx - rx, bottom - ry, rx * 2f, ry * 2f, 0f, 180f);
            g.Add(hoop, Part.Line, null, Hex(0xCBD5E1), 1.1f * s + 0.1f);
            g.Add(Ellipse(cx, top, rx, ry), Part.Shape, Solid(Hex(0xF8FAFC)), Hex(0x6B7280), th).NoGlow = true;
            // Each hit sends a ripple out from where the stick lands, widening for three frames
            // while it fades; the badge strikes the middle.
            foreach (int at in new[] { 0, 6 })
            {
                int age = (f - at + Frames) % Frames;
                if (age > 3) continue;
                float hx = sticks ? cx + (at == 0 ? -3.6f : 3.6f) * s : cx;
                g.Add(Ellipse(hx, top, (1.4f + 2.2f * age) * s, (0.45f + 0.7f * age) * s), Part.Line, null,
                      Color.FromArgb(230 - 60 * age, c), 0.6f * s + 0.1f);
                if (!sticks && age < 2)
                    // The badge cannot show sticks, so small sound marks jump off the head instead.
                    foreach (int side in new[] { -1, 1 })
                        g.Add(Line(cx + side * (4f + 2f * age) * s, top - (3f + 2f * age) * s,
                                   cx + side * (6.5f + 2f * age) * s, top - (6f + 2f * age) * s),
                              Part.Line, null, c, 1.1f * s + 0.15f);
            }
            if (sticks)
            {
                // Each stick rests half a loop, then rises and comes down on its hit frame, the
                // right one half a loop after the left, so the hits fall at frames 0 and 6. They
                // are drawn over the head, and turning each stick outward lifts its bead.
                float[] lift = { 0, 0, 0, 0, 0, 0, 0, 8, 18, 24, 16, 6 };
                foreach (int side in new[] { -1, 1 })
                {
                    float deg = lift[(f + (side < 0 ? 0 : 6)) % Frames] * side;
                    PointF butt = new PointF(cx + side * 13.5f * s, cy - 14.5f * s);
                    PointF hit = new PointF(cx + side * 3.6f * s, top - 0.6f * s);
                    float ang = (float)(Math.Atan2(hit.Y - butt.Y, hit.X - butt.X) * 180 / Math.PI);
                    float len = (float)Math.Sqrt((hit.X - butt.X) * (hit.X - butt.X) + (hit.Y - butt.Y) * (hit.Y - butt.Y));
                    GraphicsPath Stick(GraphicsPath p)
                    {
                        Move(p, butt.X, butt.Y, ang, 1f);
                        using (Matrix m = new Matrix()) { m.RotateAt(deg, butt); p.Transform(m); }
                        return p;
                    }
                    g.Add(Stick(Poly(0f, -1.3f * s, len - 1.2f * s, -0.6f * s, len - 1.2f * s, 0.6f * s, 0f, 1.3f * s)), Part.Shape,
                          Linear(Hex(0xF3D7A6), Hex(0xB7844A), 90f), ol, th).NoGlow = true;
                    g.Add(Stick(Ellipse(len - 1f * s, 0f, 1.4f * s, 1.1f * s)), Part.Shape, Solid(Hex(0xF8E7C4)), ol, th).NoGlow = true;
                }
            }
        }

        // Comet arrow: a white-hot arrow leading a tail in the colour that streams out behind it,
        // with streaks that breathe and sparks flowing down the tail.
        private static void AddCometArrow(Glyph g, Color c, int f)
        {
            PointF root = new PointF(11.5f, 15.5f);
            // The tail points down-right, away from the arrow tip: a teardrop's point is at -y, so
            // 135° turns it that way.
            (float across, float w, float len, float phase)[] streaks = { (0f, 8.5f, 19f, 0f), (-3.2f, 4f, 14f, 2.1f), (3.2f, 4f, 14f, 4.2f) };
            foreach (var st in streaks)
            {
                float len = st.len * (0.88f + 0.12f * Wave(f, 1f, st.phase));
                g.Add(Move(Teardrop(st.w, len), root.X - st.across * 0.707f, root.Y + st.across * 0.707f, 135f, 1f), Part.FxBack,
                      Linear(Color.FromArgb(235, Mix(c, Color.White, 0.35f)), Color.FromArgb(0, c), 45f), null, null, c);
            }
            for (int i = 0; i < 6; i++)
            {
                // Six sparks, a sixth of a cycle apart, run 14 units down the tail and spread,
                // shrinking and fading.
                float u = (f / (float)Frames + i / 6f) % 1f;
                float along = 4f + 14f * u, side = (i - 2.5f) * 0.8f * (0.4f + u);
                float x = root.X + along * 0.707f - side * 0.707f, y = root.Y + along * 0.707f + side * 0.707f;
                g.Add(Circle(x, y, 1.2f * (1f - u) + 0.3f), Part.FxBack,
                      Solid(Color.FromArgb((int)(255 * (1f - u)), i % 2 == 0 ? Color.White : c)));
            }
            GlyphPart p = AddArrow(g, ArrowShape.Classic);
            p.Brush = Stops(45f, (0f, Color.White), (0.5f, Mix(c, Color.White, 0.55f)), (1f, c));
            p.Stroke = Hex(0x0B1220);
        }

        // Comet orbit: a glowing core with a faint orbit, round which a comet runs once a loop
        // trailing a fading tail.
        private static void AddCometOrbit(Glyph g, float cx, float cy, float s, Color c, int f)
        {
            float R = 10.2f * s;
            g.Add(Circle(cx, cy, R), Part.Line, null, Color.FromArgb(90, c), 0.45f * s + 0.1f);
            g.Add(Circle(cx, cy, 3.6f * s), Part.Shape, r =>
                  {
                      GraphicsPath outline = new GraphicsPath();
                      outline.AddEllipse(RectangleF.Inflate(r, 0.5f, 0.5f));
                      PathGradientBrush brush = new PathGradientBrush(outline);
                      brush.CenterColor = Color.White;
                      brush.SurroundColors = new[] { c };
                      return brush;
                  }, Hex(0x0B1220), 0.6f * s + 0.15f, c);
            // The head turns 30° a frame from the top; the tail is five bands behind it, each
            // thinner and fainter.
            float head = f * 30f - 90f;
            for (int k = 5; k >= 1; k--)
            {
                float half = (2.3f - k * 0.36f) * s;
                g.Add(Sector(cx, cy, R + half, R - half, head - k * 13f, 13.5f), Part.Dot,
                      Solid(Color.FromArgb(230 - k * 38, Mix(c, Color.White, 0.15f * (5 - k)))));
            }
            double a = head * Math.PI / 180;
            float hx = cx + (float)Math.Cos(a) * R, hy = cy + (float)Math.Sin(a) * R;
            g.Add(Circle(hx, hy, 2.4f * s), Part.Dot, Solid(Mix(c, Color.White, 0.35f)), null, null, c);
            g.Add(Circle(hx, hy, 1.3f * s), Part.Dot, Solid(Color.White));
            g.Hot = new PointF(cx, cy);
        }

        // Glitch arrow: the arrow in the style's colours with cyan and magenta copies torn to
        // either side by a jitter that changes every frame, a scan band sliding down through it
        // and broken blocks on the worst frames.
        private static void AddGlitchArrow(Glyph g, ArrowShape shape, int f)
        {
            Color cyan = Hex(0x00E5FF), magenta = Hex(0xFF2BD6);
            float tear = 1.1f + Math.Abs(Jitter[f]) * 0.6f;
            foreach ((float dx, float dy, Color ghost) in new[] { (-tear, 0f, cyan), (tear, Jitter[f] * 0.25f, magenta) })
            {
                Glyph copy = new Glyph();
                g.Add(AddArrow(copy, shape, 3f + dx, 2.5f + dy).Path, Part.FxBack, Solid(Color.FromArgb(210, ghost)));
            }
            AddArrow(g, shape);
            // The band moves 7 units a frame and wraps inside the arrow's 0..24 height.
            float y = 2.5f + (f * 7) % 22;
            GraphicsPath band = new GraphicsPath();
            band.AddRectangle(new RectangleF(0f, y, 32f, 1.2f + (f % 3) * 0.6f));
            g.Add(band, Part.Fx, Solid(Color.FromArgb(170, f % 2 == 0 ? cyan : magenta))).ClipToBody = true;
            // Blocks only on frames with a large jitter, set beside the arrow at heights from the
            // frame number.
            if (Math.Abs(Jitter[f]) > 1.5f)
                for (int i = 0; i < 3; i++)
                {
                    GraphicsPath block = new GraphicsPath();
                    block.AddRectangle(new RectangleF(4f + ((f * 5 + i * 7) % 11), 5f + ((f * 3 + i * 6) % 16), 2f + i, 1f));
                    g.Add(block, Part.Fx, Solid(i == 0 ? Color.White : i == 1 ? cyan : magenta)).Crisp = true;
                }
        }

        // Glitch spinner: the busy ring and sweep of AddSpinner with the sweep skipping by the
        // jitter, cyan and magenta copies of it torn apart, and broken blocks on the worst frames.
        private static void AddGlitchSpinner(Glyph g, PointF c, float outer, float inner, int f)
        {
            Color cyan = Hex(0x00E5FF), magenta = Hex(0xFF2BD6);
            float k = outer / 10.5f;
            float sweep = -90f + f * 30f + Jitter[f] * 6f;
            float tear = (1.1f + Math.Abs(Jitter[f]) * 0.55f) * k;
            g.Add(Sector(c.X - tear, c.Y, outer, inner, sweep, 115f), Part.FxBack, Solid(Color.FromArgb(210, cyan)));
            g.Add(Sector(c.X + tear, c.Y + Jitter[f] * 0.3f * k, outer, inner, sweep, 115f), Part.FxBack, Solid(Color.FromArgb(210, magenta)));
            g.Add(Ring(c.X, c.Y, outer, inner), Part.Dim);
            g.Add(Sector(c.X, c.Y, outer, inner, sweep, 115f), Part.Accent);
            if (Math.Abs(Jitter[f]) > 1.5f)
                for (int i = 0; i < 3; i++)
                {
                    GraphicsPath block = new GraphicsPath();
                    block.AddRectangle(new RectangleF(c.X - outer + ((f * 7 + i * 9) % 19) * k, c.Y - outer + ((f * 5 + i * 8) % 19) * k,
                                                      (2.5f + i) * k, 1.2f * k));
                    g.Add(block, Part.Fx, Solid(i == 0 ? Color.White : i == 1 ? cyan : magenta)).Crisp = true;
                }
        }

        // Hologram arrow: a see-through arrow in the colour with a flickering echo beside it,
        // scan lines scrolling down through it and a bright scan bar sweeping it once a loop.
        private static void AddHologramArrow(Glyph g, Color c, int f)
        {
            Glyph echo = new Glyph();
            g.Add(AddArrow(echo, ArrowShape.Classic, 4.4f, 3.2f).Path, Part.FxBack,
                  Solid(Color.FromArgb((int)(40 + 70 * Flicker[f]), c)));
            GlyphPart p = AddArrow(g, ArrowShape.Classic);
            p.Brush = Linear(Color.FromArgb(170, Mix(c, Color.White, 0.45f)), Color.FromArgb(90, c), 90f);
            p.Stroke = Mix(c, Color.White, 0.55f);
            // Lines 3 units apart move 0.25 a frame, one spacing per loop.
            GraphicsPath lines = new GraphicsPath();
            for (float y = 2.5f + f * 0.25f - 3f; y < 27f; y += 3f)
                lines.AddRectangle(new RectangleF(0f, y, 32f, 0.7f));
            g.Add(lines, Part.Fx, Solid(Color.FromArgb(90, Mix(c, Color.Black, 0.35f)))).ClipToBody = true;
            GraphicsPath bar = new GraphicsPath();
            float by = 1.5f + f * 2f;
            bar.AddRectangle(new RectangleF(0f, by, 32f, 2.2f));
            g.Add(bar, Part.Fx, Linear(Color.FromArgb(0, Color.White), Color.FromArgb(200, Color.White), 90f)).ClipToBody = true;
        }

        // Holo cube: a see-through cube turning about its upright axis, a quarter turn per loop,
        // bobbing above an optional projector whose light cone reaches up to it. The hotspot is
        // left to the caller.
        private static void AddHoloCube(Glyph g, float cx, float cy, float s, Color c, int f, bool projector)
        {
            float bob = 0.6f * s * Wave(f);
            if (projector)
            {
                float baseY = cy + 13f * s;
                g.Add(Poly(cx - 2f * s, baseY - 1f * s, cx + 2f * s, baseY - 1f * s, cx + 8.5f * s, cy + 4f * s, cx - 8.5f * s, cy + 4f * s),
                      Part.FxBack, Linear(Color.FromArgb(40, c), Color.FromArgb(150, c), 270f));
                g.Add(Ellipse(cx, baseY, 6.5f * s, 1.9f * s), Part.Shape, Linear(Hex(0x64748B), Hex(0x1E293B), 90f), c, 0.5f * s + 0.1f).NoGlow = true;
                g.Add(Ellipse(cx, baseY - 0.5f * s, 2.4f * s, 0.7f * s), Part.Dot, Solid(Mix(c, Color.White, 0.5f)), null, null, c);
            }
            // A quarter turn over twelve frames (7.5° a frame) brings the cube back to itself. The
            // tilt shows the top face.
            double yaw = (f * 7.5 + 20) * Math.PI / 180, tilt = 24 * Math.PI / 180;
            float h = 6.2f * s;
            PointF[] v = new PointF[8];
            float[] depth = new float[8];
            for (int i = 0; i < 8; i++)
            {
                float x = (i & 1) == 0 ? -h : h, y = (i & 2) == 0 ? -h : h, z = (i & 4) == 0 ? -h : h;
                float x1 = (float)(x * Math.Cos(yaw) + z * Math.Sin(yaw));
                float z1 = (float)(-x * Math.Sin(yaw) + z * Math.Cos(yaw));
                float y2 = (float)(y * Math.Cos(tilt) - z1 * Math.Sin(tilt));
                depth[i] = (float)(y * Math.Sin(tilt) + z1 * Math.Cos(tilt));
                v[i] = new PointF(cx + x1, cy + bob + y2);
            }
            // Faces whose corners wind clockwise on screen face the viewer; they are filled,
            // lighter on top.
            int[][] faces = { new[] { 0, 1, 3, 2 }, new[] { 4, 6, 7, 5 }, new[] { 0, 4, 5, 1 }, new[] { 2, 3, 7, 6 }, new[] { 0, 2, 6, 4 }, new[] { 1, 5, 7, 3 } };
            for (int i = 0; i < faces.Length; i++)
            {
                int[] q = faces[i];
                float area = 0;
                for (int j = 0; j < 4; j++)
                {
                    PointF a = v[q[j]], b = v[q[(j + 1) % 4]];
                    area += a.X * b.Y - b.X * a.Y;
                }
                if (area <= 0) continue;
                bool top = i == 2;
                g.Add(Poly(v[q[0]].X, v[q[0]].Y, v[q[1]].X, v[q[1]].Y, v[q[2]].X, v[q[2]].Y, v[q[3]].X, v[q[3]].Y), Part.Dot,
                      Solid(Color.FromArgb(top ? 120 : 80, Mix(c, Color.White, top ? 0.45f : 0.1f))));
            }
            // Edges: the ones running to the far corner are dim, the rest bright.
            int far = 0;
            for (int i = 1; i < 8; i++) if (depth[i] > depth[far]) far = i;
            for (int i = 0; i < 8; i++)
                foreach (int bit in new[] { 1, 2, 4 })
                {
                    int j = i ^ bit;
                    if (j < i) continue;
                    bool back = i == far || j == far;
                    g.Add(Line(v[i].X, v[i].Y, v[j].X, v[j].Y), Part.Line, null,
                          back ? Color.FromArgb(110, c) : Mix(c, Color.White, 0.25f), (back ? 0.35f : 0.6f) * s + 0.1f);
                }
            for (int i = 0; i < 8; i++)
                if (i != far) g.Add(Circle(v[i].X, v[i].Y, 0.55f * s + 0.15f), Part.Dot, Solid(Color.White), null, null, c);
        }
    }
}
