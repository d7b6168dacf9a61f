/*
 * Main window that links the saved settings, the game scans and every write to disk. The
 * sensitivity page takes a reference sensitivity, either from `Cs2.Read` for the chosen account or
 * typed by hand. It turns that into degrees per count, and `BuildRow` turns each `GameScan` into a
 * `GameRow` with target value, status and action. Actions write through `GameScanner.Apply` and
 * push the backups onto `undo`, then rescan and call `Recompute`. The `loading` flag keeps
 * programmatic control updates from saving settings or recomputing mid-reload. Closing by the user
 * while the crosshair overlay runs hides the window to the tray instead of exiting.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SensiSync.Core;

namespace SensiSync.UI;

/// <summary>The app's single form: two pages, a status bar, and the site link.</summary>
internal sealed class MainForm : Form
{
    // ---- state --------------------------------------------------------------

    private readonly AppSettings settings = AppSettings.Load();
    /// <summary>
    /// Its tab index decides which page is visible; tab 0 is the sensitivity page and tab 1 the
    /// cursor page.
    /// </summary>
    private readonly HeaderBar header = new HeaderBar();
    /// <summary>
    /// Assigned in the constructor, not inline, because `CursorPage` takes `settings`, `status` and
    /// `crosshair`, which the field initializers have already created by then.
    /// </summary>
    private readonly CursorPage cursorPage;
    /// <summary>
    /// Lead text and address are drawn separately by `SiteLink`; only the address is in the accent
    /// colour and underlined on hover.
    /// </summary>
    private readonly SiteLink siteLink = new SiteLink("Mais programas da Orbita Software  ·  ", "orbita-software.example");
    private const string AppName = "SensiSync";
    /// <summary>
    /// Opened through the shell by `OpenSite`; the status message on failure shows the address
    /// without the query string.
    /// </summary>
    private const string SiteUrl = "https://orbita-software.example/?utm_source=sensisync&utm_medium=app";

    // Sensitivity page
    private readonly Card refCard = new Card { Title = "REFERÊNCIA · COUNTER-STRIKE 2" };
    /// <summary>
    /// `Subtitle` is the second line drawn by `Card` under the title.
    /// </summary>
    private readonly Card winCard = new Card { Title = "WINDOWS · VELOCIDADE", Subtitle = "desktop e jogos sem raw input" };
    private readonly Card gamesCard = new Card { Title = "JOGOS", Subtitle = "valores para ficar igual ao seu CS2 (mesmo cm/360)" };

    /// <summary>
    /// Shared with `cursorPage`, so both pages report through this one line, and each `Show` call
    /// replaces the previous message.
    /// </summary>
    private readonly StatusLine status = new StatusLine();
    private readonly Panel sensPage = new Panel { BackColor = Theme.Background };

    // CS2 reference
    private readonly InputBox sensBox = new InputBox(Theme.Mono(19f, true)) { Minimum = 0.001, Maximum = 100d, Step = 0.01, Decimals = 3 };
    /// <summary>
    /// DPI cannot be read from the system, so it is only stored in settings and used for the cm/360
    /// and eDPI figures; a 50–64000 range with steps of 50.
    /// </summary>
    private readonly InputBox dpiBox = new InputBox(Theme.Mono(19f, true)) { Minimum = 50d, Maximum = 64000d, Step = 50d, Decimals = 0, Suffix = "DPI" };
    private readonly StatTile cmTile = new StatTile("CM / 360°");
    private readonly StatTile edpiTile = new StatTile("eDPI");
    /// <summary>
    /// Each item's tag is a `SteamAccount`; `ReadCs2` and `ScanGames` both read `SelectedTag`, so
    /// they must run after the selection is set.
    /// </summary>
    private readonly DropButton accountDrop = new DropButton { Placeholder = "Nenhuma conta com CS2" };
    private readonly ModernButton readBtn = new ModernButton("Ler do CS2", ButtonKind.Secondary);
    private readonly TextLabel sensLabel = new TextLabel("SENSIBILIDADE", Theme.Bold(7.75f), Theme.TextDim);
    private readonly TextLabel dpiLabel = new TextLabel("DPI DO MOUSE", Theme.Bold(7.75f), Theme.TextDim);
    private readonly TextLabel sourceLabel = new TextLabel("", Theme.Ui(8.75f), Theme.TextMuted);

    // Windows
    private readonly TextLabel speedLabel = new TextLabel("Velocidade do ponteiro", Theme.Ui(9.75f), Theme.Text);
    /// <summary>
    /// Right-aligned so the speed and its multiplier end at the card's right padding.
    /// </summary>
    private readonly TextLabel speedValue = new TextLabel("", Theme.Mono(12f, true), Theme.Accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
    /// <summary>
    /// Range 1–20 with a marker at 10, the same value that `UpdateHeader` and `UpdateWindowsUi`
    /// treat as neutral.
    /// </summary>
    private readonly StepSlider speedSlider = new StepSlider { Minimum = 1, Maximum = 20, Marker = 10 };
    private readonly ToggleSwitch accelSwitch = new ToggleSwitch("Aceleração (aumentar precisão do ponteiro)");
    private readonly ModernButton winApplyBtn = new ModernButton("Aplicar", ButtonKind.Primary);
    private readonly ModernButton winDefaultBtn = new ModernButton("Padrão para jogos", ButtonKind.Secondary);

    // Games
    private readonly GameListView list = new GameListView();
    private readonly ModernButton applyAllBtn = new ModernButton("Aplicar em todos", ButtonKind.Primary);
    private readonly ModernButton undoBtn = new ModernButton("Desfazer", ButtonKind.Secondary);
    private readonly ModernButton refreshBtn = new ModernButton("Atualizar", ButtonKind.Ghost);
    private readonly ModernButton backupsBtn = new ModernButton("Backups", ButtonKind.Ghost);

    /// <summary>
    /// One owner-drawn tooltip component is shared by all controls on this page.
    /// </summary>
    private readonly ToolTip tip = DarkToolTip.Create();

    // live state
    private List<GameScan> scans = new List<GameScan>();
    /// <summary>
    /// Null when `SteamInstall.Find` finds nothing; `ReadCs2` and the header chips report that
    /// case.
    /// </summary>
    private SteamInstall? steam;
    /// <summary>
    /// Null when nothing could be read; then `sensBox` shows `settings.ManualSens` and
    /// `ReferenceDegreesPerCount` uses the fallback yaw instead of `cs2.Yaw`.
    /// </summary>
    private Cs2Reading? cs2;
    /// <summary>
    /// Last values read from Windows; only meaningful while `mouseAvailable` is true.
    /// </summary>
    private MouseSettings sysMouse;
    private bool mouseAvailable;
    /// <summary>
    /// While true, `Recompute` and `OnSensEdited` return at once, so `ValueChanged` events raised
    /// by code filling controls do no work.
    /// </summary>
    private bool loading;
    /// <summary>
    /// One entry per `ApplyGames` call, holding every backup that call made; `Undo` pops one whole
    /// batch at a time.
    /// </summary>
    private readonly Stack<List<BackupEntry>> undo = new Stack<List<BackupEntry>>();
    /// <summary>
    /// Game ids in display order, computed once after a full scan so rows do not jump around when a
    /// status changes after Apply; null means "sort on the next `Recompute`".
    /// </summary>
    private List<string>? rowOrder;

    // tray
    private NotifyIcon? tray;
    /// <summary>
    /// Shared with `cursorPage`; `Running` decides whether closing hides to the tray.
    /// </summary>
    private readonly CrosshairOverlay crosshair = new CrosshairOverlay();
    /// <summary>
    /// Set only by the tray menu, so the next `Close` goes through `OnFormClosing` for real instead
    /// of hiding again.
    /// </summary>
    private bool exiting;
    /// <summary>
    /// The balloon tip is shown only on the first hide to the tray in a run.
    /// </summary>
    private bool trayTipShown;

    public MainForm()
    {
        cursorPage = new CursorPage(settings, status, crosshair) { Visible = false };
        var version = typeof(MainForm).Assembly.GetName().Version;
        Text = string.Format("{0} {1}.{2}.{3}", AppName, version!.Major, version.Minor, version.Build);
        BackColor = Theme.Background;
        ForeColor = Theme.Text;
        Font = Theme.Ui(9f);
        AutoScaleMode = AutoScaleMode.None;
        StartPosition = FormStartPosition.CenterScreen;
        // Automatic scaling is off, so sizes are scaled explicitly with `Theme.S` here and in
        // `DoLayout`.
        ClientSize = new Size(Theme.S(1180), Theme.S(800));
        MinimumSize = new Size(Theme.S(1060), Theme.S(720));
        DoubleBuffered = true;

        // Falls back to a generated icon when the executable's icon cannot be extracted.
        try { Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); }
        catch { Icon = Theme.CreateIcon(32); }

        header.SetTabs("Sensibilidade", "Ponteiros");
        // Exactly one page is visible; `EnsureLoaded` runs each time the cursor page becomes
        // visible.
        header.TabChanged += (_, _) => { sensPage.Visible = header.SelectedTab == 0; cursorPage.Visible = header.SelectedTab == 1; if (cursorPage.Visible) cursorPage.EnsureLoaded(); };

        Controls.AddRange(new Control[] { header, sensPage, cursorPage, status, siteLink });
        siteLink.Click += (_, _) => OpenSite();
        header.BrandClicked += (_, _) => OpenSite();

        sensPage.Controls.AddRange(new Control[] { refCard, winCard, gamesCard });
        refCard.Controls.AddRange(new Control[] { sensLabel, dpiLabel, sensBox, dpiBox, cmTile, edpiTile, accountDrop, readBtn, sourceLabel });
        winCard.Controls.AddRange(new Control[] { speedLabel, speedValue, speedSlider, accelSwitch, winApplyBtn, winDefaultBtn });
        gamesCard.Controls.AddRange(new Control[] { applyAllBtn, undoBtn, refreshBtn, backupsBtn, list });

        // Values are set before the `ValueChanged` handlers below are attached, so loading them
        // neither writes back to `settings` nor recomputes against the still empty `scans`.
        dpiBox.Value = settings.Dpi;
        sensBox.Value = settings.ManualSens;
        sensBox.ValueChanged += (_, _) => OnSensEdited();
        dpiBox.ValueChanged += (_, _) => { settings.Dpi = dpiBox.Value; Recompute(); };
        // A new account means another config: store its id, re-read the reference, rescan games
        // for that account, then rebuild rows.
        accountDrop.SelectedChanged += (_, _) =>
        {
            if (accountDrop.SelectedTag is SteamAccount acc) settings.AccountId = acc.AccountId;
            ReadCs2();
            ScanGames();
            Recompute();
        };
        // Re-reads the file and discards any typed value, because `ReadCs2` overwrites `sensBox`
        // when a reading exists.
        readBtn.Click += (_, _) => { ReadCs2(); Recompute(); };

        speedSlider.ValueChanged += (_, _) => UpdateWindowsUi();
        accelSwitch.CheckedChanged += (_, _) => UpdateWindowsUi();
        winApplyBtn.Click += (_, _) => ApplyWindows();
        // Setting the slider and switch fires `UpdateWindowsUi`, then the values are written at
        // once.
        winDefaultBtn.Click += (_, _) => { speedSlider.Value = 10; accelSwitch.Checked = false; ApplyWindows(); };

        applyAllBtn.Click += (_, _) => ApplyAll();
        undoBtn.Click += (_, _) => Undo();
        // Full reload, including the Windows mouse values and the account list, which also resets
        // the row order.
        refreshBtn.Click += (_, _) => { FullScan(); status.Show("Lista atualizada.", Tone.Info); };
        backupsBtn.Click += (_, _) => OpenBackups();
        // The row button and the right-click menu both end up in `ApplyGames` or `CopyValue`.
        list.ActionClicked += OnRowAction;
        list.RowMenu += ShowRowMenu;

        tip.SetToolTip(readBtn, "Lê de novo a sensibilidade salva pelo CS2 na conta Steam escolhida.");
        tip.SetToolTip(winDefaultBtn, "Velocidade 10 (1:1, sem pular pixels) e aceleração desligada.");
        tip.SetToolTip(backupsBtn, "Abre a pasta com as cópias dos arquivos originais.");
        tip.SetToolTip(undoBtn, "Restaura os arquivos como estavam antes da última alteração.");
        tip.SetToolTip(applyAllBtn, "Grava o valor equivalente em todos os jogos que o app consegue alterar.");
        tip.SetToolTip(dpiBox, "O DPI fica gravado no mouse e não dá para ler pelo Windows. Ele só é usado para calcular o cm/360.");
        tip.SetToolTip(siteLink, "Abre o site da Orbita Software no navegador: programas para Windows, plugins para Revit e AutoCAD e ferramentas online.");

        // First message; it stays until another action calls `Show`.
        status.Show("Feche os jogos antes de aplicar. Um backup é feito antes de cada alteração.", Tone.Neutral);
    }

    // ---- lifecycle ----------------------------------------------------------

    protected override void OnHandleCreated(EventArgs e)
    {
        base.OnHandleCreated(e);
        // Both need a window handle, which is why they run here and not in the constructor; the
        // filter is registered application-wide.
        DarkTitleBar.Apply(Handle, Theme.Header);
        Application.AddMessageFilter(new WheelRouter(this));
    }

    protected override void OnShown(EventArgs e)
    {
        base.OnShown(e);
        // Scanning happens after the window is visible, then the overlay is resumed from saved
        // settings if it was on.
        FullScan();
        crosshair.Sync(settings);
    }

    // When closing with the crosshair still on, minimize to the tray instead of
    // silently killing the overlay: the app keeps running until the user turns
    // it off or explicitly exits from the tray menu.
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        // Settings are saved on every close attempt, including ones that end up hiding to the
        // tray.
        settings.Save();
        // Only a user close (close button, Alt+F4) is diverted; closes from the tray menu
        // (`exiting`) or with any other reason proceed.
        if (!exiting && crosshair.Running && e.CloseReason == CloseReason.UserClosing)
        {
            e.Cancel = true;
            HideToTray();
            return;
        }
        // Reached only on a real close: the overlay windows and the tray icon go away with the
        // form.
        crosshair.Dispose();
        tray?.Dispose();
        base.OnFormClosing(e);
    }

    private void HideToTray()
    {
        // Tray icon and menu are built on the first hide and reused afterwards.
        if (tray is null)
        {
            var menu = new ContextMenuStrip
            {
                Renderer = new DarkMenuRenderer(),
                ShowImageMargin = false,
                Font = Theme.Ui(9.5f),
            };
            menu.Items.Add("Abrir o SensiSync", null, (_, _) => ShowFromTray());
            // Turns the overlay off everywhere: setting, saved file, cursor page controls and the
            // overlay itself.
            menu.Items.Add("Desligar a mira em tela toda", null, (_, _) =>
            {
                settings.CadCrosshair = false;
                settings.Save();
                cursorPage.CrosshairTurnedOff();
                crosshair.Stop();
                // With the window hidden nothing else is left running, so the app exits; with the
                // window open it stays open.
                if (!Visible) { exiting = true; Close(); }
            });
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Sair", null, (_, _) => { exiting = true; Close(); });
            foreach (ToolStripItem item in menu.Items) item.ForeColor = Theme.Text;

            tray = new NotifyIcon
            {
                Icon = Icon,
                Text = "SensiSync · mira em tela toda ligada",
                ContextMenuStrip = menu,
            };
            // Left click reopens; right click shows `ContextMenuStrip` by itself.
            tray.MouseClick += (_, e) => { if (e.Button == MouseButtons.Left) ShowFromTray(); };
        }

        tray.Visible = true;
        // `Hide` removes the window from the taskbar, leaving the tray icon as the only way back.
        Hide();
        if (!trayTipShown)
        {
            trayTipShown = true;
            // Balloon shown for 5000 ms.
            tray.ShowBalloonTip(5000, "SensiSync continua aberto",
                "A mira em tela toda continua ligada. Clique no ícone perto do relógio para abrir o SensiSync ou desligar a mira.", ToolTipIcon.Info);
        }
    }

    private void ShowFromTray()
    {
        Show();
        // A window hidden while minimized would come back minimized, so it is restored first.
        if (WindowState == FormWindowState.Minimized) WindowState = FormWindowState.Normal;
        Activate();
        // The tray icon is only visible while the window is hidden.
        if (tray is not null) tray.Visible = false;
    }

    protected override void OnResize(EventArgs e)
    {
        base.OnResize(e);
        DoLayout();
    }

    // ---- layout -------------------------------------------------------------

    private void DoLayout()
    {
        // Skips layout when the client area has no width, e.g. while minimized.
        if (ClientSize.Width == 0) return;
        int w = ClientSize.Width, h = ClientSize.Height;
        int margin = Theme.S(22), gap = Theme.S(16);

        header.SetBounds(0, 0, w, Theme.S(78));
        // Site link pinned bottom-right; the status line takes the width left of it, 16 px apart.
        siteLink.Location = new Point(w - margin - siteLink.Width, h - Theme.S(34));
        status.SetBounds(margin, h - Theme.S(34), siteLink.Left - Theme.S(16) - margin, Theme.S(22));

        int top = header.Bottom + Theme.S(18);
        // Both pages share the area between header and status line; only one is visible at a time.
        var page = new Rectangle(0, top, w, status.Top - Theme.S(10) - top);
        sensPage.Bounds = page;
        cursorPage.Bounds = page;

        // Sensitivity page
        int sy = 0;
        int refH = Theme.S(222);
        // The reference card gets 57% of the width between margins; e.g. at scale 1 and width
        // 1180: (1180 − 44 − 16) × 0.57 = 638, leaving 482 for the Windows card.
        int refW = (int)((w - margin * 2 - gap) * 0.57);
        refCard.SetBounds(margin, sy, refW, refH);
        winCard.SetBounds(margin + refW + gap, sy, w - margin * 2 - refW - gap, refH);

        int gy = sy + refH + gap;
        // The games card fills the rest of the page height below the two top cards.
        gamesCard.SetBounds(margin, gy, w - margin * 2, page.Height - gy);

        // Reference card content
        int pad = Theme.S(22);
        sensLabel.SetBounds(pad + Theme.S(2), Theme.S(52), Theme.S(150), Theme.S(16));
        sensBox.SetBounds(pad, Theme.S(72), Theme.S(150), Theme.S(52));
        dpiLabel.SetBounds(pad + Theme.S(168), Theme.S(52), Theme.S(150), Theme.S(16));
        dpiBox.SetBounds(pad + Theme.S(166), Theme.S(72), Theme.S(150), Theme.S(52));

        int tileX = pad + Theme.S(332);
        // The two tiles split the width to the right of the input boxes, with 10 px between them.
        int tileW = (refCard.Width - tileX - pad - Theme.S(10)) / 2;
        cmTile.SetBounds(tileX, Theme.S(52), tileW, Theme.S(72));
        edpiTile.SetBounds(tileX + tileW + Theme.S(10), Theme.S(52), tileW, Theme.S(72));

        accountDrop.SetBounds(pad, Theme.S(140), Theme.S(240), Theme.S(36));
        // Only moved, not resized: the button keeps its own size.
        readBtn.Location = new Point(accountDrop.Right + Theme.S(10), Theme.S(140));
        sourceLabel.SetBounds(pad + Theme.S(2), Theme.S(186), refCard.Width - pad * 2, Theme.S(20));

        // Windows card content
        int wPad = Theme.S(22);
        int wcw = winCard.Width;
        speedLabel.SetBounds(wPad, Theme.S(52), wcw - wPad * 2 - Theme.S(140), Theme.S(24));
        speedValue.SetBounds(wcw - wPad - Theme.S(150), Theme.S(51), Theme.S(150), Theme.S(26));
        speedSlider.SetBounds(wPad - Theme.S(6), Theme.S(86), wcw - wPad * 2 + Theme.S(12), Theme.S(40));
        accelSwitch.Location = new Point(wPad, Theme.S(134));
        winApplyBtn.Location = new Point(wPad, Theme.S(172));
        winDefaultBtn.Location = new Point(winApplyBtn.Right + Theme.S(10), Theme.S(172));

        // Games toolbar and list
        int gw = gamesCard.Width;
        int toolY = Theme.S(10);
        // Toolbar laid out right to left from `applyAllBtn`, so each button's position depends on
        // the widths of those to its right.
        applyAllBtn.Location = new Point(gw - Theme.S(16) - applyAllBtn.Width, toolY);
        undoBtn.Location = new Point(applyAllBtn.Left - Theme.S(10) - undoBtn.Width, toolY);
        refreshBtn.Location = new Point(undoBtn.Left - Theme.S(6) - refreshBtn.Width, toolY);
        backupsBtn.Location = new Point(refreshBtn.Left - Theme.S(2) - backupsBtn.Width, toolY);
        // List below the toolbar, filling the card with 8 px side margins.
        list.SetBounds(Theme.S(8), Theme.S(54), gw - Theme.S(16), gamesCard.Height - Theme.S(62));
    }

    // ---- load ---------------------------------------------------------------

    private void FullScan()
    {
        // Set for the whole reload so events from `LoadWindowsMouse`, `SetItems` and `ReadCs2`
        // skip `Recompute`; `finally` clears it even on failure, then one `Recompute` runs.
        loading = true;
        try
        {
            LoadWindowsMouse();

            steam = SteamInstall.Find();
            // Newest-played first: the account you configured recently is the one in use.
            List<SteamAccount> accounts;
            try
            {
                // Only accounts that have a config, newest config file first; no Steam install
                // gives an empty list.
                accounts = (steam?.Accounts().Where(Cs2.HasConfig)
                    .OrderByDescending(a => System.IO.File.GetLastWriteTime(Cs2.ConfigPath(a))).ToList())
                    ?? new List<SteamAccount>();
            }
            catch (Exception ex)
            {
                // On any failure reading accounts the page continues with no accounts and shows
                // the reason.
                accounts = new List<SteamAccount>();
                status.Show("Não foi possível ler as contas da Steam: " + ex.Message, Tone.Warning);
            }

            // Index of the saved account, or -1; `Math.Max` turns -1 into 0, so the newest account
            // is chosen, e.g. saved id absent with 3 accounts → index 0; with no accounts nothing
            // is selected.
            int preferred = accounts.FindIndex(a => a.AccountId == settings.AccountId);
            accountDrop.SetItems(accounts.Select(a => (a.Label, (object?)a)), accounts.Count == 0 ? -1 : Math.Max(0, preferred));

            // Must follow `SetItems`, because both read the newly selected account.
            ReadCs2();
            ScanGames();
            // Cleared after the scan so the next `Recompute` sorts once with the new statuses.
            rowOrder = null; // re-sort the list once after the scan
        }
        finally
        {
            loading = false;
        }
        Recompute();
    }

    private void ScanGames()
    {
        // Scan inputs: the Steam install and the selected account, either of which may be null.
        var ctx = new ScanContext
        {
            Steam = steam,
            Account = accountDrop.SelectedTag as SteamAccount,
        };
        // One scan per catalog game, in catalog order; `Recompute` re-sorts them for display.
        scans = GameCatalog.All.Select(g => GameScanner.Scan(g, ctx)).ToList();
    }

    private void ReadCs2()
    {
        var account = accountDrop.SelectedTag as SteamAccount;
        // Cleared first so a failed read leaves no stale reading behind.
        cs2 = null;
        string? problem = null;
        try { cs2 = Cs2.Read(account); }
        catch (Exception ex) { problem = ex.Message; }

        // Keeps the caller's flag: inside `FullScan` it is already true and must stay so; from a
        // button it goes back to false. While set, the `sensBox` change below does not call
        // `OnSensEdited`'s saving, so a value read from the file never becomes `ManualSens`.
        bool prev = loading;
        loading = true;
        if (cs2 is not null)
        {
            sensBox.Value = cs2.Sensitivity;
            sourceLabel.Set(string.Format("Lido do CS2 · conta {0} · salvo em {1:dd/MM/yyyy HH:mm}", account!.Label, cs2.SavedAt), Theme.Mix(Theme.Success, Theme.Text, 0.25f));
        }
        else
        {
            sensBox.Value = settings.ManualSens;
            // The first matching cause wins: an exception, then no Steam, then no account, and
            // otherwise the read returned nothing.
            string why = problem is not null ? "Erro ao ler o CS2: " + problem
                : steam is null ? "Steam não encontrada"
                : account is null ? "Nenhuma configuração do CS2 encontrada"
                : "Sensibilidade não encontrada no arquivo do CS2";
            sourceLabel.Set(why + " · digite sua sensibilidade do CS2 acima.", Theme.Warning);
        }
        loading = prev;
    }

    private void OnSensEdited()
    {
        // Ignores changes made by code while loading.
        if (loading) return;
        // Only user edits are persisted as the manual value.
        settings.ManualSens = sensBox.Value;
        // A tolerance of 1e-9 ignores floating-point noise; a real difference is shown so the user
        // knows the typed value differs from the file.
        if (cs2 is not null && Math.Abs(cs2.Sensitivity - sensBox.Value) > 1e-9)
            sourceLabel.Set("Valor digitado (o CS2 está com " + Fmt.Num(cs2.Sensitivity, 3) + ") · clique em Ler do CS2 para voltar.", Theme.Accent);
        Recompute();
    }

    // ---- recompute and refresh values --------------------------------------

    private double ReferenceDegreesPerCount => sensBox.Value * (cs2?.Yaw ?? 0.022);

    private void Recompute()
    {
        if (loading) return;
        // Degrees per count = sensitivity × yaw, with `cs2.Yaw` or the fallback 0.022 when there
        // is no reading; e.g. 1.25 × 0.022 = 0.0275.
        double dpc = ReferenceDegreesPerCount;
        double dpi = dpiBox.Value;

        // eDPI is sensitivity × DPI; e.g. 1.25 × 800 = 1000.
        cmTile.Set(Fmt.Num(SensMath.Cm360(dpi, dpc), 2), "cm");
        edpiTile.Set(Fmt.Num(sensBox.Value * dpi, 0), "");

        // Rows are rebuilt from the current scans on each call, so any change of DPI or
        // sensitivity refreshes every target.
        var rows = scans.Select(s => BuildRow(s, dpc, dpi)).ToList();

        // Keep a stable order once rows exist: convertible first, limitations last.
        if (rowOrder is null)
            rowOrder = rows.Select((r, i) => (r, i)).OrderBy(x => Rank(x.r)).ThenBy(x => x.i).Select(x => x.r.Scan.Game.Id).ToList();
        // Sorted by the saved id order; the sort built just above ranks by `Rank` and keeps
        // catalog order within a rank.
        rows = rows.OrderBy(r => rowOrder.IndexOf(r.Scan.Game.Id)).ToList();

        list.SetRows(rows);
        // Bulk apply is enabled only if some writable row still differs and its target is in
        // range.
        applyAllBtn.Enabled = rows.Any(r => r.Scan.CanApply && r.ActionEnabled);
        // Undo is enabled while any batch is on the stack.
        undoBtn.Enabled = undo.Count > 0;
        UpdateHeader();
    }

    /// <summary>
    /// 0 = writable and needs a change; 1 = writable but already equal or out of range; 2 = not
    /// writable but installed; 3 = not writable and not installed.
    /// </summary>
    private static int Rank(GameRow r) => r.Scan.CanApply ? (r.ActionEnabled ? 0 : 1) : (r.Scan.Installed ? 2 : 3);

    private GameRow BuildRow(GameScan scan, double dpc, double dpi)
    {
        GameDef g = scan.Game;
        SensModel m = scan.Model;
        // Target, range check and match are all computed by the scan from the same degrees per
        // count.
        double target = scan.Target(dpc);
        bool inRange = scan.InRange(dpc);
        bool matches = scan.Matches(dpc);

        // An out-of-range target shows text in the warning colour instead of a number; current and
        // cm/360 stay as dashes unless a current value was found.
        var row = new GameRow
        {
            Scan = scan,
            Name = g.Name,
            Target = inRange ? m.Display(target, g.Decimals) : "fora do limite",
            TargetColor = inRange ? Theme.Accent : Theme.Warning,
            Current = "—",
            Cm360 = "—",
        };

        // With a known current value, its own cm/360 is shown, using the game's model to convert
        // it back to degrees per count.
        if (scan.Current is { } current)
        {
            row.Current = m.Display(current, g.Decimals);
            row.Cm360 = Fmt.Num(SensMath.Cm360(dpi, m.DegreesPerCount(current)), 1) + " cm";
        }

        // Tooltip: where the value comes from, and what to do when we cannot change it.
        var tip = new List<string>();
        // Only the file name goes in the row; the full path goes in the tooltip.
        string? fileName = scan.ConfigPath is not null ? System.IO.Path.GetFileName(scan.ConfigPath) : null;

        // Four cases: writable file found; value readable but not writable; writable game with no
        // value found; game that can only be changed inside the game.
        if (scan.CanApply)
        {
            row.Status = matches ? "Igual ao CS2" : "Diferente";
            row.StatusColor = matches ? Theme.Success : Theme.Warning;
            row.Action = matches ? "Igual" : "Aplicar";
            row.ActionKind = ButtonKind.Primary;
            // "Igual" rows and out-of-range rows get a disabled button.
            row.ActionEnabled = !matches && inRange;
            row.Sub = g.Platform + " · " + fileName + (scan.UsingDefault ? " (valor padrão)" : "");
            tip.Add("Arquivo: " + scan.ConfigPath);
            // With `UsingDefault`, `Current` holds the game's default rather than a value from the
            // file.
            if (scan.UsingDefault)
                tip.Add("A sensibilidade não está no arquivo, então o jogo usa o padrão (" + Fmt.Num(scan.Current!.Value, g.Decimals) + "). Aplicar adiciona a linha.");
        }
        else if (scan.Current is not null)
        {
            // Read-only value: the action copies the target for pasting in the game.
            row.Status = matches ? "Igual ao CS2" : "Ajustar no jogo";
            row.StatusColor = matches ? Theme.Success : Theme.Manual;
            row.Action = matches ? "Igual" : "Copiar";
            row.ActionKind = ButtonKind.Secondary;
            row.ActionEnabled = !matches && inRange;
            row.Sub = g.Platform + " · lido de " + fileName;
            tip.Add("Lido de: " + scan.ConfigPath + " (somente leitura)");
            tip.Add("Onde mudar: " + g.HowTo);
        }
        else if (g.Writable)
        {
            // Installed with a reported problem shows as an error; otherwise the row is dimmed as
            // not found.
            bool issue = scan.Installed && scan.Problem is not null;
            row.Status = issue ? "Sem valor salvo" : "Não encontrado";
            row.StatusColor = issue ? Theme.Danger : Theme.TextDim;
            row.Dim = !issue;
            row.Sub = issue ? scan.Problem! : g.Platform;
            row.Action = "Copiar";
            row.ActionKind = ButtonKind.Secondary;
            // Copy stays available whenever the target is in range, even with no current value.
            row.ActionEnabled = inRange;
            if (issue) tip.Add(scan.Problem!);
            tip.Add("Onde mudar no jogo: " + g.HowTo);
        }
        else
        {
            row.Status = "Ajustar no jogo";
            row.StatusColor = Theme.Manual;
            // Only games that are not installed are dimmed.
            row.Dim = !scan.Installed;
            row.Sub = (scan.Installed ? "Instalado · " : "") + g.HowTo;
            row.Action = "Copiar";
            row.ActionKind = ButtonKind.Secondary;
            row.ActionEnabled = inRange;
            tip.Add("Onde mudar: " + g.HowTo);
        }

        // Out of range shows the exact equivalent; in range, a game with a step whose rounded
        // target differs from the exact value shows both.
        if (!inRange)
            tip.Add("O valor equivalente (" + Fmt.Num(m.SensFor(dpc), 3) + ") fica fora do que o jogo aceita. Mude o DPI do mouse.");
        else if (g.Step > 0 && Math.Abs(m.SensFor(dpc) - target) > 1e-9)
            tip.Add("Valor exato: " + Fmt.Num(m.SensFor(dpc), 3) + ". O jogo só aceita passos de " + Fmt.Num(g.Step, 2) + ".");
        if (!string.IsNullOrEmpty(g.Note)) tip.Add(g.Note);
        // One tooltip line per note, in the order they were added.
        row.Tooltip = string.Join("\n", tip);

        return row;
    }

    private void UpdateHeader()
    {
        var chips = new List<(string, Color)>
        {
            // Chips read left to right as Steam, reading source and Windows; the header drops
            // chips from the left when space runs out.
            steam is not null ? ("Steam detectada", Theme.Success) : ("Steam não encontrada", Theme.Warning),
            cs2 is not null ? ("CS2 · sens " + Fmt.Num(cs2.Sensitivity, 3), Theme.Accent) : ("CS2 · valor manual", Theme.Warning),
        };
        if (mouseAvailable)
        {
            // Speed 10 with no acceleration counts as neutral and gets the success colour.
            bool neutral = sysMouse.Speed == 10 && !sysMouse.Acceleration;
            chips.Add((string.Format("Windows · {0:0.00}×", WindowsMouse.Multiplier(sysMouse.Speed)) + (sysMouse.Acceleration ? " · aceleração" : ""),
                neutral ? Theme.Success : Theme.Warning));
        }
        header.SetChips(chips.ToArray());
    }

    // ---- actions ------------------------------------------------------------

    private void OnRowAction(GameRow row)
    {
        // Writable rows apply directly, without confirmation; every other row copies.
        if (row.Scan.CanApply) ApplyGames(new List<GameScan> { row.Scan });
        else CopyValue(row);
    }

    private void CopyValue(GameRow row)
    {
        GameDef g = row.Scan.Game;
        // For `MinecraftSens` the row's displayed target text is copied; other games get the
        // target formatted with the game's decimals.
        string text = row.Scan.Model is MinecraftSens ? row.Target : Fmt.Num(row.Scan.Target(ReferenceDegreesPerCount), g.Decimals);
        try
        {
            // `Clipboard.SetText` throws `ExternalException` when the clipboard cannot be opened;
            // the value is then shown in the status line instead.
            Clipboard.SetText(text);
            // The "paste in" hint is added only for games that are not writable.
            status.Show(g.Name + ": " + text + " copiado. " + (g.Writable ? "" : "Cole em " + g.HowTo + "."), Tone.Info);
        }
        catch (System.Runtime.InteropServices.ExternalException)
        {
            status.Show(g.Name + ": use " + text + " (não foi possível acessar a área de transferência).", Tone.Warning);
        }
    }

    private void ApplyAll()
    {
        // Taken from the displayed rows, so the confirmation lists games in display order.
        var targets = list.Rows.Where(r => r.Scan.CanApply && r.ActionEnabled).Select(r => r.Scan).ToList();
        if (targets.Count == 0)
        {
            status.Show("Todos os jogos que o app consegue alterar já estão iguais ao CS2.", Tone.Success);
            return;
        }
        // Only the bulk action asks for confirmation.
        ApplyGames(targets, confirm: true);
    }

    private void ApplyGames(List<GameScan> targets, bool confirm = false)
    {
        // Captured once so every game in the batch uses the same reference.
        double dpc = ReferenceDegreesPerCount;

        // If any target game is running, the whole batch is refused before anything is written.
        var running = targets.Select(t => (t, proc: GameScanner.RunningProcess(t.Game))).Where(x => x.proc is not null).ToList();
        if (running.Count > 0)
        {
            string names = string.Join("\n", running.Select(x => "•  " + x.t.Game.Name + "  (" + x.proc + ")"));
            MessageBox.Show(this, "Feche estes jogos antes de aplicar. Eles regravam a configuração ao sair e desfariam a mudança:\n\n" + names,
                AppName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            return;
        }

        if (confirm)
        {
            // Each line shows current value → target value in the game's own display format.
            var lines = targets.Select(s => "•  " + s.Game.Name + ":  " + s.Model.Display(s.Current!.Value, s.Game.Decimals) + "  →  " + s.Model.Display(s.Target(dpc), s.Game.Decimals));
            var ok = MessageBox.Show(this, "Vou alterar estes jogos para ficarem iguais ao CS2:\n\n" + string.Join("\n", lines) + "\n\nUm backup de cada arquivo é salvo antes. Continuar?",
                AppName, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (ok != DialogResult.Yes) return;
        }

        var made = new List<BackupEntry>();
        var errors = new List<string>();
        int done = 0;
        // Each game is tried on its own: a failure is recorded and the rest continue.
        foreach (var scan in targets)
        {
            try
            {
                made.AddRange(GameScanner.Apply(scan, scan.Target(dpc)));
                done++;
            }
            catch (Exception ex) { errors.Add(scan.Game.Name + ": " + ex.Message); }
        }

        // One undo entry per call, pushed only if some backup was made.
        if (made.Count > 0) undo.Push(made);
        // Rescan so current values and statuses reflect the written files.
        ScanGames();
        Recompute();

        // One success names the game; more give a count. Any error switches to a count with errors
        // plus a dialog listing them.
        if (errors.Count == 0)
            status.Show(done == 1 ? targets[0].Game.Name + " atualizado. Backup salvo; use Desfazer para voltar."
                : string.Format("{0} jogos atualizados. Backups salvos; use Desfazer para voltar.", done), Tone.Success);
        else
        {
            status.Show(string.Format("{0} atualizado(s), {1} com erro.", done, errors.Count), Tone.Danger);
            MessageBox.Show(this, "Não foi possível alterar:\n\n" + string.Join("\n", errors), AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }

    private void Undo()
    {
        if (undo.Count == 0) return;
        // Popped before restoring, so a batch that fails to restore is not retried by the next
        // Undo.
        var entries = undo.Pop();
        var errors = new List<string>();
        // Newest backup first; if the same file was backed up twice in a batch, the oldest copy
        // ends up in place.
        foreach (var b in entries.AsEnumerable().Reverse())
        {
            try { Backups.Restore(b); }
            catch (Exception ex) { errors.Add(b.GameName + ": " + ex.Message); }
        }
        ScanGames();
        Recompute();
        // Each game is named once even if several of its files were restored.
        string restored = string.Join(", ", entries.Select(b => b.GameName).Distinct());
        if (errors.Count == 0) status.Show("Desfeito: " + restored + ".", Tone.Success);
        else MessageBox.Show(this, "Não foi possível restaurar:\n\n" + string.Join("\n", errors), AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }

    private void ShowRowMenu(GameRow row, Point at)
    {
        // A new menu for each right-click, disposed after it closes.
        var menu = new ContextMenuStrip
        {
            Renderer = new DarkMenuRenderer(),
            ShowImageMargin = false,
            Font = Theme.Ui(9.5f),
        };

        // Apply appears only for writable rows that still differ and are in range.
        if (row.Scan.CanApply && row.ActionEnabled)
            menu.Items.Add("Aplicar valor do CS2", null, (_, _) => ApplyGames(new List<GameScan> { row.Scan }));
        menu.Items.Add("Copiar valor", null, (_, _) => CopyValue(row));
        if (row.Scan.ConfigPath is not null)
            menu.Items.Add("Abrir pasta do arquivo", null, (_, _) => OpenInExplorer(row.Scan.ConfigPath!));
        menu.Items.Add("Abrir pasta de backups", null, (_, _) => OpenBackups());

        foreach (ToolStripItem item in menu.Items) item.ForeColor = Theme.Text;
        // Disposal is posted with `BeginInvoke` so the menu finishes its close handling first.
        menu.Closed += (_, _) => BeginInvoke(new Action(menu.Dispose));
        menu.Show(list, at);
    }

    private void OpenSite()
    {
        // `UseShellExecute` makes Windows open the address with the default browser.
        try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(SiteUrl) { UseShellExecute = true }); }
        catch { status.Show("Não foi possível abrir o navegador. O endereço é orbita-software.example", Tone.Warning); }
    }

    private static void OpenBackups()
    {
        // The folder is created first so Explorer has something to open; a failure here is
        // ignored.
        try { System.IO.Directory.CreateDirectory(Backups.Root); } catch { /* nothing to open yet */ }
        OpenInExplorer(Backups.Root);
    }

    private static void OpenInExplorer(string path)
    {
        try
        {
            // A file is opened with `/select`, which opens its folder with the file highlighted; a
            // folder is opened directly.
            if (System.IO.File.Exists(path))
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + path + "\"");
            else
                System.Diagnostics.Process.Start("explorer.exe", "\"" + path + "\"");
        }
        catch { /* the folder just may not exist yet */ }
    }

    // ---- windows ------------------------------------------------------------

    private void LoadWindowsMouse()
    {
        try
        {
            // Only loader and Win32 errors mark the mouse settings as unavailable; other
            // exceptions propagate.
            sysMouse = WindowsMouse.Read();
            mouseAvailable = true;
            speedSlider.Value = sysMouse.Speed;
            accelSwitch.Checked = sysMouse.Acceleration;
        }
        catch (Exception ex) when (ex is DllNotFoundException or EntryPointNotFoundException or System.ComponentModel.Win32Exception)
        {
            mouseAvailable = false;
        }

        // The whole Windows card is enabled or disabled together.
        foreach (Control c in winCard.Controls) c.Enabled = mouseAvailable;
        UpdateWindowsUi();
    }

    private void UpdateWindowsUi()
    {
        if (!mouseAvailable)
        {
            speedValue.Set("indisponível", Theme.TextDim);
            winApplyBtn.Enabled = false;
            return;
        }
        int s = speedSlider.Value;
        // Speed 10 shows in the accent colour, any other value as a warning.
        speedValue.Set(string.Format("{0}  ·  {1:0.00}×", s, WindowsMouse.Multiplier(s)),
            s == 10 ? Theme.Accent : Theme.Warning);
        // Apply is enabled only when the controls differ from what was last read from Windows.
        winApplyBtn.Enabled = s != sysMouse.Speed || accelSwitch.Checked != sysMouse.Acceleration;
    }

    private void ApplyWindows()
    {
        if (!mouseAvailable) return;
        try
        {
            // Re-read after writing so the UI and header show what Windows actually holds.
            WindowsMouse.Write(new MouseSettings { Speed = speedSlider.Value, Acceleration = accelSwitch.Checked });
            sysMouse = WindowsMouse.Read();
            UpdateWindowsUi();
            UpdateHeader();
            status.Show(string.Format("Windows atualizado: velocidade {0} ({1:0.00}×), aceleração ",
                sysMouse.Speed, WindowsMouse.Multiplier(sysMouse.Speed)) + (sysMouse.Acceleration ? "ligada." : "desligada."), Tone.Success);
        }
        catch (Exception ex)
        {
            status.Show("Não foi possível alterar o Windows: " + ex.Message, Tone.Danger);
        }
    }
}
