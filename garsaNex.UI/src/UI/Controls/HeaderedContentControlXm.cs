namespace garsaNex.UI.Controls
{
    /// <summary>
    /// The later name of HeaderedContentControl: the same content control with a header.
    /// </summary>
    public class HeaderedContentControlXm : HeaderedContentControl
    {
    }
}
