/*
 * Draws a scrollable table of GameRow records with GDI+ and turns mouse input into two events:
 * ActionClicked for a left click on an enabled row button and RowMenu for a right click on a row.
 * Callers hand over prepared rows through SetRows. All geometry (columns, row and button
 * rectangles, scrollbar thumb) is recomputed from Width, Height, the row count and one pixel
 * scroll offset on every paint and hit test, so no cached layout needs invalidating. Hover fields
 * are written by mouse moves and wheel scrolling and read by OnPaint, while thumb dragging is a
 * mode opened in OnMouseDown and closed in OnMouseUp that pauses hover tracking.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using SensiSync.Core;

namespace SensiSync.UI
{
    /// <summary>One row of the library table, fully prepared and ready to paint.</summary>
    internal sealed class GameRow
    {
        /// <summary>
        /// Not read anywhere in this control; it stays on the row so handlers receiving a GameRow
        /// from the events can reach it.
        /// </summary>
        public GameScan Scan { get; set; }
        public string Name { get; set; }
        public string Sub { get; set; }
        public string Status { get; set; }
        public Color StatusColor { get; set; }
        /// <summary>
        /// Painted in the dim colour when it is exactly "—", otherwise in the name colour.
        /// </summary>
        public string Current { get; set; }
        public string Cm360 { get; set; }
        public string Target { get; set; }
        public Color TargetColor { get; set; }
        /// <summary>
        /// An empty or null Action means the row gets no button at all.
        /// </summary>
        public string Action { get; set; }
        public ButtonKind ActionKind { get; set; }
        /// <summary>
        /// When false, Action is painted as a plain label, with a check mark if StatusColor equals
        /// Theme.Success, and clicks and hover on it are ignored.
        /// </summary>
        public bool ActionEnabled { get; set; }
        public string Tooltip { get; set; }
        public bool Dim { get; set; }
    }

    /// <summary>
    /// The library: owns the whole table — header, rows, the per-row action button, the
    /// right-click menu request, the tooltip, and its own scrolling. Everything is GDI+ rather than
    /// DataGridView so the typography and surfaces can match the rest of the app exactly.
    /// </summary>
    internal sealed class GameListView : PaintedControl, IWheelTarget
    {
        /// <summary>
        /// Headers and Weights are parallel arrays; Columns indexes Weights by Headers.Length, so
        /// both must keep the same length. The weights add up to 1.0.
        /// </summary>
        static readonly string[] Headers = { "JOGO", "SITUAÇÃO", "ATUAL", "CM/360", "IGUAL AO CS2" };
        static readonly float[] Weights = { 0.36f, 0.20f, 0.13f, 0.13f, 0.18f };

        public event Action<GameRow> ActionClicked;
        public event Action<GameRow, Point> RowMenu;       // point in this control's coordinates

        List<GameRow> rows = new List<GameRow>();
        public IReadOnlyList<GameRow> Rows { get { return rows; } }

        readonly ToolTip tip = DarkToolTip.Create();
        /// <summary>
        /// scroll is a pixel offset into the rows, kept between 0 and MaxScroll by every writer.
        /// </summary>
        int hoverRow = -1, scroll;
        bool hoverAction, draggingThumb;
        /// <summary>
        /// Pointer Y and scroll value captured when a thumb drag starts; moves are measured from
        /// these rather than accumulated.
        /// </summary>
        int dragStartY, dragStartScroll;
        string tipText;

        int RowH { get { return Theme.S(60); } }
        int HeaderH { get { return Theme.S(34); } }
        int Pad { get { return Theme.S(14); } }
        int ActionW { get { return Theme.S(118); } }
        int Gutter { get { return Theme.S(12); } }
        int ContentH { get { return rows.Count * RowH; } }
        int ViewH { get { return Height - HeaderH; } }
        /// <summary>
        /// With Theme.S returning its argument, 10 rows give 600 px of content; in a 434 px control
        /// the view is 400 px, so MaxScroll is 200. If the rows fit, it is 0.
        /// </summary>
        int MaxScroll { get { return Math.Max(0, ContentH - ViewH); } }

        public GameListView()
        {
            BackColor = Theme.Card;
            TabStop = false;
        }

        public void SetRows(List<GameRow> list)
        {
            // Keeps the caller's list rather than a copy, and clamps scroll because a shorter list
            // can lower MaxScroll below the current offset.
            rows = list;
            scroll = Math.Min(scroll, MaxScroll);
            Invalidate();
        }

        /// <summary>Column left edges/width, leaving the action-button strip clear on the right.</summary>
        Rectangle[] Columns()
        {
            // Example: Width 800 leaves 800 - 28 - 118 - 12 = 642 px; column 0 gets (int)(642 *
            // 0.36) = 231. Truncation can leave a few pixels unused.
            int usable = Width - Pad * 2 - ActionW - Gutter;
            Rectangle[] cols = new Rectangle[Headers.Length];
            int x = Pad;
            for (int i = 0; i < Headers.Length; i++)
            {
                int w = (int)(usable * Weights[i]);
                // Only X and Width are used by callers; Y and Height are filled in per row.
                cols[i] = new Rectangle(x, 0, w, 0);
                x += w;
            }
            return cols;
        }

        Rectangle RowRect(int i)
        {
            // Row i sits below the header and moves up by scroll, so rows above the view get Y
            // values inside the header and are hidden only by the clip in OnPaint.
            return new Rectangle(Theme.S(4), HeaderH + i * RowH - scroll, Width - Theme.S(8) - Gutter, RowH);
        }

        Rectangle ActionRect(Rectangle row)
        {
            int w = ActionW - Theme.S(14), h = Theme.S(32);
            // Right-aligned 10 px inside the row and centred vertically.
            return new Rectangle(row.Right - w - Theme.S(10), row.Y + (row.Height - h) / 2, w, h);
        }

        int RowAt(Point p)
        {
            // Points in the header or the scrollbar gutter belong to no row.
            if (p.Y < HeaderH || p.X > Width - Gutter) return -1;
            // Example: Y 100, scroll 60, RowH 60 and HeaderH 34 give (100 - 34 + 60) / 60 = 2.
            int i = (p.Y - HeaderH + scroll) / RowH;
            return i >= 0 && i < rows.Count ? i : -1;
        }

        Rectangle ThumbRect()
        {
            // Empty means nothing to scroll; paint and OnMouseDown both test for it to skip the
            // scrollbar.
            if (MaxScroll == 0) return Rectangle.Empty;
            int track = ViewH - Theme.S(8);
            // Thumb height is the visible fraction of the track, at least 36: track 392, view 400,
            // content 600 give 392 * 400 / 600 = 261.
            int h = Math.Max(Theme.S(36), track * ViewH / Math.Max(1, ContentH));
            // Maps scroll 0..MaxScroll onto the free track length track - h.
            int y = HeaderH + Theme.S(4) + (track - h) * scroll / MaxScroll;
            return new Rectangle(Width - Theme.S(9), y, Theme.S(5), h);
        }

        public void OnWheel(int delta)
        {
            // Moves one row per wheel event using only the sign of delta, so larger deltas do not
            // scroll further.
            scroll = Math.Max(0, Math.Min(MaxScroll, scroll - Math.Sign(delta) * RowH));
            // The cursor has not moved but the rows under it have, so hover and tooltip are
            // recomputed.
            UpdateHover(PointToClient(Cursor.Position));
            Invalidate();
        }

        protected override void OnResize(EventArgs e)
        {
            // Growing the control lowers MaxScroll, so the offset is clamped before layout and
            // repaint.
            scroll = Math.Min(scroll, MaxScroll);
            base.OnResize(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            if (draggingThumb)
            {
                int track = ViewH - Theme.S(8);
                int h = ThumbRect().Height;
                // Inverse of ThumbRect's mapping: 65 px of drag with MaxScroll 200 and track - h
                // 131 gives 65 * 200 / 131 = 99. Max(1, ...) avoids division by zero when the
                // thumb fills the track.
                scroll = Math.Max(0, Math.Min(MaxScroll, dragStartScroll + (e.Y - dragStartY) * MaxScroll / Math.Max(1, track - h)));
                Invalidate();
            }
            else UpdateHover(e.Location);
            base.OnMouseMove(e);
        }

        /// <summary>
        /// Recompute — and repaint — the hover state for a point. Extracted so the wheel can run
        /// it too: scrolling the list moves rows under a cursor that isn't moving, and if the
        /// action button only lit up on an actual mouse move, it'd look like it never reacted.
        /// </summary>
        void UpdateHover(Point p)
        {
            int row = RowAt(p);
            // The button counts as hovered only on an enabled button, matching what a click would
            // do.
            bool act = row >= 0 && rows[row].ActionEnabled && ActionRect(RowRect(row)).Contains(p);
            // Repaints and changes the cursor only when the hover target changes, not on every
            // move.
            if (row != hoverRow || act != hoverAction)
            {
                hoverRow = row;
                hoverAction = act;
                Cursor = act ? Cursors.Hand : Cursors.Default;
                Invalidate();
            }

            // The row tooltip is hidden while the pointer is over the button.
            string tipNow = row >= 0 && !act ? rows[row].Tooltip : null;
            // Showing the tip only when its text changes keeps it from jumping after the cursor on
            // every move; it appears offset from the pointer for up to 12 seconds.
            if (tipNow != tipText)
            {
                tipText = tipNow;
                if (string.IsNullOrEmpty(tipNow)) tip.Hide(this);
                else tip.Show(tipNow, this, p.X + Theme.S(14), p.Y + Theme.S(18), 12000);
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Clears all hover state so no row stays highlighted after the pointer leaves.
            hoverRow = -1;
            hoverAction = false;
            tipText = null;
            tip.Hide(this);
            Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Rectangle t = ThumbRect();
            // The hit area is widened by 4 px on each side so the narrow thumb is easier to grab;
            // only the left button starts a drag.
            if (e.Button == MouseButtons.Left && t != Rectangle.Empty && Rectangle.Inflate(t, Theme.S(4), 0).Contains(e.Location))
            {
                draggingThumb = true;
                dragStartY = e.Y;
                dragStartScroll = scroll;
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Ending a drag returns early so the release is not treated as a row or button click.
            if (draggingThumb) { draggingThumb = false; Invalidate(); base.OnMouseUp(e); return; }
            int row = RowAt(e.Location);
            if (row >= 0)
            {
                // A left click fires only on an enabled button; a right click anywhere on the row
                // raises RowMenu; a left click elsewhere does nothing.
                if (e.Button == MouseButtons.Left && rows[row].ActionEnabled && ActionRect(RowRect(row)).Contains(e.Location))
                    ActionClicked?.Invoke(rows[row]);
                else if (e.Button == MouseButtons.Right)
                    RowMenu?.Invoke(rows[row], e.Location);
            }
            base.OnMouseUp(e);
        }

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle[] cols = Columns();

            // The header is drawn before the clip is set, so it stays fixed while rows scroll.
            Font hf = Theme.Bold(7.75f);
            for (int i = 0; i < Headers.Length; i++)
                Theme.DrawText(g, Headers[i], hf, Theme.TextDim, new Rectangle(cols[i].X + Theme.S(10), 0, cols[i].Width, HeaderH), TextFormatFlags.VerticalCenter);
            using (Pen p = new Pen(Theme.CardBorder)) g.DrawLine(p, Theme.S(4), HeaderH - 1, Width - Gutter - Theme.S(4), HeaderH - 1);

            // Clipping to the area below the header keeps partly scrolled rows from painting over
            // it.
            g.SetClip(new Rectangle(0, HeaderH, Width, ViewH));
            if (rows.Count == 0)
                Theme.DrawText(g, "Procurando jogos…", Theme.Ui(10f), Theme.TextMuted,
                    new Rectangle(0, HeaderH, Width, Theme.S(80)), TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            // Skips rows wholly above the view; the loop below stops at the first row starting
            // past the bottom.
            int first = Math.Max(0, scroll / RowH);
            for (int i = first; i < rows.Count; i++)
            {
                Rectangle rr = RowRect(i);
                if (rr.Y > Height) break;
                PaintRow(g, rows[i], rr, cols, i == hoverRow);
            }
            g.ResetClip();

            // Scrollbar.
            Rectangle thumb = ThumbRect();
            if (thumb != Rectangle.Empty)
            {
                Theme.Smooth(g);
                // Track first, then the thumb over it, tinted with the accent while being dragged.
                Theme.FillRound(g, Theme.Alpha(Theme.TextDim, 50), new RectangleF(thumb.X, HeaderH + Theme.S(4), thumb.Width, ViewH - Theme.S(8)), thumb.Width / 2f);
                Theme.FillRound(g, draggingThumb ? Theme.Accent : Theme.Alpha(Theme.TextMuted, 170), thumb, thumb.Width / 2f);
            }
        }

        void PaintRow(Graphics g, GameRow row, Rectangle rr, Rectangle[] cols, bool hover)
        {
            Theme.Smooth(g);
            // A hovered row gets a rounded raised background; other rows get only a bottom
            // divider.
            if (hover) Theme.FillRound(g, Theme.Raised, new RectangleF(rr.X, rr.Y + Theme.S(3), rr.Width, rr.Height - Theme.S(6)), Theme.S(10f));
            else using (Pen p = new Pen(Theme.Alpha(Theme.CardBorder, 160))) g.DrawLine(p, rr.X + Theme.S(10), rr.Bottom - 1, rr.Right - Theme.S(10), rr.Bottom - 1);

            Color nameColor = row.Dim ? Theme.TextMuted : Theme.Text;
            // Text box for numeric columns 2 to 4, inset like the header labels.
            Func<int, Rectangle> col = c => new Rectangle(cols[c].X + Theme.S(10), rr.Y, cols[c].Width - Theme.S(12), rr.Height);

            Theme.DrawText(g, row.Name, Theme.Semi(10.25f), nameColor,
                new Rectangle(Theme.S(10) + cols[0].X, rr.Y + Theme.S(11), cols[0].Width - Theme.S(12), Theme.S(20)), TextFormatFlags.VerticalCenter);
            Theme.DrawText(g, row.Sub, Theme.Ui(8.25f), Theme.TextDim,
                new Rectangle(Theme.S(10) + cols[0].X, rr.Y + Theme.S(32), cols[0].Width - Theme.S(12), Theme.S(16)), TextFormatFlags.VerticalCenter);

            // Status pill.
            Font pf = Theme.Semi(8.25f);
            // Pill fits the status text plus room for the dot and padding, but never wider than
            // the column.
            int pw = Math.Min(cols[1].Width - Theme.S(12), Theme.Measure(row.Status, pf).Width + Theme.S(30));
            RectangleF pr = new RectangleF(Theme.S(10) + cols[1].X, rr.Y + (rr.Height - Theme.S(26)) / 2f, pw, Theme.S(26));
            Theme.FillRound(g, Theme.Alpha(row.StatusColor, 28), pr, pr.Height / 2f);
            Theme.DrawRound(g, Theme.Alpha(row.StatusColor, 80), pr, pr.Height / 2f, 1f);
            // Coloured dot at the pill's left, vertically centred.
            using (SolidBrush b = new SolidBrush(row.StatusColor)) g.FillEllipse(b, pr.X + Theme.S(11), pr.Y + pr.Height / 2f - Theme.S(3), Theme.S(6f), Theme.S(6f));
            Theme.DrawText(g, row.Status, pf, Theme.Mix(row.StatusColor, Theme.Text, 0.30f),
                new Rectangle((int)pr.X + Theme.S(22), (int)pr.Y, (int)pr.Width - Theme.S(26), (int)pr.Height), TextFormatFlags.VerticalCenter);

            // Numeric columns.
            Theme.DrawText(g, row.Current, Theme.Mono(10.5f, false), row.Current == "—" ? Theme.TextDim : nameColor, col(2), TextFormatFlags.VerticalCenter);
            Theme.DrawText(g, row.Cm360, Theme.Mono(10f, false), Theme.TextMuted, col(3), TextFormatFlags.VerticalCenter);
            Theme.DrawText(g, row.Target, Theme.Mono(11.5f, true), row.TargetColor, col(4), TextFormatFlags.VerticalCenter);

            // Action button.
            if (string.IsNullOrEmpty(row.Action)) return;
            Rectangle ar = ActionRect(rr);
            bool actionHovered = hover && hoverAction;
            Font af = Theme.Semi(9f);
            if (!row.ActionEnabled)
            {
                // A disabled action whose status colour equals Theme.Success is drawn as a green
                // check plus label; any other disabled action is dim text alone.
                bool ok = row.StatusColor == Theme.Success;
                int txtW = Theme.Measure(row.Action, af).Width;
                int checkW = ok ? Theme.S(16) : 0;
                // Centres the combined width of check and text inside the button box.
                int cx = ar.X + (ar.Width - txtW - checkW) / 2;
                if (ok)
                {
                    // Three points forming the check mark, centred on the button's midline.
                    float my = ar.Y + ar.Height / 2f, mx = cx + Theme.S(4f);
                    using (Pen p = new Pen(Theme.Success, Theme.S(2f)) { StartCap = LineCap.Round, EndCap = LineCap.Round })
                        g.DrawLines(p, new[] { new PointF(mx - Theme.S(4f), my), new PointF(mx - Theme.S(1f), my + Theme.S(3f)), new PointF(mx + Theme.S(5f), my - Theme.S(4f)) });
                }
                Theme.DrawText(g, row.Action, af, ok ? Theme.Success : Theme.TextDim,
                    new Rectangle(cx + checkW, ar.Y, txtW + 4, ar.Height), TextFormatFlags.VerticalCenter);
            }
            else if (row.ActionKind == ButtonKind.Primary)
            {
                // Primary buttons are solid accent, lighter while hovered.
                Theme.FillRound(g, actionHovered ? Theme.AccentHover : Theme.Accent, ar, Theme.S(8f));
                Theme.DrawText(g, row.Action, af, Theme.OnAccent, ar, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            else
            {
                // Secondary buttons lighten when their row is hovered and get an accent border
                // only when the button itself is hovered.
                Theme.FillRound(g, hover ? Theme.Input : Theme.Raised, ar, Theme.S(8f));
                Theme.DrawRound(g, actionHovered ? Theme.Accent : Theme.InputBorder, ar, Theme.S(8f), 1f);
                Theme.DrawText(g, row.Action, af, Theme.Text, ar, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        #endregion
    }
}
