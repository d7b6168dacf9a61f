using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace SensiSync.Core
{
    /// <summary>
    /// Draws each set as a 12-frame animation: custom pointers, arrow badges
    /// and the busy-state motifs.
    /// </summary>
    internal static partial class CursorArt
    {
        #region Shape builders

        private static GraphicsPath Circle(float cx, float cy, float r)
        {
            return Ellipse(cx, cy, r, r);
        }

        private static GraphicsPath Ellipse(float cx, float cy, float rx, float ry)
        {
            var p = new GraphicsPath();
            p.AddEllipse(cx - rx, cy - ry, rx * 2f, ry * 2f);
            return p;
        }

        private static GraphicsPath Ring(float cx, float cy, float outer, float inner)
        {
            // Alternate fill makes the second ellipse a hole, so inner must be smaller than outer.
            var p = new GraphicsPath(FillMode.Alternate);
            p.AddEllipse(cx - outer, cy - outer, outer * 2f, outer * 2f);
            p.AddEllipse(cx - inner, cy - inner, inner * 2f, inner * 2f);
            return p;
        }

        private static GraphicsPath Sector(float cx, float cy, float outer, float inner, float start, float sweep)
        {
            var p = new GraphicsPath();
            p.AddArc(cx - outer, cy - outer, outer * 2f, outer * 2f, start, sweep);
            // The inner arc runs backwards from the outer arc's end, so the closed figure traces
            // the band's outline without crossing itself.
            p.AddArc(cx - inner, cy - inner, inner * 2f, inner * 2f, start + sweep, -sweep);
            p.CloseFigure();
            return p;
        }

        private static GraphicsPath Pie(float cx, float cy, float r, float start, float sweep)
        {
            var p = new GraphicsPath();
            p.AddPie(cx - r, cy - r, r * 2f, r * 2f, start, sweep);
            return p;
        }

        private static GraphicsPath Star(float cx, float cy, float r, float rotation)
        {
            // Tips at r alternate with inner corners at (±k, ±k), about 0.4 r from the centre.
            float k = r * 0.28f;
            var p = Poly(0f, -r, k, -k, r, 0f, k, k, 0f, r, -k, k, -r, 0f, -k, -k);
            return Move(p, cx, cy, rotation, 1f);
        }

        private static GraphicsPath Teardrop(float w, float h)
        {
            var p = new GraphicsPath();
            // The round end is centred on the origin: the point sits at (0, -h) and the
            // half-circle bulges down to y = w/2.
            p.AddBezier(-w / 2f, 0f, -w / 2f, -h * 0.5f, -w * 0.1f, -h * 0.7f, 0f, -h);
            p.AddBezier(0f, -h, w * 0.1f, -h * 0.7f, w / 2f, -h * 0.5f, w / 2f, 0f);
            p.AddArc(-w / 2f, -w / 2f, w, w, 0f, 180f);
            p.CloseFigure();
            return p;
        }

        private static GraphicsPath RoundRect(float x, float y, float w, float h, float r)
        {
            var p = new GraphicsPath();
            // The corner diameter is capped by the shorter side, so a large r gives a pill. Below
            // 0.01 it falls back to a plain rectangle. Example: RoundRect(-10, -6, 19, 12, 2) uses
            // 4-unit corners.
            float d = Math.Min(r * 2f, Math.Min(w, h));
            if (d <= 0.01f) { p.AddRectangle(new RectangleF(x, y, w, h)); return p; }
            p.AddArc(x, y, d, d, 180, 90);
            p.AddArc(x + w - d, y, d, d, 270, 90);
            p.AddArc(x + w - d, y + h - d, d, d, 0, 90);
            p.AddArc(x, y + h - d, d, d, 90, 90);
            p.CloseFigure();
            return p;
        }

        private static GraphicsPath Move(GraphicsPath p, float dx, float dy, float angle = 0f, float scale = 1f)
        {
            using (var m = new Matrix())
            {
                // With the default prepend order a point is scaled, then rotated, then translated.
                // Shapes built around the origin therefore turn and grow about it and land at (dx,
                // dy). The path is changed in place and the same instance returned.
                m.Translate(dx, dy);
                if (angle != 0f) m.Rotate(angle);
                if (scale != 1f) m.Scale(scale, scale);
                p.Transform(m);
                return p;
            }
        }

        #endregion

        #region Pointer glyphs (the real Windows arrow or hand, every frame)

        private static Glyph MotifGlyph(CursorLook look, CursorRole role, int f)
        {
            var style = look.Style;
            var motif = style.Motif;
            Color color = look.Color;
            var g = new Glyph();
            // Large is true only for Wait, and the draw methods read it to pick their busy
            // animation over the idle pose.
            MotifPen At(float cx, float cy, float s, bool large) =>
                new MotifPen { G = g, Cx = cx, Cy = cy, S = s, C = color, F = f, Large = large };

            switch (role)
            {
                case CursorRole.Arrow:
                case CursorRole.AppStarting:
                    if (!CustomPointer(g, motif, color, f))
                    {
                        AddArrow(g, style.Shape, 3f, 2.5f);
                        // The badge is centred at (24, 24) at half scale, so a motif about ±11
                        // wide covers roughly 18.5 to 29.5.
                        if (look.Badge) DrawMotif(motif, At(24f, 24f, 0.5f, false));
                        else NoBadge(g, role, f);
                        // This matches the origin handed to AddArrow.
                        g.Hot = new PointF(3f, 2.5f);
                    }
                    else if (role == CursorRole.AppStarting)
                    {
                        // A custom pointer gets a spinner of dashes beside it
                        // on the busy state.
                        AddSpinner(g, new PointF(25f, 25f), 5.2f, 3.2f, f);
                    }
                    return g;

                case CursorRole.Wait:
                    DrawMotif(motif, At(16f, 16f, 1f, true));
                    g.Hot = new PointF(16f, 16f);
                    return g;

                case CursorRole.Hand:
                    if (motif == Motif.Cat || motif == Motif.Dog || motif == Motif.Paws)
                    {
                        // The pet motifs draw ONLY their own paw print.
                        DrawPaw(At(15.5f, 16.5f, 1.15f, false), color);
                        g.Hot = new PointF(15.5f, 4.5f);
                        return g;
                    }
                    break;

                case CursorRole.Crosshair:
                    if (motif == Motif.Cad)
                    {
                        // Drawn by hand, not the stock crosshair.
                        CustomPointer(g, motif, color, f);
                        return g;
                    }
                    break;
            }
            // Any other role, and Hand or Crosshair without a matching motif, gives null.
            return null;
        }

        /// <summary>
        /// Custom-drawn pointers: pen, rocket, AND the cad cursor.
        /// Returns false for every other motif so the caller falls back to the
        /// default Windows arrow with a badge.
        /// </summary>
        private static bool CustomPointer(Glyph g, Motif motif, Color c, int f)
        {
            switch (motif)
            {
                case Motif.Pencil:
                {
                    // A pen pointing top-left; its tip is the hot spot (4, 4).
                    AddPencil(g, new PointF(4f, 4f), 45f, 1f, c);
                    g.Hot = new PointF(4f, 4f);
                    return true;
                }
                case Motif.Cad:
                {
                    var line = Hex(0x0B0F19);
                    // Four arms split around the centre gap.
                    RectangleF[] marks =
                    {
                        new RectangleF(0, 15.4f, 12.6f, 1.2f), new RectangleF(19.4f, 15.4f, 12.6f, 1.2f),
                        new RectangleF(15.4f, 0, 1.2f, 12.6f), new RectangleF(15.4f, 19.4f, 1.2f, 12.6f)
                    };
                    foreach (var r in marks)
                    {
                        var part = new GraphicsPath(); part.AddRectangle(r);
                        g.Add(part, Part.Shape, Solid(c), line, 0.35f).NoGlow = true;
                    }
                    // A hollow square around the hot spot.
                    var ring = new GraphicsPath(FillMode.Alternate);
                    ring.AddRectangle(new RectangleF(12.6f, 12.6f, 6.8f, 6.8f));
                    ring.AddRectangle(new RectangleF(13.8f, 13.8f, 4.4f, 4.4f));
                    g.Add(ring, Part.Shape, Solid(c), line, 0.35f).NoGlow = true;
                    g.Hot = new PointF(16, 16);
                    return true;
                }
                case Motif.Rocket:
                {
                    // Pointing by its nose tip.
                    AddRocket(g, new PointF(4f, 4f), 45f, 1f, c, f);
                    g.Hot = new PointF(4f, 4f);
                    return true;
                }
                default:
                    return false;
            }
        }

        /// <summary>Dispatch for the badge (arrow, Wait) motifs.</summary>
        private static void DrawMotif(Motif motif, MotifPen m)
        {
            // Motifs not listed draw nothing.
            switch (motif)
            {
                // Busy motifs
                case Motif.Lightning: DrawLightning(m); break;
                case Motif.Gear: DrawGears(m); break;
                case Motif.Blueprint: DrawBlueprint(m); break;
                case Motif.Pencil: DrawRulerAndPencil(m); break;
                case Motif.Cad: DrawCadWait(m); break;
                case Motif.Bim: DrawBim(m); break;

                // Work motifs
                case Motif.DataCenter: DrawRack(m); break;
                case Motif.Battery: DrawBattery(m); break;
                case Motif.Water: DrawWater(m); break;
                case Motif.Solar: DrawSolar(m); break;
                case Motif.HardHat: DrawHardHat(m); break;
                case Motif.Spda: DrawSpda(m); break;
                case Motif.Panel: DrawPanel(m); break;
                case Motif.Multimeter: DrawMultimeter(m); break;
                case Motif.Tower: DrawTower(m); break;
                case Motif.Atom: DrawAtom(m); break;
                case Motif.Equalizer: DrawEqualizer(m); break;
                case Motif.Bubbles: DrawBubbles(m); break;
                case Motif.Snowflake: DrawSnowflake(m); break;
                case Motif.Portal: DrawPortal(m); break;
                case Motif.Chart: DrawChart(m); break;
                case Motif.Coin: DrawCoin(m); break;
                case Motif.Briefcase: DrawBriefcase(m); break;
                case Motif.Mail: DrawMail(m); break;
                case Motif.Calendar: DrawCalendar(m); break;
                case Motif.Target: DrawTarget(m); break;
                case Motif.Presentation: DrawPresentation(m); break;
                case Motif.Pie: DrawPie(m); break;
                case Motif.Cloud: DrawCloud(m); break;
                case Motif.Lock: DrawLock(m); break;
                case Motif.Building: DrawBuilding(m); break;
                case Motif.Checklist: DrawChecklist(m); break;
                case Motif.Contract: DrawContract(m); break;
                case Motif.Wifi: DrawWifi(m); break;
                case Motif.Chat: DrawChat(m); break;
                case Motif.Truck: DrawTruck(m); break;

                // Fun motifs
                case Motif.Spider: DrawSpider(m); break;
                case Motif.GreenFist: DrawGreenFist(m); break;
                case Motif.WizardHat: DrawWizardHat(m); break;
                case Motif.Survival: DrawSurvival(m); break;
                case Motif.Clapper: DrawClapper(m); break;
                case Motif.Popcorn: DrawPopcorn(m); break;
                case Motif.Ufo: DrawUfo(m); break;
                case Motif.Ghost: DrawGhost(m); break;
                case Motif.Hero: DrawHero(m); break;
                case Motif.Rocket: DrawOrbit(m); break;
                case Motif.Sheriff: DrawSheriff(m); break;
                case Motif.Shuriken: DrawShuriken(m); break;
                case Motif.Magnifier: DrawMagnifier(m); break;
                case Motif.Skull: DrawSkull(m, false); break;
                case Motif.SkullNeon: DrawSkull(m, true); break;
                case Motif.Pirate: DrawPirate(m); break;
                case Motif.Calavera: DrawCalavera(m); break;
                // The Wait cursor gets the yarn or bone, and the badge gets the cat or dog.
                case Motif.Cat: if (m.Large) DrawYarn(m); else DrawCat(m); break;
                case Motif.Dog: if (m.Large) DrawBone(m); else DrawDog(m); break;
                case Motif.Fish: DrawFish(m); break;
                case Motif.Butterfly: DrawButterfly(m); break;
                case Motif.Bird: DrawBird(m); break;
                case Motif.Bee: DrawBee(m); break;
                case Motif.Paws: DrawPawPrints(m); break;
                case Motif.Heart: DrawHeart(m); break;
                case Motif.Star: DrawStar(m); break;
                case Motif.Music: DrawMusic(m); break;
                case Motif.Coffee: DrawCoffee(m); break;
                case Motif.Clock: DrawClock(m); break;
                case Motif.Bulb: DrawBulb(m); break;
                case Motif.Crown: DrawCrown(m); break;
                case Motif.Diamond: DrawDiamond(m); break;
            }
        }

        /// <summary>Sine in [-1, 1] closed over the 12 frames.</summary>
        private static float Wave(int f, float speed = 1f, float phase = 0f)
        {
            // A whole-number speed closes the loop, so frame Frames matches frame 0. A fractional
            // speed jumps at the wrap. Example: speed 1 at frame 3 of 12 gives sin(π/2) = 1.
            return (float)Math.Sin(2 * Math.PI * f / Frames * speed + phase);
        }

        #endregion

        #region Work motifs

        /// <summary>The classic lightning-bolt polygon, centred on its midpoint.</summary>
        private static GraphicsPath Bolt()
        {
            return Poly(1.5f, -11f, -6.5f, 1.5f, -0.8f, 1.5f, -3f, 11f, 6.5f, -2.5f, 0.8f, -2.5f, 3.5f, -11f);
        }

        private static void DrawLightning(MotifPen m)
        {
            // The flash falls on frames 0, 1, 6 and 7.
            bool on = m.F % 6 < 2;
            m.Shape(Bolt(), Linear(on ? Color.White : Mix(m.C, Color.White, .35f), m.C, 90f), null, .7f, m.C);
            if (on)
                for (int i = 0; i < 3; i++)
                {
                    // Three sparkles sit 120° apart at radius 9, orbiting 25° and spinning 20° a
                    // frame.
                    double a = (i * 120 + m.F * 25) * Math.PI / 180;
                    m.Fill(Star((float)Math.Cos(a) * 9, (float)Math.Sin(a) * 9, 2.2f, m.F * 20), Color.White, true, m.C);
                }
        }

        /// <summary>
        /// A gear: <paramref name="teeth"/> trapezoidal teeth around a
        /// circular root.  <paramref name="outer"/> is the tip radius,
        /// <paramref name="inner"/> the root radius, and <paramref name="hole"/>
        /// (optional) punches the axle hole so it reads as a gear, not a star.
        /// </summary>
        private static GraphicsPath GearPath(int teeth, float outer, float inner, float hole, float rotation)
        {
            // Four vertices per tooth: up-flank, tip-top, tip-bottom, down-flank.
            var v = new PointF[teeth * 4];
            for (int i = 0; i < v.Length; i++)
            {
                double a = (rotation + i * 360.0 / v.Length) * Math.PI / 180;
                // Vertices are 360/(teeth × 4) apart, which is 9° for 10 teeth. Only the second
                // and third of each four sit on the outer radius.
                float r = (i % 4) == 1 || (i % 4) == 2 ? outer : inner;
                v[i] = new PointF((float)Math.Cos(a) * r, (float)Math.Sin(a) * r);
            }
            // Alternate fill turns the optional ellipse into a hole. The hole must stay under
            // inner or it cuts into the teeth.
            var p = new GraphicsPath(FillMode.Alternate);
            p.AddPolygon(v);
            if (hole > 0) p.AddEllipse(-hole, -hole, hole * 2, hole * 2);
            return p;
        }

        private static void DrawGears(MotifPen m)
        {
            var fill = Linear(Hex(0xE5E7EB), Hex(0x6B7280), 45f);
            if (!m.Large)
            {
                // Idle: one gear.
                m.Shape(GearPath(10, 10.5f, 8.2f, 3.4f, m.F * 3), fill);
                // The ring's inner radius matches the gear's 3.4 hole, so the axle hole stays
                // open.
                m.Shape(Ring(0, 0, 5.2f, 3.4f), Solid(m.C), null);
                return;
            }
            // Active: a big gear and a small one meshing, tiny gap between them.
            m.Shape(Move(GearPath(10, 8.6f, 6.6f, 2.6f, m.F * 6), -3.5f, 2.5f), fill);
            m.Shape(Ring(-3.5f, 2.5f, 4.2f, 2.6f), Solid(m.C), null);
            // Both gears pass teeth at the same rate in opposite directions, since 6° × 10 teeth
            // equals 7.5° × 8 teeth. The 22.5° offset is half the small gear's 45° pitch, so a
            // tooth faces a gap. Over 12 frames the gears turn 72° and 90°, two pitches each, so
            // the loop has no jump.
            m.Shape(Move(GearPath(8, 5.6f, 4.1f, 1.7f, -m.F * 7.5f + 22.5f), 6.6f, -6.2f), fill);
            m.Shape(Ring(6.6f, -6.2f, 2.8f, 1.7f), Solid(m.C), null);
        }

        /// <summary>
        /// A blueprint sheet, deep blue with a pale grid and plans.  Idle it
        /// holds still; under load the building traces itself one stroke at a
        /// time.
        /// </summary>
        private static void DrawBlueprint(MotifPen m)
        {
            m.Shape(RoundRect(-11, -9, 22, 18, 1.5f), Solid(Hex(0x1E3A8A)));
            // Draftsman's grid, faint enough to sit back behind the linework.
            for (float x = -7.4f; x < 11f; x += 3.7f) m.Stroke(Line(x, -9, x, 9), Color.FromArgb(45, 255, 255, 255), .25f);
            for (float y = -5.4f; y < 9f; y += 3.7f) m.Stroke(Line(-11, y, 11, y), Color.FromArgb(45, 255, 255, 255), .25f);

            // A small building: walls, a gable roof, a doorway with its
            // canopy and a line out front.
            var plan = new (float x0, float y0, float x1, float y1)[]
            {
                (-6, 7, -6, -1),          // left wall
                (-6, -1, 0, -6.5f),       // roof, left slope
                (0, -6.5f, 6, -1),        // roof, right slope
                (6, -1, 6, 7),            // right wall
                (6, 7, -6, 7),            // front wall
                (-1.5f, 7, -1.5f, 2),     // left pillar
                (-1.5f, 2, 1.5f, 2),      // canopy
                (1.5f, 2, 1.5f, 7),       // right pillar
                (2.6f, 0, 4.6f, 0)        // sewer line out front
            };
            // Integer division spreads the 9 strokes over the frames: frame 0 shows 1 and frame 11
            // shows 1 + 99/12 = 9. It is never zero and never past the array while F stays below
            // Frames.
            int draw = m.Large ? 1 + m.F * plan.Length / Frames : plan.Length;
            for (int i = 0; i < draw; i++)
            {
                var s = plan[i];
                m.Stroke(Line(s.x0, s.y0, s.x1, s.y1), Color.White, .8f);
                // A fresh little head at the end of each stroke while it is
                // being traced.
                if (m.Large && i == draw - 1) m.Fill(Circle(s.x1, s.y1, 1.1f), m.C, true, m.C);
            }
        }

        /// <summary>
        /// A pencil pointing by its tip: wood, a barrel in the selected colour,
        /// a ferrule and an eraser, moved to <paramref name="tip"/>, turned by
        /// <paramref name="angle"/> and scaled by <paramref name="s"/>.
        /// </summary>
        private static void AddPencil(Glyph g, PointF tip, float angle, float s, Color c)
        {
            // Parts run along +x from the tip at the origin: lead to 2.4, wood to 6, barrel to 19,
            // ferrule to 21.2 and eraser to 24.2. Every part gets the same turn, scale and move.
            GraphicsPath P(GraphicsPath p) => Move(p, tip.X, tip.Y, angle, s);
            // The 0.1 floor keeps outlines visible when shrunk; the badge's scale of 0.31 gives
            // 0.317.
            float lw = 0.7f * s + 0.1f;

            // Sharpened wood.
            g.Add(P(Poly(2.4f, -1f, 6f, -2.4f, 6f, 2.4f, 2.4f, 1f)), Part.Shape,
                  Solid(Hex(0xE8C9A0)), Ink, lw).NoGlow = true;
            // Barrel in the selected colour.
            g.Add(P(RoundRect(6f, -2.4f, 13f, 4.8f, 0.4f)), Part.Shape,
                  Linear(Mix(c, Color.White, .25f), Mix(c, Color.Black, .15f), 90f),
                  Ink, lw).NoGlow = true;
            g.Add(P(RoundRect(19f, -2.5f, 2.2f, 5f, 0.3f)), Part.Shape,
                  Linear(Hex(0xE5E7EB), Hex(0x9CA3AF), 90f), Ink, lw).NoGlow = true;
            g.Add(P(RoundRect(21.2f, -2.4f, 3f, 4.8f, 1.1f)), Part.Shape,
                  Solid(Hex(0xF472B6)), Ink, lw).NoGlow = true;
            // Lead at the tip.
            g.Add(P(Poly(0, 0, 2.4f, -1f, 2.4f, 1f)), Part.Shape, Solid(Hex(0x1F2937)), Ink, lw).NoGlow = true;
            g.Add(P(Line(6.5f, 0, 18.5f, 0)), Part.Line, null,
                  Color.FromArgb(110, 0, 0, 0), 0.45f * s);    // a graphite sheen
        }

        private static void DrawRulerAndPencil(MotifPen m)
        {
            // A ruler: a tick every two units and a longer one every fifth.
            m.Shape(RoundRect(-11, 3.5f, 22, 5.5f, .6f), Solid(Hex(0xFACC15)));
            for (int i = 0; i <= 10; i++)
                m.Stroke(Line(-10 + i * 2, 3.5f, -10 + i * 2, i % 5 == 0 ? 6.5f : 5.2f), Ink, .35f);

            // Under load the pencil draws a line along the ruler, riding on
            // its tip.
            float lead = m.Large ? -9f + 18f * Math.Min(1f, m.F / 9f) : 6f;
            m.Stroke(Line(-9, 1.6f, lead, 1.6f), m.C, .9f);
            // AddPencil writes straight into the glyph, so the tip is converted from motif units
            // to glyph coordinates by hand using Cx, Cy and S.
            var tip = new PointF(m.Cx + lead * m.S, m.Cy + 1.2f * m.S);
            AddPencil(m.G, tip, -60f, m.S * 0.62f, m.C);
        }

        /// <summary>A dashed ring turning around a cad crosshair.</summary>
        private static void DrawCadWait(MotifPen m)
        {
            var line = Hex(0x0B0F19);
            for (int i = 0; i < 8; i++)
                m.Shape(Sector(0, 0, 10.5f, 9.2f, m.F * 15 + i * 45, 26f),
                        Solid(Color.FromArgb(i % 2 == 0 ? 255 : 120, m.C)), line, .3f);

            RectangleF[] marks =
            {
                new RectangleF(-8, -0.5f, 5.5f, 1), new RectangleF(2.5f, -0.5f, 5.5f, 1),
                new RectangleF(-0.5f, -8, 1, 5.5f), new RectangleF(-0.5f, 2.5f, 1, 5.5f)
            };
            foreach (var r in marks)
            {
                var part = new GraphicsPath(); part.AddRectangle(r);
                m.Shape(part, Solid(m.C), line, .3f);
            }
            var box = new GraphicsPath(FillMode.Alternate);
            box.AddRectangle(new RectangleF(-2.5f, -2.5f, 5, 5));
            box.AddRectangle(new RectangleF(-1.5f, -1.5f, 3, 3));
            m.Shape(box, Solid(m.C), line, .3f);
        }

        /// <summary>An isometric cube: left face, shaded right face and lit top.</summary>
        private static void IsoBox(MotifPen m, float x, float y, float half, float height, Color color)
        {
            // q = half/2 gives a 2:1 isometric slope. (x, y) is the centre of the top face, and
            // the lowest point is y + q + height.
            float q = half * 0.5f;
            m.Shape(Poly(x - half, y, x, y + q, x, y + q + height, x - half, y + height), Solid(color));
            m.Shape(Poly(x, y + q, x + half, y, x + half, y + height, x, y + q + height),
                    Solid(Mix(color, Color.Black, .32f)));
            m.Shape(Poly(x, y - q, x + half, y, x, y + q, x - half, y),
                    Solid(Mix(color, Color.White, .35f)));
        }

        /// <summary>
        /// A BIM model: idle one isometric cube; under load floors stack up
        /// one at a time.
        /// </summary>
        private static void DrawBim(MotifPen m)
        {
            if (!m.Large)
            {
                IsoBox(m, 0, -4.5f, 9f, 10f, m.C);
                return;
            }
            // Busy: a new floor every four frames until all three show.
            int shown = 1 + m.F / 4;
            for (int i = 0; i < shown; i++)
                IsoBox(m, 0, 4f - i * 6.2f, 10f, 5.2f, i % 2 == 0 ? m.C : Mix(m.C, Color.White, .18f));
        }

        /// <summary>A data-centre rack: four hot-swap bays, each with two LEDs.</summary>
        private static void DrawRack(MotifPen m)
        {
            m.Shape(RoundRect(-7, -11, 14, 22, 1.5f), Solid(Hex(0x1F2937)));
            for (int i = 0; i < 4; i++)
            {
                m.Shape(RoundRect(-5.5f, -9 + i * 5, 11, 3.8f, .6f), Solid(Hex(0x374151)), Hex(0x0B0F19), .35f);
                m.Stroke(Line(-4.3f, -7.1f + i * 5, -0.8f, -7.1f + i * 5), Hex(0x111827), .5f);
                // The green LED and the one in the selected colour blink in turn.
                bool green = (i + m.F) % 4 != 0, accentLit = (m.F + i * 3) % 6 < 3;
                m.Fill(Circle(1.6f, -7.1f + i * 5, .75f), green ? Hex(0x22C55E) : Hex(0x14532D), true,
                       green ? Hex(0x22C55E) : (Color?)null);
                m.Fill(Circle(3.6f, -7.1f + i * 5, .75f), accentLit ? m.C : Mix(m.C, Color.Black, .6f), true,
                       accentLit ? m.C : (Color?)null);
            }
        }

        /// <summary>Battery with a charge gauge; a bolt shows on load.</summary>
        private static void DrawBattery(MotifPen m)
        {
            m.Shape(RoundRect(-10, -6, 19, 12, 2f), Solid(Hex(0x111827)), Hex(0xE5E7EB), .8f);
            m.Shape(RoundRect(9, -2.5f, 2.6f, 5, .8f), Solid(Hex(0xE5E7EB)));
            // One segment is added every three frames: frames 0–2 show 1 and frames 9–11 show all
            // 4. The fourth slot ends at 7.8, inside the body's edge at 9.
            int seg = m.Large ? 1 + m.F / 3 : 4;                  // fills on load, holds 4
            for (int i = 0; i < seg; i++)
                m.Dot(RoundRect(-8.3f + i * 4.2f, -4.2f, 3.5f, 8.4f, .6f), i == seg - 1 && m.Large ? Mix(m.C, Color.White, .35f) : m.C);
            // The bolt spans ±11; at 0.42 scale it is about ±4.6, inside the 12-high body.
            if (m.Large) m.Fill(Move(Bolt(), 0, 0, 0, .42f), Color.White, true, m.C);
        }

        /// <summary>A teardrop; on load a tap drips into a pool and rings expand.</summary>
        private static void DrawWater(MotifPen m)
        {
            var fill = Linear(Mix(m.C, Color.White, .45f), m.C, 90f);
            if (!m.Large)
            {
                // Teardrop(11, 15) spans -15 to 5.5 about its origin, so shifted down 7.5 it runs
                // from -7.5 to 13.
                m.Shape(Move(Teardrop(11, 15), 0, 7.5f), fill);
                m.Fill(Ellipse(-2.4f, 2, 1.2f, 2.4f), Color.FromArgb(170, Color.White), true);
                return;
            }
            m.Shape(RoundRect(-11, -11, 10, 3.4f, 1), Linear(Hex(0xE5E7EB), Hex(0x6B7280), 90f));
            m.Shape(RoundRect(-4.4f, -11, 3.4f, 6.5f, .8f), Linear(Hex(0xE5E7EB), Hex(0x6B7280), 0f));
            if (m.F <= 8)
            {
                // The drop falls from y -3.5 at frame 0 to 8.5 at frame 8, under the spout centre
                // at x -2.7. Its round end reaches 2.2 lower, into the pool at 9.6.
                float dropY = -3.5f + 12f * (m.F / 8f);
                m.Shape(Move(Teardrop(4.4f, 6.4f), -2.7f, dropY), fill);
            }
            else
            {
                // Frames 9 to 11 give rings 0 to 2, widening 1.8 a frame and fading through 220,
                // 160 and 100. F above 12 would push the alpha below zero, which Color.FromArgb
                // rejects.
                int ring = m.F - 9;
                m.Stroke(Ellipse(-2.7f, 9, 2.5f + ring * 1.8f, 0.9f + ring * 0.4f),
                         Color.FromArgb(220 - ring * 60, m.C), .6f);
            }
            m.Shape(Ellipse(-2.7f, 9.6f, 7, 1.4f), Solid(Color.FromArgb(150, m.C)));
        }
        #endregion
    }
}
