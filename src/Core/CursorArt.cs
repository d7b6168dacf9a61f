/*
 * Builds the cursor style catalog and renders one animation frame of a cursor as a square ARGB
 * bitmap. Render takes a themed glyph when one exists, or a base glyph for the role, picks a
 * palette from the finish, and adds motion parts. It then scales the 32-unit design grid to the
 * requested size and paints in layers: shadow, glow, wave ring, back effects, halo, outlines,
 * fills, detail lines and dots, and front effects. The glyph's paths are transformed in place and
 * disposed at the end, so each glyph serves one Render call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace SensiSync.Core {
internal static partial class CursorArt {
    /// <summary>
    /// Length of every animation cycle; frame numbers wrap modulo this value, and motion phases are
    /// measured as frame / Frames.
    /// </summary>
    public const int Frames = 12;

    private static FontFamily questionFont;

    /// <summary>
    /// Factory for topic styles; color is a 0xRRGGBB integer turned into an opaque Color by Hex.
    /// </summary>
    private static CursorStyle Topic(string id, string name, string hint, Motif motif, int color, string category,
            bool glow = false, CursorFinish finish = CursorFinish.Solid, ArrowShape shape = ArrowShape.Classic) {
        return new CursorStyle { Id = id, Name = name, Hint = hint, Motif = motif,
            DefaultColor = Hex(color), Category = category, Glow = glow, Finish = finish, Shape = shape };
    }
    /// <summary>
    /// The order of the catalog is basics, themes, game themes, then topic themes.
    /// </summary>
    public static IEnumerable<CursorStyle> AllStyles {
        get { return Styles.Concat(Themes).Concat(GameThemes).Concat(TopicThemes); }
    }
    /// <summary>
    /// Topic themes whose category is "Animados" or "Jogos" are merged into those groups. The
    /// remaining topic themes get one group per category, in order of first appearance, because
    /// GroupBy keeps source order.
    /// </summary>
    public static IEnumerable<(string Category, CursorStyle[] Styles)> Categories() {
        yield return ("Básicos", Styles);
        yield return ("Animados", Themes.Concat(TopicThemes.Where(t => t.Category == "Animados")).ToArray());
        yield return ("Jogos", GameThemes.Concat(TopicThemes.Where(t => t.Category == "Jogos")).ToArray());
        foreach (IGrouping<string, CursorStyle> group in TopicThemes
                .Where(t => t.Category != "Animados" && t.Category != "Jogos")
                .GroupBy(t => t.Category))
            yield return (group.Key, group.ToArray());
    }
    /// <summary>
    /// These are the only roles that get the look's chosen motion; every other role renders with
    /// CursorMotion.None.
    /// </summary>
    private static bool MotionRole(CursorRole role) {
        return role == CursorRole.Arrow || role == CursorRole.Help ||
            role == CursorRole.Hand || role == CursorRole.Pin || role == CursorRole.Person;
    }
    /// <summary>
    /// True when the motif is one that carries an emblem (not None, Media, Units or Rocket), or
    /// when the theme is one of five game themes.
    /// </summary>
    public static bool HasBadge(CursorStyle style) {
        return (style.Motif != Motif.None && style.Motif != Motif.Media && style.Motif != Motif.Units && style.Motif != Motif.Rocket)
            || style.Theme == CursorTheme.Bomb || style.Theme == CursorTheme.Arcade || style.Theme == CursorTheme.BattleRoyale
            || style.Theme == CursorTheme.Soccer || style.Theme == CursorTheme.Racing;
    }
    public static bool IsAnimated(CursorStyle style, CursorRole role, bool badge = true) {
        // AppStarting and Wait always animate. Arrow animates for any motif or theme other than
        // Rainbow or Sniper, but with badges off only if the style has no badge.
        return role == CursorRole.AppStarting || role == CursorRole.Wait
            || (role == CursorRole.Arrow && (badge || !HasBadge(style)) && (
                (style.Motif != Motif.None && style.Motif != Motif.Media && style.Motif != Motif.Units)
                || (style.Theme != CursorTheme.None && style.Theme != CursorTheme.Rainbow && style.Theme != CursorTheme.Sniper)))
            || (style.Theme == CursorTheme.Rainbow && role == CursorRole.Hand)
            || (style.Theme == CursorTheme.Sniper && role == CursorRole.Crosshair);
    }
    /// <summary>
    /// A look also animates when it has a motion and the role accepts motion, even when the style
    /// alone would be static.
    /// </summary>
    public static bool IsAnimated(CursorLook look, CursorRole role) {
        return IsAnimated(look.Style, role, look.Badge) || (look.Motion != CursorMotion.None && MotionRole(role));
    }
    /// <summary>
    /// Only AppStarting gets a spinner here; every other role is left unchanged.
    /// </summary>
    private static void NoBadge(Glyph g, CursorRole role, int f) {
        if (role == CursorRole.AppStarting) AddSpinner(g, new PointF(23, 22.5f), 6.2f, 3.9f, f);
    }
    /// <summary>
    /// Example: 0x3366CC gives R 51, G 102, B 204 at full alpha.
    /// </summary>
    private static Color Hex(int rgb) { return Color.FromArgb(255, (rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255); }

    public static Bitmap Render(CursorLook look, CursorRole role, int size, int frame, out Point hotspot) {
        // Wraps any integer, including negatives, into 0..11. For example, -1 becomes (-1 + 12) %
        // 12 = 11, and 13 becomes 1.
        frame = ((frame % Frames) + Frames) % Frames;
        Glyph g = Themed(look, role, frame);
        CursorLook art = look;
        if (g == null) {
            // With no themed glyph, the base glyph is used. A style BaseColor replaces the color,
            // and the rebuilt look copies only Style, Color, Glow and Shadow, so the palette
            // ignores Secondary in that case.
            g = Base(role, look.Style.Shape, frame);
            if (look.Style.BaseColor != null) art = new CursorLook { Style = look.Style, Color = look.Style.BaseColor.Value, Glow = look.Glow, Shadow = look.Shadow };
        }
        Palette palette = PaletteFor(art, frame);
        // AddMotion still gets look.Color rather than any base color, so motion effects keep the
        // user's color.
        CursorMotion motion = MotionRole(role) ? look.Motion : CursorMotion.None;
        AddMotion(g, motion, look.Color, frame);
        // Glyphs are designed on a 32-unit grid; for example, size 48 gives scale 1.5, and every
        // path is scaled in place once.
        float scale = size / 32f;
        using (Matrix m = new Matrix()) {
            m.Scale(scale, scale);
            foreach (GlyphPart p in g.Parts) p.Path.Transform(m);
        }
        // The hotspot is rounded and kept inside the bitmap: a design X of 32 at size 32 becomes
        // 32 and is clamped to 31.
        hotspot = new Point(Clamp((int)Math.Round(g.Hot.X * scale), size), Clamp((int)Math.Round(g.Hot.Y * scale), size));

        Bitmap bm = new Bitmap(size, size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        using (Graphics gr = Graphics.FromImage(bm)) {
            gr.SmoothingMode = SmoothingMode.AntiAlias;
            gr.PixelOffsetMode = PixelOffsetMode.HighQuality;
            gr.Clear(Color.Transparent);

            // Geometria de contorno: base + badge + halo recebem TODOS a mesma borda (com as quinas
            // arredondadas). Faixas finas (fogo, raios, deteccion) sao ligeiramente mais finas.
            List<GlyphPart> shapes = g.Parts.Where(p => p.Outlined).ToList();

            // The shadow strokes and fills clones of the outlined parts, offset by (1.1, 1.5)
            // design units, so the real paths stay untouched.
            if (look.Shadow) {
                using (Matrix m = new Matrix()) {
                    m.Translate(1.1f * scale, 1.5f * scale);
                    using (Pen p = new Pen(Color.FromArgb(45, 0, 0, 0), 2.4f * scale) { LineJoin = LineJoin.Round })
                    using (SolidBrush b = new SolidBrush(Color.FromArgb(75, 0, 0, 0))) {
                        foreach (GlyphPart part in shapes) {
                            using (GraphicsPath sp = (GraphicsPath)part.Path.Clone()) {
                                sp.Transform(m);
                                gr.DrawPath(p, sp);
                                gr.FillPath(b, sp);
                            }
                        }
                    }
                }
            }

            // Breath runs 0 at frame 0, up to 1 at frame 6, and back down. A value of -1 marks
            // "not breathing" so the checks below can use breath >= 0.
            float breath = motion == CursorMotion.Breathe
                ? 0.5f - 0.5f * (float)Math.Cos(2 * Math.PI * frame / Frames) : -1;
            if (look.Glow || breath >= 0) {
                int pulse = look.Style.Finish == CursorFinish.Neon || look.Style.Theme != CursorTheme.None ? 34 : 24;
                // When breathing, alpha moves from 10 to 52 and the width factor from 0.7 to 1.6,
                // overriding the fixed 24 or 34 pulse.
                if (breath >= 0) pulse = (int)(10 + 42 * breath);
                float strength = breath >= 0 ? 0.7f + 0.9f * breath : 1f;
                // Five translucent passes go from widest to narrowest, so alpha builds up near the
                // shape. For an outline width of 1.15 at strength 1, pass 5 is 2.3 + 5.75 units
                // wide.
                for (int i = 5; i >= 1; i--) {
                    foreach (GlyphPart p in g.Parts) {
                        // Parts without an outline glow only when they carry their own Glow color.
                        if (!p.NoGlow && (p.Outlined || p.Glow != null))
                        using (Pen pen = new Pen(Color.FromArgb(pulse, p.Glow ?? palette.Glow),
                            ((p.Outlined ? (p.Width ?? palette.OutlineWidth) * 2 : 0) + i * 1.15f * strength) * scale) { LineJoin = LineJoin.Round })
                            gr.DrawPath(pen, p.Path);
                    }
                }
            }
            if (motion == CursorMotion.Waves) {
                for (int w = 0; w < 2; w++) {
                    // Two rings run half a cycle apart. At frame 3, prog is 0.25 and 0.75: the
                    // rings sit 3.03 and 6.28 units out, with alpha 157 and 52, fading as they
                    // expand.
                    float prog = (frame / (float)Frames + w * 0.5f) % 1f;
                    float distance = (1.4f + 6.5f * prog) * scale;
                    float band = Math.Max(1f, 1.1f * scale);
                    using (Region ring = OutlineRing(shapes, distance, band, palette.OutlineWidth * scale))
                    using (SolidBrush sb = new SolidBrush(Color.FromArgb((int)(210 * (1f - prog)), look.Color))) gr.FillRegion(sb, ring);
                }
            }
            // Faiscas atras do emblema: coladas na base, emergem entre a borda da outra e a arte.
            foreach (GlyphPart p in g.Parts.Where(p => p.Kind == Part.FxBack))
                using (Brush b = p.Brush(p.Path.GetBounds())) gr.FillPath(b, p.Path);
            // The halo pen is 1.3 units wider than the outline pen, so a rim of halo color stays
            // visible outside the outline.
            if (palette.Halo != null) using (Pen p = new Pen(palette.Halo.Value, (palette.OutlineWidth * 2 + 1.3f) * scale) { LineJoin = LineJoin.Round })
                foreach (GlyphPart part in shapes) gr.DrawPath(p, part.Path);
            // Outline pens are twice the outline width because the fill drawn next covers the
            // inner half of the stroke.
            foreach (GlyphPart part in shapes)
                using (Pen p = new Pen(part.Stroke ?? (part.Kind == Part.Dim ? palette.DimOutline : palette.Outline),
                    (part.Width ?? palette.OutlineWidth) * 2 * scale) { LineJoin = LineJoin.Round })
                    gr.DrawPath(p, part.Path);
            foreach (GlyphPart part in shapes) {
                RectangleF box = part.Path.GetBounds();
                // Fill delegates build a new brush on every call, and that brush is disposed right
                // after filling. Accent parts take look.Color whenever the finish is not Solid.
                Brush b = part.Brush != null ? part.Brush(box)
                    : (part.Kind == Part.Dim ? new SolidBrush(palette.DimFill)
                    : (part.Kind == Part.Accent && look.Style.Finish != CursorFinish.Solid ? new SolidBrush(look.Color) : palette.Fill(box)));
                using (b) gr.FillPath(b, part.Path);
            }
            // Detail lines and dots are painted after the fills so they sit on top; lines default
            // to 0.8 units with round caps.
            foreach (GlyphPart p in g.Parts) {
                if (p.Kind == Part.Line) {
                    using (Pen pen = new Pen(p.Stroke ?? palette.Detail, (p.Width ?? 0.8f) * scale) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                        gr.DrawPath(pen, p.Path);
                } else if (p.Kind == Part.Dot) {
                    using (Brush b = p.Brush != null ? p.Brush(p.Path.GetBounds()) : new SolidBrush(palette.Detail)) FillMaybeCrisp(gr, b, p);
                }
            }
            // Opacos (fogo): logo acima de tudo e fora do recorte, saindo dos cantos arredondados.
            foreach (GlyphPart p in g.Parts.Where(p => p.Kind == Part.Fx))
                using (Brush b = p.Brush(p.Path.GetBounds())) {
                    // Effect parts not clipped to the body are painted over everything, so fire
                    // can spill past the rounded corners.
                    if (!p.ClipToBody) { FillMaybeCrisp(gr, b, p); continue; }
                    // The clip starts as an empty region and grows by the union of every outlined
                    // body. It is reset right away so later parts are not clipped.
                    using (Region clip = new Region(new Rectangle(0, 0, 0, 0))) {
                        foreach (GlyphPart body in shapes) clip.Union(body.Path);
                        gr.SetClip(clip, CombineMode.Replace);
                        gr.FillPath(b, p.Path);
                        gr.ResetClip();
                    }
                }
            // The paths were scaled in place and are disposed here, so the glyph cannot be drawn
            // again.
            foreach (GlyphPart p in g.Parts) p.Path.Dispose();
        }
        return bm;
    }
    // Faixa branca formada pelo contorno (expandido) dos desenhos: nasce colada na borda de
    // todos os cursores (base, bombinha, badges e halos) e segue o contorno quando animada.
    private static Region OutlineRing(List<GlyphPart> shapes, float distance, float band, float outline) {
        // Grown returns the union of all outlined shapes, widened by grow on every side. The pen
        // is grow * 2 wide because Widen extends half the pen width on each side of the path.
        Region Grown(float grow) {
            Region region = new Region(new Rectangle(0, 0, 0, 0));
            foreach (GlyphPart part in shapes) {
                region.Union(part.Path);
                if (grow > 0) using (GraphicsPath wider = (GraphicsPath)part.Path.Clone())
                using (Pen round = new Pen(Color.Black, grow * 2) { LineJoin = LineJoin.Round }) {
                    wider.Widen(round);
                    region.Union(wider);
                }
            }
            return region;
        }
        // Subtracting the shape grown to the inner edge from the shape grown to the outer edge
        // leaves a band of width band, centered distance units beyond the outline. The caller owns
        // and disposes the returned region.
        Region outer = Grown(outline + distance + band / 2);
        using (Region inner = Grown(outline + distance - band / 2)) { outer.Exclude(inner); return outer; }
    }
    private static void AddMotion(Glyph g, CursorMotion motion, Color c, int f) {
        // Waves and Breathe are drawn directly by Render, so they add no parts here.
        if (motion == CursorMotion.None || motion == CursorMotion.Waves || motion == CursorMotion.Breathe) return;
        // Effects are placed relative to the union of the outlined bounds. A glyph with no
        // outlined parts falls back to a 20×20 box at (6, 6).
        RectangleF box = g.Parts.Where(p => p.Outlined).Select(p => p.Path.GetBounds())
            .DefaultIfEmpty(new RectangleF(6, 6, 20, 20)).Aggregate(RectangleF.Union);
        float t = f / (float)Frames;
        switch (motion) {
            case CursorMotion.Shine: {
                // Shine sweeps only during the first 70% of the cycle: frames 0–8 (8/12 ≈ 0.67)
                // show the band and frames 9–11 show nothing. It moves from 6 units left of the
                // box to 6 units past its right edge.
                float prog = Math.Min(1f, t / 0.7f);
                if (t >= 0.7f) return;
                float x = box.Left - 6 + (box.Width + 12) * prog;
                float y = box.Top + box.Height / 2;
                foreach ((float offset, float width, int alpha) in new[] { (0f, 3.2f, 165), (4.4f, 1.2f, 120) }) {
                    GraphicsPath band = Move(RoundRect(-width / 2, -24, width, 48, 0), x + offset, y, 28f, 1f);
                    // ClipToBody makes Render paint the two bands only inside the outlined bodies.
                    g.Add(band, Part.Fx, Solid(Color.FromArgb(alpha, 255, 255, 255)), null, null, null).ClipToBody = true;
                }
                return;
            }
            case CursorMotion.Sparkle: {
                (float, float)[] spots = { (1f, 0.12f), (0.62f, 0.62f), (0.08f, 1.02f), (1.06f, 0.92f) };
                for (int i = 0; i < spots.Length; i++) {
                    // The four spots are a quarter cycle apart. A spot is positive only during the
                    // first half of its phase and peaks at 3.6 when phase is 0.25; stars below
                    // 0.35 are skipped.
                    float phase = (t + (float)i / spots.Length) % 1f;
                    float star = 3.6f * (float)Math.Pow(Math.Max(0, Math.Sin(Math.PI * phase * 2)), 1.5);
                    if (star < 0.35f) continue;
                    // Positions are clamped to 2..30 so a star near the box edge stays on the
                    // 32-unit grid.
                    float x = Math.Max(2f, Math.Min(30f, box.Left + box.Width * spots[i].Item1));
                    float y = Math.Max(2f, Math.Min(30f, box.Top + box.Height * spots[i].Item2));
                    // The last argument advances 15 per frame and is offset 22 per spot; even
                    // spots use the plain color and odd ones a half-white tint.
                    g.Add(Star(x, y, star, f * 15 + i * 22), Part.Fx,
                        Solid(i % 2 == 0 ? c : Mix(c, Color.White, 0.5f)), null, null, c);
                }
                return;
            }
            case CursorMotion.Orbit: {
                float cx = box.Left + box.Width * 0.5f;
                float cy = box.Top + box.Height * 0.55f;
                float rx = Math.Min(13.5f, box.Width * 0.62f + 3);
                float ry = Math.Min(13.5f, box.Height * 0.42f + 2);
                // There are six dots: k = 5..1 form a trail lagging 0.035 of a cycle each, and k =
                // 0 is the head, drawn last.
                for (int k = 5; k >= 0; k--) {
                    double angle = 2 * Math.PI * (t - k * 0.035);
                    float x = cx + (float)Math.Cos(angle) * rx;
                    float y = cy + (float)Math.Sin(angle) * ry;
                    // With y pointing down, a positive sine is the lower half of the ellipse.
                    // Those dots go in front of the cursor and the upper half behind it, which
                    // gives depth.
                    Part layer = Math.Sin(angle) > 0 ? Part.Fx : Part.FxBack;
                    if (k == 0) {
                        g.Add(Circle(x, y, 2.3f), layer, Solid(Color.FromArgb(210, 10, 14, 23)), null, null, null);
                        g.Add(Circle(x, y, 1.6f), layer, Solid(Mix(c, Color.White, 0.45f)), null, null, c);
                    } else {
                        // Trail dots shrink and fade with k: at k = 5 the radius is 0.45 and the
                        // alpha is 50.
                        g.Add(Circle(x, y, 1.25f - k * 0.16f), layer, Solid(Color.FromArgb(220 - k * 34, c)), null, null, null);
                    }
                }
                return;
            }
            case CursorMotion.Breathe:
                return;
            default:
                return;
        }
    }
    private static int Clamp(int v, int size) { return Math.Max(0, Math.Min(size - 1, v)); }
    // Faiscas em 1.5 px deixavam a branca do meio de fora no mesmo instante, cintilando.
    private static void FillMaybeCrisp(Graphics g, Brush brush, GlyphPart p) {
        if (!p.Crisp) { g.FillPath(brush, p.Path); return; }
        // This temporarily disables antialiasing; the restored values must match the settings
        // Render sets on its Graphics.
        g.SmoothingMode = SmoothingMode.None;
        g.PixelOffsetMode = PixelOffsetMode.Half;
        g.FillPath(brush, p.Path);
        g.SmoothingMode = SmoothingMode.AntiAlias;
        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
    }
    private static Palette PaletteFor(CursorLook look, int frame) {
        Color color = look.Color;
        // The Rainbow theme overrides any finish: dark outline, white glow, and a moving rainbow
        // fill.
        if (look.Style.Theme == CursorTheme.Rainbow) {
            Color dark = Color.FromArgb(10, 14, 23);
            return new Palette { Outline = dark, OutlineWidth = 1.15f, Glow = Color.White, Detail = Color.FromArgb(170, dark),
                DimFill = Hex(0x1F2937), DimOutline = dark, Fill = r => Rainbow(r, frame) };
        }
        switch (look.Style.Finish) {
            case CursorFinish.Neon: {
                // Neon gives a dark or Secondary fill inside a colored outline, with the glow in
                // the same color.
                Color ink = look.Secondary.HasValue ? Color.FromArgb(240, look.Secondary.Value) : Color.FromArgb(240, 10, 14, 26);
                return new Palette { Outline = color, OutlineWidth = 1.3f, Glow = color, Detail = color,
                    DimFill = Color.FromArgb(170, 10, 14, 26), DimOutline = Color.FromArgb(120, color),
                    Fill = r => new SolidBrush(ink) };
            }
            case CursorFinish.Hollow:
                // Hollow gives a nearly transparent fill (alpha 40) plus a halo in Secondary or a
                // contrasting color.
                return new Palette { Outline = color, OutlineWidth = 1.35f, Glow = color, Detail = color,
                    Halo = Color.FromArgb(150, look.Secondary ?? Contrast(color)),
                    DimFill = Color.FromArgb(25, color), DimOutline = Color.FromArgb(110, color),
                    Fill = r => new SolidBrush(Color.FromArgb(40, color)) };
            case CursorFinish.Gradient: {
                // Without Secondary, the gradient ends at the color shifted 55° in hue. The ink
                // contrasts with the midpoint of the two ends, and the brush rectangle is at least
                // 1×1.
                Color end = look.Secondary ?? HueShift(color, 55f);
                Color ink = Contrast(Mix(color, end, 0.5f));
                return new Palette { Outline = ink, OutlineWidth = 1.15f, Glow = color, Detail = Color.FromArgb(170, ink),
                    DimFill = Mix(end, ink, 0.55f), DimOutline = ink,
                    Fill = r => new LinearGradientBrush(new RectangleF(r.X, r.Y, Math.Max(1f, r.Width), Math.Max(1f, r.Height)), color, end, 45f) };
            }
            case CursorFinish.Glass: {
                // Glass gives a translucent fill (alpha 110), a pale edge mixed 65% toward white,
                // and a dark translucent halo.
                Color edge = look.Secondary ?? Mix(color, Color.White, 0.65f);
                return new Palette { Outline = Color.FromArgb(235, edge), OutlineWidth = 0.95f, Glow = color, Detail = Color.FromArgb(220, edge),
                    Halo = Color.FromArgb(120, 0, 0, 0), DimFill = Color.FromArgb(70, color), DimOutline = Color.FromArgb(200, edge),
                    Fill = r => new SolidBrush(Color.FromArgb(110, color)) };
            }
            default: {
                // Solid takes the outline from Secondary or from whichever of dark ink or white
                // contrasts with the fill.
                Color ink = look.Secondary ?? Contrast(color);
                return new Palette { Outline = ink, OutlineWidth = 1.15f, Glow = color, Detail = Color.FromArgb(170, ink),
                    DimFill = Mix(color, ink, 0.55f), DimOutline = ink, Fill = r => new SolidBrush(color) };
            }
        }
    }
    private static Brush Rainbow(RectangleF r, int frame) {
        // The gradient square is at least 8 units and 10% larger than the bigger side of the box;
        // for a 20×24 box it is 26.4.
        float side = Math.Max(8f, Math.Max(r.Width, r.Height) * 1.1f);
        LinearGradientBrush b = new LinearGradientBrush(new RectangleF(r.X, r.Y, side, side), Color.Red, Color.Red, 45f);
        // The first and last stops are the same red, so tiled copies join without a seam.
        b.InterpolationColors = new ColorBlend {
            Colors = new[] { Hex(0xFF3B3B), Hex(0xFF9F1C), Hex(0xFFE14D), Hex(0x2BD47D), Hex(0x22C3FF), Hex(0x6E5BFF), Hex(0xE14DFF), Hex(0xFF3B3B) },
            Positions = new[] { 0f, 1f / 7, 2f / 7, 3f / 7, 4f / 7, 5f / 7, 6f / 7, 1f }
        };
        b.WrapMode = WrapMode.Tile;
        // The stripes shift by side × 1.414 / 12 per frame, about 3.11 units for side 26.4, after
        // the brush's own transform.
        b.TranslateTransform(frame / (float)Frames * side * 1.414f, 0, MatrixOrder.Append);
        return b;
    }
    private static Color Contrast(Color c) {
        // This is weighted luminance: yellow scores about 0.89 and gets dark ink, while pure blue
        // scores 0.114 and gets white.
        return (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255 > 0.3 ? Color.FromArgb(10, 14, 23) : Color.White;
    }
}
}
