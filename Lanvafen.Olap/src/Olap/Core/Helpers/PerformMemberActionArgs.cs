using System;
using System.Collections.Generic;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Helpers
{
    /// <summary>
    /// A drill action that the grid asks for: the member, the axis it stands on (0 columns, 1 rows),
    /// the action, and the member's ancestors in the grid's header tree.
    /// </summary>
    public class PerformMemberActionArgs : EventArgs
    {
        public MemberInfo Member { get; set; }

        public int Axis { get; set; }

        public MemberActionType Action { get; set; }

        public List<MemberInfo> Ancestors { get; set; }
    }
}
