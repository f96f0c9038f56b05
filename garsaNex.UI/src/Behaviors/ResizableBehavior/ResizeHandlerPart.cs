using System;

namespace garsaNex.Behaviors.ResizableBehavior
{
    /// <summary>
    /// The edges a resize handle moves; a corner is the union of its two edges.
    /// </summary>
    [Flags]
    public enum ResizeHandlerPart
    {
        Undefined = 0,
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        TopLeft = Top | Left,
        TopRight = Top | Right,
        BottomLeft = Bottom | Left,
        BottomRight = Bottom | Right
    }
}
