namespace Lanvafen.Olap.Core.Types
{
    public enum SelectStates
    {
        Selected_Self,
        Include,
        Selected = Selected_Self
    }
}
