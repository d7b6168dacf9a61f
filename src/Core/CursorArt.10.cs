namespace SensiSync.Core;

internal static partial class CursorArt
{
    /// <summary>
    /// Private to CursorArt, so these values never leave that class.
    /// </summary>
    private enum Part { Shape, Dim, Accent, Line, Dot, FxBack, Fx }
}
