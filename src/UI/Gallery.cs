/*
 * Two owner-drawn controls for choosing mouse-pointer schemes. CursorGallery lays out titled
 * sections of tiles in a scrollable grid and recomputes that layout from the current Width
 * whenever it paints, hit-tests or clamps the scroll. Clicks become SelectedChanged,
 * CategoryOpened or BackClicked. Its tile previews come from the LookFor and MixLook delegates or
 * from scheme files, and are cached under string keys. CursorPreview draws eight pointer roles in
 * a 4×2 grid from a source delegate, caches frames by role, size and frame index, and advances a
 * frame counter on a timer while Animated. Each control disposes the bitmaps it caches.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using SensiSync.Core;

namespace SensiSync.UI
{
    // ============================== GALERIA ==============================

    /// <summary>
    /// Galeria de esquemas de cursor em azulejos, com prévia de três ponteiros
    /// por esquema; azulejos de categoria abrem o detalhe da categoria.
    /// </summary>
    internal sealed class CursorGallery : PaintedControl, IWheelTarget
    {
        /// <summary>
        /// Each section is a header plus its items. An empty item list is drawn as a placeholder
        /// line instead of tiles. SetSections replaces the whole list.
        /// </summary>
        private List<(string Header, List<GalleryItem> Items)> sections = new List<(string, List<GalleryItem>)>();
        /// <summary>
        /// Keys start with "look|" for rendered looks (the mix and styles) and "file|path|size" for
        /// loaded scheme files. A null value records a failed or empty file load, so that load is
        /// not retried.
        /// </summary>
        private readonly Dictionary<string, Bitmap> cache = new Dictionary<string, Bitmap>();
        /// <summary>
        /// Both fields are compared by reference, never by value.
        /// </summary>
        private GalleryItem selected, hover;
        private int scroll;

        /// <summary>
        /// Preview calls these with the null-forgiving operator, so they must be set before any
        /// style or mix item is painted.
        /// </summary>
        public Func<CursorStyle, CursorLook>? LookFor { get; set; }
        public Func<CursorRole, CursorLook>? MixLook { get; set; }

        public event EventHandler? SelectedChanged;
        public event Action<GalleryItem>? CategoryOpened;
        public event EventHandler? BackClicked;

        public GalleryItem? Selected
        {
            get => selected;
            // Assigning the current item returns early and raises no SelectedChanged. Otherwise
            // the repaint is queued before listeners run.
            set { if (ReferenceEquals(value, selected)) return; selected = value; Invalidate(); SelectedChanged?.Invoke(this, EventArgs.Empty); }
        }

        public IEnumerable<GalleryItem> Items => sections.SelectMany(s => s.Items);

        /// <summary>
        /// The list is stored by reference and the scroll resets to the top. Cached previews are
        /// kept.
        /// </summary>
        public void SetSections(List<(string Header, List<GalleryItem> Items)> list)
        {
            sections = list;
            scroll = 0;
            Invalidate();
        }

        /// <summary>Descarta as prévias desenhadas na tela (estilos e “Meu look”).</summary>
        public void InvalidateLooks()
        {
            // ToList takes a snapshot first, because removing from the dictionary while
            // enumerating Keys would throw. Only "look|" entries go, so previews loaded from files
            // survive.
            foreach (var k in cache.Keys.Where(k => k.StartsWith("look|")).ToList())
            {
                cache[k]?.Dispose();
                cache.Remove(k);
            }
            Invalidate();
        }

        private int Pad => Theme.S(12);
        private int Gap => Theme.S(10);
        private int TileH => Theme.S(122);
        private int HeaderH => Theme.S(30);
        private int Gutter => Theme.S(10);

        /// <summary>
        /// Builds tile and header rectangles in unscrolled content coordinates and returns the
        /// total content height. The right Gutter leaves room for the scroll thumb. Example at a
        /// scale where Theme.S returns its input, with Width 600: area = 600-24-10 = 566, cols =
        /// 576/148 = 3, tw = (566-20)/3 = 182. A section of 7 items then takes 30 + 3×132 + 8 = 434
        /// pixels.
        /// </summary>
        private (List<(GalleryItem Item, Rectangle Rect)> Tiles, List<(string Header, Rectangle Rect, bool Empty)> Heads, int Content) Arrange()
        {
            var tiles = new List<(GalleryItem, Rectangle)>();
            var heads = new List<(string, Rectangle, bool)>();
            int area = Width - Pad * 2 - Gutter;
            int cols = Math.Max(1, (area + Gap) / (Theme.S(138) + Gap));
            int tw = (area - (cols - 1) * Gap) / cols;
            int y = Theme.S(2);
            foreach (var (header, items) in sections)
            {
                heads.Add((header, new Rectangle(Pad, y, area, HeaderH), items.Count == 0));
                y += HeaderH;
                // An empty section reserves 34 pixels below its header for the "none found" text
                // that OnPaint draws there.
                if (items.Count == 0) { y += Theme.S(34); continue; }
                for (int i = 0; i < items.Count; i++)
                    tiles.Add((items[i], new Rectangle(Pad + (i % cols) * (tw + Gap), y + (i / cols) * (TileH + Gap), tw, TileH)));
                // The row count is rounded up, so a partial last row still takes a full row
                // height.
                y += ((items.Count + cols - 1) / cols) * (TileH + Gap) + Theme.S(8);
            }
            return (tiles, heads, y);
        }

        /// <summary>
        /// Recomputes the whole layout on every read.
        /// </summary>
        private int MaxScroll => Math.Max(0, Arrange().Content - Height);

        public void OnWheel(int delta)
        {
            // Only the sign of delta is used, so each notch moves half a row (66 pixels at scale
            // 1). A positive delta scrolls up. The value is clamped to 0..MaxScroll. Hover is
            // refreshed because the content moved under a pointer that did not move.
            scroll = Math.Max(0, Math.Min(MaxScroll, scroll - Math.Sign(delta) * (TileH + Gap) / 2));
            UpdateHover(PointToClient(Cursor.Position));
            Invalidate();
        }

        private GalleryItem? ItemAt(Point p)
        {
            // Adds the scroll offset to map the client point into the content coordinates that
            // Arrange uses. Gaps and headers yield null.
            var pt = new Point(p.X, p.Y + scroll);
            foreach (var (item, rect) in Arrange().Tiles) if (rect.Contains(pt)) return item;
            return null;
        }

        private void UpdateHover(Point p)
        {
            var hit = ItemAt(p);
            // Any header whose text starts with "←" acts as a back button, and it gets the hand
            // cursor like a tile.
            bool onBack = hit == null && Arrange().Heads.Any(h =>
                h.Header.StartsWith("←") && h.Rect.Contains(new Point(p.X, p.Y + scroll)));
            Cursor = (hit != null || onBack) ? Cursors.Hand : Cursors.Default;
            if (ReferenceEquals(hit, hover)) return;
            hover = hit;
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e) { UpdateHover(e.Location); base.OnMouseMove(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = null; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                var hit = ItemAt(e.Location);
                if (hit != null)
                {
                    // Category tiles never become Selected. They only raise CategoryOpened.
                    if (hit.Category != null) CategoryOpened?.Invoke(hit);
                    else Selected = hit;
                }
                else
                {
                    // Clique no cabeçalho “← Voltar” volta do detalhe de uma categoria.
                    var pt = new Point(e.X, e.Y + scroll);
                    // Headers are stacked at distinct heights, so at most one of them contains the
                    // point.
                    foreach (var (header, rect, _) in Arrange().Heads)
                        if (header.StartsWith("←") && rect.Contains(pt))
                            BackClicked?.Invoke(this, EventArgs.Empty);
                }
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// A new size changes the column count and the content height, so the scroll is clamped
        /// again.
        /// </summary>
        protected override void OnResize(EventArgs e) { scroll = Math.Min(scroll, MaxScroll); base.OnResize(e); }

        private static readonly CursorRole[] PreviewRoles = { CursorRole.Arrow, CursorRole.Hand, CursorRole.Wait };

        private Bitmap? Preview(GalleryItem item, CursorRole role, int size)
        {
            // The order of checks matters: category, then mix, then style, then scheme file. An
            // item that has none of Category, IsMix or Style must have a Scheme.
            if (item.Category != null) return null; // categoria usa prévia dedicada
            // “Meu look” é desenhado na tela a partir dos ajustes atuais.
            if (item.IsMix)
            {
                var mixLook = MixLook!(role);
                // The look's Key is part of the cache key, so a changed look renders under a new
                // key. Stale entries stay until InvalidateLooks.
                var mixKey = $"look|mix|{mixLook.Key}|{role}|{size}";
                if (!cache.TryGetValue(mixKey, out var mixBmp))
                    cache[mixKey] = mixBmp = CursorArt.Render(mixLook, role, size, 4, out _);
                return mixBmp;
            }
            if (item.Style != null)
            {
                var look = LookFor!(item.Style);
                var lookKey = $"look|{look.Key}|{role}|{size}";
                if (!cache.TryGetValue(lookKey, out var lookBmp))
                    cache[lookKey] = lookBmp = CursorArt.Render(look, role, size, 4, out _);
                return lookBmp;
            }
            string path = item.Scheme!.PathFor(role);
            string key = $"file|{path}|{size}";
            if (!cache.TryGetValue(key, out var bmp))
            {
                // An empty path or a load exception caches null, and that cell is left blank on
                // later paints.
                try { bmp = string.IsNullOrEmpty(path) ? null : CursorFiles.Load(path, size); }
                catch { bmp = null; }
                cache[key] = bmp;
            }
            return bmp;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            Theme.Smooth(g);
            var (tiles, heads, content) = Arrange();
            // Drawing uses the same content rectangles as hit-testing, shifted up by the scroll
            // offset.
            g.TranslateTransform(0, -scroll);

            foreach (var (header, rect, isEmpty) in heads)
            {
                Theme.DrawText(g, header, Theme.Bold(7.75f),
                    header.StartsWith("←") ? Theme.Accent : Theme.TextDim,
                    new Rectangle(rect.X + Theme.S(2), rect.Y, rect.Width, rect.Height),
                    TextFormatFlags.VerticalCenter);
                if (isEmpty)
                    Theme.DrawText(g, "Nenhum esquema encontrado neste computador.", Theme.Ui(9f), Theme.TextMuted,
                        new Rectangle(rect.X + Theme.S(2), rect.Bottom, rect.Width, Theme.S(26)),
                        TextFormatFlags.VerticalCenter);
            }

            int icon = Theme.S(32);
            foreach (var (item, rect) in tiles)
            {
                if (item.Category != null) { PaintCategory(g, item, rect, icon); continue; }
                // A selected tile gets a thicker accent border, and a hovered tile gets a slightly
                // accent-tinted fill.
                bool on = ReferenceEquals(item, selected), hovered = ReferenceEquals(item, hover);
                Theme.FillRound(g, hovered ? Theme.Mix(Theme.Raised, Theme.Accent, 0.06f) : Theme.Raised, rect, Theme.S(12f));
                Theme.DrawRound(g, on ? Theme.Accent : hovered ? Theme.InputBorder : Theme.CardBorder, rect, Theme.S(12f),
                    on ? Theme.S(2f) : 1f);

                var prev = new Rectangle(rect.X + Theme.S(8), rect.Y + Theme.S(8), rect.Width - Theme.S(16), Theme.S(62));
                Theme.FillRound(g, Theme.Input, prev, Theme.S(9f));
                // The preview strip is split into three equal cells, and each icon is centred in
                // its cell.
                int cellW = prev.Width / PreviewRoles.Length;
                for (int i = 0; i < PreviewRoles.Length; i++)
                {
                    var cursor = Preview(item, PreviewRoles[i], icon);
                    if (cursor != null)
                        g.DrawImage(cursor, new Rectangle(prev.X + cellW * i + (cellW - icon) / 2,
                            prev.Y + (prev.Height - icon) / 2, icon, icon));
                }

                Theme.DrawText(g, item.Title, Theme.Semi(9.5f), Theme.Text,
                    new Rectangle(rect.X + Theme.S(12), rect.Bottom - Theme.S(46), rect.Width - Theme.S(20), Theme.S(20)),
                    TextFormatFlags.VerticalCenter);
                Theme.DrawText(g, item.Subtitle, Theme.Ui(7.75f), Theme.TextDim,
                    new Rectangle(rect.X + Theme.S(12), rect.Bottom - Theme.S(26), rect.Width - Theme.S(20), Theme.S(16)),
                    TextFormatFlags.VerticalCenter);

                if (item.Active)
                {
                    var tagFont = Theme.Bold(6.75f);
                    // The badge width is the measured text plus 14 scaled pixels of padding. It is
                    // pinned to the top-right corner of the preview strip.
                    int tw = Theme.Measure("EM USO", tagFont).Width + Theme.S(14);
                    var tag = new Rectangle(prev.Right - tw - Theme.S(5), prev.Y + Theme.S(5), tw, Theme.S(17));
                    Theme.FillRound(g, Theme.Alpha(Theme.Success, 50), tag, tag.Height / 2f);
                    Theme.DrawText(g, "EM USO", tagFont, Theme.Success, tag, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                }
            }

            // The transform is reset so the scroll thumb is drawn in client coordinates and does
            // not scroll away. Example at scale 1: Height 400, content 800, rail 392, thumb
            // max(36, 196) = 196. At scroll 200 of 400, thumbY = 4 + 196×200/400 = 102.
            g.ResetTransform();
            if (content > Height)
            {
                int railH = Height - Theme.S(8);
                int thumb = Math.Max(Theme.S(36), railH * Height / content);
                int thumbY = Theme.S(4) + (railH - thumb) * scroll / Math.Max(1, content - Height);
                Theme.FillRound(g, Theme.Alpha(Theme.TextMuted, 150), new Rectangle(Width - Theme.S(8), thumbY, Theme.S(5), thumb), Theme.S(2.5f));
            }
        }

        /// <summary>Azulejo de categoria: até três prévias dos membros + “›”.</summary>
        private void PaintCategory(Graphics g, GalleryItem cat, Rectangle rect, int icon)
        {
            bool hovered = ReferenceEquals(cat, hover);
            // The 90° angle makes the gradient run vertically from the base fill to a teal tint.
            using (var bg = new LinearGradientBrush(rect, hovered ? Theme.Mix(Theme.Raised, Theme.Accent, 0.10f) : Theme.Raised,
                Theme.Mix(Theme.Raised, Theme.Teal, 0.08f), 90f))
                Theme.FillRound(g, bg, rect, Theme.S(12f));
            Theme.DrawRound(g, hovered ? Theme.Accent : Theme.CardBorder, rect, Theme.S(12f), hovered ? Theme.S(1.5f) : 1f);

            var prev = new Rectangle(rect.X + Theme.S(8), rect.Y + Theme.S(8), rect.Width - Theme.S(16), Theme.S(62));
            Theme.FillRound(g, Theme.Input, prev, Theme.S(9f));

            // Category items must carry Members. The cell width divides by 3 whatever the member
            // count, so one or two members leave empty cells on the right.
            var members = cat.Members!.Take(3).ToList();
            int cell = prev.Width / 3;
            for (int i = 0; i < members.Count; i++)
            {
                var m = members[i];
                // Styles with a non-default Motif or Theme show the Hand pointer, and all other
                // members show Arrow.
                var role = (m.Style != null && (m.Style.Motif != default || m.Style.Theme != default))
                    ? CursorRole.Hand : CursorRole.Arrow;
                var cursor = Preview(m, role, icon);
                if (cursor != null)
                    g.DrawImage(cursor, new Rectangle(prev.X + cell * i + (cell - icon) / 2, prev.Y + (prev.Height - icon) / 2, icon, icon));
            }

            Theme.DrawText(g, cat.Title, Theme.Heavy(10f), Theme.Text,
                new Rectangle(rect.X + Theme.S(12), rect.Bottom - Theme.S(47), rect.Width - Theme.S(36), Theme.S(22)),
                TextFormatFlags.VerticalCenter);
            Theme.DrawText(g, cat.Subtitle, Theme.Ui(7.75f), Theme.Accent,
                new Rectangle(rect.X + Theme.S(12), rect.Bottom - Theme.S(26), rect.Width - Theme.S(36), Theme.S(16)),
                TextFormatFlags.VerticalCenter);

            // The "›" chevron is a three-point polyline with round caps, near the bottom-right
            // corner.
            float cx = rect.Right - Theme.S(18), cy = rect.Bottom - Theme.S(28);
            using (var arrow = new Pen(hovered ? Theme.Accent : Theme.TextMuted, Theme.S(1.8f)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                g.DrawLines(arrow, new[] { new PointF(cx - Theme.S(3), cy - Theme.S(5)), new PointF(cx + Theme.S(2), cy),
                    new PointF(cx - Theme.S(3), cy + Theme.S(5)) });

            if (cat.Active)
            {
                var tagFont = Theme.Bold(6.75f);
                int tw = Theme.Measure("EM USO", tagFont).Width + Theme.S(14);
                var tag = new Rectangle(prev.Right - tw - Theme.S(5), prev.Y + Theme.S(5), tw, Theme.S(17));
                Theme.FillRound(g, Theme.Alpha(Theme.Success, 50), tag, tag.Height / 2f);
                Theme.DrawText(g, "EM USO", tagFont, Theme.Success, tag, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Null cache entries from failed loads are skipped by the null-conditional call.
            if (disposing) foreach (var b in cache.Values) b?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Pré-visualização grande de oito ponteiros, com alternância de fundo
    /// CLARO/ESCURO e quadros animados para os ponteiros animados.
    /// </summary>
    internal sealed class CursorPreview : PaintedControl
    {
        /// <summary>
        /// The key is (role, pixel size, frame). A null value means the source returned null or
        /// threw.
        /// </summary>
        private readonly Dictionary<(CursorRole, int, int), Bitmap?> cache = new Dictionary<(CursorRole, int, int), Bitmap?>();
        /// <summary>
        /// A WinForms timer, so ticks run on the UI thread. It runs from construction onward.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 70 };
        private Func<CursorRole, int, int, Bitmap?>? source;
        private int frame;
        private bool light;

        /// <summary>
        /// This is only an upper bound. OnPaint shrinks the drawn size to fit the cells.
        /// </summary>
        public int CursorPixels { get; set; } = 32;
        public string HintText { get; set; } = "Clique num ponteiro para incluir ou manter o atual";
        public Func<CursorRole, bool> IsAnimatedRole { get; set; } = _ => false;
        public Func<CursorRole, bool> IsIncluded { get; set; } = _ => true;
        public bool Animated { get; set; }
        public event Action<CursorRole>? CellClicked;

        private int HintHeight => Theme.S(22);

        public CursorPreview()
        {
            Cursor = Cursors.Hand;
            // Ticks do nothing while not Animated or hidden. The frame wraps modulo
            // CursorArt.Frames.
            timer.Tick += (_, _) => { if (!Animated || !Visible) return; frame = (frame + 1) % CursorArt.Frames; Invalidate(); };
            timer.Start();
        }

        /// <summary>
        /// Index i is drawn at column i%4 and row i/4. OnMouseUp maps clicks back with the same
        /// rule, so the order is the layout.
        /// </summary>
        private static readonly (CursorRole Role, string Label)[] Cells =
        {
            (CursorRole.Arrow, "Normal"), (CursorRole.Hand, "Link"), (CursorRole.IBeam, "Texto"), (CursorRole.Wait, "Ocupado"),
            (CursorRole.AppStarting, "Segundo plano"), (CursorRole.Crosshair, "Precisão"), (CursorRole.SizeAll, "Mover"), (CursorRole.No, "Indisponível"),
        };

        /// <summary>
        /// Cached bitmaps came from the old source, so they are disposed and dropped.
        /// </summary>
        public void SetSource(Func<CursorRole, int, int, Bitmap?> newSource) { source = newSource; Reset(); }
        public void Reset()
        {
            foreach (var b in cache.Values) b?.Dispose();
            cache.Clear();
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // A release anywhere across the bottom hint strip switches the light and dark
                // background, not only over the toggle label.
                if (e.Y >= Height - HintHeight) { light = !light; Invalidate(); }
                else
                {
                    // Example at scale 1, 400×222: cellW 100, rowH 100. A release at (250,130)
                    // gives col 2, row 1, idx 6, which is SizeAll. Min clamps a release right of
                    // the last column to column 3.
                    int cellW = Width / 4, rowH = (Height - HintHeight) / 2;
                    int col = Math.Min(3, e.X / Math.Max(1, cellW));
                    int row = Math.Min(1, e.Y / Math.Max(1, rowH));
                    int idx = row * 4 + col;
                    // A release to the left of or above the control has a negative X or Y, which
                    // this check rejects.
                    if (e.X >= 0 && e.Y >= 0 && idx < Cells.Length) CellClicked?.Invoke(Cells[idx].Role);
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var g = e.Graphics;
            Theme.Smooth(g);
            var full = new Rectangle(0, 0, Width - 1, Height - 1);
            var back = light ? Theme.Hex(0xE9EDF3) : Theme.Input;
            Theme.FillRound(g, back, full, Theme.S(12f));
            // Clipping to the rounded outline keeps grid lines out of the corners.
            using var clip = Theme.Round(full, Theme.S(12f));
            g.SetClip(clip);
            using (var grid = new Pen(light ? Color.FromArgb(18, 0, 0, 0) : Theme.Alpha(Theme.Accent, 12)))
            {
                for (int x = Theme.S(12); x < Width; x += Theme.S(16)) g.DrawLine(grid, x, 0, x, Height);
                for (int y = Theme.S(12); y < Height; y += Theme.S(16)) g.DrawLine(grid, 0, y, Width, y);
            }
            g.ResetClip();
            Theme.DrawRound(g, Theme.CardBorder, full, Theme.S(12f), 1f);

            int hint = HintHeight, cols = 4, rows = 2;
            int cellW = Width / cols, cellH = (Height - hint) / rows;
            // The size is at least 16, at most CursorPixels, and small enough for the cell minus
            // its margins. With 100×100 cells at scale 1, CursorPixels 32 gives 32, and
            // CursorPixels 96 gives 74.
            int px = Math.Max(16, Math.Min(CursorPixels, Math.Min(cellW - Theme.S(16), cellH - Theme.S(26))));
            var labelColor = light ? Theme.Hex(0x4B5568) : Theme.TextMuted;

            for (int i = 0; i < Cells.Length; i++)
            {
                var (role, label) = Cells[i];
                int cx = (i % cols) * cellW, cy = (i / cols) * cellH;
                // Roles that are not animated always use frame 0, so each needs only one cached
                // bitmap per size.
                int f = Animated && IsAnimatedRole(role) ? frame : 0;

                if (source != null)
                {
                    if (!cache.TryGetValue((role, px, f), out var bmp))
                    {
                        try { bmp = source(role, px, f); }
                        catch { bmp = null; }
                        cache[(role, px, f)] = bmp;
                    }
                    bool included = IsIncluded(role);
                    var icon = new Rectangle(cx + (cellW - px) / 2, cy + Theme.S(8) + (cellH - Theme.S(26) - px) / 2, px, px);
                    if (bmp != null && included) g.DrawImage(bmp, icon);
                    else if (bmp != null)
                    {
                        using var ghost = new ImageAttributes();
                        // Matrix33 scales alpha to 22%, so a role that is not included is drawn
                        // faded. Its label also gets the " · mantém" suffix.
                        ghost.SetColorMatrix(new ColorMatrix { Matrix33 = 0.22f });
                        g.DrawImage(bmp, icon, 0, 0, bmp.Width, bmp.Height, GraphicsUnit.Pixel, ghost);
                    }
                    if (!included) label += " · mantém";
                }
                // With no source, only labels are drawn and no suffix is added, though excluded
                // labels are still dimmed.
                Theme.DrawText(g, label, Theme.Ui(8f), IsIncluded(role) ? labelColor : Theme.Alpha(labelColor, 120),
                    new Rectangle(cx, cy + cellH - Theme.S(22), cellW, Theme.S(16)),
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            Theme.DrawText(g, HintText, Theme.Ui(7.5f), light ? Theme.Hex(0x6B7487) : Theme.TextDim,
                new Rectangle(Theme.S(12), Height - hint, Width - Theme.S(24), hint - Theme.S(4)), TextFormatFlags.VerticalCenter);
            // Toggle de fundo (claro/escuro) — sempre visível, canto inferior direito.
            Theme.DrawText(g, light ? "fundo claro · trocar" : "fundo escuro · trocar", Theme.Ui(7.5f),
                light ? Theme.Hex(0x6B7487) : Theme.TextDim,
                new Rectangle(0, Height - hint, Width - Theme.S(12), hint - Theme.S(4)),
                TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Stopping the timer first means no tick can queue a repaint that would use
                // bitmaps being disposed.
                timer.Dispose();
                foreach (var b in cache.Values) b?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
