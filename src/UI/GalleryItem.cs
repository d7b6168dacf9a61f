using System.Collections.Generic;
using System.Linq;
using SensiSync.Core;

namespace SensiSync.UI
{
    /// <summary>
    /// Um item da galeria: um estilo, um esquema, um grupo de estilos ou o cartão de montar o seu.
    /// </summary>
    internal sealed class GalleryItem
    {
        /// <summary>O estilo de cursor deste item, ou null.</summary>
        public CursorStyle Style { get; set; }
        /// <summary>Um esquema inteiro (Windows, CAD, instalado), ou "Montar o seu".</summary>
        public CursorScheme Scheme { get; set; }
        /// <summary>Título do grupo de um estilo (Cartoon, Dynamic...), ou null.</summary>
        public string Category { get; set; }
        /// <summary>Estilos reunidos num grupo.</summary>
        public List<GalleryItem> Members { get; set; }
        /// <summary>O cartão de montar o seu: escolhe um estilo para cada ponteiro.</summary>
        public bool IsMix { get; set; }
        /// <summary>O que está valendo; um grupo vale se algum dos seus estilos vale.</summary>
        public bool Active
        {
            // A group's state comes from its members. A value set on a group is stored but ignored
            // while Members is non-null.
            get => Members != null ? Members.Any(m => m.Active) : active;
            set => active = value;
        }
        bool active;

        /// <summary>
        /// Precedence: mix card, then group, then style, then scheme. An item with none of these
        /// reaches Scheme.Display on null.
        /// </summary>
        public string Title => IsMix ? "Montar o seu" : Category ?? Style?.Name ?? Scheme.Display;
        public string Subtitle
        {
            get
            {
                if (!IsMix)
                {
                    // A Category item must also carry Members.
                    if (Category != null) return $"{Members.Count} {(Members.Count == 1 ? "estilo" : "estilos")}";
                    if (Style != null)
                        return Style.Hint != null && Style.Motif != Motif.None
                            ? char.ToUpper(Style.Hint[0]) + Style.Hint.Substring(1)
                            : Style.Hint != null ? "Estilo " + Style.Hint
                            : Style.Theme == CursorTheme.None ? "Personalizável" : "Tema animado";
                    return Scheme.IsSystem ? "Windows" : "Instalado";
                }
                return "um estilo por ponteiro";
            }
        }
    }
}
