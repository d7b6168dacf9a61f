/*
 * Provides three pickers: a colour swatch grid, a row of single-select chips, and a dropdown of
 * cursor roles. ColorSwatches and ChoiceChips paint themselves, recompute their layout on every
 * paint and hit test, and raise a change event only when the stored value actually changes.
 * RolesButton wraps a button and a context menu whose checkable items keep a role set in sync; it
 * raises Changed on every update.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;
using SensiSync.Core;

namespace SensiSync.UI;

/// <summary>Color picker as a row of preset swatches. Customised colours land in the extra slot.</summary>
internal sealed class ColorSwatches : PaintedControl
{
    /// <summary>
    /// Array order sets each swatch's index. The index Presets.Length is the extra custom slot, so
    /// 21 circles are laid out.
    /// </summary>
    public static readonly Color[] Presets =
    {
        Theme.Hex(0xFAB327), Theme.Hex(0x3F9EA2), Theme.Hex(0x00C2FF), Theme.Hex(0x3B6BFF),
        Theme.Hex(0x6366F1), Theme.Hex(0x8B5CF6), Theme.Hex(0xD946EF), Theme.Hex(0xEC4899),
        Theme.Hex(0xEF4444), Theme.Hex(0xF97316), Theme.Hex(0xFACC15), Theme.Hex(0x84CC16),
        Theme.Hex(0x22C55E), Theme.Hex(0x2DD4BF), Theme.Hex(0xD4AF37), Theme.Hex(0x8B5A2B),
        Color.White, Theme.Hex(0xCBD5E1), Theme.Hex(0x64748B), Theme.Hex(0x111111),
    };

    private Color value = Presets[0];
    public event EventHandler? ValueChanged;
    private int hover = -1;

    public ColorSwatches() { Height = Theme.S(34); Cursor = Cursors.Hand; }

    public Color Value
    {
        get => value;
        set
        {
            // Comparing ARGB values instead of Color equality means a named colour and an equal
            // ARGB colour count as the same, so no event is raised.
            if (value.ToArgb() == this.value.ToArgb()) return;
            this.value = value; Invalidate(); ValueChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    private int Diameter => Theme.S(24);
    private int Step => Theme.S(31);
    /// <summary>
    /// There is always at least one column. For example, with S(4)=4 and Step=31, a width of 200
    /// gives (200-4)/31 = 6 columns.
    /// </summary>
    private int Columns => Math.Max(1, (Width - Theme.S(4)) / Step);

    /// <summary>
    /// Swatches are placed in row-major order. With 6 columns, index 7 lands at column 1, row 1.
    /// </summary>
    private Rectangle SwatchRect(int i) => new(i % Columns * Step + Theme.S(4), i / Columns * Step + Theme.S(4), Diameter, Diameter);
    /// <summary>
    /// The loop runs to Presets.Length inclusive so the custom slot is hit-tested too. Each target
    /// is grown by 3 px per side, the first match wins, and -1 means a miss.
    /// </summary>
    private int IndexAt(Point p) { for (int i = 0; i <= Presets.Length; i++) if (Rectangle.Inflate(SwatchRect(i), 3, 3).Contains(p)) return i; return -1; }

    /// <summary>
    /// Repaints only when the hovered index changes, not on every pixel of movement.
    /// </summary>
    protected override void OnMouseMove(MouseEventArgs e) { var h = IndexAt(e.Location); if (h != hover) { hover = h; Invalidate(); } base.OnMouseMove(e); }
    protected override void OnMouseLeave(EventArgs e) { hover = -1; Invalidate(); base.OnMouseLeave(e); }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        var i = IndexAt(e.Location);
        // Right clicks, clicks on a gap and clicks while disabled are ignored, but the base
        // handler still runs.
        if (e.Button != MouseButtons.Left || i < 0 || !Enabled) { base.OnMouseUp(e); return; }
        // A preset is assigned directly. The custom slot opens a dialog seeded with the current
        // colour, and cancelling leaves Value unchanged.
        if (i < Presets.Length) Value = Presets[i];
        else using (var d = new ColorDialog { Color = value, FullOpen = true, AnyColor = true })
            if (d.ShowDialog(FindForm()) == DialogResult.OK) Value = d.Color;
        base.OnMouseUp(e);
    }

    protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics; Theme.Smooth(g);
        // True when the value matches no preset. The extra slot then shows that colour and carries
        // the selection ring instead of a plus sign.
        bool customValue = !Presets.Any(c => c.ToArgb() == value.ToArgb());

        for (int i = 0; i <= Presets.Length; i++)
        {
            var r = SwatchRect(i);
            bool custom = i == Presets.Length;
            bool on = custom ? customValue : Presets[i].ToArgb() == value.ToArgb();
            Color fill = custom ? (customValue ? value : Theme.Raised) : Presets[i];
            // When disabled, every fill is blended 70% toward the card colour.
            if (!Enabled) fill = Theme.Mix(fill, Theme.Card, 0.7f);

            // The ring is drawn before the fill and 3 px larger on each side. The selected ring
            // uses Text and a hover-only ring uses TextDim.
            if (on || i == hover)
            {
                using var ring = new Pen(on ? Theme.Text : Theme.TextDim, Theme.S(2f));
                g.DrawEllipse(ring, r.X - Theme.S(3), r.Y - Theme.S(3), r.Width + Theme.S(6), r.Height + Theme.S(6));
            }
            using (var b = new SolidBrush(fill)) g.FillEllipse(b, r);
            using (var edge = new Pen(Color.FromArgb(60, 255, 255, 255))) g.DrawEllipse(edge, r);

            // The plus sign appears only while the custom slot is empty, that is, while the value
            // is a preset.
            if (custom && !customValue)
            {
                using var plus = new Pen(Enabled ? Theme.Text : Theme.TextDim, Theme.S(2f)) { StartCap = LineCap.Round, EndCap = LineCap.Round };
                float cx = r.X + r.Width / 2f, cy = r.Y + r.Height / 2f, s = Theme.S(5f);
                g.DrawLine(plus, cx - s, cy, cx + s, cy); g.DrawLine(plus, cx, cy - s, cx, cy + s);
            }
        }
    }
}

/// <summary>Single-select chips.</summary>
internal sealed class ChoiceChips : PaintedControl
{
    private readonly string[] items;
    public event EventHandler? SelectedChanged;
    public event Action<int>? ItemClicked;
    /// <summary>
    /// Returns a dot colour per chip index, or null for none. A dot also widens that chip, so this
    /// affects both painting and hit testing.
    /// </summary>
    public Func<int, Color?> DotFor { get; set; } = _ => null;

    private int selected = -1;
    private int hover = -1;

    public ChoiceChips(params string[] items) { this.items = items; Height = Theme.S(30); Cursor = Cursors.Hand; }

    public int Selected
    {
        get => selected;
        set { if (value == selected) return; selected = value; Invalidate(); SelectedChanged?.Invoke(this, EventArgs.Empty); }
    }

    /// <summary>
    /// Chips are laid left to right with a 6-unit gap. Height-1 keeps the bottom border inside the
    /// control.
    /// </summary>
    private Rectangle[] Rects()
    {
        var font = Theme.Semi(8.5f);
        var rects = new Rectangle[items.Length];
        int x = 0;
        for (int i = 0; i < items.Length; i++)
        {
            // The width is the measured text plus 24 of padding, plus 14 more when a dot is shown.
            int w = Theme.Measure(items[i], font).Width + Theme.S(24) + (DotFor(i) != null ? Theme.S(14) : 0);
            rects[i] = new Rectangle(x, 0, w, Height - 1);
            x += w + Theme.S(6);
        }
        return rects;
    }

    private int IndexAt(Point p) { var rs = Rects(); for (int i = 0; i < rs.Length; i++) if (rs[i].Contains(p)) return i; return -1; }

    protected override void OnMouseMove(MouseEventArgs e) { var h = IndexAt(e.Location); if (h != hover) { hover = h; Invalidate(); } base.OnMouseMove(e); }
    protected override void OnMouseLeave(EventArgs e) { hover = -1; Invalidate(); base.OnMouseLeave(e); }
    protected override void OnEnabledChanged(EventArgs e) { Invalidate(); base.OnEnabledChanged(e); }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        var i = IndexAt(e.Location);
        // ItemClicked fires on every left click, even on the chip that is already selected, and
        // before Selected changes. SelectedChanged fires only for a new index.
        if (e.Button == MouseButtons.Left && i >= 0 && Enabled) { ItemClicked?.Invoke(i); Selected = i; }
        base.OnMouseUp(e);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        var g = e.Graphics; Theme.Smooth(g);
        var rs = Rects();
        for (int i = 0; i < items.Length; i++)
        {
            var r = rs[i];
            bool on = i == selected, h = i == hover && Enabled;
            // A radius of half the height gives a pill shape. The accent tint is weaker when
            // disabled (alpha 15 instead of 40).
            Theme.FillRound(g, on ? Theme.Alpha(Theme.Accent, Enabled ? 40 : 15) : h ? Theme.Raised : Theme.Input, r, r.Height / 2f);
            Theme.DrawRound(g, on ? Theme.Alpha(Theme.Accent, Enabled ? 220 : 80) : Theme.InputBorder, r, r.Height / 2f);

            int tx = r.X + Theme.S(12);
            // Chips whose DotFor returns null skip the dot and keep their text at the 12-unit
            // inset.
            if (DotFor(i) is Color dot)
            {
                using (var b = new SolidBrush(Enabled ? dot : Theme.Mix(dot, Theme.Card, 0.7f)))
                    g.FillEllipse(b, tx, r.Y + r.Height / 2f - Theme.S(5), Theme.S(10), Theme.S(10));
                using (var edge = new Pen(Color.FromArgb(90, 255, 255, 255)))
                    g.DrawEllipse(edge, tx, r.Y + r.Height / 2f - Theme.S(5), Theme.S(10), Theme.S(10));
                tx += Theme.S(14);
            }
            Theme.DrawText(g, items[i], Theme.Semi(8.5f),
                !Enabled ? Theme.TextDim : on ? Theme.Accent : Theme.Text,
                new Rectangle(tx, r.Y, r.Right - tx, r.Height), TextFormatFlags.VerticalCenter);
        }
    }
}

/// <summary>
/// Cursor role picker: one button, one menu of presets and checkable roles.
/// </summary>
internal sealed class RolesButton : Control
{
    /// <summary>
    /// Enum order sets the order of the checkbox items, and this full list is what the first preset
    /// applies.
    /// </summary>
    private static readonly CursorRole[] AllRoles =
        (CursorRole[])Enum.GetValues(typeof(CursorRole));

    private readonly ModernButton button = new("", ButtonKind.Secondary) { Chevron = true, Dock = DockStyle.Fill };
    private readonly ContextMenuStrip menu = new() { Renderer = new DarkMenuRenderer(), ShowImageMargin = false, ShowCheckMargin = true };
    private readonly Dictionary<CursorRole, ToolStripMenuItem> roleItems = new();
    /// <summary>
    /// Starts with every role selected, matching the items created with Checked = true.
    /// </summary>
    private readonly HashSet<CursorRole> selected = new(AllRoles);
    /// <summary>
    /// A one-shot flag: only a preset click sets it, and every Closing event clears it.
    /// </summary>
    private bool closeAllowed;
    public event EventHandler? Changed;

    public RolesButton()
    {
        Controls.Add(button);
        Height = button.Height;
        menu.Font = Theme.Ui(9.5f);

        // presets, then one checkbox per slot
        AddPreset("Todos os ponteiros");
        AddPreset("Só a seta normal", CursorRole.Arrow);
        AddPreset("Seta, mão e texto", CursorRole.Arrow, CursorRole.Hand, CursorRole.IBeam);
        AddPreset("Seta e ocupado", CursorRole.Arrow, CursorRole.Wait, CursorRole.AppStarting);
        menu.Items.Add(new ToolStripSeparator());

        foreach (var role in AllRoles)
        {
            var item = new ToolStripMenuItem(CursorSchemes.Label(role)) { CheckOnClick = true, Checked = true, ForeColor = Theme.Text };
            // The set follows each check change, so Changed fires once per toggled item.
            item.CheckedChanged += (_, __) => { if (item.Checked) selected.Add(role); else selected.Remove(role); OnSelectionChanged(); };
            roleItems[role] = item;
            menu.Items.Add(item);
        }
        // keep it open while toggling; presets close it themselves
        menu.Closing += (_, e) => { if (e.CloseReason == ToolStripDropDownCloseReason.ItemClicked && !closeAllowed) e.Cancel = true; closeAllowed = false; };
        button.Click += (_, __) => menu.Show(this, new Point(0, Height + Theme.S(4)));
        // Sets the initial button caption from the full selection.
        OnSelectionChanged();
    }

    /// <summary>Chosen slots.</summary>
    public IReadOnlyCollection<CursorRole> Selected => selected;
    public bool Contains(CursorRole role) => selected.Contains(role);
    public bool All => selected.Count == AllRoles.Length;

    /// <summary>
    /// Every item is driven from the given set, so roles not listed are unchecked. Changed can fire
    /// once for each item that changes, then once more here.
    /// </summary>
    public void Set(IEnumerable<CursorRole> roles)
    {
        var set = new HashSet<CursorRole>(roles);
        foreach (var kv in roleItems) kv.Value.Checked = set.Contains(kv.Key);
        OnSelectionChanged();
    }

    /// <summary>
    /// Goes through the menu item so its CheckedChanged handler updates the set and raises Changed.
    /// </summary>
    public void Toggle(CursorRole role) => roleItems[role].Checked = !roleItems[role].Checked;

    private void OnSelectionChanged()
    {
        // The caption is the full-selection label, a "none" text, the single role's label, or a
        // count.
        button.Text = selected.Count == AllRoles.Length ? "Todos os ponteiros (17)"
            : selected.Count == 0 ? "Nenhum ponteiro"
            : selected.Count == 1 ? CursorSchemes.Label(selected.First())
            : $"{selected.Count} ponteiros";
        Changed?.Invoke(this, EventArgs.Empty);
    }

    private void AddPreset(string text, params CursorRole[] roles)
    {
        var item = new ToolStripMenuItem(text) { ForeColor = Theme.Accent };
        // An empty role list means all roles. The flag must be set before menu.Close so the
        // Closing handler does not cancel it.
        item.Click += (_, __) => { closeAllowed = true; Set(roles.Length == 0 ? AllRoles : roles); menu.Close(); };
        menu.Items.Add(item);
    }
}
