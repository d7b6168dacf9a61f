/*
 * Owner-drawn chrome controls shared by the main window: the header with tabs and state chips, the
 * status line, the site link, a dark tooltip, plain labels and stat tiles. Each draws itself in
 * `OnPaint` with `Theme` helpers, with pixel sizes passed through `Theme.S`. Setters only store
 * the new state and call `Invalidate`, so changes appear on the next paint. `HeaderBar` uses the
 * same `TabRects` for painting and mouse hit tests, so hover and click always match what is drawn.
 */
using SensiSync.Core;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace SensiSync.UI
{
    /// <summary>
    /// Faixa de topo: logo, abas e, à direita, chips de estado.
    /// </summary>
    internal sealed class HeaderBar : PaintedControl
    {
        /// <summary>
        /// Raised only by the `SelectedTab` setter, after the index actually changed.
        /// </summary>
        public event EventHandler TabChanged;
        /// <summary>
        /// The brand area reacts to hover only while this event has a subscriber.
        /// </summary>
        public event EventHandler BrandClicked;

        /// <summary>
        /// Drawn letter-spaced next to the two-letter mark.
        /// </summary>
        const string Brand = "LABORATÓRIO";

        readonly List<(string Text, Color Color)> chips = new List<(string, Color)>();
        readonly List<string> tabs = new List<string>();
        /// <summary>
        /// Starts at 0, so the first tab is selected before any click.
        /// </summary>
        int selectedTab;
        /// <summary>
        /// -1 means no tab is hovered.
        /// </summary>
        int hoverTab = -1;
        bool hoverBrand;

        public HeaderBar()
        {
            BackColor = Theme.Header;
            Height = Theme.S(78);
        }

        public int SelectedTab
        {
            get { return selectedTab; }
            set
            {
                // Ignores the current value and any index outside the tab list; before `SetTabs`
                // every assignment is ignored.
                if (value == selectedTab || value < 0 || value >= tabs.Count) return;
                selectedTab = value;
                Invalidate();
                // The event fires after invalidation, so handlers see the new selection already
                // queued for painting.
                TabChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void SetTabs(params string[] names)
        {
            // Replaces the tab names but leaves `selectedTab` unchanged.
            tabs.Clear();
            tabs.AddRange(names);
            Invalidate();
        }

        public void SetChips(params (string Text, Color Color)[] list)
        {
            chips.Clear();
            chips.AddRange(list);
            Invalidate();
        }

        int Pad => Theme.S(24);
        /// <summary>
        /// Left edge of the wordmark: padding + 42 px logo + 14 px gap, i.e. 80 px at scale 1.
        /// </summary>
        int TextLeft => Pad + Theme.S(42) + Theme.S(14);

        Rectangle[] TabRects()
        {
            var r = new Rectangle[tabs.Count];
            // Tabs start 56 px after the end of the measured wordmark.
            int x = TextLeft + Theme.Measure("SensiSync", Theme.Heavy(17f)).Width + Theme.S(56);
            int h = Theme.S(32);
            int y = (Height - h) / 2;
            for (int i = 0; i < tabs.Count; i++)
            {
                // Each tab is its text width plus 36 px, with 4 px between tabs.
                int w = Theme.Measure(tabs[i], Theme.Semi(9.5f)).Width + Theme.S(36);
                r[i] = new Rectangle(x, y, w, h);
                x += w + Theme.S(4);
            }
            return r;
        }

        int TabAt(Point p)
        {
            // Recomputed on each call, so hit tests follow any change in tabs or size.
            var rects = TabRects();
            for (int i = 0; i < rects.Length; i++)
                if (rects[i].Contains(p)) return i;
            return -1;
        }

        /// <summary>
        /// Covers from the left padding to the end of the wordmark, full height.
        /// </summary>
        Rectangle BrandRect => new Rectangle(Pad, 0,
            TextLeft + Theme.Measure("SensiSync", Theme.Heavy(17f)).Width - Pad, Height);

        protected override void OnMouseMove(MouseEventArgs e)
        {
            int t = TabAt(e.Location);
            // Hover state changes only when tab or brand hover differs, to avoid repainting on
            // every mouse move.
            bool b = BrandClicked != null && BrandRect.Contains(e.Location);
            if (t != hoverTab || b != hoverBrand)
            {
                hoverTab = t; hoverBrand = b;
                Cursor = t >= 0 || b ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hoverTab = -1; hoverBrand = false; Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            int t = TabAt(e.Location);
            // Left button only; a tab wins over the brand area.
            if (e.Button == MouseButtons.Left && t >= 0) SelectedTab = t;
            else if (e.Button == MouseButtons.Left && BrandRect.Contains(e.Location))
                BrandClicked?.Invoke(this, EventArgs.Empty);
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // Fundo escuro com uma malha técnica discreta — é o que transforma o header
            // de "faixa azul" em plataforma de engenharia.
            using (var back = new SolidBrush(Theme.Header)) g.FillRectangle(back, ClientRectangle);
            // A faint grid with alpha 10, drawn only on the right half.
            using (var grid = new Pen(Color.FromArgb(10, 255, 255, 255)))
            {
                int step = Theme.S(18);
                for (int x = Width / 2; x < Width; x += step) g.DrawLine(grid, x, 0, x, Height);
                for (int y = 0; y < Height; y += step) g.DrawLine(grid, Width / 2, y, Width, y);
            }
            // A left-to-right fade from the header colour to transparent softens the grid's left
            // edge over a third of the width.
            using (var glow = new LinearGradientBrush(new Rectangle(Width / 2 - 1, 0, Width / 3 + 2, Height),
                Theme.Header, Theme.Alpha(Theme.Header, 0), 0f))
                g.FillRectangle(glow, Width / 2, 0, Width / 3, Height);

            // Trilho de cor na base: azul na frente, verde na performance.
            int rail = Theme.S(3);
            // The rail splits at 60% of the width; e.g. width 1180 → accent up to 708, teal after.
            int split = (int)(Width * 0.6f);
            using (var blue = new SolidBrush(Theme.Accent)) g.FillRectangle(blue, 0, Height - rail, split, rail);
            using (var green = new SolidBrush(Theme.Teal)) g.FillRectangle(green, split, Height - rail, Width - split, rail);

            // Marca: logo + wordmark editorial.
            int lw = Theme.S(42);
            // Logo square centred vertically, nudged 1 px up.
            Theme.DrawLogo(g, new RectangleF(Pad, (Height - lw) / 2f - Theme.S(1), lw, lw));
            int textX = TextLeft + Theme.S(1);
            int monoY = Theme.S(14);
            var monoFont = Theme.Heavy(9.5f);
            TextRenderer.DrawText(g, "VK", monoFont, new Point(textX, monoY), Theme.Accent,
                TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            // Brand text starts 5 px after the mark.
            int afterMono = textX + Theme.Measure("VK", monoFont).Width + Theme.S(5);
            var brandFont = Theme.Ui(6.75f);
            // Places the smaller brand text so its bottom lines up with the mark's bottom, 1 px
            // higher.
            int brandY = monoY + Theme.Measure("VK", monoFont).Height
                - Theme.Measure("E", brandFont).Height - Theme.S(1);
            // `DrawSpaced` returns the right edge of the text, used to place the hover arrow.
            int brandRight = Theme.DrawSpaced(g, Brand, brandFont,
                hoverBrand ? Theme.Accent : Color.FromArgb(140, 255, 255, 255),
                afterMono, brandY, Theme.S(2));
            if (hoverBrand)
                Theme.DrawText(g, "↗", brandFont, Theme.Accent,
                    new Rectangle(brandRight + Theme.S(2), brandY - Theme.S(2), Theme.S(16),
                        Theme.Measure("E", brandFont).Height + Theme.S(4)), TextFormatFlags.VerticalCenter);

            Theme.DrawText(g, "SensiSync", Theme.Heavy(17f), Color.White,
                new Rectangle(TextLeft, Theme.S(30), Theme.S(260), Theme.S(34)), TextFormatFlags.VerticalCenter);
            // Turned on after the text, so the rounded shapes below are smoothed.
            Theme.Smooth(g);

            // Abas — pílulas. O que está inativo fica em segundo plano; a ativa, não.
            var rects = TabRects();
            // Without tabs, chips may extend up to the wordmark's left edge.
            int tabsRight = TextLeft;
            if (rects.Length > 0)
            {
                // One pill behind all tabs, 4 px larger on every side.
                var cluster = Rectangle.Union(rects[0], rects[rects.Length - 1]);
                cluster.Inflate(Theme.S(4), Theme.S(4));
                tabsRight = cluster.Right;
                Theme.FillRound(g, Theme.Alpha(Theme.Background, 170), cluster, cluster.Height / 2f);
                Theme.DrawRound(g, Theme.CardBorder, cluster, cluster.Height / 2f);
            }
            for (int i = 0; i < rects.Length; i++)
            {
                var r = rects[i];
                bool on = i == selectedTab;
                // The selected tab is filled with the accent; a hovered unselected tab with the
                // raised colour.
                if (on) Theme.FillRound(g, Theme.Accent, r, r.Height / 2f);
                else if (i == hoverTab) Theme.FillRound(g, Theme.Raised, r, r.Height / 2f);
                Theme.DrawText(g, tabs[i], Theme.Semi(9.5f),
                    on ? Theme.OnAccent : i == hoverTab ? Theme.Text : Theme.TextMuted, r,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }

            // Chips de estado, da direita para a esquerda, até faltar espaço entre abas e chips.
            int right = Width - Pad;
            var chipFont = Theme.Semi(8.5f);
            // Chips are laid from the last to the first, right to left, so earlier chips in the
            // list are the first to be dropped.
            for (int i = chips.Count - 1; i >= 0; i--)
            {
                var (text, color) = chips[i];
                int w = Theme.Measure(text, chipFont).Width + Theme.S(34);
                // Stops at the first chip that would come within 16 px of the tabs; every chip
                // before it is skipped too.
                if (right - w < tabsRight + Theme.S(16)) break;
                var r = new RectangleF(right - w, (Height - Theme.S(28)) / 2f, w, Theme.S(28));
                // Tinted fill at alpha 26 and border at alpha 90 of the chip's colour.
                Theme.FillRound(g, Theme.Alpha(color, 26), r, r.Height / 2f);
                Theme.DrawRound(g, Theme.Alpha(color, 90), r, r.Height / 2f);
                using (var dot = new SolidBrush(color))
                    g.FillEllipse(dot, r.X + Theme.S(12), r.Y + r.Height / 2f - Theme.S(3.5f), Theme.S(7f), Theme.S(7f));
                Theme.DrawText(g, text, chipFont, Theme.Mix(color, Theme.Text, 0.35f),
                    new Rectangle((int)r.X + Theme.S(24), (int)r.Y, w - Theme.S(28), (int)r.Height),
                    TextFormatFlags.VerticalCenter);
                // The next chip goes 10 px to the left of this one.
                right -= w + Theme.S(10);
            }
        }
    }

    /// <summary>
    /// A linha de informação permanente do rodapé.
    /// </summary>
    internal sealed class StatusLine : PaintedControl
    {
        /// <summary>
        /// Sets the colour of the dot and, except for neutral, of the text.
        /// </summary>
        Tone tone = Tone.Neutral;

        public StatusLine()
        {
            BackColor = Theme.Background;
            Height = Theme.S(22);
        }

        /// <summary>
        /// Replaces the previous message; nothing clears it, so it stays until the next call.
        /// </summary>
        public void Show(string text, Tone tone = Tone.Neutral)
        {
            Text = text;
            this.tone = tone;
            Invalidate();
        }

        public static Color ColorOf(Tone t)
        {
            switch (t)
            {
                case Tone.Success: return Theme.Success;
                case Tone.Warning: return Theme.Warning;
                case Tone.Danger: return Theme.Danger;
                case Tone.Info: return Theme.Teal;
                // Neutral and any other value fall to the dim text colour; Info uses teal.
                default: return Theme.TextDim;
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            using (var dot = new SolidBrush(ColorOf(tone)))
                g.FillEllipse(dot, Theme.S(4f), Height / 2f - Theme.S(3.5f), Theme.S(7f), Theme.S(7f));
            // Neutral text is muted; other tones blend the tone colour with the text colour at
            // 0.4.
            Theme.DrawText(g, Text, Theme.Ui(9f), tone == Tone.Neutral ? Theme.TextMuted
                : Theme.Mix(ColorOf(tone), Theme.Text, 0.4f),
                new Rectangle(Theme.S(18), 0, Width - Theme.S(18), Height), TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>
    /// Link de painel com frase antes do endereço ("Prazer, sou o Notion. ↗").
    /// </summary>
    internal sealed class SiteLink : PaintedControl
    {
        readonly string lead;
        readonly string address;
        bool hover;

        public SiteLink(string lead, string address)
        {
            this.lead = lead;
            this.address = address;
            BackColor = Theme.Background;
            Cursor = Cursors.Hand;
            Height = Theme.S(22);
            // Width is fixed at construction to fit lead + address + 12 px.
            Width = Theme.Measure(lead, Theme.Ui(8.5f)).Width
                + Theme.Measure(address + "  ↗", Theme.Semi(8.5f)).Width + Theme.S(12);
        }

        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            var f = Theme.Semi(8.5f);
            int addressWidth = Theme.Measure(address + "  ↗", f).Width;
            // The address is right-aligned at the control's right edge; the lead ends 4 px before
            // it.
            int start = Width - addressWidth;
            Theme.DrawText(g, lead, Theme.Ui(8.5f), Theme.TextDim,
                new Rectangle(0, 0, start - Theme.S(4), Height), TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
            var c = hover ? Theme.AccentHover : Theme.Accent;
            Theme.DrawText(g, address + "  ↗", f, c, new Rectangle(start, 0, addressWidth, Height), TextFormatFlags.VerticalCenter);
            // On hover an underline runs under the address, stopping 14 px before the right edge.
            if (hover)
                using (var pen = new Pen(Theme.Alpha(c, 160)))
                    g.DrawLine(pen, start, Height - Theme.S(4), Width - Theme.S(14), Height - Theme.S(4));
        }
    }

    /// <summary>
    /// Dica de ferramenta no mesmo papel do resto: superfície cinza-azulada, borda de entrada,
    /// texto em tom de título. A tooltip nativa do Windows é branca e destoa.
    /// </summary>
    internal static class DarkToolTip
    {
        public static ToolTip Create()
        {
            // `OwnerDraw` is required for the `Popup` and `Draw` handlers below to take effect;
            // delays are in ms.
            var tip = new ToolTip { OwnerDraw = true, InitialDelay = 350, AutoPopDelay = 15000, ReshowDelay = 100 };
            tip.Popup += (s, e) =>
            {
                // Text is measured with word wrap at most 420 px wide; the popup adds 20 × 14 px,
                // matching the 10/7 px inset used in `Draw`.
                var size = TextRenderer.MeasureText(tip.GetToolTip(e.AssociatedControl), Theme.Ui(9f),
                    new Size(Theme.S(420), 0), TextFormatFlags.WordBreak);
                e.ToolTipSize = new Size(size.Width + Theme.S(20), size.Height + Theme.S(14));
            };
            tip.Draw += (s, e) =>
            {
                using (var fill = new SolidBrush(Theme.Raised))
                    e.Graphics.FillRectangle(fill, e.Bounds);
                using (var pen = new Pen(Theme.InputBorder))
                    e.Graphics.DrawRectangle(pen, 0, 0, e.Bounds.Width - 1, e.Bounds.Height - 1);
                // Text area inset 10 px horizontally and 7 px vertically from the border.
                var r = Rectangle.Inflate(e.Bounds, -Theme.S(10), -Theme.S(7));
                TextRenderer.DrawText(e.Graphics, e.ToolTipText, Theme.Ui(9f), r, Theme.Text,
                    TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
            };
            return tip;
        }
    }

    /// <summary>Etiqueta de texto simples, na paleta.</summary>
    internal sealed class TextLabel : PaintedControl
    {
        Font font;
        Color color;
        readonly TextFormatFlags flags;

        public TextLabel(string text, Font font, Color color,
            TextFormatFlags flags = TextFormatFlags.VerticalCenter)
        {
            Text = text; this.font = font; this.color = color; this.flags = flags;
        }

        /// <summary>
        /// Passing no colour keeps the current one.
        /// </summary>
        public void Set(string text, Color? newColor = null)
        {
            Text = text;
            if (newColor.HasValue) color = newColor.Value;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // A disabled label draws in the dim colour whatever its own colour is.
            var c = Enabled ? color : Theme.TextDim;
            // Uma margem de borda: assim o texto encosta na área do controle, e não atrás dela.
            var r = new Rectangle(1, 0, Width - 1, Height);
            // Wrapped text is drawn with `TextRenderer` directly with `NoPrefix` and `NoPadding`;
            // other text goes through `Theme.DrawText`.
            if ((flags & TextFormatFlags.WordBreak) != 0)
                TextRenderer.DrawText(e.Graphics, Text, font, r, c, flags | TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding);
            else
                Theme.DrawText(e.Graphics, Text, font, c, r, flags);
        }
    }

    /// <summary>Caixa de leitura com rótulo discreto, valor mono e unidade muted.</summary>
    internal sealed class StatTile : PaintedControl
    {
        readonly string label;
        /// <summary>
        /// Shows a dash until `Set` is first called.
        /// </summary>
        string value = "—", unit = "";

        public StatTile(string label) { this.label = label; }

        public void Set(string newValue, string newUnit)
        {
            value = newValue;
            unit = newUnit;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            var r = new RectangleF(0, 0, Width - 1, Height - 1);
            // Vertical gradient, with the accent-tinted colour at the top.
            using (var fill = new LinearGradientBrush(r, Theme.Mix(Theme.Input, Theme.Accent2, 0.1f), Theme.Input, 90f))
                Theme.FillRound(g, fill, r, Theme.S(10f));
            Theme.DrawRound(g, Theme.CardBorder, r, Theme.S(10f));
            int pad = Theme.S(14);
            Theme.DrawText(g, label, Theme.Bold(7.75f), Theme.TextDim,
                new Rectangle(pad, Theme.S(10), Width - pad * 2, Theme.S(16)), TextFormatFlags.VerticalCenter);
            var mono = Theme.Mono(17f, true);
            // The value's width places the unit right after it, 5 px apart.
            var valueSize = Theme.Measure(value, mono);
            Theme.DrawText(g, value, mono, Theme.Accent,
                new Rectangle(pad, Theme.S(30), Width - pad * 2, Theme.S(32)), TextFormatFlags.VerticalCenter);
            // The unit is omitted when empty; its width is clamped to 0 when the value fills the
            // tile.
            if (unit.Length > 0)
                Theme.DrawText(g, unit, Theme.Ui(9f), Theme.TextMuted,
                    new Rectangle(pad + valueSize.Width + Theme.S(5), Theme.S(36), Math.Max(0, Width - pad * 2 - valueSize.Width - Theme.S(5)), Theme.S(24)),
                    TextFormatFlags.VerticalCenter);
        }
    }
}
