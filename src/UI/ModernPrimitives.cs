/*
 * Hand-painted dark-theme WinForms controls plus a message filter that routes the mouse wheel.
 * PaintedControl gives the subclasses a double-buffered, fully user-painted surface, and each
 * subclass tracks hover, press and focus flags that its OnPaint reads after Invalidate.
 * WheelRouter finds the deepest visible control under the cursor and hands the wheel delta to the
 * nearest IWheelTarget ancestor, such as StepSlider. It lets an InputBox handle the wheel itself
 * and swallows the message otherwise. DropButton builds on ModernButton and a ContextMenuStrip
 * styled by DarkMenuRenderer, keeping its own item list in step with the menu entries.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SensiSync.UI
{
    /// <summary>
    /// Routes the mouse wheel to the control under the cursor instead of whatever happens to
    /// hold keyboard focus, so hovering over a slider adjusts it.
    /// </summary>
    internal sealed class WheelRouter : IMessageFilter
    {
        private const int WM_MOUSEWHEEL = 0x020A;
        private readonly Form form;

        public WheelRouter(Form form) { this.form = form; }

        /// <summary>
        /// Returning true stops the message from being dispatched; returning false lets normal
        /// processing continue. Only wheel messages aimed at this form or one of its descendants,
        /// while the form is visible, are handled.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_MOUSEWHEEL || !form.Visible) return false;
            Control target = Control.FromHandle(m.HWnd);
            if (target == null || (target != form && target.FindForm() != form))
                return false;

            // The hwnd under the cursor, not focus, decides the recipient.
            Point cursor = Cursor.Position;
            // Drills down from the form through nested containers to the deepest visible child
            // under the cursor; the loop ends when GetChildAtPoint finds nothing further.
            Control under = form;
            for (Control c = under.GetChildAtPoint(under.PointToClient(cursor), GetChildAtPointSkip.Invisible); c != null;
                 c = under.GetChildAtPoint(under.PointToClient(cursor), GetChildAtPointSkip.Invisible))
                under = c;

            // Walk up to the nearest wheel-aware ancestor (e.g. slider inside a card).
            for (Control c = under; c != null; c = c.Parent)
            {
                // The wheel delta is the signed high word of WParam; for a WParam of 0xFF880000
                // the high word 0xFF88 becomes -120, one notch toward the user. The long cast
                // keeps the shift valid for 64-bit handles.
                if (c is IWheelTarget wheelTarget) { wheelTarget.OnWheel(unchecked((short)(((long)m.WParam >> 16) & 0xFFFF))); return true; }
                // Returning false hands the message to normal dispatch, so the InputBox's own
                // TextBox wheel handler runs.
                if (c is InputBox) return false; // the numeric field scrolls itself
            }
            return true; // never let a stray page-scroll land on a form
        }
    }

    /// <summary>Base for hand-painted controls: suppress the stock background clear and
    /// paint the whole rectangle ourselves so nothing flashes white on resize.</summary>
    internal abstract class PaintedControl : Control
    {
        protected PaintedControl()
        {
            // AllPaintingInWmPaint with OptimizedDoubleBuffer makes the background and OnPaint
            // render into one buffer; UserPaint means no stock drawing happens.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor
                | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            BackColor = Theme.Card;
            ForeColor = Theme.Text;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Fills with this control's own BackColor; Card overrides this to use its parent's
            // colour instead.
            using (SolidBrush brush = new SolidBrush(BackColor)) e.Graphics.FillRectangle(brush, ClientRectangle);
        }
    }

    /// <summary>Card surface: subtle 1px border on the card fill, optional accent-bar title.</summary>
    internal sealed class Card : PaintedControl
    {
        private string title = "";
        private string subtitle = "";
        public string Title { get { return title; } set { title = value; Invalidate(); } }
        public string Subtitle { get { return subtitle; } set { subtitle = value; Invalidate(); } }

        public Card() { BackColor = Theme.Card; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Control parent = Parent;
            // Fills with the parent's colour, or Theme.Background without a parent, so the area
            // outside the rounded corners blends with whatever the card sits on.
            Color plate = parent != null ? parent.BackColor : Theme.Background;
            using (SolidBrush brush = new SolidBrush(plate)) e.Graphics.FillRectangle(brush, ClientRectangle);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            // Width - 1 and Height - 1 keep the 1px border inside the client rectangle.
            RectangleF bounds = new RectangleF(0, 0, Width - 1, Height - 1);
            float radius = Theme.S(14);
            Theme.FillRound(g, Theme.Card, bounds, radius);
            Theme.DrawRound(g, Theme.CardBorder, bounds, radius, 1);

            // Soft top highlight for depth.
            RectangleF highlight = new RectangleF(radius, 0, Math.Max(1, Width * 0.55f), Theme.S(1.5f));
            // Angle 0 gives a horizontal fade from accent at alpha 200 to transparent across 55%
            // of the card width, starting at the corner radius. The brush rectangle is 1px tall
            // and tiles down the highlight's height.
            using (LinearGradientBrush hb = new LinearGradientBrush(new RectangleF(highlight.X - 1, 0, highlight.Width + 2, 1),
                Theme.Alpha(Theme.Accent, 200), Theme.Alpha(Theme.Accent, 0), 0f))
                g.FillRectangle(hb, highlight);

            // With no title the card stays plain and any subtitle is not drawn.
            if (title.Length == 0) return;
            // A 3x12 accent bar sits at (20, 20) in unscaled units, and the title starts 10 units
            // to its right.
            int x = Theme.S(20), y = Theme.S(18);
            using (SolidBrush bar = new SolidBrush(Theme.Accent))
                g.FillRectangle(bar, x, y + Theme.S(2), Theme.S(3), Theme.S(12));

            Font f = Theme.Bold(8.25f);
            Size ts = Theme.Measure(title, f);
            Theme.DrawText(g, title, f, Theme.Text, new Rectangle(x + Theme.S(10), y, ts.Width + 4, Theme.S(16)), TextFormatFlags.VerticalCenter);
            // The subtitle begins 12 units after the measured title width. Its width is the card
            // width minus the left inset, the title width and 60 units.
            if (subtitle.Length > 0)
                Theme.DrawText(g, subtitle, Theme.Ui(8.5f), Theme.TextMuted,
                    new Rectangle(x + Theme.S(10) + ts.Width + Theme.S(12), y, Width - x - ts.Width - Theme.S(60), Theme.S(16)), TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>Primary (accent) or secondary (neutral) action button with hover/press/focus states.</summary>
    internal sealed class ModernButton : PaintedControl
    {
        private bool hover;
        private bool down;
        private ButtonKind kind;

        public ButtonKind Kind { get { return kind; } set { kind = value; Invalidate(); } }
        public bool Chevron { get; set; }

        /// <summary>
        /// Width is fitted here, before any object initializer runs, so a Chevron set afterwards
        /// takes effect only when FitWidth is called again.
        /// </summary>
        public ModernButton(string text, ButtonKind kind = ButtonKind.Secondary)
        {
            Text = text;
            this.kind = kind;
            Cursor = Cursors.Hand;
            TabStop = true;
            Height = Theme.S(36);
            FitWidth();
        }

        /// <summary>
        /// Adds 36 units of padding to the measured text, plus 18 more with a chevron, with a
        /// 72-unit minimum. At scale 1, text measuring 50px gives 86, or 104 with a chevron.
        /// Changing Text later does not refit.
        /// </summary>
        public void FitWidth()
        {
            int width = Theme.Measure(Text, FontFor()).Width + Theme.S(36) + (Chevron ? Theme.S(18) : 0);
            Width = Math.Max(width, Theme.S(72));
        }

        private Font FontFor() { return Theme.Semi(9.25f); }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Invalidate(); }
        protected override void OnEnabledChanged(EventArgs e) { base.OnEnabledChanged(e); Invalidate(); }
        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        /// <summary>
        /// Leaving clears the pressed state as well, so releasing outside the button does not leave
        /// it drawn as pressed.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e) { hover = down = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnMouseDown(MouseEventArgs e) { if (e.Button == MouseButtons.Left) { down = true; Invalidate(); } base.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { down = false; Invalidate(); base.OnMouseUp(e); }
        protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
        protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Return and Space raise Click directly, so keyboard activation goes through the same
            // Click handlers as the mouse.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Space) { OnClick(EventArgs.Empty); e.Handled = true; }
            base.OnKeyDown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            RectangleF bounds = new RectangleF(0, 0, Width - 1, Height - 1);
            float radius = Theme.S(9);

            Color fill, border, text;
            // Any kind other than Primary or Ghost falls through to the secondary look: a neutral
            // fill tinted 12% toward the accent while pressed, and an accent border on hover.
            switch (kind)
            {
                case ButtonKind.Primary:
                    fill = !Enabled ? Theme.Raised : down ? Theme.AccentPressed : hover ? Theme.AccentHover : Theme.Accent;
                    border = fill; text = Enabled ? Theme.OnAccent : Theme.TextDim;
                    break;
                case ButtonKind.Ghost:
                    // The ghost fill matches BackColor when it is not hovered, so only its text
                    // shows until the pointer is over it.
                    fill = hover && Enabled ? Theme.Raised : BackColor;
                    border = fill; text = !Enabled ? Theme.TextDim : (hover ? Theme.Text : Theme.TextMuted);
                    break;
                default:
                    fill = down ? Theme.Mix(Theme.Raised, Theme.Accent, 0.12f) : Theme.Raised;
                    border = !Enabled ? Theme.CardBorder : (hover ? Theme.Accent : Theme.InputBorder);
                    text = Enabled ? Theme.Text : Theme.TextDim;
                    break;
            }
            Theme.FillRound(g, fill, bounds, radius);
            Theme.DrawRound(g, border, bounds, radius, 1);
            // The focus ring is inset 1px inside the border and drawn only when Windows says
            // keyboard cues should show.
            if (Focused && ShowFocusCues)
                Theme.DrawRound(g, Theme.Alpha(Theme.AccentHover, 180), new RectangleF(1, 1, Width - 3, Height - 3), radius - 1, 2);

            // With a chevron, the text is centred in the width minus 16 units, keeping it clear of
            // the arrow.
            Rectangle textRect = new Rectangle(0, 0, Width - (Chevron ? Theme.S(16) : 0), Height);
            Theme.DrawText(g, Text, FontFor(), text, textRect, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            if (Chevron)
            {
                // The three points form a downward V, 8 units wide and 4 high, centred 18 units
                // from the right edge.
                float cx = Width - Theme.S(18), cy = Height / 2f;
                using (Pen pen = new Pen(Theme.TextMuted, Theme.S(1.6f)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                    g.DrawLines(pen, new[] { new PointF(cx - Theme.S(4), cy - Theme.S(2)), new PointF(cx, cy + Theme.S(2)), new PointF(cx + Theme.S(4), cy - Theme.S(2)) });
            }
        }
    }

    /// <summary>Toggle switch (app-style accent when on).</summary>
    internal sealed class ToggleSwitch : PaintedControl
    {
        private bool on;
        private bool hover;

        public bool Checked
        {
            get { return on; }
            // CheckedChanged fires only on a real change, so assigning the current value raises
            // nothing.
            set { if (on == value) return; on = value; Invalidate(); CheckedChanged?.Invoke(this, EventArgs.Empty); }
        }
        public event EventHandler CheckedChanged;

        public ToggleSwitch(string text)
        {
            Text = text;
            Cursor = Cursors.Hand;
            TabStop = true;
            Height = Theme.S(26);
            // 52 units covers the 40-unit pill plus the 12-unit gap before the label; 4 more units
            // of slack follow the measured text.
            Width = Theme.S(52) + Theme.Measure(text, Theme.Ui(9.5f)).Width + Theme.S(4);
        }

        /// <summary>
        /// Focus comes first so the switch shows keyboard focus after a click; the state flips
        /// before the base Click handlers run.
        /// </summary>
        protected override void OnClick(EventArgs e) { Focus(); Checked = !Checked; base.OnClick(e); }
        protected override void OnKeyDown(KeyEventArgs e) { if (e.KeyCode == Keys.Space) { Checked = !Checked; e.Handled = true; } base.OnKeyDown(e); }
        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            float pillW = Theme.S(40), pillH = Theme.S(22);
            float pillY = (Height - pillH) / 2f;
            RectangleF pill = new RectangleF(0, pillY, pillW, pillH);
            Theme.FillRound(g, on ? Theme.Accent : Theme.Input, pill, pillH / 2);
            Theme.DrawRound(g, on ? Theme.Accent : (hover ? Theme.Accent : Theme.InputBorder), pill, pillH / 2, 1);

            // The knob diameter is pill height minus 8 (14 units at scale 1). Its left edge is
            // inset 4 when off, or at 40 - 14 - 4 = 22 when on.
            float knob = pillH - Theme.S(8);
            float knobX = on ? pillW - knob - Theme.S(4) : Theme.S(4);
            using (SolidBrush k = new SolidBrush(on ? Theme.OnAccent : Theme.TextMuted))
                g.FillEllipse(k, knobX, pillY + Theme.S(4), knob, knob);

            Theme.DrawText(g, Text, Theme.Ui(9.5f), Enabled ? Theme.Text : Theme.TextDim,
                new Rectangle((int)pillW + Theme.S(12), 0, Width - (int)pillW - Theme.S(12), Height), TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>Step slider 1..20 with a "default" tick marker.</summary>
    internal sealed class StepSlider : PaintedControl, IWheelTarget
    {
        private int value = 10;
        private int min = 1, max = 20;
        private bool dragging;
        private bool hover;

        /// <summary>
        /// Changing Minimum or Maximum does not re-clamp the current value; the next Value
        /// assignment does.
        /// </summary>
        public int Minimum { get { return min; } set { min = value; Invalidate(); } }
        public int Maximum { get { return max; } set { max = value; Invalidate(); } }
        /// <summary>
        /// The value is clamped to [min, max], and ValueChanged fires only when the clamped value
        /// differs. Keys, wheel and drag all go through this setter, so out-of-range steps are
        /// silently absorbed.
        /// </summary>
        public int Value
        {
            get { return value; }
            set
            {
                int v = Math.Max(min, Math.Min(max, value));
                if (v == this.value) return;
                this.value = v; Invalidate();
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public int Marker { get; set; } = 10;
        public string MarkerLabel { get; set; } = "padrão";
        public event EventHandler ValueChanged;

        public StepSlider()
        {
            Height = Theme.S(36);
            TabStop = true;
            Cursor = Cursors.Hand;
        }

        private float TrackLeft { get { return Theme.S(10); } }
        private float TrackRight { get { return Width - Theme.S(10); } }
        /// <summary>
        /// Maps a value linearly onto the track, with 10-unit insets on both sides. At width 200
        /// and range 1..20, XFor(10) = 10 + 180 * 9 / 19 ≈ 95.3. Math.Max guards the divisor when
        /// min equals max.
        /// </summary>
        private float XFor(int v) { return TrackLeft + (TrackRight - TrackLeft) * (v - min) / Math.Max(1, max - min); }
        /// <summary>
        /// This is the inverse of XFor, rounded to the nearest step. Points past the track ends
        /// give out-of-range numbers that the Value setter clamps.
        /// </summary>
        private int ValueAt(float x) { return (int)Math.Round(min + (x - TrackLeft) / Math.Max(1f, TrackRight - TrackLeft) * (max - min)); }

        protected override bool IsInputKey(Keys keyData)
        {
            // Without this, the arrow keys would move focus to the next control instead of
            // reaching OnKeyDown.
            if (keyData == Keys.Left || keyData == Keys.Right || keyData == Keys.Up || keyData == Keys.Down) return true;
            return base.IsInputKey(keyData);
        }
        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Left || e.KeyCode == Keys.Down) Value -= 1;
            if (e.KeyCode == Keys.Right || e.KeyCode == Keys.Up) Value += 1;
            base.OnKeyDown(e);
        }
        /// <summary>
        /// Each wheel message moves exactly one step, whatever the size of the delta.
        /// </summary>
        public void OnWheel(int delta) { Value += Math.Sign(delta); }
        /// <summary>
        /// A press jumps the value to the clicked position and starts dragging; OnMouseMove keeps
        /// following until the button is released.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { Focus(); dragging = true; Value = ValueAt(e.X); base.OnMouseDown(e); }
        protected override void OnMouseMove(MouseEventArgs e) { if (dragging) Value = ValueAt(e.X); base.OnMouseMove(e); }
        protected override void OnMouseUp(MouseEventArgs e) { dragging = false; base.OnMouseUp(e); }
        protected override void OnMouseEnter(EventArgs e) { hover = true; Invalidate(); base.OnMouseEnter(e); }
        protected override void OnMouseLeave(EventArgs e) { hover = false; Invalidate(); base.OnMouseLeave(e); }
        protected override void OnGotFocus(EventArgs e) { Invalidate(); base.OnGotFocus(e); }
        protected override void OnLostFocus(EventArgs e) { Invalidate(); base.OnLostFocus(e); }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            float y = Theme.S(12);
            float h = Theme.S(4);
            RectangleF track = new RectangleF(TrackLeft, y - h / 2, TrackRight - TrackLeft, h);
            Theme.FillRound(g, Theme.Input, track, h / 2);
            Theme.DrawRound(g, Theme.CardBorder, track, h / 2, 1);

            float fillX = XFor(value);
            // The filled part runs from the track start to the thumb and never shrinks below the
            // track height, so the rounded fill stays visible at the minimum.
            RectangleF fill = new RectangleF(TrackLeft, y - h / 2, Math.Max(h, fillX - TrackLeft), h);
            using (LinearGradientBrush fb = new LinearGradientBrush(new RectangleF(TrackLeft - 1, 0, TrackRight - TrackLeft + 2, 1),
                Theme.Accent2, Theme.Accent, 0f))
                Theme.FillRound(g, fb, fill, h / 2);

            // Step ticks.
            for (int v = min; v <= max; v++)
            {
                float x = XFor(v);
                // The marker step gets a 4-unit accent dot. Other steps at or below the value get
                // a 2-unit half-transparent accent dot, and the rest are dim.
                bool isMarker = v == Marker;
                using (SolidBrush tick = new SolidBrush(isMarker ? Theme.Accent : (v <= value ? Theme.Alpha(Theme.Accent, 120) : Theme.TextDim)))
                {
                    float size = isMarker ? Theme.S(4) : Theme.S(2);
                    g.FillEllipse(tick, x - size / 2, y + Theme.S(9), size, size);
                }
            }
            if (!string.IsNullOrEmpty(MarkerLabel))
                Theme.DrawText(g, MarkerLabel, Theme.Ui(7.5f), Theme.TextDim,
                    new Rectangle(Math.Max(0, Math.Min(Width - Theme.S(60), (int)XFor(Marker) - Theme.S(30))), (int)(y + Theme.S(13)), Theme.S(60), Theme.S(12)),
                    TextFormatFlags.HorizontalCenter);

            // Thumb.
            float r = Theme.S(8) + (hover || dragging ? Theme.S(1) : 0);
            // The thumb radius grows by 1 unit on hover or drag. The glow ring extends 4 units
            // beyond the thumb and is twice as opaque while focused or dragging.
            using (SolidBrush glow = new SolidBrush(Theme.Alpha(Theme.Accent, Focused || dragging ? 70 : 35)))
                g.FillEllipse(glow, fillX - r - Theme.S(4), y - r - Theme.S(4), (r + Theme.S(4)) * 2, (r + Theme.S(4)) * 2);
            using (SolidBrush thumb = new SolidBrush(Color.White))
                g.FillEllipse(thumb, fillX - r, y - r, r * 2, r * 2);
            using (Pen ring = new Pen(Theme.Accent, Theme.S(2.5f)))
                g.DrawEllipse(ring, fillX - r + Theme.S(1), y - r + Theme.S(1), r * 2 - Theme.S(2), r * 2 - Theme.S(2));
        }
    }

    /// <summary>Themed numeric input: value reformats on blur, never live-clamps typing.</summary>
    internal sealed class InputBox : PaintedControl
    {
        private readonly TextBox box = new TextBox();
        private double value;
        private bool focused;
        private bool invalid;
        /// <summary>
        /// Set while code writes box.Text, so Parse ignores those programmatic changes and raises
        /// no event.
        /// </summary>
        private bool settingText;

        public double Minimum { get; set; }
        public double Maximum { get; set; } = 100;
        public double Step { get; set; } = 0.01;
        public int Decimals { get; set; } = 2;
        public string Suffix { get; set; } = "";
        public event EventHandler ValueChanged;

        public InputBox(Font font)
        {
            BackColor = Theme.Card;
            box.BorderStyle = BorderStyle.None;
            box.BackColor = Theme.Input;
            box.ForeColor = Theme.Text;
            box.Font = font;
            box.TextAlign = HorizontalAlignment.Left;
            Controls.Add(box);

            box.GotFocus += (s, e) => { focused = true; Invalidate(); };
            box.LostFocus += (s, e) => { focused = false; Normalize(); Invalidate(); };
            box.TextChanged += (s, e) => Parse();
            box.KeyDown += OnBoxKey;
            box.MouseWheel += (s, e) => { if (!focused) return; if (!ClientRectangle.Contains(PointToClient(Cursor.Position))) return; Nudge(Math.Sign(e.Delta)); };
            Cursor = Cursors.IBeam;
        }

        public double Value
        {
            get { return value; }
            // Clamps, rewrites the text under the settingText guard and clears the invalid flag,
            // but does not raise ValueChanged.
            set { this.value = Math.Max(Minimum, Math.Min(Maximum, value)); settingText = true; box.Text = Format(this.value); settingText = false; invalid = false; Invalidate(); }
        }
        /// <summary>
        /// Reports the inner TextBox's focus, as tracked by its GotFocus and LostFocus events.
        /// </summary>
        public bool Focused { get { return focused; } }

        /// <summary>
        /// Builds a pattern like "0.##" for Decimals 2, so 1.50 shows as "1.5". Decimals of 0 still
        /// allows one decimal place.
        /// </summary>
        private string Format(double v) { return v.ToString("0." + new string('#', Math.Max(1, Decimals)), System.Globalization.CultureInfo.InvariantCulture); }

        private void Parse()
        {
            if (settingText) return;
            // A comma is accepted as the decimal separator. Text is valid only if it parses, lies
            // within [Minimum, Maximum] and is strictly greater than zero, so "0" is rejected even
            // when Minimum is 0.
            double v; bool ok = double.TryParse(box.Text.Trim().Replace(',', '.'), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out v) && v >= Minimum && v <= Maximum && v > 0;
            invalid = !ok;
            Invalidate();
            // The tolerance avoids raising ValueChanged when the text changes without changing the
            // number, such as "1.5" becoming "1.50".
            if (ok && Math.Abs(v - value) > 1e-12)
            {
                value = v;
                ValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        private void Normalize()
        {
            // Invalid text is left as typed so the user can correct it; only valid input is
            // reformatted.
            if (invalid) return;
            settingText = true;
            box.Text = Format(value);
            settingText = false;
        }

        private void Nudge(int dir)
        {
            // Steps from the last committed value, clamps and rounds to Decimals: 1.25 with Step
            // 0.01 and dir 1 gives 1.26. The text is written without the settingText guard, so
            // Parse runs and raises ValueChanged.
            double v = Math.Round(Math.Max(Minimum, Math.Min(Maximum, value + dir * Step)), Decimals);
            box.Text = Format(v);
            // Moves the caret to the end so repeated nudges do not leave a selection.
            box.SelectionStart = box.Text.Length;
        }

        private void OnBoxKey(object sender, KeyEventArgs e)
        {
            // SuppressKeyPress on Return stops the key from reaching the TextBox as a character,
            // which prevents the single-line beep.
            if (e.KeyCode == Keys.Up) { Nudge(1); e.Handled = true; }
            else if (e.KeyCode == Keys.Down) { Nudge(-1); e.Handled = true; }
            else if (e.KeyCode == Keys.Return) { Normalize(); e.Handled = e.SuppressKeyPress = true; }
        }

        /// <summary>
        /// Clicks on the padded frame outside the TextBox still focus it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e) { box.Focus(); base.OnMouseDown(e); }
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            int pad = Theme.S(14);
            // Reserves room for the suffix text plus 12 units, so typed digits never run under it.
            int suffixW = Suffix.Length > 0 ? Theme.Measure(Suffix, Theme.Ui(8.5f)).Width + Theme.S(12) : 0;
            // The TextBox is centred vertically with a 1px downward nudge, and horizontally inset
            // 14 units on each side.
            box.Location = new Point(pad, (Height - box.PreferredHeight) / 2 + 1);
            box.Width = Width - pad * 2 - suffixW;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Theme.Smooth(g);
            RectangleF bounds = new RectangleF(0, 0, Width - 1, Height - 1);
            float radius = Theme.S(10);
            Theme.FillRound(g, Theme.Input, bounds, radius);
            // Red when invalid takes priority over the focus colour; the border thickens to 1.5
            // units while focused.
            Color border = invalid ? Theme.Danger : (focused ? Theme.Accent : Theme.InputBorder);
            Theme.DrawRound(g, border, bounds, radius, focused ? Theme.S(1.5f) : 1);
            if (Suffix.Length > 0)
                Theme.DrawText(g, Suffix, Theme.Ui(8.5f), Theme.TextMuted,
                    new Rectangle(0, 0, Width - Theme.S(14), Height), TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        }
    }

    /// <summary>Dark-themed dropdown button: a ModernButton that opens a themed menu.</summary>
    internal sealed class DropButton : Control
    {
        private readonly ModernButton button;
        private readonly ContextMenuStrip menu = new ContextMenuStrip { Renderer = new DarkMenuRenderer(), ShowImageMargin = false };
        /// <summary>
        /// Parallel to menu.Items: entry i of this list backs menu item i, and selected indexes
        /// into it.
        /// </summary>
        private readonly List<(string, object)> items = new List<(string, object)>();
        private int selected = -1;
        public string Placeholder { get; set; } = "Selecionar";
        public event EventHandler SelectedChanged;

        public DropButton()
        {
            // Dock fill makes the inner button take the whole control, and DropButton copies its
            // fitted height.
            button = new ModernButton("", ButtonKind.Secondary) { Chevron = true, Dock = DockStyle.Fill };
            Controls.Add(button);
            Height = button.Height;
            // The menu opens just below the control, 4 units down.
            button.Click += (s, e) => menu.Show(this, new Point(0, Height + Theme.S(4)));
            menu.Font = Theme.Ui(9.5f);
        }

        public object SelectedTag { get { return selected < 0 ? null : items[selected].Item2; } }
        public string SelectedText { get { return selected < 0 ? null : items[selected].Item1; } }
        public int Count { get { return items.Count; } }

        public void SetItems(IEnumerable<(string, object)> list, int select)
        {
            items.Clear();
            menu.Items.Clear();
            foreach ((string, object) t in list)
            {
                // Each item's index is copied into a fresh local before the lambda captures it, so
                // every menu item selects its own entry.
                int index = items.Count;
                items.Add(t);
                ToolStripMenuItem mi = new ToolStripMenuItem(t.Item1)
                {
                    ForeColor = Theme.Text,
                    Padding = new Padding(Theme.S(4), Theme.S(4), Theme.S(4), Theme.S(4))
                };
                mi.Click += (s, e) => Select(index, true);
                menu.Items.Add(mi);
            }
            // The initial selection does not raise SelectedChanged; only a user's menu click does.
            Select(select, false);
        }

        private void Select(int index, bool notify)
        {
            // Any out-of-range index, including -1, clears the selection and shows Placeholder.
            // The button is disabled when the list is empty.
            selected = index >= 0 && index < items.Count ? index : -1;
            button.Text = selected >= 0 ? items[selected].Item1 : Placeholder;
            button.Enabled = items.Count > 0;
            if (notify) SelectedChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void Dispose(bool disposing)
        {
            // The menu is not in Controls, so it has to be disposed here.
            if (disposing) menu.Dispose();
            base.Dispose(disposing);
        }
    }

    internal sealed class DarkMenuRenderer : ToolStripProfessionalRenderer
    {
        public DarkMenuRenderer() : base(new DarkColors()) { RoundedEdges = false; }
        protected override void OnRenderItemText(ToolStripItemTextRenderEventArgs e)
        {
            // Enabled items use the normal text colour and disabled ones the dim colour, since the
            // default renderer would otherwise pick its own colours.
            e.TextColor = e.Item.Enabled ? Theme.Text : Theme.TextDim;
            base.OnRenderItemText(e);
        }
        private sealed class DarkColors : ProfessionalColorTable
        {
            public override Color ToolStripDropDownBackground { get { return Theme.Raised; } }
            public override Color MenuBorder { get { return Theme.InputBorder; } }
            public override Color MenuItemBorder { get { return Theme.Alpha(Theme.Accent, 160); } }
            public override Color MenuItemSelected { get { return Theme.Mix(Theme.Raised, Theme.Accent, 0.18f); } }
            /// <summary>
            /// Both gradient ends return the same colour, so a hovered item fills solidly with the
            /// raised colour mixed 18% toward the accent.
            /// </summary>
            public override Color MenuItemSelectedGradientBegin { get { return MenuItemSelected; } }
            public override Color MenuItemSelectedGradientEnd { get { return MenuItemSelected; } }
            public override Color ImageMarginGradientBegin { get { return Theme.Raised; } }
            public override Color ImageMarginGradientMiddle { get { return Theme.Raised; } }
            public override Color ImageMarginGradientEnd { get { return Theme.Raised; } }
            public override Color SeparatorDark { get { return Theme.CardBorder; } }
            public override Color SeparatorLight { get { return Theme.CardBorder; } }
        }
    }
}
