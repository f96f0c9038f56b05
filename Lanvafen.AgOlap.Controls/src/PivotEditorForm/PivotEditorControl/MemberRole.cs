using System;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl
{
    /// <summary>
    /// Задает роль члена 
    /// </summary>
    [Flags]
    public enum MemberRole : int
    {
        /// <summary>
        /// Указывает, что член отвечает за себя.
        /// </summary>
        Self = 0x0001,

        /// <summary>
        /// Указывает, что член отвечает за детей.
        /// </summary>
        Children = 0x0002
    }
}
