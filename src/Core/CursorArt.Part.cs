namespace SensiSync.Core;

internal static partial class CursorArt
{
    /// <summary>
    /// Private to CursorArt, so these values never leave that class. They are the layers Render
    /// draws: outlined body parts (Shape, Dim, Accent), details drawn over the art in order (Line,
    /// Dot), an effect on top of everything (Fx) and an effect behind the art (FxBack).
    /// </summary>
    private enum Part { Shape, Dim, Accent, Line, Dot, FxBack, Fx }
}
