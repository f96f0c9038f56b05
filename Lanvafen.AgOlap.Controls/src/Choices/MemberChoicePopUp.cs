using System;
using System.Linq;
using Lanvafen.AgOlap.Controls.General;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Text box of a member choice: its button opens a MemberChoiceControl with the members of
    /// SelectedSet chosen, and OK makes the new choice SelectedSet.
    /// </summary>
    public class MemberChoicePopUp : OlapChoiceControlBase
    {
        private MemberChoiceControl m_ChoiceControl;
        private string m_SelectedSet;

        public string Connection { get; set; }

        public string ACubeName { get; set; }

        public string ASubCube { get; set; }

        public string AHierarchyName { get; set; }

        /// <summary>
        /// The chosen MDX set; the text box shows it until a choice names its members.
        /// </summary>
        public string SelectedSet
        {
            get { return m_SelectedSet; }
            set
            {
                m_SelectedSet = value;
                Text = value;
            }
        }

        /// <summary>
        /// Raised when the member choice starts or ends loading.
        /// </summary>
        public event EventHandler IsBusyChanged;

        protected override void OnBeforePopUp()
        {
            base.OnBeforePopUp();

            if (m_ChoiceControl == null)
            {
                m_ChoiceControl = new MemberChoiceControl { MultiSelect = true, UseContextMenu = true };
                m_ChoiceControl.SelectionChanged += m_ChoiceControl_SelectionChanged;
                m_ChoiceControl.IsBusyChanged += m_ChoiceControl_IsBusyChanged;
                ContentControl = m_ChoiceControl;
            }
            Header = AHierarchyName;

            m_ChoiceControl.Connection = Connection;
            m_ChoiceControl.CubeName = ACubeName;
            m_ChoiceControl.SubCube = ASubCube;
            m_ChoiceControl.HierarchyUniqueName = AHierarchyName;
            m_ChoiceControl.OlapDataLoader = OlapDataLoader;
            m_ChoiceControl.LogManager = LogManager;
            // Opens with the applied choice; what was chosen and cancelled is dropped.
            m_ChoiceControl.InitializeAndSelect(SelectedSet);
            UpdateButtonsState();
        }

        public override void Dispose(bool disposing)
        {
            if (m_ChoiceControl != null)
            {
                m_ChoiceControl.SelectionChanged -= m_ChoiceControl_SelectionChanged;
                m_ChoiceControl.IsBusyChanged -= m_ChoiceControl_IsBusyChanged;
            }
            m_ChoiceControl = null;
            ContentControl = null;
        }

        private void m_ChoiceControl_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtonsState();
        }

        private void m_ChoiceControl_IsBusyChanged(object sender, EventArgs e)
        {
            var handler = IsBusyChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        protected override void ApplySelection()
        {
            m_SelectedSet = m_ChoiceControl.SelectedSet;
            Text = string.Join(", ", m_ChoiceControl.SelectedInfo.Select(s => s.Caption));
            ToolTipString = new ToolTipObject { Text = m_SelectedSet, Caption = Text };
            base.ApplySelection();
        }
    }
}
