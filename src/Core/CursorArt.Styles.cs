/*
 * Defines the cursor catalogues and the drawing scaffolding for cursor glyphs. Four CursorStyle
 * arrays list the plain styles, themes, game themes and topic themes, and a small table pairs each
 * motion with its label. Fixed tables supply per-frame flicker and jitter values and a character
 * grid. A Glyph collects GraphicsPath parts, each tagged with a Part kind. MotifPen holds a
 * centre, scale, colour and frame index, moves every path it is given to that placement and adds
 * it to its glyph with the matching kind. DrawSurvival builds one animated motif through a
 * MotifPen.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;

namespace SensiSync.Core
{
    internal static partial class CursorArt
    {
        /// <summary>
        /// Eleven base styles, each setting an Id, Name, Shape and Finish. Only the two Neon
        /// entries set Glow. Only the last two set a Theme (Dot and Cross), so the first nine keep
        /// whatever Theme a CursorStyle has by default.
        /// </summary>
        public static readonly CursorStyle[] Styles = { new CursorStyle{ Id = "classico", Name = "Clássico", Shape = ArrowShape.Classic, Finish = CursorFinish.Solid }, new CursorStyle{ Id = "afiado", Name = "Afiado", Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid }, new CursorStyle{ Id = "neon", Name = "Neon", Shape = ArrowShape.Classic, Finish = CursorFinish.Neon, Glow = true }, new CursorStyle{ Id = "neon-afiado", Name = "Neon afiado", Shape = ArrowShape.Sharp, Finish = CursorFinish.Neon, Glow = true }, new CursorStyle{ Id = "contorno", Name = "Contorno", Shape = ArrowShape.Classic, Finish = CursorFinish.Hollow }, new CursorStyle{ Id = "minimo", Name = "Mínimo", Shape = ArrowShape.Small, Finish = CursorFinish.Solid }, new CursorStyle{ Id = "arredondado", Name = "Arredondado", Shape = ArrowShape.Rounded, Finish = CursorFinish.Solid }, new CursorStyle{ Id = "gradiente", Name = "Gradiente", Shape = ArrowShape.Classic, Finish = CursorFinish.Gradient }, new CursorStyle{ Id = "vidro", Name = "Vidro", Shape = ArrowShape.Rounded, Finish = CursorFinish.Glass }, new CursorStyle{ Id = "ponto", Name = "Ponto gamer", Theme = CursorTheme.Dot, Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid }, new CursorStyle{ Id = "mira", Name = "Mira gamer", Theme = CursorTheme.Cross, Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid } };

        /// <summary>
        /// Ten themed styles. Every entry except arco-iris sets a DefaultColor. Arco-iris sets
        /// UsesColor to false instead. Sniper is the only entry here that also sets a BaseColor.
        /// </summary>
        public static readonly CursorStyle[] Themes =
        {
            new CursorStyle { Id = "varinha", Name = "Varinha mágica", Theme = CursorTheme.Wand, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0xffc93c) },
            new CursorStyle { Id = "bateria", Name = "Bateria", Theme = CursorTheme.Drums, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, DefaultColor = Hex(0xef4444) },
            new CursorStyle { Id = "sniper", Name = "Mira sniper", Theme = CursorTheme.Sniper, Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0xff2d2d), BaseColor = Hex(0x2b2f36) },
            new CursorStyle { Id = "sabre", Name = "Sabre de luz", Theme = CursorTheme.Saber, Shape = ArrowShape.Classic, Finish = CursorFinish.Neon, Glow = true, DefaultColor = Hex(0x3b9cff) },
            new CursorStyle { Id = "fogo", Name = "Fogo", Theme = CursorTheme.Fire, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0xff6a00) },
            new CursorStyle { Id = "arco-iris", Name = "Arco-íris", Theme = CursorTheme.Rainbow, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, UsesColor = false },
            new CursorStyle { Id = "radar", Name = "Radar", Theme = CursorTheme.Radar, Shape = ArrowShape.Small, Finish = CursorFinish.Neon, Glow = true, DefaultColor = Hex(0x22c55e) },
            new CursorStyle { Id = "cometa", Name = "Cometa", Theme = CursorTheme.Comet, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0x38bdf8) },
            new CursorStyle { Id = "glitch", Name = "Glitch", Theme = CursorTheme.Glitch, Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid, DefaultColor = Hex(0xf5f3ef) },
            new CursorStyle { Id = "holograma", Name = "Holograma", Theme = CursorTheme.Hologram, Shape = ArrowShape.Classic, Finish = CursorFinish.Glass, Glow = true, DefaultColor = Hex(0x22d3ee) }
        };

        /// <summary>
        /// Seven game-flavoured themes. Unlike the two arrays above, every entry also sets a Hint
        /// string. Bomba, arcade and rpg add a BaseColor, and arcade's comes from Color.White
        /// rather than a hex value.
        /// </summary>
        public static readonly CursorStyle[] GameThemes =
        {
            new CursorStyle { Id = "bomba", Name = "Bomba tática", Hint = "FPS tático", Theme = CursorTheme.Bomb, Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0xff2d2d), BaseColor = Hex(0x2b2f36) },
            new CursorStyle { Id = "mineracao", Name = "Mineração pixel", Hint = "sandbox de blocos", Theme = CursorTheme.Mining, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, DefaultColor = Hex(0x5dbb3f) },
            new CursorStyle { Id = "arcade", Name = "Arcade 8-bit", Hint = "fliperama retrô", Theme = CursorTheme.Arcade, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0xffc93c), BaseColor = Color.White },
            new CursorStyle { Id = "rpg", Name = "RPG", Hint = "espada e poção", Theme = CursorTheme.Rpg, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, Glow = true, DefaultColor = Hex(0xe11d48), BaseColor = Hex(0xe8c66a) },
            new CursorStyle { Id = "battle-royale", Name = "Battle Royale", Hint = "ping e suprimentos", Theme = CursorTheme.BattleRoyale, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, DefaultColor = Hex(0xa855f7) },
            new CursorStyle { Id = "futebol", Name = "Futebol", Hint = "bola no pé", Theme = CursorTheme.Soccer, Shape = ArrowShape.Classic, Finish = CursorFinish.Solid, DefaultColor = Hex(0x22c55e) },
            new CursorStyle { Id = "corrida", Name = "Corrida", Hint = "bandeirada e velocímetro", Theme = CursorTheme.Racing, Shape = ArrowShape.Sharp, Finish = CursorFinish.Solid, DefaultColor = Hex(0xef4444) }
        };

        /// <summary>
        /// Sixty-eight topic themes, all built through Topic. Each call passes an id, name, hint,
        /// Motif, colour as a hex integer and a category string. Some calls pass a trailing true,
        /// and caveira-neon also passes CursorFinish.Neon. The category strings are Engenharia,
        /// Animados, Empresarial, Filmes, Jogos, Caveiras, Animais and Diversos. The // group
        /// comments are not passed to Topic, and the two Jogos entries and the four Caveiras
        /// entries sit under a single comment. Every Id across the four arrays is distinct.
        /// </summary>
        public static readonly CursorStyle[] TopicThemes = new CursorStyle[]
        {
            // Engenharia elétrica & energia
            Topic("eletrica", "Elétrica", "raio e faíscas", Motif.Lightning, 0xfacc15, "Engenharia", true),
            Topic("mecanica", "Mecânica", "engrenagens", Motif.Gear, 0xf97316, "Engenharia"),
            Topic("arquitetura", "Arquitetura", "planta sendo desenhada", Motif.Blueprint, 0xfab327, "Engenharia"),
            Topic("projetos", "Projetos", "lápis e régua", Motif.Pencil, 0xfacc15, "Engenharia"),
            Topic("cad", "Mira CAD", "estilo AutoCAD", Motif.Cad, 0xe5e7eb, "Engenharia"),
            Topic("bim", "BIM 3D", "estilo Revit", Motif.Bim, 0x3b82f6, "Engenharia"),
            Topic("datacenter", "Data Center", "rack com LEDs", Motif.DataCenter, 0x38bdf8, "Engenharia"),
            Topic("ups", "UPS e baterias", "carregando", Motif.Battery, 0x22c55e, "Engenharia"),
            Topic("hidraulica", "Hidráulica", "gota e torneira", Motif.Water, 0x38bdf8, "Engenharia"),
            Topic("solar", "Energia solar", "sol e painel", Motif.Solar, 0xfbbf24, "Engenharia", true),
            Topic("seguranca", "Segurança do trabalho", "capacete com sinalizador", Motif.HardHat, 0xfacc15, "Engenharia"),
            Topic("spda", "SPDA", "raio no captor", Motif.Spda, 0x38bdf8, "Engenharia", true),
            Topic("quadro", "Quadro elétrico", "disjuntores ligando", Motif.Panel, 0x22c55e, "Engenharia"),
            Topic("multimetro", "Multímetro", "medindo", Motif.Multimeter, 0xfacc15, "Engenharia"),
            Topic("transmissao", "Linha de transmissão", "torre com energia", Motif.Tower, 0xfab327, "Engenharia", true),
            // Animados
            Topic("atomo", "Átomo", "elétrons em órbita", Motif.Atom, 0x22d3ee, "Animados", true),
            Topic("equalizador", "Equalizador", "barras dançando", Motif.Equalizer, 0xa855f7, "Animados", true),
            Topic("bolhas", "Bolhas", "subindo", Motif.Bubbles, 0x38bdf8, "Animados"),
            Topic("neve", "Floco de neve", "girando", Motif.Snowflake, 0xbae6fd, "Animados", true),
            Topic("portal", "Portal", "redemoinho", Motif.Portal, 0x8b5cf6, "Animados", true),
            // Empresarial & corporativo
            Topic("resultados", "Resultados", "gráfico em alta", Motif.Chart, 0x22c55e, "Empresarial"),
            Topic("financeiro", "Financeiro", "moeda girando", Motif.Coin, 0xfacc15, "Empresarial", true),
            Topic("executivo", "Executivo", "maleta", Motif.Briefcase, 0x8b5a2b, "Empresarial"),
            Topic("email", "E-mail", "mensagem chegando", Motif.Mail, 0xef4444, "Empresarial"),
            Topic("agenda", "Agenda", "dia marcado", Motif.Calendar, 0x3b82f6, "Empresarial"),
            Topic("metas", "Metas", "flecha no alvo", Motif.Target, 0xef4444, "Empresarial"),
            Topic("apresentacao", "Apresentação", "quadro com gráfico", Motif.Presentation, 0xfab327, "Empresarial"),
            Topic("relatorios", "Relatórios", "gráfico de pizza", Motif.Pie, 0x3f9ea2, "Empresarial"),
            Topic("nuvem", "Nuvem", "enviando arquivo", Motif.Cloud, 0x3b82f6, "Empresarial"),
            Topic("seguranca-ti", "Segurança da informação", "cadeado fechando", Motif.Lock, 0x3f9ea2, "Empresarial", true),
            Topic("corporativo", "Corporativo", "prédio com luzes", Motif.Building, 0xfab327, "Empresarial"),
            Topic("tarefas", "Tarefas", "lista sendo marcada", Motif.Checklist, 0x22c55e, "Empresarial"),
            Topic("contratos", "Contratos", "assinatura", Motif.Contract, 0x2563eb, "Empresarial"),
            Topic("rede", "Rede", "sinal de Wi-Fi", Motif.Wifi, 0x3f9ea2, "Empresarial", true),
            Topic("atendimento", "Atendimento", "digitando…", Motif.Chat, 0x3f9ea2, "Empresarial"),
            Topic("logistica", "Logística", "caminhão na estrada", Motif.Truck, 0xf97316, "Empresarial"),
            // Filmes
            Topic("cinema", "Cinema", "claquete", Motif.Clapper, 0xfab327, "Filmes"),
            Topic("pipoca", "Pipoca", "sessão de cinema", Motif.Popcorn, 0xef4444, "Filmes"),
            Topic("ovni", "Disco voador", "ficção científica", Motif.Ufo, 0x22c55e, "Filmes", true),
            Topic("fantasma", "Fantasma", "terror", Motif.Ghost, 0xa78bfa, "Filmes"),
            Topic("heroi", "Herói", "escudo e estrela", Motif.Hero, 0x3b82f6, "Filmes", true),
            Topic("foguete", "Foguete", "aventura espacial", Motif.Rocket, 0xef4444, "Filmes", true),
            Topic("faroeste", "Faroeste", "estrela de xerife", Motif.Sheriff, 0xfab327, "Filmes"),
            Topic("ninja", "Ninja", "shuriken girando", Motif.Shuriken, 0xef4444, "Filmes"),
            Topic("detetive", "Detetive", "lupa", Motif.Magnifier, 0xb45309, "Filmes"),
            Topic("aranha", "Aranha", "teia e salto", Motif.Spider, 0xe11d48, "Filmes"),
            Topic("furia-verde", "Fúria verde", "punho gigante", Motif.GreenFist, 0x22c55e, "Filmes"),
            // Jogos & caveiras
            Topic("magia", "Escola de magia", "chapéu e feitiço", Motif.WizardHat, 0x7c3aed, "Jogos", true),
            Topic("sobrevivencia", "Sobrevivência", "lanterna e esporos", Motif.Survival, 0xfde68a, "Jogos", true),
            Topic("caveira", "Caveira", "olhos brilhando", Motif.Skull, 0xef4444, "Caveiras", true),
            Topic("caveira-neon", "Caveira neon", "contorno brilhante", Motif.SkullNeon, 0x22d3ee, "Caveiras", true, CursorFinish.Neon),
            Topic("pirata", "Pirata", "bandeira e ossos", Motif.Pirate, 0xef4444, "Caveiras"),
            Topic("calavera", "Caveira mexicana", "flores coloridas", Motif.Calavera, 0xec4899, "Caveiras"),
            // Animais
            Topic("gato", "Gato", "patinha e novelo", Motif.Cat, 0xf59e0b, "Animais"),
            Topic("cachorro", "Cachorro", "patinha e osso", Motif.Dog, 0xb45309, "Animais"),
            Topic("peixe", "Peixe", "nadando", Motif.Fish, 0xf97316, "Animais"),
            Topic("borboleta", "Borboleta", "batendo asas", Motif.Butterfly, 0x8b5cf6, "Animais"),
            Topic("passaro", "Passarinho", "voando", Motif.Bird, 0x38bdf8, "Animais"),
            Topic("abelha", "Abelha", "zumbindo", Motif.Bee, 0xfacc15, "Animais"),
            Topic("patinhas", "Patinhas", "pegadas", Motif.Paws, 0xec4899, "Animais"),
            // Diversos
            Topic("coracao", "Coração", "batendo", Motif.Heart, 0xef4444, "Diversos", true),
            Topic("estrela", "Estrela", "brilhando", Motif.Star, 0xfacc15, "Diversos", true),
            Topic("musica", "Música", "notas dançando", Motif.Music, 0xa78bfa, "Diversos"),
            Topic("cafe", "Café", "fumegando", Motif.Coffee, 0xf5f3ef, "Diversos"),
            Topic("relogio", "Relógio", "ponteiros girando", Motif.Clock, 0xfab327, "Diversos"),
            Topic("ideia", "Ideia", "lâmpada acesa", Motif.Bulb, 0xfde047, "Diversos", true),
            Topic("coroa", "Coroa", "realeza", Motif.Crown, 0xef4444, "Diversos"),
            Topic("diamante", "Diamante", "brilho", Motif.Diamond, 0x22d3ee, "Diversos", true)
        };

        /// <summary>
        /// Six motion choices, each paired with the text shown for it. CursorMotion.None comes
        /// first.
        /// </summary>
        public static readonly (CursorMotion Motion, string Label)[] Motions = { (CursorMotion.None, "Sem animação extra"), (CursorMotion.Waves, "Ondas"), (CursorMotion.Shine, "Reflexo"), (CursorMotion.Sparkle, "Faíscas"), (CursorMotion.Breathe, "Pulsar"), (CursorMotion.Orbit, "Órbita") };
        /// <summary>
        /// Twelve per-frame brightness factors between .2 and 1, read by frame index. DrawSurvival
        /// indexes this table with MotifPen.F, so F must stay within 0 to 11 or the lookup throws
        /// IndexOutOfRangeException.
        /// </summary>
        private static readonly float[] Flicker = { .2f, .85f, .5f, 1, .35f, .7f, .95f, .4f, .65f, 1, .5f, .8f };
        /// <summary>
        /// Twelve offsets ranging from -1.9 to 2.8, the same length as Flicker, so one frame index
        /// can address both tables.
        /// </summary>
        private static readonly float[] Jitter = { 0, 1.6f, -.8f, 2.4f, .3f, -1.9f, .9f, 0, 2.8f, -.5f, 0, 1.3f };
        /// <summary>
        /// A grid of 16 rows, each 11 characters wide, built from the symbols O, W and '.'. Column
        /// 0 is O from the first row down to row 14. From row 2 through row 9, each row's run of W
        /// grows by one and is closed by an O, so the filled region widens one column per row down
        /// from the top-left corner.
        /// </summary>
        private static readonly string[] PixelArrow = { "O..........", "OO.........", "OWO........", "OWWO.......", "OWWWO......", "OWWWWO.....", "OWWWWWO....", "OWWWWWWO...", "OWWWWWWWO..", "OWWWWWWWWO.", "OWWWWWOOOOO", "OWWOWWO....", "OWO.OWWO...", "OO..OWWO...", "O....OWWO..", ".....OOO..." };
        /// <summary>
        /// Default stroke colour for MotifPen.Shape.
        /// </summary>
        private static readonly Color Ink = Hex(0x111318);
            /// <summary>
            /// Only Shape, Dim and Accent parts count as Outlined; Line, Dot, FxBack and Fx parts
            /// do not. A null Stroke, Width or Glow means no value was given.
            /// </summary>
            private sealed class GlyphPart { public GraphicsPath Path; public Part Kind; public Func<RectangleF, Brush> Brush; public Color? Stroke; public float? Width; public Color? Glow; public bool NoGlow; public bool Crisp, ClipToBody; public bool Outlined { get { return Kind == Part.Shape || Kind == Part.Dim || Kind == Part.Accent; } } }
        /// <summary>
        /// Parts keeps the order of the Add calls. Hot starts at (16, 16), and a caller must
        /// overwrite it for a glyph that needs a different point.
        /// </summary>
        private sealed class Glyph { public readonly List<GlyphPart> Parts = new List<GlyphPart>(); public PointF Hot = new PointF(16, 16);
            /// <summary>
            /// Creates the part and appends it to Parts. It returns the part so a caller can set
            /// flags that have no parameter here, as MotifPen.Shape does with NoGlow afterwards. A
            /// null brush, stroke, width or glow is stored as given.
            /// </summary>
            public GlyphPart Add(GraphicsPath path, Part kind = Part.Shape, Func<RectangleF, Brush> brush = null, Color? stroke = null, float? width = null, Color? glow = null) { GlyphPart part = new GlyphPart { Path = path, Kind = kind, Brush = brush, Stroke = stroke, Width = width, Glow = glow }; Parts.Add(part); return part; }
        }
        /// <summary>
        /// Groups the colours and brush factory a glyph is painted with. Halo is nullable, so a
        /// palette can carry no halo colour at all. Fill, like GlyphPart.Brush, is a function
        /// taking a RectangleF, so the Brush is produced only when a rectangle is supplied.
        /// </summary>
        private sealed class Palette { public Color Outline, DimFill, DimOutline, Detail, Glow; public Color? Halo; public float OutlineWidth; public Func<RectangleF, Brush> Fill; }
        /// <summary>
        /// G is the glyph every helper appends to. Cx, Cy and S place and scale each path, C is the
        /// chosen colour and F the frame index. Motif drawers such as DrawSurvival give coordinates
        /// in local units around the origin and rely on these fields for placement.
        /// </summary>
        private sealed class MotifPen { public Glyph G; public float Cx, Cy, S; public Color C; public int F; public bool Large;
            /// <summary>
            /// The float cast is needed because integer division would make T zero for every F
            /// below Frames. T runs from 0 toward 1 as F rises and reaches 1 only when F equals
            /// Frames. Expressions like (T + n/6) % 1 therefore wrap back to 0 rather than
            /// repeating a value at the cycle's end.
            /// </summary>
            public float T { get { return F / (float)Frames; } }
            /// <summary>
            /// Every helper below routes its path through here, passing the pen's centre and scale,
            /// plus an optional angle, to Move. This is why motif code never adds Cx, Cy or S
            /// itself.
            /// </summary>
            public GraphicsPath At(GraphicsPath p, float angle = 0) { return Move(p, Cx, Cy, angle, S); }
            /// <summary>
            /// Scales a stroke width by S and adds .12, so even a tiny width stays visible. For
            /// example, the default .7 at S = 1.5 gives 1.05 + .12 = 1.17, and at S = 1 gives .82.
            /// </summary>
            private float W(float w) { return w * S + .12f; }
            /// <summary>
            /// Adds a Shape part, one of the Outlined kinds. The stroke falls back to Ink when none
            /// is given, and the width is scaled through W. NoGlow is set exactly when no glow
            /// colour is passed, so a plain Shape call is marked as having no glow.
            /// </summary>
            public GlyphPart Shape(GraphicsPath p, Func<RectangleF, Brush> brush, Color? stroke = null, float width = .7f, Color? glow = null) { GlyphPart part = G.Add(At(p), Part.Shape, brush, stroke ?? Ink, W(width), glow); part.NoGlow = glow == null; return part; }
            /// <summary>
            /// Passing top = true gives an Fx part. Passing false gives an FxBack part, as the
            /// survival beam uses.
            /// </summary>
            public void Fill(GraphicsPath p, Color color, bool top = true, Color? glow = null) { G.Add(At(p), top ? Part.Fx : Part.FxBack, Solid(color), glow: glow); }
            /// <summary>
            /// Adds a Dot part with a solid brush and no stroke or width. Dot is not an Outlined
            /// kind.
            /// </summary>
            public void Dot(GraphicsPath p, Color color) { G.Add(At(p), Part.Dot, Solid(color)); }
            /// <summary>
            /// Adds a Line part with no brush, only a colour and a width scaled through W. It is
            /// not an Outlined kind.
            /// </summary>
            public void Stroke(GraphicsPath p, Color color, float width) { G.Add(At(p), Part.Line, null, color, W(width)); }
        }
        /// <summary>
        /// The beam strength is .35 + .65 × Flicker[F], so with the table's .2 to 1 it runs from
        /// .48 to 1. The outer beam alpha is then 62 to 130 and the lens alpha 226 to 255. A
        /// Flicker entry above 1 would push the lens past 255, and Color.FromArgb throws. The two
        /// beam layers go in as FxBack parts rather than Fx, and the lens glows in the chosen
        /// colour. Each of the six spores starts a sixth of a cycle after the one before: p = (T +
        /// n/6) % 1. A spore climbs 9 units over one cycle, and its alpha 220 × sin(πp) is 0 at p =
        /// 0 and 220 at p = .5, so it fades in and out rather than popping at the wrap. The base x,
        /// 2 + (n × 13) % 9, gives 2, 6, 10, 5, 9, 4 for n = 0..5, and the radius cycles .45, .65,
        /// .85.
        /// </summary>
        private static void DrawSurvival(MotifPen m) { float beam = .35f + .65f * Flicker[m.F]; m.Fill(Poly(-1,-.4f, 11,-7.5f, 11,9.5f, -1,4.4f), Color.FromArgb((int)(130 * beam), m.C), top: false); m.Fill(Poly(-1,.6f, 11,-3.5f, 11,5.5f, -1,3.4f), Color.FromArgb((int)(120 * beam), Color.White), top: false); m.Shape(RoundRect(-11, .2f, 8.6f, 3.8f, 1.2f), Linear(Hex(0x4b5563), Hex(0x1f2937), 90), null, width: .7f); m.Shape(Poly(-3,-.4f, 0,-1.6f, 0,5.8f, -3,4.6f), SteelBrush()); m.Dot(RoundRect(-8, .7f, 2.4f, 1.1f, .4f), Hex(0xef4444)); m.Fill(Ellipse(.2f, 2.1f, .7f, 3.6f), Color.FromArgb((int)(200 + 55 * beam), Hex(0xfff7d6)), top:true, glow:m.C); for (int n = 0; n < 6; n++) { float p = (m.T + n/6f) % 1; m.Fill(Circle(2 + n*13%9 + (float)Math.Sin(2*Math.PI*(p + n*.3)) * 1.2f, 7 - n%3*2.5f - p*9, .45f + n%3*.2f), Color.FromArgb((int)(220 * Math.Sin(Math.PI*p)), Hex(0xbef264))); } }
    }
}
