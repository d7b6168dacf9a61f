/*
 * Runs the pointer page: users pick a generated style, a per-role mix or an installed Windows
 * scheme, adjust its look, and apply it, while a second card toggles system pointer effects live.
 * The constructor wires control events to settings writes and to LookChanged/OnSelection, and
 * EnsureLoaded runs Reload once to fill the gallery and read the current size and effects. The
 * gallery selection decides the preview source and which look controls are enabled. ApplyAsync
 * builds files off the UI thread for styles or the mix, merges them per role with the current
 * paths, hands them to CursorSchemes and pushes a pre-apply snapshot for Undo. The shared
 * `loading` flag keeps handlers quiet while code sets control values itself.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using SensiSync.Core;

namespace SensiSync.UI
{
    internal sealed class CursorPage : Control
    {
        private readonly AppSettings settings;
        private readonly StatusLine status;
        /// <summary>
        /// The single "build your own" gallery entry, recreated on each Reload; it sits at the head
        /// of categories and at the tail of allItems.
        /// </summary>
        private GalleryItem mixItem;
        private readonly CrosshairOverlay crosshair;
        /// <summary>
        /// loaded makes Reload run only once through EnsureLoaded; loading is raised while values
        /// are set in code so guarded handlers skip their side effects; busy blocks a second
        /// ApplyAsync while one runs; effectsAvailable stays false until PointerEffects.Read
        /// succeeds.
        /// </summary>
        private bool loaded, loading, busy, effectsAvailable;
        /// <summary>
        /// Stored in settings.CursorStyle when the mix is applied, compared against it when marking
        /// the mix entry active, and used as the suffix of the generated folder name.
        /// </summary>
        public const string MixId = "mix";

        private readonly Card stylesCard = new Card { Title = "ESTILOS DE PONTEIRO", Subtitle = "escolha um e clique em Aplicar" };
        private readonly Card effectsCard = new Card { Title = "EFEITOS DO WINDOWS", Subtitle = "mudam na hora" };
        private readonly Card customCard = new Card { Title = "PERSONALIZAR" };

        private readonly CursorGallery gallery = new CursorGallery();
        private readonly CursorPreview preview = new CursorPreview();
        private readonly TextLabel colorLabel = new TextLabel("COR", Theme.Bold(7.75f), Theme.TextDim, TextFormatFlags.VerticalCenter);
        private readonly ColorSwatches swatches = new ColorSwatches();
        private readonly TextLabel secondaryLabel = new TextLabel("COR SECUNDÁRIA", Theme.Bold(7.75f), Theme.TextDim, TextFormatFlags.VerticalCenter);
        private readonly ChoiceChips secondaryChips = new ChoiceChips(new[] { "Automática", "Preta", "Branca", "Escolher…" });
        /// <summary>
        /// Colour behind the fourth secondary chip (index 3); replaced by a saved non-zero
        /// CursorSecondary at startup or by the colour dialog.
        /// </summary>
        private Color customSecondary = Theme.Hex(0x3F9EA2);
        private readonly TextLabel sizeLabel = new TextLabel("TAMANHO", Theme.Bold(7.75f), Theme.TextDim, TextFormatFlags.VerticalCenter);
        private readonly ChoiceChips sizeChips = new ChoiceChips(new[] { "P", "M", "G", "GG", "XG" });
        /// <summary>
        /// Slider step for each size chip by index, so P is step 1 and XG is step 15;
        /// PointerSizeChanged maps back with IndexOf, so an in-between step such as 4 leaves no
        /// chip selected (-1).
        /// </summary>
        private static readonly int[] SizeChipSteps = { 1, 3, 5, 9, 15 };
        private readonly TextLabel sizeValue = new TextLabel("", Theme.Mono(10, true), Theme.Accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        /// <summary>
        /// The 1–15 range spans exactly the first and last entries of SizeChipSteps.
        /// </summary>
        private readonly StepSlider sizeSlider = new StepSlider { Minimum = 1, Maximum = 15, Marker = 1, MarkerLabel = "" };
        private readonly ToggleSwitch glowSwitch = new ToggleSwitch("Brilho");
        private readonly ToggleSwitch shadowSwitch = new ToggleSwitch("Sombra");
        private readonly ToggleSwitch badgeSwitch = new ToggleSwitch("Ícone na seta");
        /// <summary>
        /// Explicit per-role style choices for the mix entry; roles without an entry fall back
        /// through MixStyle, and the whole map is persisted by SaveMix.
        /// </summary>
        private readonly Dictionary<CursorRole, CursorStyle> mix = new Dictionary<CursorRole, CursorStyle>();
        private readonly TextLabel cadLabel = new TextLabel("MIRA EM TELA TODA · COMO NO AUTOCAD", Theme.Bold(7.75f), Theme.TextDim, TextFormatFlags.VerticalCenter);
        private readonly ToggleSwitch cadSwitch = new ToggleSwitch("Ligar");
        /// <summary>
        /// Each step is 5% of the screen, so step 20 means 100% and is shown as the whole screen.
        /// </summary>
        private readonly StepSlider cadSlider = new StepSlider { Minimum = 1, Maximum = 20, Marker = 20, MarkerLabel = "" };
        private readonly TextLabel cadValue = new TextLabel("", Theme.Mono(10, true), Theme.Accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        private readonly TextLabel motionLabel = new TextLabel("ANIMAÇÃO", Theme.Bold(7.75f), Theme.TextDim, TextFormatFlags.VerticalCenter);
        private readonly DropButton motionDrop = new DropButton();
        private readonly TextLabel rolesLabel = new TextLabel("APLICAR EM", Theme.Bold(7.75f), Theme.TextDim, TextFormatFlags.VerticalCenter);
        private readonly RolesButton rolesButton = new RolesButton();
        private readonly ModernButton applyBtn = new ModernButton("Aplicar ponteiro", ButtonKind.Primary);
        private readonly ModernButton undoBtn = new ModernButton("Desfazer", ButtonKind.Secondary);
        private readonly ModernButton defaultBtn = new ModernButton("Padrão do Windows", ButtonKind.Ghost);

        private readonly ToggleSwitch trailSwitch = new ToggleSwitch("Rastro do ponteiro");
        /// <summary>
        /// Trail copies range 2–16; LoadEffects puts 7 here when trails are off so switching them
        /// on starts from a usable count.
        /// </summary>
        private readonly StepSlider trailSlider = new StepSlider { Minimum = 2, Maximum = 16, Marker = 7, MarkerLabel = "" };
        private readonly ToggleSwitch fxShadow = new ToggleSwitch("Sombra do ponteiro");
        private readonly ToggleSwitch sonarSwitch = new ToggleSwitch("Mostrar posição ao apertar Ctrl");
        private readonly ToggleSwitch vanishSwitch = new ToggleSwitch("Esconder ao digitar");
        private readonly ToggleSwitch snapSwitch = new ToggleSwitch("Ir até o botão padrão");
        private readonly ToggleSwitch clickLockSwitch = new ToggleSwitch("Trava do clique (ClickLock)");
        private readonly TextLabel wheelLabel = new TextLabel("Linhas por rolagem", Theme.Ui(9.5f), Theme.Text, TextFormatFlags.VerticalCenter);
        private readonly StepSlider wheelSlider = new StepSlider { Minimum = 1, Maximum = 20, Marker = 3 };
        private readonly TextLabel wheelValue = new TextLabel("", Theme.Mono(10, true), Theme.Accent, TextFormatFlags.Right | TextFormatFlags.VerticalCenter);
        private readonly ToolTip tip = DarkToolTip.Create();
        /// <summary>
        /// Snapshots taken before each apply or default restore; Undo pops the newest, and the
        /// files they reference are handed to CursorPack.Cleanup.
        /// </summary>
        private readonly Stack<CursorSnapshot> undo = new Stack<CursorSnapshot>();
        /// <summary>
        /// Top-level gallery entries: the mix entry first, then one entry per art category, then
        /// the installed-schemes category.
        /// </summary>
        private List<GalleryItem> categories = new List<GalleryItem>();
        /// <summary>
        /// Flat list of every pickable leaf (styles, installed schemes) plus the mix entry; used
        /// for default selection and for recomputing Active flags.
        /// </summary>
        private List<GalleryItem> allItems = new List<GalleryItem>();

        public CursorPage(AppSettings settings, StatusLine status, CrosshairOverlay crosshair)
        {
            this.settings = settings;
            this.status = status;
            this.crosshair = crosshair;
            BackColor = Theme.Background;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            Controls.AddRange(new Control[] { stylesCard, effectsCard, customCard });
            stylesCard.Controls.Add(gallery);
            customCard.Controls.AddRange(new Control[] { preview, colorLabel, swatches, secondaryLabel, secondaryChips, sizeLabel, sizeChips, sizeValue, sizeSlider,
                glowSwitch, shadowSwitch, badgeSwitch, motionLabel, motionDrop, rolesLabel, rolesButton, applyBtn, undoBtn, defaultBtn,
                cadLabel, cadSwitch, cadSlider, cadValue });
            // The crosshair row shares its position with the secondary-colour row and stays hidden
            // until the selected style (or the mix's Normal pointer) is the crosshair style.
            foreach (var c in new Control[] { cadLabel, cadSwitch, cadSlider, cadValue }) c.Visible = false;
            effectsCard.Controls.AddRange(new Control[] { trailSwitch, trailSlider, fxShadow, sonarSwitch, vanishSwitch, snapSwitch, clickLockSwitch, wheelLabel, wheelSlider, wheelValue });

            // Thumbnails ask the page for their look, so they follow the current colour and
            // switches once the gallery is told to invalidate its looks.
            gallery.LookFor = s => GalleryLook(s);
            gallery.MixLook = r => MixLook(r);
            badgeSwitch.Checked = settings.CursorBadge;
            badgeSwitch.CheckedChanged += delegate { settings.CursorBadge = badgeSwitch.Checked; LookChanged(); };
            // Parses CursorMix, written by SaveMix as "Role=styleId" pairs joined by ';'; entries
            // that do not split into exactly two parts, unknown role names and ids with no
            // matching style are skipped, and a null setting becomes one empty entry that is
            // skipped.
            foreach (var entry in (settings.CursorMix ?? "").Split(';'))
            {
                var kv = entry.Split('=');
                CursorRole role;
                if (kv.Length != 2 || !Enum.TryParse(kv[0], out role)) continue;
                var m = CursorArt.AllStyles.FirstOrDefault(st => st.Id == kv[1]);
                if (m != null) mix[role] = m;
            }
            // Passing !loading means selections made by Reload do not copy style defaults into the
            // switches or show a selection message.
            gallery.SelectedChanged += delegate { OnSelection(!loading); };
            gallery.CategoryOpened += OpenCategory;
            gallery.BackClicked += delegate { ShowCategories(); };
            swatches.Value = Color.FromArgb(settings.CursorColor);
            glowSwitch.Checked = settings.CursorGlow;
            shadowSwitch.Checked = settings.CursorShadow;
            swatches.ValueChanged += delegate { LookChanged(); };
            // Zero is the saved form of "automatic" (ApplyAsync stores Secondary?.ToArgb() ?? 0);
            // any other value picks the Black chip, the White chip, or else the custom chip by
            // ARGB comparison.
            if (settings.CursorSecondary != 0)
            {
                customSecondary = Color.FromArgb(settings.CursorSecondary);
                secondaryChips.Selected = customSecondary.ToArgb() == Color.Black.ToArgb() ? 1 : customSecondary.ToArgb() == Color.White.ToArgb() ? 2 : 3;
            }
            else secondaryChips.Selected = 0;
            // Only the Black, White and custom chips get a colour dot; the automatic chip (index
            // 0) returns null.
            secondaryChips.DotFor = idx => idx == 3 ? (Color?)customSecondary : idx == 2 ? (Color?)Color.White : idx == 1 ? (Color?)Color.Black : null;
            secondaryChips.ItemClicked += delegate(int idx)
            {
                // Only the custom chip opens the colour dialog; the other chips act through
                // SelectedChanged, and cancelling the dialog keeps the previous custom colour.
                if (idx != 3) return;
                using (var dlg = new ColorDialog { Color = customSecondary, FullOpen = true, AnyColor = true })
                    if (dlg.ShowDialog(FindForm()) == DialogResult.OK) { customSecondary = dlg.Color; secondaryChips.Invalidate(); LookChanged(); }
            };
            secondaryChips.SelectedChanged += delegate { LookChanged(); };
            sizeChips.SelectedChanged += delegate
            {
                // A chip click moves the slider, whose handler runs PointerSizeChanged; that
                // method re-selects a chip with loading raised, so this handler does not write the
                // slider back, and a cleared chip (-1) is ignored.
                if (!loading && sizeChips.Selected >= 0) sizeSlider.Value = SizeChipSteps[sizeChips.Selected];
            };
            // Roles are stored comma-separated by enum name, with an empty string meaning all
            // roles; names that fail to parse are dropped before rolesButton.Set.
            if (!string.IsNullOrEmpty(settings.CursorRoles))
                rolesButton.Set(settings.CursorRoles.Split(',').Select(r => { CursorRole c; return Enum.TryParse(r, out c) ? (CursorRole?)c : null; }).Where(r => r.HasValue).Select(r => r.Value));
            rolesButton.Changed += delegate { preview.Invalidate(); settings.CursorRoles = rolesButton.All ? "" : string.Join(",", rolesButton.Selected); };
            preview.IsIncluded = role => rolesButton.Contains(role);
            // In mix mode a preview click opens the style picker for that role; otherwise it
            // toggles whether the role is included in the next apply.
            preview.CellClicked += role => { if (gallery.Selected?.IsMix == true) ShowMixPicker(role); else rolesButton.Toggle(role); };
            glowSwitch.CheckedChanged += delegate { LookChanged(); };
            shadowSwitch.CheckedChanged += delegate { LookChanged(); };
            // FindIndex gives -1 for an unknown saved motion, and Math.Max then falls back to the
            // first motion in the list.
            var motIdx = Array.FindIndex(CursorArt.Motions, m => m.Motion.ToString() == settings.CursorMotion);
            motionDrop.SetItems(CursorArt.Motions.Select(m => (m.Label, (object)m.Motion)), Math.Max(0, motIdx));
            // Motion is persisted at once, unlike colour, glow and shadow, which are saved only by
            // a successful apply; OnSelection(false) rebuilds the preview source and the animated
            // subtitle without touching other controls.
            motionDrop.SelectedChanged += delegate
            {
                settings.CursorMotion = Motion.ToString();
                LookChanged();
                OnSelection(false);
                if (Motion != CursorMotion.None && gallery.Selected?.Style != null)
                    status.Show("Animação \"" + motionDrop.SelectedText + "\" na seta, na mãozinha e nos ponteiros com seta. Clique em Aplicar ponteiro para usar.", Tone.Info);
            };
            sizeSlider.ValueChanged += delegate { PointerSizeChanged(); };
            applyBtn.Click += async delegate { await ApplyAsync(); };
            undoBtn.Click += delegate { Undo(); };
            defaultBtn.Click += delegate { RestoreWindowsDefault(); };
            // Turning trails off writes 0; turning them on writes the slider's current copy count.
            trailSwitch.CheckedChanged += delegate { Effect(() => PointerEffects.SetTrails(trailSwitch.Checked ? trailSlider.Value : 0), trailSwitch.Checked ? "Rastro do ponteiro ligado." : "Rastro do ponteiro desligado."); };
            // Slider moves reach the system only while the trail switch is on; with it off the
            // value just waits for the next switch-on.
            trailSlider.ValueChanged += delegate { if (trailSwitch.Checked) Effect(() => PointerEffects.SetTrails(trailSlider.Value), string.Format("Rastro com {0} cópias.", trailSlider.Value)); };
            Bind(fxShadow, PointerEffect.Shadow, "Sombra do ponteiro");
            Bind(sonarSwitch, PointerEffect.Sonar, "Mostrar posição com Ctrl");
            Bind(vanishSwitch, PointerEffect.Vanish, "Esconder ao digitar");
            Bind(snapSwitch, PointerEffect.SnapToDefault, "Ir até o botão padrão");
            Bind(clickLockSwitch, PointerEffect.ClickLock, "Trava do clique");
            // Unlike the trail slider, every wheel change is written through Effect, which still
            // skips it while loading or when effects are unavailable.
            wheelSlider.ValueChanged += delegate
            {
                wheelValue.Set(wheelSlider.Value + (wheelSlider.Value == 1 ? " linha" : " linhas"));
                Effect(() => PointerEffects.SetWheelLines(wheelSlider.Value), string.Format("Rolagem: {0} linhas por clique da roda.", wheelSlider.Value));
            };
            tip.SetToolTip(sonarSwitch, "Aperte e solte Ctrl para ver um círculo em volta do ponteiro.");
            tip.SetToolTip(snapSwitch, "Em janelas de confirmação, o ponteiro já vai para o botão OK.");
            tip.SetToolTip(clickLockSwitch, "Segure o clique um instante para \"travar\": dá para arrastar sem ficar segurando o botão.");
            tip.SetToolTip(defaultBtn, "Volta para as setas brancas originais do Windows, no tamanho normal.");
            tip.SetToolTip(undoBtn, "Volta o ponteiro como estava antes da última alteração.");
            tip.SetToolTip(secondaryChips, "Contorno nos estilos sólidos, fundo no Neon, borda no Contorno e no Vidro, cor final no Gradiente.");
            tip.SetToolTip(sizeChips, "P 32 px · M 64 px · G 96 px · GG 160 px · XG 256 px. Use a barra para os tamanhos intermediários.");
            tip.SetToolTip(rolesButton, "Escolha quais ponteiros trocar. Os outros continuam como estão. Também dá para clicar nos ponteiros da prévia.");
            cadSwitch.Checked = settings.CadCrosshair;
            // Converts the saved percent to the nearest slider step: 47% gives (47 + 2) / 5 = 9,
            // shown as 45%; the result is clamped to 1–20, and the slider handler stores step × 5
            // back.
            cadSlider.Value = Math.Max(1, Math.Min(20, (settings.CadCrosshairPercent + 2) / 5));
            UpdateCadValue();
            // The message depends on whether the crosshair style is already applied, because the
            // overlay only shows once it is.
            cadSwitch.CheckedChanged += delegate
            {
                settings.CadCrosshair = cadSwitch.Checked;
                crosshair.Sync(settings);
                if (!cadSwitch.Checked) status.Show("Mira em tela toda desligada.", Tone.Info);
                else if (CrosshairOverlay.IsCadApplied(settings))
                    status.Show("Mira em tela toda ligada (" + cadValue.Text + "). Ela aparece no ponteiro normal e some sobre textos, links e jogos.", Tone.Success);
                else status.Show("Mira em tela toda ligada: ela aparece assim que a Mira CAD for aplicada. Clique em Aplicar ponteiro.", Tone.Info);
            };
            cadSlider.ValueChanged += delegate { settings.CadCrosshairPercent = cadSlider.Value * 5; UpdateCadValue(); crosshair.Sync(settings); };
            tip.SetToolTip(cadSwitch, "Linhas da mira passando do tamanho máximo do ponteiro do Windows, como o CURSORSIZE do AutoCAD. Aparecem no ponteiro normal e somem sobre textos, links e em jogos. Funcionam com o SensiSync aberto ou na bandeja, perto do relógio.");
            tip.SetToolTip(cadSlider, "Tamanho das linhas: de 5% da tela até a tela toda (100%, de ponta a ponta).");
            tip.SetToolTip(badgeSwitch, "Liga ou tira o iconezinho ao lado da seta nos temas (bandeira, moeda, engrenagem…). Desligado, a seta fica limpa e o tema aparece no \"Ocupado\".");
            tip.SetToolTip(motionDrop, "Uma animação a mais em qualquer estilo: ondas, reflexo, faíscas, brilho pulsando ou um ponto em órbita. Vale para a seta, a mãozinha e os ponteiros com seta.");
        }

        /// <summary>
        /// The page fills itself lazily the first time it is needed; later calls return at once,
        /// and later refreshes go through RefreshActive.
        /// </summary>
        public void EnsureLoaded()
        {
            if (loaded) return;
            loaded = true;
            Reload();
        }

        /// <summary>
        /// Ties one toggle to one PointerEffect, with the status text built from the given name and
        /// the new state.
        /// </summary>
        private void Bind(ToggleSwitch sw, PointerEffect effect, string name)
        {
            sw.CheckedChanged += delegate { Effect(() => PointerEffects.Set(effect, sw.Checked), name + ": " + (sw.Checked ? "ligado" : "desligado") + "."); };
        }

        /// <summary>
        /// Skipped while loading so LoadEffects setting the switches does not write values back,
        /// and skipped when the effects API failed to load; errors go to the status line instead of
        /// propagating.
        /// </summary>
        private void Effect(Action action, string message)
        {
            if (loading || !effectsAvailable) return;
            try { action(); status.Show(message, Tone.Success); }
            catch (Exception ex) { status.Show("Não foi possível mudar o efeito: " + ex.Message, Tone.Danger); }
        }

        /// <summary>
        /// Themed or motif styles that are not the current selection get their thumbnail from the
        /// style's own colour, glow and finish (shadow only for Solid) so they show their intended
        /// look; the selected style and plain styles follow the current controls through LookFor.
        /// </summary>
        private CursorLook GalleryLook(CursorStyle style)
        {
            if (!ReferenceEquals(gallery.Selected?.Style, style) && (style.Theme != CursorTheme.None || style.Motif != Motif.None))
                return new CursorLook { Style = style, Color = style.DefaultColor ?? swatches.Value, Glow = style.Glow,
                    Shadow = style.Finish == CursorFinish.Solid, Badge = badgeSwitch.Checked };
            return LookFor(style);
        }

        /// <summary>
        /// Applies the current colour, secondary, glow, shadow, motion and badge controls to any
        /// style.
        /// </summary>
        private CursorLook LookFor(CursorStyle style)
        {
            return new CursorLook { Style = style, Color = swatches.Value, Secondary = Secondary, Glow = glowSwitch.Checked,
                Shadow = shadowSwitch.Checked, Motion = Motion, Badge = badgeSwitch.Checked };
        }

        /// <summary>
        /// Resolution order is the role's own choice, then the Arrow choice, then the first style:
        /// with only Arrow mapped every role uses it, and with an empty map every role uses
        /// CursorArt.Styles[0].
        /// </summary>
        private CursorStyle MixStyle(CursorRole role)
        {
            CursorStyle s;
            return mix.TryGetValue(role, out s) ? s : (mix.TryGetValue(CursorRole.Arrow, out s) ? s : CursorArt.Styles[0]);
        }

        /// <summary>
        /// Like LookFor but per role, using the style's default colour when it has one and turning
        /// glow on if either the style or the switch asks for it.
        /// </summary>
        private CursorLook MixLook(CursorRole role)
        {
            var style = MixStyle(role);
            return new CursorLook { Style = style, Color = style.DefaultColor ?? swatches.Value, Secondary = Secondary,
                Glow = style.Glow || glowSwitch.Checked, Shadow = shadowSwitch.Checked, Motion = Motion, Badge = badgeSwitch.Checked };
        }

        /// <summary>
        /// Writes the same "Role=styleId;…" format the constructor parses, using each style's Id.
        /// </summary>
        private void SaveMix()
        {
            settings.CursorMix = string.Join(";", mix.Select(kv => kv.Key + "=" + kv.Value.Id));
        }

        private void ShowMixPicker(CursorRole role)
        {
            // Every thumbnail rendered for the menu is collected here so all of them can be
            // disposed with it.
            var images = new List<Image>();
            var menu = MixPicker(role, images);
            // Disposal is posted with BeginInvoke so it runs after the close has finished
            // processing, not inside the Closed event.
            menu.Closed += delegate { BeginInvoke((Action)(() => { menu.Dispose(); images.ForEach(i => i.Dispose()); })); };
            menu.Show(Cursor.Position);
        }

        /// <summary>
        /// Builds a header label, an "Igual ao Normal" reset for every role except Arrow (checked
        /// when the role has no own choice), a separator, and one submenu per category with a
        /// rendered thumbnail for each style.
        /// </summary>
        private ContextMenuStrip MixPicker(CursorRole role, List<Image> images)
        {
            var header = CursorSchemes.Label(role);
            var menu = new ContextMenuStrip { Renderer = new DarkMenuRenderer(), ShowImageMargin = true, Font = Theme.Ui(9.5f),
                ImageScalingSize = new Size(Theme.S(28), Theme.S(28)) };
            menu.Items.Add(new ToolStripLabel(header + ": de qual estilo?") { ForeColor = Theme.Accent, Font = Theme.Bold(8.5f) });
            if (role != CursorRole.Arrow)
            {
                var reset = new ToolStripMenuItem("Igual ao Normal") { ForeColor = Theme.Text, Checked = !mix.ContainsKey(role) };
                reset.Click += delegate { PickMix(role, null); };
                menu.Items.Add(reset);
            }
            menu.Items.Add(new ToolStripSeparator());
            foreach (var cat in CursorArt.Categories())
            {
                var sub = new ToolStripMenuItem(cat.Category) { ForeColor = Theme.Text };
                sub.DropDown.Renderer = new DarkMenuRenderer();
                sub.DropDown.ImageScalingSize = menu.ImageScalingSize;
                ((ToolStripDropDownMenu)sub.DropDown).ShowCheckMargin = false;
                foreach (var style in cat.Styles)
                {
                    // Thumbnails use the style's own defaults and always draw a shadow, regardless
                    // of the shadow switch, at the same size as ImageScalingSize.
                    var bmp = CursorArt.Render(new CursorLook { Style = style, Color = style.DefaultColor ?? swatches.Value,
                        Glow = style.Glow, Shadow = true, Badge = badgeSwitch.Checked }, role, Theme.S(28), 4, out _);
                    images.Add(bmp);
                    // A style is checked when it resolves for this role; for roles other than
                    // Arrow it must also be an explicit choice, so a style inherited from Arrow is
                    // not shown as checked.
                    var item = new ToolStripMenuItem(style.Name, bmp) { ForeColor = Theme.Text, Checked = ReferenceEquals(MixStyle(role), style) && (role == CursorRole.Arrow || mix.ContainsKey(role)) };
                    item.Click += delegate { PickMix(role, style); };
                    sub.DropDownItems.Add(item);
                }
                menu.Items.Add(sub);
            }
            return menu;
        }

        /// <summary>
        /// A null style removes the role's override so it follows Arrow again; the change is saved
        /// and previewed but not applied until ApplyAsync.
        /// </summary>
        private void PickMix(CursorRole role, CursorStyle style)
        {
            if (style == null) mix.Remove(role); else mix[role] = style;
            SaveMix();
            gallery.InvalidateLooks();
            OnSelection(false);
            var name = CursorSchemes.Label(role);
            status.Show(style == null ? name + ": igual ao Normal. Clique em Aplicar ponteiro para usar."
                : name + " do estilo \"" + style.Name + "\"" + (role == CursorRole.Arrow ? " (os ponteiros sem escolha seguem o Normal)" : "") + ". Clique em Aplicar ponteiro para usar.", Tone.Info);
        }

        /// <summary>
        /// Falls back to None when the dropdown has no CursorMotion tag selected.
        /// </summary>
        private CursorMotion Motion { get { return motionDrop.SelectedTag is CursorMotion motion ? motion : CursorMotion.None; } }

        private void UpdateCadValue()
        {
            // Step 20 reads as the whole screen; any other step shows its percent, e.g. step 9
            // reads "45% da tela".
            cadValue.Set(cadSlider.Value >= 20 ? "tela toda" : string.Format("{0}% da tela", cadSlider.Value * 5));
        }

        /// <summary>
        /// Maps the chip index to a colour; the automatic chip or no selection yields null, which
        /// the saved setting stores as 0.
        /// </summary>
        private Color? Secondary
        {
            get
            {
                switch (secondaryChips.Selected)
                {
                    case 1: return Color.Black;
                    case 2: return Color.White;
                    case 3: return customSecondary;
                    default: return null;
                }
            }
        }

        /// <summary>
        /// Rebuilds the gallery from the art categories and the installed schemes, selects the
        /// active item, and reads size and effects with loading raised; finally clears loading even
        /// if a step throws.
        /// </summary>
        private void Reload()
        {
            loading = true;
            try
            {
                List<CursorScheme> schemes = new List<CursorScheme>();
                // If the scheme listing fails, the installed-schemes category is still added, just
                // empty.
                try { schemes = CursorSchemes.Installed(); } catch { }
                var active = CursorSchemes.ActiveName();
                // Generated styles and the mix can only be active while the page's own scheme name
                // is the active one and the saved CursorStyle matches.
                bool ownActive = active.Equals(CursorSchemes.OwnSchemeName, StringComparison.OrdinalIgnoreCase);
                categories = CursorArt.Categories().Select(c => new GalleryItem { Category = c.Category, Members = c.Styles.Select(st =>
                    new GalleryItem { Style = st, Active = ownActive && settings.CursorStyle == st.Id }).ToList() }).ToList();
                categories.Add(new GalleryItem { Category = "Instalados no Windows", Members = schemes.Select(sc =>
                    new GalleryItem { Scheme = sc, Active = sc.Name.Equals(active, StringComparison.OrdinalIgnoreCase) }).ToList() });
                mixItem = new GalleryItem { IsMix = true, Active = ownActive && settings.CursorStyle == MixId };
                // allItems is flattened from the category members before the mix entry goes to the
                // head of categories, and the mix entry is appended on its own, so it appears once
                // in each list.
                allItems = categories.SelectMany(c => c.Members).Append(mixItem).ToList();
                categories.Insert(0, mixItem);
                ShowCategories();
                // allItems always holds at least the mix entry, so the fallback index never fails;
                // with nothing active, the first style of the first category is selected.
                gallery.Selected = allItems.FirstOrDefault(i => i.Active) ?? allItems[0];
                OnSelection(false);
                // The slider starts from the size step read from the system, and
                // PointerSizeChanged then syncs chips, label and preview.
                sizeSlider.Value = CursorSchemes.SizeStep();
                PointerSizeChanged();
                LoadEffects();
            }
            finally
            {
                loading = false;
            }
            // Undo is offered when there is a snapshot or a saved original to return to.
            undoBtn.Enabled = undo.Count > 0 || CursorSchemes.HasOriginal;
        }

        private void ShowCategories()
        {
            // The count covers only generated styles, not installed schemes or the mix entry.
            stylesCard.Subtitle = allItems.Count(i => i.Style != null) + " estilos · escolha um assunto";
            gallery.SetSections(new List<(string, List<GalleryItem>)> { ("ASSUNTOS", categories) });
        }

        /// <summary>
        /// Shows one category's members under a header with a back arrow; the gallery's BackClicked
        /// returns to ShowCategories.
        /// </summary>
        private void OpenCategory(GalleryItem category)
        {
            stylesCard.Subtitle = "escolha um estilo e clique em Aplicar";
            gallery.SetSections(new List<(string, List<GalleryItem>)>
                { ("←  TODOS OS ASSUNTOS   ·   " + category.Category.ToUpperInvariant(), category.Members) });
        }

        /// <summary>
        /// Runs inside Reload's loading window, so setting the switches here does not trigger
        /// Effect writes; a missing native library, entry point or Win32 failure disables the whole
        /// effects card instead.
        /// </summary>
        private void LoadEffects()
        {
            try
            {
                var state = PointerEffects.Read();
                effectsAvailable = true;
                // A trail count of 1 or less counts as off, and the slider then gets 7 rather than
                // the stored value.
                trailSwitch.Checked = state.Trails > 1;
                trailSlider.Value = state.Trails > 1 ? state.Trails : 7;
                fxShadow.Checked = state.Shadow;
                sonarSwitch.Checked = state.Sonar;
                vanishSwitch.Checked = state.Vanish;
                snapSwitch.Checked = state.SnapToDefault;
                clickLockSwitch.Checked = state.ClickLock;
                wheelSlider.Value = Math.Max(1, Math.Min(20, state.WheelLines));
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException || ex is System.ComponentModel.Win32Exception)
            {
                effectsAvailable = false;
                effectsCard.Subtitle = "disponível só no Windows";
                foreach (Control c in effectsCard.Controls) c.Enabled = false;
            }
            // Set directly so the wheel label is filled on both the success and the failure path.
            wheelValue.Set(wheelSlider.Value + (wheelSlider.Value == 1 ? " linha" : " linhas"));
        }

        /// <summary>
        /// userPicked is true only for gallery picks made by the user; then the style's own glow,
        /// finish and default colour are copied into the controls and a selection message is shown.
        /// </summary>
        private void OnSelection(bool userPicked)
        {
            var item = gallery.Selected;
            if (item == null) return;
            if (item.IsMix) { OnMixSelected(userPicked); return; }
            preview.HintText = "Clique num ponteiro para incluir ou manter o atual";
            bool isStyle = item.Style != null;
            customCard.Subtitle = item.Title;
            if (isStyle && userPicked)
            {
                // loading is raised while the defaults are copied so guarded handlers stay quiet,
                // and the gallery looks are invalidated once afterwards.
                loading = true;
                glowSwitch.Checked = item.Style.Glow;
                shadowSwitch.Checked = item.Style.Finish == CursorFinish.Solid;
                if (item.Style.DefaultColor != null) swatches.Value = item.Style.DefaultColor.Value;
                loading = false;
                gallery.InvalidateLooks();
            }
            // Colour controls need a style that uses colour; Windows schemes disable every look
            // control because they are applied as files.
            swatches.Enabled = colorLabel.Enabled = isStyle && item.Style.UsesColor;
            secondaryChips.Enabled = secondaryLabel.Enabled = isStyle && item.Style.UsesColor;
            glowSwitch.Enabled = shadowSwitch.Enabled = badgeSwitch.Enabled = isStyle;
            motionDrop.Enabled = motionLabel.Enabled = isStyle;
            // The crosshair style swaps the secondary-colour row for the crosshair row, which
            // occupies the same place in the layout.
            bool cad = isStyle && item.Style.Id == CrosshairGeometry.CadStyleId;
            secondaryLabel.Visible = secondaryChips.Visible = !cad;
            cadLabel.Visible = cadSwitch.Visible = cadSlider.Visible = cadValue.Visible = cad;
            // The subtitle's animated mark checks only the Arrow role.
            bool animated = isStyle && CursorArt.IsAnimated(LookFor(item.Style), CursorRole.Arrow);
            customCard.Subtitle = item.Title + (animated ? " · animado" : (isStyle ? "" : " · esquema do Windows"));
            if (isStyle)
            {
                preview.Animated = true;
                preview.IsAnimatedRole = role => CursorArt.IsAnimated(LookFor(item.Style), role);
                // The source calls LookFor on every render, so later control changes show after a
                // preview reset without rebuilding the source.
                preview.SetSource((role, size, frame) => CursorArt.Render(LookFor(item.Style), role, size, frame, out _));
            }
            else
            {
                preview.Animated = false;
                preview.SetSource((role, size, frame) =>
                {
                    // Scheme previews load the scheme's file for each role; a role with no file
                    // renders as null.
                    var file = item.Scheme.PathFor(role);
                    return file == null || file.Length == 0 ? null : CursorFiles.Load(file, size);
                });
            }
            if (userPicked)
                status.Show("\"" + item.Title + "\" selecionado. " + (animated ? "O ponteiro se mexe sozinho, mesmo com o app fechado. " : "") + (isStyle ? "" : "Cor e brilho não se aplicam a esquemas do Windows. ") + "Clique em Aplicar ponteiro para usar.", Tone.Info);
        }

        /// <summary>
        /// The mix enables every look control, shows the crosshair row when the Normal (Arrow)
        /// pointer resolves to the crosshair style, and counts only explicit role choices in the
        /// subtitle.
        /// </summary>
        private void OnMixSelected(bool userPicked)
        {
            preview.HintText = "Clique num ponteiro para escolher de qual estilo ele vem";
            bool cad = MixStyle(CursorRole.Arrow).Id == CrosshairGeometry.CadStyleId;
            swatches.Enabled = colorLabel.Enabled = secondaryChips.Enabled = secondaryLabel.Enabled = true;
            glowSwitch.Enabled = shadowSwitch.Enabled = badgeSwitch.Enabled = motionDrop.Enabled = motionLabel.Enabled = true;
            secondaryLabel.Visible = secondaryChips.Visible = !cad;
            cadLabel.Visible = cadSwitch.Visible = cadSlider.Visible = cadValue.Visible = cad;
            int count = mix.Count;
            customCard.Subtitle = "Montar o seu · " + (count == 0 ? "tudo igual ao Normal" : (count == 1 ? "1 ponteiro escolhido" : count + " ponteiros escolhidos"));
            preview.Animated = true;
            preview.IsAnimatedRole = role => CursorArt.IsAnimated(MixLook(role), role);
            preview.SetSource((role, size, frame) => CursorArt.Render(MixLook(role), role, size, frame, out _));
            if (userPicked) status.Show("Montar o seu: clique num ponteiro da prévia (Normal, Link, Texto…) e escolha de qual estilo ele vem. Os ponteiros que não aparecem na prévia seguem o Normal.", Tone.Info);
        }

        /// <summary>
        /// Only a selection with a generated Style resets the preview; the mix entry and Windows
        /// schemes are left as they are here.
        /// </summary>
        private void LookChanged()
        {
            gallery.InvalidateLooks();
            if (gallery.Selected?.Style != null) preview.Reset();
        }

        private void PointerSizeChanged()
        {
            var px = CursorPack.PixelsForStep(sizeSlider.Value);
            sizeValue.Set(string.Format("{0} px", px));
            // The previous loading value is restored rather than cleared, because this method also
            // runs inside Reload while loading is already true.
            bool prev = loading;
            loading = true;
            sizeChips.Selected = Array.IndexOf(SizeChipSteps, sizeSlider.Value);
            loading = prev;
            // The preview size is the step's pixel count multiplied by Theme.Scale.
            preview.CursorPixels = (int)(px * Theme.Scale);
            preview.Reset();
        }

        /// <summary>
        /// Ignores clicks while busy; every return path, including the early "no roles" return and
        /// any exception, passes through finally, which clears busy and refreshes the active marks.
        /// </summary>
        private async Task ApplyAsync()
        {
            var item = gallery.Selected;
            if (item == null || busy) return;
            SetBusy(true);
            try
            {
                var step = sizeSlider.Value;
                // The snapshot is taken before anything is written, so it can serve both as the
                // one-time original and as the undo entry.
                var before = CursorSchemes.Capture();
                var roles = rolesButton.Selected.ToList();
                if (roles.Count == 0) { status.Show("Escolha pelo menos um ponteiro em \"Aplicar em\".", Tone.Warning); return; }
                int px = CursorPack.PixelsForStep(step);
                int drawn = CursorPack.DrawnPixels(step, Theme.Scale);
                Log.Write(string.Format("Aplicar ponteiro \"{0}\", tamanho {1} px (na tela {2} px), {3} ponteiro(s): {4}",
                    item.Title, px, drawn, roles.Count, string.Join(",", roles)));
                string[] paths;
                var stilled = new List<CursorRole>();
                if (item.Style != null || item.IsMix)
                {
                    status.Show("Gerando os ponteiros…", Tone.Info);
                    // Looks for every role are computed on the UI thread into a dictionary, so the
                    // background build reads no controls.
                    var looks = Enum.GetValues(typeof(CursorRole)).Cast<CursorRole>().ToDictionary(r => r, r => item.IsMix ? MixLook(r) : LookFor(item.Style));
                    if (item.IsMix) Log.Write("Montar o seu: " + string.Join(", ", looks.Select(kv => string.Format("{0}={1}", kv.Key, kv.Value.Style.Id))));
                    var dir = System.IO.Path.Combine(CursorPack.Root, DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + (item.IsMix ? MixId : item.Style.Id));
                    Func<CursorRole, CursorLook> lookFor = r => looks[r];
                    // A file is checked against both the nominal pixel size and the size drawn on
                    // screen.
                    Func<string, bool?> windowsAccepts = file => CursorSchemes.WindowsAccepts(file, new[] { px, drawn });
                    var built = await Task.Run(() => CursorPack.Build(lookFor, step, dir, windowsAccepts, Theme.Scale));
                    paths = built.Paths;
                    built.Notes.ForEach(Log.Write);
                    // Only roles being applied are reported as having lost their animation.
                    stilled = built.Stilled.Where(role => roles.Contains(role)).ToList();
                    Log.Write("Arquivos gerados em " + dir);
                }
                else paths = item.Scheme.Paths;

                var current = CursorSchemes.CurrentPaths();
                var final = new string[CursorSchemes.RoleNames.Length];
                var changed = new string[final.Length];
                // Index i is treated as the CursorRole with that number; included roles take the
                // new path and the rest keep the current one, e.g. with only Arrow included, final
                // holds the new Arrow path plus the current paths, and changed holds only the
                // Arrow path.
                for (int i = 0; i < final.Length; i++)
                {
                    bool included = roles.Contains((CursorRole)i);
                    changed[i] = included && i < paths.Length ? paths[i] : null;
                    final[i] = included && i < paths.Length ? paths[i] : current[i];
                }
                // A Windows scheme keeps its own name only when it goes onto the whole set.
                // Partial applies and generated styles are always registered under "SensiSync".
                // Scheme Source 2 is used only for system schemes.
                bool wholeSet = rolesButton.All;
                var schemeName = wholeSet && item.Scheme != null ? item.Scheme.Name : CursorSchemes.OwnSchemeName;
                int schemeSource = wholeSet && item.Scheme != null ? (item.Scheme.IsSystem ? 2 : 1) : 1;
                // Only the changed paths are checked; a null result means the native check was
                // unavailable and is only logged, while any listed file aborts the apply before
                // anything is written.
                var bad = NativeOrNull(() => CursorSchemes.Unloadable(changed));
                if (bad != null && bad.Count > 0) throw new InvalidOperationException("O Windows não conseguiu abrir estes ponteiros: " + string.Join(", ", bad));
                Log.Write(bad == null ? "Verificação dos arquivos indisponível (fora do Windows)" : "Windows abriu todos os arquivos de ponteiro");
                // Passes the pre-apply snapshot before the scheme is registered or applied.
                CursorSchemes.SaveOriginalOnce(before);
                if (schemeName == CursorSchemes.OwnSchemeName) CursorSchemes.Register(schemeName, final);
                CursorSchemes.Apply(schemeName, final, schemeSource);
                CursorSchemes.SetSizeStep(step);
                // Recording the previous CursorStyle lets Undo put the setting back along with the
                // files.
                before.Style = settings.CursorStyle;
                undo.Push(before);
                Log.Write("Registro atualizado (HKCU\\Control Panel\\Cursors)");
                // Generated styles store their Id, the mix stores MixId, and Windows schemes store
                // an empty string.
                settings.CursorStyle = item.Style != null ? item.Style.Id : (item.IsMix ? MixId : "");
                if (item.Style != null || item.IsMix)
                {
                    // Look settings are saved only for generated styles and the mix; applying a
                    // scheme leaves them as they were.
                    settings.CursorColor = swatches.Value.ToArgb();
                    settings.CursorSecondary = Secondary?.ToArgb() ?? 0;
                    settings.CursorGlow = glowSwitch.Checked;
                    settings.CursorShadow = shadowSwitch.Checked;
                    settings.CursorMotion = Motion.ToString();
                }
                List<CursorRole> nudged = null;
                // A failed system reload does not fail the apply: every applied role is reported
                // as changing only after signing out and back in.
                try { CursorSchemes.Reload(); Log.Write("Windows recarregou os ponteiros (SPI_SETCURSORS)"); }
                catch (Exception ex)
                {
                    Log.Write("SPI_SETCURSORS falhou: " + ex.Message);
                    nudged = roles;
                }
                // Cleanup receives every file still referenced by an undo snapshot.
                CursorPack.Cleanup(6, undo.SelectMany(u => u.Files));
                // The target reads as all pointers, the single role's label in lower case, or a
                // count of roles.
                var msg = string.Format("\"{0}\" aplicado em {1} ({2} px).", item.Title, rolesButton.All ? "todos os ponteiros" : (roles.Count == 1 ? CursorSchemes.Label(roles[0]).ToLowerInvariant() : roles.Count + " ponteiros"), px);
                if (stilled.Count > 0) msg += (stilled.Count == 1
                    ? " O Windows deste PC não aceitou a animação do ponteiro \"" + CursorSchemes.Label(stilled[0]) + "\", que ficou sem animação."
                    : string.Format(" O Windows deste PC não aceitou a animação de {0} ponteiros, que ficaram sem animação.", stilled.Count));
                if (nudged != null && nudged.Count > 0) msg += nudged.Count == roles.Count
                    ? " O Windows não trocou o ponteiro agora: a mudança vale depois de sair e entrar de novo na conta."
                    : string.Format(" {0} ponteiro(s) só mudam depois de sair e entrar de novo na conta do Windows.", nudged.Count);
                // Any role that lost its animation or did not switch at once turns the result into
                // a warning.
                status.Show(msg, (stilled.Count > 0 || (nudged != null && nudged.Count > 0)) ? Tone.Warning : Tone.Success);
            }
            catch (Exception ex)
            {
                // Errors are logged in full, shown on the status line, and shown in a dialog that
                // points to the log file.
                Log.Write("ERRO ao aplicar ponteiro: " + ex);
                status.Show("Não foi possível aplicar o ponteiro: " + ex.Message, Tone.Danger);
                MessageBox.Show(FindForm(), "Não foi possível aplicar o ponteiro.\n\n" + ex.Message + "\n\nDetalhes para enviar ao suporte:\n" + Log.FilePath, "SensiSync", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            finally
            {
                SetBusy(false);
                RefreshActive();
            }
        }

        /// <summary>
        /// Turns a missing native library or entry point into null so callers can treat the check
        /// as unavailable; any other exception still propagates.
        /// </summary>
        private static T NativeOrNull<T>(Func<T> call) where T : class
        {
            try { return call(); } catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { return null; }
        }

        private static int? NativeOrNull(Func<int?> call)
        {
            try { return call(); } catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException) { return null; }
        }

        /// <summary>
        /// Pops the newest snapshot and restores its CursorStyle setting; with an empty stack it
        /// offers, after confirmation, the original saved before the first change, and that path
        /// leaves settings.CursorStyle untouched.
        /// </summary>
        private void Undo()
        {
            try
            {
                if (undo.Count > 0) { var last = undo.Pop(); CursorSchemes.Restore(last); settings.CursorStyle = last.Style; }
                else if (CursorSchemes.HasOriginal)
                {
                    if (MessageBox.Show(FindForm(), "Voltar ao ponteiro que você usava antes do SensiSync?", "SensiSync", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
                    CursorSchemes.Restore(CursorSchemes.LoadOriginal());
                }
                else return;
                CursorSchemes.Reload();
                Log.Write("Ponteiro restaurado (desfazer)");
                status.Show("Ponteiro restaurado.", Tone.Success);
            }
            catch (Exception ex)
            {
                Log.Write("ERRO ao desfazer: " + ex);
                status.Show("Não foi possível restaurar: " + ex.Message, Tone.Danger);
            }
            RefreshActive();
        }

        /// <summary>
        /// Follows the same capture, save-original and push order as ApplyAsync, then resets the
        /// size to step 1; a failure before the push leaves the undo stack unchanged.
        /// </summary>
        private void RestoreWindowsDefault()
        {
            try
            {
                var before = CursorSchemes.Capture();
                CursorSchemes.SaveOriginalOnce(before);
                CursorSchemes.ApplyWindowsDefault();
                CursorSchemes.SetSizeStep(1);
                before.Style = settings.CursorStyle;
                undo.Push(before);
                CursorSchemes.Reload();
                Log.Write("Ponteiro padrão do Windows restaurado");
                status.Show("Ponteiro padrão do Windows restaurado.", Tone.Success);
            }
            catch (Exception ex)
            {
                Log.Write("ERRO ao restaurar padrão: " + ex);
                status.Show("Não foi possível restaurar: " + ex.Message, Tone.Danger);
            }
            RefreshActive();
        }

        /// <summary>
        /// Setting Checked runs the switch handler, which saves the setting, syncs the overlay and
        /// shows the off message.
        /// </summary>
        public void CrosshairTurnedOff() { cadSwitch.Checked = false; }

        /// <summary>
        /// Recomputes each item's Active flag with the same rules as Reload, re-reads the size
        /// step, and reselects the previous item so the user's selection survives an apply or undo.
        /// </summary>
        private void RefreshActive()
        {
            crosshair.Sync(settings);
            var sel = gallery.Selected;
            var active = CursorSchemes.ActiveName();
            bool ownActive = active.Equals(CursorSchemes.OwnSchemeName, StringComparison.OrdinalIgnoreCase);
            foreach (var i in allItems)
                i.Active = i.IsMix ? ownActive && settings.CursorStyle == MixId
                    : i.Style != null ? ownActive && settings.CursorStyle == i.Style.Id
                    : i.Scheme.Name.Equals(active, StringComparison.OrdinalIgnoreCase);
            // The slider is set with loading raised, and PointerSizeChanged is then called
            // directly so chips, label and preview follow the new step.
            loading = true;
            sizeSlider.Value = CursorSchemes.SizeStep();
            loading = false;
            PointerSizeChanged();
            gallery.Invalidate();
            undoBtn.Enabled = !busy && (undo.Count > 0 || CursorSchemes.HasOriginal);
            if (sel != null) gallery.Selected = sel;
        }

        /// <summary>
        /// Locks apply and default while building; undo is re-enabled only when there is something
        /// to restore.
        /// </summary>
        private void SetBusy(bool on)
        {
            busy = on;
            applyBtn.Enabled = defaultBtn.Enabled = !on;
            undoBtn.Enabled = !on && (undo.Count > 0 || CursorSchemes.HasOriginal);
            applyBtn.Text = on ? "Gerando…" : "Aplicar ponteiro";
            UseWaitCursor = on;
        }

        protected override void OnResize(EventArgs e) { base.OnResize(e); DoLayout(); }

        /// <summary>
        /// Splits the page into a left column (58% of the width left after margins and gap) holding
        /// the styles card above a fixed-height effects card, and a right column for the customize
        /// card; e.g. with Width 1000 and margins plus gap totalling 60, the left column is 940 ×
        /// 0.58 = 545.
        /// </summary>
        private void DoLayout()
        {
            if (Width == 0 || Height == 0) return;
            int margin = Theme.S(22), gap = Theme.S(16), inner = Theme.S(22);
            int leftW = (int)((Width - margin * 2 - gap) * 0.58);
            int effectsH = Theme.S(236);
            // The styles card takes the height left above the effects card but never less than
            // Theme.S(200).
            int topH = Math.Max(Theme.S(200), Height - effectsH - gap);
            stylesCard.SetBounds(margin, 0, leftW, topH);
            effectsCard.SetBounds(margin, topH + gap, leftW, effectsH);
            customCard.SetBounds(margin + leftW + gap, 0, Width - margin * 2 - leftW - gap, Height);
            gallery.SetBounds(Theme.S(8), Theme.S(52), leftW - Theme.S(16), topH - Theme.S(60));

            // The customize card is laid out from the bottom up: buttons, motion and roles row,
            // switches, size slider, size row, secondary or crosshair row, swatches, and finally
            // the preview filling what remains at the top.
            int cw = customCard.Width, w = cw - inner * 2;
            int btnY = customCard.Height - Theme.S(56);
            applyBtn.Location = new Point(inner, btnY);
            undoBtn.Location = new Point(applyBtn.Right + Theme.S(10), btnY);
            defaultBtn.Location = new Point(undoBtn.Right + Theme.S(6), btnY);
            int rowY = btnY - Theme.S(48);
            int halfW = (w - Theme.S(10)) / 2;
            motionLabel.SetBounds(inner + Theme.S(2), rowY - Theme.S(20), halfW, Theme.S(16));
            motionDrop.SetBounds(inner, rowY, halfW, Theme.S(36));
            rolesLabel.SetBounds(inner + halfW + Theme.S(12), rowY - Theme.S(20), halfW, Theme.S(16));
            rolesButton.SetBounds(inner + halfW + Theme.S(10), rowY, w - halfW - Theme.S(10), Theme.S(36));
            int switchY = rowY - Theme.S(20) - Theme.S(36);
            glowSwitch.Location = new Point(inner, switchY);
            shadowSwitch.Location = new Point(glowSwitch.Right + Theme.S(18), switchY);
            badgeSwitch.Location = new Point(shadowSwitch.Right + Theme.S(18), switchY);
            int sizeSliderY = switchY - Theme.S(34);
            sizeSlider.SetBounds(inner - Theme.S(6), sizeSliderY, w + Theme.S(12), Theme.S(28));
            int sizeRowY = sizeSliderY - Theme.S(32);
            sizeLabel.SetBounds(inner + Theme.S(2), sizeRowY, Theme.S(70), Theme.S(30));
            sizeChips.SetBounds(inner + Theme.S(74), sizeRowY, Math.Max(Theme.S(120), w - Theme.S(74) - Theme.S(84)), Theme.S(30));
            sizeValue.SetBounds(cw - inner - Theme.S(84), sizeRowY, Theme.S(84), Theme.S(30));
            int secondaryY = sizeRowY - Theme.S(40);
            secondaryChips.SetBounds(inner, secondaryY, w, Theme.S(30));
            secondaryLabel.SetBounds(inner + Theme.S(2), secondaryY - Theme.S(20), Theme.S(160), Theme.S(16));
            cadLabel.SetBounds(inner + Theme.S(2), secondaryY - Theme.S(20), w, Theme.S(16));
            cadSwitch.Location = new Point(inner, secondaryY + Theme.S(2));
            cadValue.SetBounds(cw - inner - Theme.S(96), secondaryY, Theme.S(96), Theme.S(30));
            cadSlider.SetBounds(cadSwitch.Right + Theme.S(6), secondaryY + Theme.S(1), cadValue.Left - cadSwitch.Right - Theme.S(10), Theme.S(28));
            int swatchRowH = Theme.S(66);
            int swatchY = secondaryY - Theme.S(30) - swatchRowH;
            swatches.SetBounds(inner - Theme.S(4), swatchY, w + Theme.S(8), swatchRowH);
            colorLabel.SetBounds(inner + Theme.S(2), swatchY - Theme.S(20), Theme.S(120), Theme.S(16));
            int prevY = Theme.S(52);
            // The preview keeps at least Theme.S(90) height even when the card is too short for
            // the rows below it.
            preview.SetBounds(Theme.S(16), prevY, cw - Theme.S(32), Math.Max(Theme.S(90), swatchY - Theme.S(28) - prevY));

            // The effects card uses two columns, each half of the inner width, with switch rows at
            // fixed offsets and the wheel row below them.
            int fw = (effectsCard.Width - inner * 2) / 2;
            trailSwitch.Location = new Point(inner, Theme.S(54));
            trailSlider.SetBounds(trailSwitch.Right + Theme.S(10), Theme.S(54), Math.Max(Theme.S(60), fw - trailSwitch.Width - Theme.S(24)), Theme.S(30));
            sonarSwitch.Location = new Point(inner + fw, Theme.S(54));
            fxShadow.Location = new Point(inner, Theme.S(92));
            vanishSwitch.Location = new Point(inner + fw, Theme.S(92));
            snapSwitch.Location = new Point(inner, Theme.S(130));
            clickLockSwitch.Location = new Point(inner + fw, Theme.S(130));
            wheelLabel.SetBounds(inner, Theme.S(176), Theme.S(150), Theme.S(24));
            wheelValue.SetBounds(effectsCard.Width - inner - Theme.S(80), Theme.S(176), Theme.S(80), Theme.S(24));
            wheelSlider.SetBounds(inner + Theme.S(150), Theme.S(174), effectsCard.Width - inner * 2 - Theme.S(150) - Theme.S(92), Theme.S(40));
        }
    }
}
