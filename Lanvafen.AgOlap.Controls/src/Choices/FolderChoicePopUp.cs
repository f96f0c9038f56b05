/*
 * Lets the user pick a storage folder through the modal dialog of the base choice control.
 * SetStorageManager stores the storage manager, content type and project name. Each OnBeforePopUp
 * hands these to the lazily created FolderChoiceCtrl, installs it as the dialog content and, while
 * NeedReload is true, initializes its tree from RootFolder and CurrentFolder. ApplySelection runs
 * when the dialog closes with a positive result, which the OK button or the inner control's
 * ApplySelectionCloseDialog event can set. It reads the chosen tree node, raises
 * FolderSelectedEvent and shows the node's text with a tooltip. Every closing, accepted or not,
 * ends by raising FolderChoiceClosed.
 */
using System;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Core.Types;


namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Контрол выбора папки.
    /// </summary>
    public class FolderChoicePopUp : ChoiceControlBase
    {
        /// <summary>
        /// Set only through SetStorageManager, and passed with ContentType and ProjectName to the
        /// inner control on every opening.
        /// </summary>
        private IStorageManager StorageManager { get; set; }
        private StorageContentTypes ContentType { get; set; }

        public string ProjectName { get; set; }

        /// <summary>
        /// Passed with CurrentFolder to the inner control's Initialize, which runs only while
        /// NeedReload is true. A change made after the first opening has no effect until NeedReload
        /// is set again.
        /// </summary>
        public StorageFolderDescription RootFolder { get; set; }

        private StorageFolderDescription currentFolder;
        public StorageFolderDescription CurrentFolder
        {
            get { return currentFolder; }
            // Setting null shows the literal text [RootFolder] in the read-only text box;
            // otherwise the box shows the folder name. UpdatePopUpText later replaces this text
            // with the text of the selected node.
            set
            {
                currentFolder = value;
                Text = value == null ? "[RootFolder]" : value.FolderName;
            }
        }

        /// <summary>
        /// Выбранный узел.
        /// </summary>
        public FolderTreeNode SelectedFolder { get; set; }

        /// <summary>
        /// Выбранный элемент.
        /// </summary>
        public StorageFolderDescription SelectedFolderDescription
        {
            // This is null when nothing is selected, or when the node's TagContent is not a
            // StorageFolderDescription, because the as cast then yields null.
            get { return SelectedFolder == null ? null : SelectedFolder.TagContent as StorageFolderDescription; }
        }

        /// <summary>
        /// Событие выбора папки.
        /// </summary>
        public event EventHandler<FolderEventArgs> FolderSelectedEvent;
        /// <summary>
        /// Метод, вызывающий событие выбора папки.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnFolderSelectedEvent(FolderEventArgs e)
        {
            // Copying the delegate to a local means a handler removed between the check and the
            // call cannot cause a null invocation.
            EventHandler<FolderEventArgs> handler = FolderSelectedEvent;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Событие закрытия контрола выбора папки.
        /// </summary>
        public event EventHandler FolderChoiceClosed;
        /// <summary>
        /// Метод, вызывающий событие закрытия контрола выбора папки.
        /// </summary>
        protected virtual void OnFolderChoiceClosed()
        {
            EventHandler handler = FolderChoiceClosed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        private FolderChoiceCtrl m_ChoiceControl;
        /// <summary>
        /// Контрол для выбора папки.
        /// </summary>
        public FolderChoiceCtrl ChoiceControl
        {
            // Created on first access through the overridable GetChoiceControl and reused
            // afterwards, so the tree keeps its state between openings.
            get { return m_ChoiceControl ?? (m_ChoiceControl = GetChoiceControl()); }
        }

        /// <summary>
        /// Контрол выбора папки.
        /// </summary>
        /// <returns></returns>
        protected virtual FolderChoiceCtrl GetChoiceControl()
        {
            // Subclasses can override this to supply another control; ChoiceControl caches
            // whatever it returns.
            return new FolderChoiceCtrl(true);
        }

        /// <summary>
        /// Вызывается перед открытием контрола выбора.
        /// </summary>
        protected override void OnBeforePopUp()
        {
            base.OnBeforePopUp();

            // The storage settings are passed on every opening, so a SetStorageManager call made
            // since the last opening reaches the inner control even when the tree is not reloaded.
            ChoiceControl.SetStorageManager(StorageManager, ContentType, ProjectName);
            ChoiceControl.SetStorageManager(StorageManager, ContentType, ProjectName);

            // Removing the handler before adding it keeps exactly one subscription, although this
            // method runs on every opening.
            ChoiceControl.ApplySelectionCloseDialog -= m_ChoiceControl_ApplySelectionCloseDialog;
            ChoiceControl.ApplySelectionCloseDialog += m_ChoiceControl_ApplySelectionCloseDialog;

            // Reading ChoiceControl above has already created the field, so the field is not null
            // here.
            ContentControl = m_ChoiceControl;
            Header = Localization.FolderChoice + "...";
            // Checks again whether OK is enabled, using the IsReadyToSelection of the content that
            // was just installed.
            UpdateButtonsState();

            // NeedReload starts true, so the first opening always initializes the tree. Later
            // openings reuse the loaded tree until a caller sets NeedReload back to true.
            if (NeedReload)
            {
                ChoiceControl.Initialize(RootFolder, CurrentFolder);
                NeedReload = false;
            }
        }

        /// <summary>
        /// Вызывается после закрытия контрола выбора.
        /// </summary>
        protected override void OnPopupClosed()
        {
            // Runs after the base class has applied or cancelled the selection, so
            // FolderChoiceClosed is raised for both outcomes.
            base.OnPopupClosed();
            OnFolderChoiceClosed();
        }

        public void SetStorageManager(IStorageManager storageManager, StorageContentTypes contentType, string projectName)
        {
            // Only stores the values; the inner control receives them at the next OnBeforePopUp.
            StorageManager = storageManager;
            ContentType = contentType;
            ProjectName = projectName;
        }

        private void m_ChoiceControl_ApplySelectionCloseDialog(object sender, CustomEventArgs<CustomTreeNode> e)
        {
            // Sets a positive result on the open window, so the selection is applied by the base
            // Closed handler in the same way as for the OK button.
            CloseWithResult(true);
        }

        /// <summary>
        /// Сохраняет выбранный узел и генерирует событие FolderSelectedEvent.
        /// </summary>
        protected override void ApplySelection()
        {
            // Runs from the base class's Closed handler when the result is positive. It does not
            // call the base version, whose only effect would be to close the window.
            SelectedFolder = m_ChoiceControl.GetSelectedFolder();
            OnFolderSelectedEvent(new FolderEventArgs { SelectedFolder = SelectedFolder, FolderName = SelectedFolder.Text });
            UpdateButtonsState();
            // The node's text replaces the folder name that CurrentFolder showed.
            UpdatePopUpText(SelectedFolder);
        }

        /// <summary>
        /// Public and writable; setting it to true makes the next opening call Initialize again
        /// with the current RootFolder and CurrentFolder.
        /// </summary>
        public bool NeedReload = true;
        /// <summary>
        /// Обновляет текст в контроле.
        /// </summary>
        /// <param name="selectedFolderTreeNode"></param>
        private void UpdatePopUpText(FolderTreeNode selectedFolderTreeNode)
        {
            // A null node clears both the text and the tooltip, so the previous value is not kept.
            if (selectedFolderTreeNode != null)
            {
                Text = selectedFolderTreeNode.Text;   
                ToolTipString = new ToolTipObject() {Text=Text};
            }
            else
            {
                Text = String.Empty;
                ToolTipString = new ToolTipObject() { Text = Text };
            }
        }
    }
}
