namespace Lanvafen.AgOlap.Controls.MdxDesigner
{
    /// <summary>
    /// A command (move up, move down, remove) run on an item of a designer area.
    /// </summary>
    public class AreaItemCommandArgs : AreaItemArgs
    {
        public AreaItemCommandArgs(AreaItemControl itemControl, AreaItemCommand command)
            : base(itemControl)
        {
            Command = command;
        }

        public AreaItemCommand Command { get; private set; }
    }
}
