/*
 * Lets the user pick a hierarchy of a cube dimension in the modal dialog of the base choice
 * control. On the first opening, OnBeforePopUp creates the inner HierarchyChoiceCtrl, subscribes
 * to its events and installs it. On every opening it passes the data loader on. While NeedReload
 * is true, it also copies Connection, ACubeName and DimensionUniqueName to the inner control,
 * checks them and initializes the control. A selection can be applied from the dialog result or
 * from the inner control's ApplySelection event; either way the hierarchy's caption is shown,
 * HierarchySelected is raised, and then the base class closes the window. Dispose unsubscribes and
 * drops the inner control.
 */
using System;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;


namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Контрол выбора уровня.
    /// </summary>
    public class HierarchyChoicePopUp : OlapChoiceControlBase
    {
        /// <summary>
        /// Null before the first opening and again after Dispose. ChoiceControl returns this field
        /// unchanged and never creates the control.
        /// </summary>
        private HierarchyChoiceCtrl m_ChoiceControl;

        /// <summary>
        /// Контрол выбора уровня.
        /// </summary>
        protected HierarchyChoiceCtrl ChoiceControl
        {
            get
            {
                return m_ChoiceControl;
            }
        }

        public string Connection { get; set; }

        /// <summary>
        /// Passed to the inner control as its CubeName and reported as CubeName in
        /// HierarchyEventArgs.
        /// </summary>
        public string ACubeName { get; set; }

        public string CubeName { get; set; }

        public string DimensionUniqueName { get; set; }

        private string hierarchyName;
        public string HierarchyName
        {
            get { return hierarchyName; }
            set
            {
                // Setting this also overwrites the displayed text, so the property and the text
                // box show the same value.
                hierarchyName = value;
                Text = value;
            }
        }

        public event EventHandler<HierarchyEventArgs> HierarchySelected;
        protected void OnHierarchySelected()
        {
            // The args carry the inner control's current SelectedInfo, which is null when nothing
            // is selected.
            HierarchySelected?.Invoke(this, new HierarchyEventArgs(){CubeName = ACubeName, DimensionUniqueName = DimensionUniqueName, HierarchyInfo= m_ChoiceControl.SelectedInfo});
        }

        /// <summary>
        /// Starts true, so the first opening validates and initializes; after a successful
        /// Initialize it stays false until a caller resets it.
        /// </summary>
        public bool NeedReload = true;

        protected override void OnBeforePopUp()
        {
            base.OnBeforePopUp();

            // The control is created and subscribed only once; later openings reuse it together
            // with its handlers.
            if (m_ChoiceControl == null)
            {
                m_ChoiceControl = GetChoiceControl();

                m_ChoiceControl.ApplySelection += m_ChoiceControl_ApplySelection;
                m_ChoiceControl.SelectedItemChanged += m_ChoiceControl_SelectedItemChanged;
                ContentControl = m_ChoiceControl;
                Header = Localization.HierarchyChoice_Caption + "...";
            }
            UpdateButtonsState();

            // A null loader leaves whatever loader the inner control already has.
            if (OlapDataLoader != null)
            {
                m_ChoiceControl.OlapDataLoader = OlapDataLoader;
            }

            if (NeedReload)
            {
                m_ChoiceControl.Connection = Connection;
                m_ChoiceControl.CubeName = ACubeName;
                m_ChoiceControl.DimensionUniqueName = DimensionUniqueName;
                // Example: if only ACubeName is empty, the joined text is a line break, the cube
                // message and another line break, and trimming leaves only the cube message. If
                // Connection and DimensionUniqueName are both empty, their messages end up
                // separated by an empty line.
                if (string.IsNullOrEmpty(Connection) || string.IsNullOrEmpty(ACubeName) || string.IsNullOrEmpty(DimensionUniqueName))
                {
                    string connectionErr = String.IsNullOrEmpty(Connection) ? String.Format(Localization.ControlPropertyNotInitialized_Message, Localization.Connection_PropertyDesc): String.Empty;
                    string cubeItemErr = String.IsNullOrEmpty(ACubeName) ? String.Format(Localization.ControlPropertyNotInitialized_Message, Localization.CubeName_PropertyDesc) : String.Empty;
                    string dimensionItemErr = String.IsNullOrEmpty(DimensionUniqueName) ? String.Format(Localization.ControlPropertyNotInitialized_Message, Localization.DimensionUniqueName_PropertyDesc) : String.Empty;

                    string error = connectionErr + "\r\n" + cubeItemErr + "\r\n" + dimensionItemErr;
                    error = error.TrimStart("\r\n".ToCharArray()).TrimEnd("\r\n".ToCharArray());
                    LogManager.LogError(this, error);
                    // ShowDialog catches this exception and returns without creating a window. The
                    // properties have already been copied and NeedReload stays true, so the next
                    // opening checks them again.
                    throw new ArgumentException(error);
                }
                
                m_ChoiceControl.Initialize();
                NeedReload = false;
            }
            else
            {
                ContentControl = m_ChoiceControl;
            }
        }

        /// <summary>
        /// Detaches the handlers and clears both references without disposing the inner control; a
        /// later OnBeforePopUp then creates and subscribes a new one.
        /// </summary>
        public override void Dispose(bool disposing)
        {
            if (m_ChoiceControl != null)
            {
                m_ChoiceControl.ApplySelection -= m_ChoiceControl_ApplySelection;
                m_ChoiceControl.SelectedItemChanged -= m_ChoiceControl_SelectedItemChanged;
            }
            m_ChoiceControl = null;
            ContentControl = null;
        }

        private void m_ChoiceControl_SelectedItemChanged(object sender, ItemEventArgs e)
        {
            // Each selection change inside the control makes the base class check again whether OK
            // is enabled.
            UpdateButtonsState();
        }

        protected virtual HierarchyChoiceCtrl GetChoiceControl()
        {
            return new HierarchyChoiceCtrl();
        }

        private void m_ChoiceControl_ApplySelection(object sender, EventArgs e)
        {
            // Runs while the window is still open, so the base ApplySelection closes the window
            // directly rather than through a dialog result.
            ApplySelection();
        }

        protected override void ApplySelection()
        {
            // The text and the event come before base.ApplySelection, so when the inner control
            // triggers this, handlers run while the window is still open.
            UpdatePopUpText();
            base.ApplySelection();
        }

        private void UpdatePopUpText()
        {
            // Falls back to an empty string when nothing is selected.
            Text = m_ChoiceControl.SelectedInfo == null? string.Empty : m_ChoiceControl.SelectedInfo.Caption;
            // Writes the same value back through HierarchyName, whose setter assigns Text again.
            HierarchyName = Text;

            ToolTipString = new ToolTipObject() { Text = Text };
            OnHierarchySelected();
        }
    }

    /// <summary>
    /// Carries the HierarchySelected data; its CubeName holds the popup's ACubeName.
    /// </summary>
    public class HierarchyEventArgs : EventArgs
    {
        public HierarchyInfo HierarchyInfo { get; set; }
        public string CubeName { get; set; }
        public string DimensionUniqueName { get; set; }
    }
}
