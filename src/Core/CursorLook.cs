using System.Drawing;

namespace SensiSync.Core
{
    sealed class CursorStyle
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public ArrowShape Shape { get; set; }
        public CursorFinish Finish { get; set; }
        public bool Glow { get; set; }
        public CursorTheme Theme { get; set; }
        /// <summary>Cor do layout padrão. Null = primária do tema (ou o branco de fábrica nos temas fixos).</summary>
        public Color? DefaultColor { get; set; }
        /// <summary>Verificado por gradiente: acrescenta <see cref="CursorLook.Secondary"/> ao lado da cor do acento.</summary>
        public bool UsesColor { get; set; } = true;
        /// <summary>Cor em que o layout padrão assenta nas duas finalizações (Preto/Branco de borda). Null: não dá para reproduzir.</summary>
        public Color? BaseColor { get; set; }
        /// <summary>Descrição curta do ponteiro, para quem ainda não distingue os estilos só pelo próprio clique.</summary>
        public string Hint { get; set; }
        public Motif Motif { get; set; }
        public string Category { get; set; }
    }

    sealed class CursorLook
    {
        public CursorStyle Style { get; set; }
        public Color Color { get; set; }
        /// <summary>Acento extra (preenchimento de estilos bicolores); null quando não se aplica.</summary>
        public Color? Secondary { get; set; }
        public bool Glow { get; set; }
        public bool Badge { get; set; } = true;
        public bool Shadow { get; set; }
        public CursorMotion Motion { get; set; }

        /// <summary>Chave estável dos arquivos gerados (.cur/.ani), cobre ponteiros, formas e cores.</summary>
        public string Key
        {
            get
            {
                // For example, style "cad", Color.Red, no secondary, glow and badge on, shadow
                // off, motion 0 gives "cad-FFFF0000-00000000-101-0". A null Secondary is written
                // as 00000000. Shape, finish and other style fields enter only through Style.Id.
                // Style must be set before reading Key.
                return string.Format("{0}-{1:X8}-{2:X8}-{3}{4}{5}-{6}",
                    Style.Id, Color.ToArgb(), Secondary.HasValue ? Secondary.GetValueOrDefault().ToArgb() : 0,
                    Glow ? 1 : 0, Shadow ? 1 : 0, Badge ? 1 : 0, (int)Motion);
            }
        }
    }
}
