/*
 * Reports a hierarchy that could not be found; Message is rebuilt on each read by formatting the
 * localized template with the stored hierarchy name as argument {0}.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL.CustomException
{
    using System;

    public class NotFoundHierarchyException : Exception
    {
        private readonly string _hierarchy;

        public NotFoundHierarchyException(string hierarchy)
        {
            _hierarchy = hierarchy;
        }

        public override string Message
        {
            get
            {
                return string.Format(ControlLocalization.ExceptionNotFoundHierarchyException, _hierarchy);
            }
        }
    }
}
