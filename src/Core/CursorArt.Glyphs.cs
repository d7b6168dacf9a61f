/*
 * Builds the vector art for each cursor role as a Glyph: a list of GraphicsPath parts, each tagged
 * with a Part kind, plus a hotspot in Hot, drawn on a canvas where 16,16 is the centre. Base draws
 * the plain cursor set for a role, picking an arrow outline by ArrowShape, and Themed swaps in
 * themed art for a smaller set of roles, or returns null when the theme has none. The frame number
 * is the only input that changes between calls for the same look, and it drives every animated
 * piece through its rotation angle, sweep start or bounce height. Colour and brush helpers turn
 * one colour into tints, blends and brush factories that are built later against each part's
 * bounds.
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
        /// Rotates the hue and returns the colour with saturation raised to at least 0.55 and
        /// lightness held in 0.4..0.62, then converts back from HSL to RGB. q and p are the upper
        /// and lower channel levels, and each channel is read at the hue plus or minus a third of a
        /// turn. Worked example: pure red shifted by 120 gives hue 120, saturation 1 and lightness
        /// 0.5, so q is 1 and p is 0. The red channel is read at t = 2/3 and gives 0, green at 1/3
        /// gives 255, and blue at 0 gives 0, which is pure green.
        /// </summary>
        static Color HueShift(Color c, float degrees)
        {
            float hue = (c.GetHue() + degrees) % 360f;
            float sat = Math.Max(0.55f, c.GetSaturation());
            float light = Math.Min(0.62f, Math.Max(0.4f, c.GetBrightness()));
            float q = light < 0.5f ? light * (1f + sat) : light + sat - light * sat;
            float p = 2f * light - q;
            Func<float, float> channel = (t) =>
            {
                // C# % keeps the sign of the dividend, so a negative shift or the minus-a-third
                // offset for blue can give a negative t. Taking it mod 1 twice wraps t back into
                // 0..1.
                t = ((t % 1f) + 1f) % 1f;
                if (t < 1f / 6f) return p + (q - p) * 6f * t;
                if (t < 1f / 2f) return q;
                if (t < 2f / 3f) return p + (q - p) * (2f / 3f - t) * 6f;
                return p;
            };
            return Color.FromArgb((int)(channel(hue / 360f + 1f / 3f) * 255), (int)(channel(hue / 360f) * 255), (int)(channel(hue / 360f - 1f / 3f) * 255));
        }

        /// <summary>
        /// Blends each RGB channel in a straight line, with t = 0 giving a and t = 1 giving b, and
        /// truncates toward zero: black mixed with white at 0.5 gives 127. The result is always
        /// opaque because both alphas are dropped. Keep t within 0..1, since a channel outside
        /// 0..255 makes FromArgb throw.
        /// </summary>
        static Color Mix(Color a, Color b, float t)
        {
            return Color.FromArgb(
                (int)(a.R + (b.R - a.R) * t),
                (int)(a.G + (b.G - a.G) * t),
                (int)(a.B + (b.B - a.B) * t));
        }

        /// <summary>
        /// Brush factories take the part's rectangle and build a new brush on each call, so one
        /// colour spec can be reused for parts of any size.
        /// </summary>
        static Func<RectangleF, Brush> Solid(Color c)
        {
            return (r) => new SolidBrush(c);
        }

        static Func<RectangleF, Brush> Linear(Color a, Color b, float angle)
        {
            // The rectangle is grown by half a unit on every side. Antialiased edge pixels on the
            // part's bounds then stay inside the gradient instead of reaching the point where a
            // LinearGradientBrush starts repeating.
            return (r) => new LinearGradientBrush(RectangleF.Inflate(r, 0.5f, 0.5f), a, b, angle);
        }

        /// <summary>
        /// Each stop is a position and a colour. GDI+ requires the first position to be 0 and the
        /// last to be 1, or setting InterpolationColors throws. The end colours passed to the
        /// constructor are replaced by the blend.
        /// </summary>
        static Func<RectangleF, Brush> Stops(float angle, params (float, Color)[] stops)
        {
            return (r) =>
            {
                Color[] colors = stops.Select((s) => s.Item2).ToArray();
                float[] positions = stops.Select((s) => s.Item1).ToArray();
                LinearGradientBrush brush = new LinearGradientBrush(RectangleF.Inflate(r, 0.5f, 0.5f), colors[0], colors[colors.Length - 1], angle);
                brush.InterpolationColors = new ColorBlend { Colors = colors, Positions = positions };
                return brush;
            };
        }

        /// <summary>
        /// Roles with no case here return an empty Glyph. Roles that never set Hot, directly or
        /// through AddArrow, keep the hotspot that Glyph starts with.
        /// </summary>
        static Glyph Base(CursorRole role, ArrowShape shape, int frame)
        {
            Glyph g = new Glyph();
            switch (role)
            {
                case CursorRole.Arrow:
                    AddArrow(g, shape);
                    break;
                case CursorRole.Help:
                    AddArrow(g, shape);
                    AddQuestionMark(g);
                    break;
                case CursorRole.AppStarting:
                    AddArrow(g, shape);
                    // The spinner sits below and right of the arrow tip and is smaller than the
                    // Wait spinner, so both stay inside the canvas.
                    AddSpinner(g, new PointF(23f, 22.5f), 6.2f, 3.9f, frame);
                    break;
                case CursorRole.Wait:
                    AddSpinner(g, new PointF(16f, 16f), 10.5f, 6.6f, frame);
                    break;
                case CursorRole.Crosshair:
                    // Four bars around the centre, each 8 units long and starting 3 units out,
                    // leave a 6-unit gap that the 1.4-radius dot below fills.
                    foreach (RectangleF bar in new RectangleF[] { new RectangleF(-1.1f, -11f, 2.2f, 8f), new RectangleF(-1.1f, 3f, 2.2f, 8f), new RectangleF(-11f, -1.1f, 8f, 2.2f), new RectangleF(3f, -1.1f, 8f, 2.2f) })
                    {
                        g.Add(Move(RoundRect(bar.X, bar.Y, bar.Width, bar.Height, 0.6f), 16f, 16f, 0f, 1f), Part.Shape);
                    }
                    g.Add(Circle(16f, 16f, 1.4f), Part.Shape);
                    break;
                case CursorRole.IBeam:
                    g.Add(Move(RoundRect(-1.1f, -9f, 2.2f, 18f, 0.4f), 16f, 16f, 0f, 1f), Part.Shape);
                    g.Add(Move(RoundRect(-4.4f, -10.7f, 8.8f, 2.3f, 1.1f), 16f, 16f, 0f, 1f), Part.Shape);
                    g.Add(Move(RoundRect(-4.4f, 8.4f, 8.8f, 2.3f, 1.1f), 16f, 16f, 0f, 1f), Part.Shape);
                    break;
                case CursorRole.NWPen:
                    // The barrel, nib and band share one pivot and a 45° turn. The nib point
                    // (0,10) turned 45° is about (-7.07, 7.07), and adding the pivot (11.07,
                    // 19.93) lands on the hotspot (4, 27).
                    g.Add(Move(RoundRect(-2.6f, -12f, 5.2f, 16f, 1.2f), 11.07f, 19.93f, 45f, 1f), Part.Shape);
                    g.Add(Move(Poly(-2.6f, 4f, 2.6f, 4f, 0f, 10f), 11.07f, 19.93f, 45f, 1f), Part.Shape);
                    g.Add(Move(Line(-2.6f, -8f, 2.6f, -8f), 11.07f, 19.93f, 45f, 1f), Part.Line);
                    g.Hot = new PointF(4f, 27f);
                    break;
                case CursorRole.No:
                    g.Add(Ring(16f, 16f, 10f, 6.8f), Part.Shape);
                    g.Add(Move(RoundRect(-7.6f, -1.6f, 15.2f, 3.2f, 0.4f), 16f, 16f, 45f, 1f), Part.Shape);
                    break;
                case CursorRole.SizeNS:
                    // The four size roles reuse one double arrow with equal dimensions and differ
                    // only in the angle, so their arrows stay alike.
                    g.Add(Move(DoubleArrow(11f, 5.6f, 5.2f, 1.5f), 16f, 16f, 0f, 1f), Part.Shape);
                    break;
                case CursorRole.SizeWE:
                    g.Add(Move(DoubleArrow(11f, 5.6f, 5.2f, 1.5f), 16f, 16f, 90f, 1f), Part.Shape);
                    break;
                case CursorRole.SizeNWSE:
                    g.Add(Move(DoubleArrow(11f, 5.6f, 5.2f, 1.5f), 16f, 16f, -45f, 1f), Part.Shape);
                    break;
                case CursorRole.SizeNESW:
                    g.Add(Move(DoubleArrow(11f, 5.6f, 5.2f, 1.5f), 16f, 16f, 45f, 1f), Part.Shape);
                    break;
                case CursorRole.SizeAll:
                    // SizeAll overlays a vertical and a horizontal double arrow, each slightly
                    // longer and thinner than the single-axis ones.
                    g.Add(Move(DoubleArrow(11.5f, 4.8f, 4.6f, 1.45f), 16f, 16f, 0f, 1f), Part.Shape);
                    g.Add(Move(DoubleArrow(11.5f, 4.8f, 4.6f, 1.45f), 16f, 16f, 90f, 1f), Part.Shape);
                    break;
                case CursorRole.UpArrow:
                    g.Add(Move(Poly(0f, -11f, 6.5f, -3.5f, 1.7f, -3.5f, 1.7f, 11f, -1.7f, 11f, -1.7f, -3.5f, -6.5f, -3.5f), 16f, 16f, 0f, 1f), Part.Shape);
                    // The polygon's tip is at local (0,-11), and offsetting it by (16,16) places
                    // it at the hotspot (16,5).
                    g.Hot = new PointF(16f, 5f);
                    break;
                case CursorRole.Hand:
                    AddHand(g);
                    break;
                case CursorRole.Pin:
                    AddArrow(g, shape);
                    g.Add(Circle(23f, 19f, 4.6f), Part.Shape);
                    g.Add(Poly(19.2f, 21.4f, 26.8f, 21.4f, 23f, 29.5f), Part.Shape);
                    // The small dot over the pin head is added after the head, so it appears as a
                    // hole in it.
                    g.Add(Circle(23f, 19f, 1.7f), Part.Dot);
                    break;
                case CursorRole.Person:
                    AddArrow(g, shape);
                    g.Add(Circle(23f, 17.3f, 3f), Part.Shape);
                    g.Add(RoundRect(17.3f, 21.2f, 11.4f, 8.2f, 3.6f), Part.Shape);
                    break;
            }
            return g;
        }

        /// <summary>
        /// The outline paths put the tip at their own origin, and Move offsets the path by the same
        /// tipX and tipY that become Hot, so the hotspot always sits on the tip. Shapes not named
        /// in the switch, Classic included, fall to the default outline. The added part is returned
        /// so themes can restyle it.
        /// </summary>
        static GlyphPart AddArrow(Glyph g, ArrowShape shape, float tipX = 3f, float tipY = 2.5f)
        {
            GraphicsPath path;
            switch (shape)
            {
                case ArrowShape.Sharp:
                    path = Poly(0f, 0f, 0f, 19.5f, 5.3f, 14.6f, 14f, 13.8f); break;
                case ArrowShape.Small:
                    // Small is the default outline scaled to 0.78 about the tip, so the hotspot
                    // stays on the tip.
                    path = Move(Poly(0f, 0f, 0f, 20.5f, 4.8f, 15.9f, 7.9f, 22.9f, 10.9f, 21.6f, 7.9f, 14.8f, 14.4f, 14.8f), 0f, 0f, 0f, 0.78f); break;
                case ArrowShape.Rounded:
                    path = RoundedPoly(1.6f, 0f, 0f, 0f, 20f, 5.2f, 15.6f, 8.2f, 22.2f, 11.6f, 20.7f, 8.7f, 14.4f, 14.6f, 14.2f); break;
                default:
                    path = Poly(0f, 0f, 0f, 20.5f, 4.8f, 15.9f, 7.9f, 22.9f, 10.9f, 21.6f, 7.9f, 14.8f, 14.4f, 14.8f); break;
            }
            g.Hot = new PointF(tipX, tipY);
            return g.Add(Move(path, tipX, tipY, 0f, 1f), Part.Shape);
        }

        static void AddQuestionMark(Glyph g)
        {
            GraphicsPath path = new GraphicsPath();
            using (StringFormat fmt = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
            {
                // The "?" is laid out as a bold 15-unit glyph centred in a box to the right of the
                // arrow, so it does not cover the tip.
                path.AddString("?", QuestionFont(), (int)FontStyle.Bold, 15f, new RectangleF(16.5f, 11f, 13f, 19f), fmt);
                g.Add(path, Part.Shape);
            }
        }

        /// <summary>
        /// Resolves the font family once and reuses it afterward. FontFamily throws
        /// ArgumentException when the named family is not installed, and then the generic
        /// sans-serif family is used.
        /// </summary>
        static FontFamily QuestionFont()
        {
            if (questionFont == null)
            {
                try { questionFont = new FontFamily("Segoe UI"); }
                catch (ArgumentException) { questionFont = FontFamily.GenericSansSerif; }
            }
            return questionFont;
        }

        /// <summary>
        /// A dim full ring with a 115° bright arc on top. The arc starts at -90°, the top of the
        /// ring, and moves 30° per frame, so frame 3 starts at 0° and frame 12 returns to the top.
        /// </summary>
        static void AddSpinner(Glyph g, PointF c, float outer, float inner, int frame)
        {
            g.Add(Ring(c.X, c.Y, outer, inner), Part.Dim);
            g.Add(Sector(c.X, c.Y, outer, inner, -90f + frame * 30f, 115f), Part.Accent);
        }

        static void AddHand(Glyph g)
        {
            // Index finger, three shorter fingers, a palm and a thumb turned -38°. The lines below
            // are drawn at the left edges of the three shorter fingers to separate them.
            g.Add(RoundRect(10.5f, 2f, 4.2f, 17f, 2.1f), Part.Shape);
            g.Add(RoundRect(14.5f, 9.6f, 3.9f, 10f, 1.9f), Part.Shape);
            g.Add(RoundRect(18.2f, 10.6f, 3.7f, 10f, 1.8f), Part.Shape);
            g.Add(RoundRect(21.7f, 12f, 3.4f, 9f, 1.7f), Part.Shape);
            g.Add(RoundRect(10.5f, 15.5f, 14.6f, 12f, 4.2f), Part.Shape);
            g.Add(Move(RoundRect(-1.9f, -4.5f, 3.8f, 9f, 1.9f), 8.8f, 18.6f, -38f, 1f), Part.Shape);
            g.Add(Line(14.5f, 11.2f, 14.5f, 17f), Part.Line);
            g.Add(Line(18.2f, 12.2f, 18.2f, 18f), Part.Line);
            g.Add(Line(21.7f, 13.6f, 21.7f, 19f), Part.Line);
            // The hotspot sits on the top centre of the index finger, whose box starts at x 10.5
            // and is 4.2 wide, so its centre is x 12.6.
            g.Hot = new PointF(12.6f, 2.2f);
        }

        /// <summary>
        /// A set motif overrides the theme entirely. Otherwise each theme draws art only for its
        /// listed roles, mostly Arrow, Wait and AppStarting, and returns null for every other role.
        /// Themes not handled by the switch return null.
        /// </summary>
        static Glyph Themed(CursorLook look, CursorRole role, int f)
        {
            if (look.Style.Motif != Motif.None) return MotifGlyph(look, role, f);

            Color c = look.Color;
            Glyph g = new Glyph();
            switch (look.Style.Theme)
            {
                case CursorTheme.Dot:
                case CursorTheme.Cross:
                    // Dot and Cross have no Wait art, so only these two roles get a glyph. Their
                    // hotspot is the centre rather than a tip.
                    if (role != CursorRole.Arrow && role != CursorRole.AppStarting) return null;
                    if (look.Style.Theme == CursorTheme.Dot)
                    {
                        g.Add(Ring(16f, 16f, 7.4f, 5.6f), Part.Shape);
                        g.Add(Circle(16f, 16f, 2.4f), Part.Shape);
                    }
                    else
                    {
                        foreach (int deg in new int[] { 0, 90, 180, 270 })
                        {
                            // Four arms run from 3 to 9.5 units out from the centre, one at each
                            // quarter turn.
                            g.Add(Move(RoundRect(3f, -0.9f, 6.5f, 1.8f, 0.5f), 16f, 16f, deg, 1f), Part.Shape);
                        }
                        g.Add(Circle(16f, 16f, 1.1f), Part.Shape);
                    }
                    if (role == CursorRole.AppStarting) AddSpinner(g, new PointF(25f, 25f), 5.2f, 3.2f, f);
                    g.Hot = new PointF(16f, 16f);
                    return g;
                case CursorTheme.Wand:
                    if (role == CursorRole.Arrow) { AddWand(g, new PointF(7.5f, 7.5f), c, f); return g; }
                    if (role == CursorRole.Wait) { AddMagicCircle(g, new PointF(16f, 16f), 10f, 8, 1f, c, f); return g; }
                    if (role == CursorRole.AppStarting) { AddWand(g, new PointF(7.5f, 7.5f), c, f); AddMagicCircle(g, new PointF(24.5f, 24.5f), 5f, 6, 0.6f, c, f); return g; }
                    return null;
                case CursorTheme.Drums:
                    if (role == CursorRole.Arrow) { AddDrumstick(g, new PointF(6f, 6f), c, f); return g; }
                    if (role == CursorRole.Wait) { AddDrum(g, 16f, 15.5f, 1f, c, f, true); return g; }
                    if (role == CursorRole.AppStarting) { AddDrumstick(g, new PointF(6f, 6f), c, f); AddDrum(g, 24.5f, 24f, 0.4f, c, f, false); return g; }
                    return null;
                case CursorTheme.Sniper:
                    if (role == CursorRole.Arrow || role == CursorRole.Crosshair) { AddScope(g, 16f, 16f, 1f, c, f); return g; }
                    if (role == CursorRole.Wait)
                    {
                        AddScope(g, 16f, 16f, 0.82f, c, f);
                        // Two 70° arcs sit half a turn apart just outside the scope and rotate 30°
                        // per frame.
                        for (int i = 0; i < 2; i++) g.Add(Sector(16f, 16f, 14.8f, 13.4f, f * 30 + i * 180, 70f), Part.Shape, Solid(c), Hex(0x0B0D10), 0.4f).NoGlow = true;
                        return g;
                    }
                    if (role == CursorRole.AppStarting)
                    {
                        // AppStarting uses a dark sharp arrow with a small scope badge, not the
                        // full scope that Arrow uses.
                        GlyphPart p = AddArrow(g, ArrowShape.Sharp);
                        p.Brush = Linear(Hex(0x4B5260), Hex(0x1C1F25), 60f);
                        p.Stroke = Color.White;
                        AddScope(g, 23.5f, 23.5f, 0.4f, c, f);
                        // Set last, so it overrides any hotspot the scope helper might assign, and
                        // matches AddArrow's default tip.
                        g.Hot = new PointF(3f, 2.5f);
                        return g;
                    }
                    return null;
                case CursorTheme.Saber:
                    // Arrow and AppStarting set the hotspot to the hilt point the saber is drawn
                    // from. For Wait the saber turns 30° per frame about the centre.
                    if (role == CursorRole.Arrow) { AddSaber(g, new PointF(5f, 5f), 45f, 1f, 0f, c, f); g.Hot = new PointF(5f, 5f); return g; }
                    if (role == CursorRole.Wait) { AddSaber(g, new PointF(16f, 16f), f * 30, 0.95f, 11.8f, c, f); return g; }
                    if (role == CursorRole.AppStarting) { AddSaber(g, new PointF(5f, 5f), 45f, 1f, 0f, c, f); AddSaber(g, new PointF(25f, 25f), f * 30, 0.3f, 11.8f, c, f); g.Hot = new PointF(5f, 5f); return g; }
                    return null;
                case CursorTheme.Fire:
                    if (role == CursorRole.Arrow) { AddFireArrow(g, c, f); return g; }
                    if (role == CursorRole.Wait) { AddFireball(g, 16f, 16f, 1f, c, f); return g; }
                    if (role == CursorRole.AppStarting) { AddFireArrow(g, c, f); AddFireball(g, 25f, 25f, 0.45f, c, f); return g; }
                    return null;
                case CursorTheme.Bomb:
                    if (role == CursorRole.Arrow || role == CursorRole.AppStarting)
                    {
                        GlyphPart p = AddArrow(g, ArrowShape.Sharp);
                        p.Brush = Linear(Hex(0x4B5260), Hex(0x1C1F25), 60f); p.Stroke = Color.White; p.NoGlow = true;
                        // Badge selects the animated overlay. Otherwise NoBadge decides what the
                        // role gets, so Arrow and AppStarting can still differ.
                        if (look.Badge)
                        {
                            AddC4(g, 23.5f, 24.5f, 0.42f, c, f);
                        }
                        else NoBadge(g, role, f);
                        // Reasserted after the overlay so the hotspot stays on the arrow tip.
                        g.Hot = new PointF(3f, 2.5f);
                        return g;
                    }
                    if (role == CursorRole.Wait) { AddC4(g, 16f, 18f, 1f, c, f); g.Hot = new PointF(16f, 16f); return g; }
                    return null;
                case CursorTheme.Mining:
                    if (role == CursorRole.Arrow) { AddPickaxe(g, c, f); return g; }
                    if (role == CursorRole.Wait) { AddBlock(g, 16f, 16f, 1f, c, f, true); return g; }
                    if (role == CursorRole.AppStarting) { AddPickaxe(g, c, f); AddBlock(g, 25.5f, 25.5f, 0.34f, c, f, false); g.Hot = new PointF(6.4f, 6.4f); return g; }
                    return null;
                case CursorTheme.Arcade:
                    if (role == CursorRole.Arrow || role == CursorRole.AppStarting)
                    {
                        // The pixel-art arrow is drawn from PixelArrow, with the 'O' and 'W' cells
                        // mapped to the near-black and white colours.
                        AddSprite(g, PixelArrow, 2f, 0f, 2f, ('O', Hex(0x0A0A0A)), ('W', Color.White));
                        if (look.Badge)
                        {
                            AddCoin(g, 25f, 25f, 5f, c, f);
                        }
                        else NoBadge(g, role, f);
                        g.Hot = new PointF(2f, 0f);
                        return g;
                    }
                    if (role == CursorRole.Wait) { AddCoin(g, 16f, 16f, 10.5f, c, f); return g; }
                    return null;
                case CursorTheme.Rpg:
                    if (role == CursorRole.Arrow) { AddSword(g, new PointF(3.5f, 3.5f), c, f); return g; }
                    if (role == CursorRole.Wait) { AddPotion(g, 16f, 16f, 1f, c, f); return g; }
                    if (role == CursorRole.AppStarting) { AddSword(g, new PointF(3.5f, 3.5f), c, f); AddPotion(g, 25.5f, 24.5f, 0.42f, c, f); g.Hot = new PointF(3.5f, 3.5f); return g; }
                    return null;
                case CursorTheme.BattleRoyale:
                    if (role == CursorRole.Arrow || role == CursorRole.AppStarting)
                    {
                        AddArrow(g, ArrowShape.Classic);
                        if (look.Badge)
                        {
                            AddPing(g, 23.5f, 30f, 0.95f, c, f);
                        }
                        else NoBadge(g, role, f);
                        g.Hot = new PointF(3f, 2.5f);
                        return g;
                    }
                    if (role == CursorRole.Wait) { AddAirdrop(g, c, f); return g; }
                    return null;
                case CursorTheme.Soccer:
                    if (role == CursorRole.Arrow || role == CursorRole.AppStarting)
                    {
                        AddArrow(g, ArrowShape.Classic);
                        if (look.Badge)
                        {
                            // The badge bounces every 6 frames: hop is 0 at frame 0, 4.2 at frame
                            // 3 and 0 again at frame 6. The shadow narrows as the ball rises, from
                            // 3.2 wide to 1.94 at the top.
                            float hop = 4.2f * (float)Math.Abs(Math.Sin(Math.PI * f / 6d));
                            g.Add(Ellipse(24f, 30.4f, 3.2f - hop * 0.3f, 0.8f), Part.FxBack, Solid(Color.FromArgb(90, 0, 0, 0)));
                            // The ball rises by hop and spins 30° per frame.
                            AddBall(g, 24f, 26.2f - hop, 3.7f, f * 30);
                        }
                        else NoBadge(g, role, f);
                        g.Hot = new PointF(3f, 2.5f);
                        return g;
                    }
                    if (role == CursorRole.Wait)
                    {
                        // One bounce over the whole animation: sin(πf/Frames) is 0 at the first
                        // frame, highest halfway through, and not negative for f up to Frames.
                        float hop = 9f * (float)Math.Sin(Math.PI * f / Frames);
                        g.Add(Ellipse(16f, 30.3f, 6.5f - hop * 0.35f, 1.2f), Part.FxBack, Solid(Color.FromArgb(90, 0, 0, 0)));
                        AddBall(g, 16f, 22.4f - hop, 7.6f, f * 30);
                        g.Hot = new PointF(16f, 16f);
                        return g;
                    }
                    return null;
                case CursorTheme.Racing:
                    if (role == CursorRole.Arrow || role == CursorRole.AppStarting)
                    {
                        AddArrow(g, ArrowShape.Sharp);
                        if (look.Badge)
                        {
                            // The flag badge takes only the frame, not the look colour.
                            AddFlag(g, 19.5f, 16.5f, 0.85f, f);
                        }
                        else NoBadge(g, role, f);
                        g.Hot = new PointF(3f, 2.5f);
                        return g;
                    }
                    if (role == CursorRole.Wait) { AddSpeedometer(g, c, f); return g; }
                    return null;
                case CursorTheme.Radar:
                    if (role == CursorRole.Arrow) { AddRadarArrow(g, c, f); return g; }
                    if (role == CursorRole.Wait) { AddRadarScope(g, 16f, 16f, 1f, c, f); return g; }
                    if (role == CursorRole.AppStarting) { AddRadarArrow(g, c, f); AddRadarScope(g, 25f, 25f, 0.42f, c, f); return g; }
                    return null;
                case CursorTheme.Comet:
                    if (role == CursorRole.Arrow) { AddCometArrow(g, c, f); return g; }
                    if (role == CursorRole.Wait) { AddCometOrbit(g, 16f, 16f, 1f, c, f); return g; }
                    if (role == CursorRole.AppStarting) { AddCometArrow(g, c, f); AddCometOrbit(g, 25f, 25f, 0.42f, c, f); g.Hot = new PointF(3f, 2.5f); return g; }
                    return null;
                case CursorTheme.Glitch:
                    // Glitch keeps the user's chosen arrow shape from the style instead of a fixed
                    // outline.
                    if (role == CursorRole.Arrow) { AddGlitchArrow(g, look.Style.Shape, f); return g; }
                    if (role == CursorRole.Wait) { AddGlitchSpinner(g, new PointF(16f, 16f), 10.5f, 6.6f, f); return g; }
                    // Uses the same spinner centre and radii as the plain AppStarting cursor in
                    // Base, so it sits in the same place.
                    if (role == CursorRole.AppStarting) { AddGlitchArrow(g, look.Style.Shape, f); AddGlitchSpinner(g, new PointF(23f, 22.5f), 6.2f, 3.9f, f); g.Hot = new PointF(3f, 2.5f); return g; }
                    return null;
                case CursorTheme.Hologram:
                    if (role == CursorRole.Arrow) { AddHologramArrow(g, c, f); return g; }
                    // The cube is centred slightly above the middle, so the hotspot is set back to
                    // the canvas centre.
                    if (role == CursorRole.Wait) { AddHoloCube(g, 16f, 14.5f, 1f, c, f, true); g.Hot = new PointF(16f, 16f); return g; }
                    if (role == CursorRole.AppStarting) { AddHologramArrow(g, c, f); AddHoloCube(g, 24.5f, 24f, 0.45f, c, f, false); g.Hot = new PointF(3f, 2.5f); return g; }
                    return null;
            }
            // Reached for any theme value the switch does not handle. A null result means there is
            // no themed art.
            return null;
        }
    }
}
