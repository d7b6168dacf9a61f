namespace SensiSync.Core;

internal static partial class CursorArt
{
    /// <summary>
    /// Private to CursorArt, so these values never leave that class. Body, Glow, Overlay and
    /// Fill are other names for the layers Render draws: an outlined body, a lit detail drawn
    /// over the art in order, an effect on top of everything, and an effect behind the art.
    /// </summary>
    private enum Part { Shape, Dim, Accent, Line, Dot, FxBack, Fx, Body = Shape, Glow = Dot, Overlay = Fx, Fill = FxBack }
}
