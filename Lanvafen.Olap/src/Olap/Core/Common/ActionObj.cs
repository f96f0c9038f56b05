namespace Lanvafen.Olap.Core.Common
{
    /// <summary>
    /// An action of the cube on a cell (a row of MDSCHEMA_ACTIONS): ActionType is the server's
    /// action kind (URL, rowset, drill-through...), Content what the action runs or opens.
    /// </summary>
    public class ActionObj
    {
        public string Name { get; set; }

        public string Caption { get; set; }

        public int ActionType { get; set; }

        public string Content { get; set; }
    }
}
