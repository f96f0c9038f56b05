/*
 * Drop-down text box for picking a measure. On each opening, OnBeforePopUp builds the
 * MeasureChoiceCtrl if there is none yet, copies the connection, cube, sub-cube, loader and log
 * manager into it, and initializes it again. Selection changes only refresh the window buttons.
 * ApplySelection writes the measure's caption into Text and its unique name into the tooltip.
 * Dispose unhooks the control and drops it, so the next opening creates a fresh one.
 */
using System;
using Lanvafen.AgOlap.Controls.General;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Text box of a measure choice: its button opens a MeasureChoiceCtrl over the cube, and OK
    /// shows the selected measure.
    /// </summary>
    public class MeasureChoicePopUp : OlapChoiceControlBase
    {
        private MeasureChoiceCtrl m_ChoiceControl;

        public string Connection { get; set; }

        public string ACubeName { get; set; }

        public string ASubCube { get; set; }

        protected override void OnBeforePopUp()
        {
            base.OnBeforePopUp();

            // The control is made and its event hooked only once, so later openings reuse it
            // without adding the handler twice.
            if (m_ChoiceControl == null)
            {
                m_ChoiceControl = new MeasureChoiceCtrl();
                m_ChoiceControl.SelectionChanged += m_ChoiceControl_SelectionChanged;
                ContentControl = m_ChoiceControl;
            }
            Header = ACubeName;

            m_ChoiceControl.Connection = Connection;
            m_ChoiceControl.CubeName = ACubeName;
            m_ChoiceControl.SubCube = ASubCube;
            m_ChoiceControl.OlapDataLoader = OlapDataLoader;
            m_ChoiceControl.LogManager = LogManager;
            // It runs on every opening, so the list reflects the current property values.
            m_ChoiceControl.Initialize();
            UpdateButtonsState();
        }

        public override void Dispose(bool disposing)
        {
            if (m_ChoiceControl != null)
            {
                m_ChoiceControl.SelectionChanged -= m_ChoiceControl_SelectionChanged;
            }
            m_ChoiceControl = null;
            ContentControl = null;
        }

        private void m_ChoiceControl_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtonsState();
        }

        protected override void ApplySelection()
        {
            var measure = m_ChoiceControl.SelectedInfo;
            // With no measure selected, Text and the tooltip text both become empty.
            Text = measure == null ? string.Empty : measure.Caption;
            ToolTipString = new ToolTipObject { Text = measure == null ? string.Empty : measure.UniqueName, Caption = Text };
            base.ApplySelection();
        }
    }
}
