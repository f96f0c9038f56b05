/*
 * Shows the stored objects of one content type as a file list, optionally beside a folder tree,
 * and lets the user import, export, delete and move them between folders. Every request goes
 * through StorageManager.Invoke with one shared StorageActionArgs that is serialized to XML and
 * also passed as user state; each request overwrites its fields, and a completed folder load
 * replaces it with the user state returned. LoadFolderStructure needs StorageManager, ContentType
 * and ProjectName set first. Its completion reshapes the root into a shared and a user top folder
 * and raises the root-folder-loaded event. Import and export are done by caller-supplied
 * delegates, and create and delete requests go out as events that carry the selected file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SaveFileDialog = Microsoft.Win32.SaveFileDialog;
using System.Windows.Input;
using Lanvafen.AgOlap.Controls.ToolBar;
using Lanvafen.AgOlap.Utils;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Wrappers;
using garsaNex.UI;
using garsaNex.UI.Controls;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.Olap.Common.Utilities.Serialization;
using Lanvafen.Olap.Core.Common;
using Lanvafen.Olap.Core.Storage;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.Storage
{
    using ContextMenu = garsaNex.UI.Controls.ContextMenu;

    /// <summary>
    /// File-list control over StorageFileDescription items; the base class supplies the list,
    /// folder tree, toolbar, splitter and selection that this class rearranges and reacts to.
    /// </summary>
    public class ObjectDescriptionListControl : ObjectsListControlBase<StorageFileDescription>
    {
        /// <summary>
        /// Backing field for StorageActionArgs; it is created on first use and replaced by the user
        /// state of a completed folder load.
        /// </summary>
        private StorageActionArgs _args;
        protected garsaNex.UI.Controls.ToolBar.ToolBarButton ExportButton;
        protected garsaNex.UI.Controls.ToolBar.ToolBarButton ImportButton;
        /// <summary>
        /// Export and import delegates; assigning them through their properties also shows or hides
        /// the matching toolbar button.
        /// </summary>
        private Action<ObjectDescriptionListControl, StorageFileDescription, Stream> _exportAction;
        private Action<ObjectDescriptionListControl, FileInfo, StorageFileDescription> _importAction;

        /// <summary>
        /// Builds the import and export buttons hidden, hides the add button, and sets up either
        /// the flat layout or the tree layout with the move-to-folder context menu.
        /// </summary>
        public ObjectDescriptionListControl(bool isUseFlatList)
        {
            IsUseFlatList = isUseFlatList;

            #region Toolbar

            ImportButton = LanvafenToolBar.BuildToolbarButton(Localization.Toolbar_ImportButton_ToolTip);
            ImportButton.Content = UiHelper.CreateIcon(UriResources.Images.FileImport16);
            ImportButton.Click += ImportButton_Click;
            System.Windows.Controls.ToolTipService.SetToolTip(ImportButton, Localization.Toolbar_ImportButton_ToolTip);
            ToolBar.Items.Add(ImportButton);

            ExportButton = LanvafenToolBar.BuildToolbarButton(Localization.Toolbar_ExportButton_ToolTip);
            ExportButton.Content = UiHelper.CreateIcon(UriResources.Images.FileExport16);
            ExportButton.Click += ExportButton_Click;
            System.Windows.Controls.ToolTipService.SetToolTip(ExportButton, Localization.Toolbar_ExportButton_ToolTip);
            ToolBar.Items.Add(ExportButton);

            // Both buttons stay collapsed until ExportAction or ImportAction is assigned a
            // non-null delegate.
            ImportButton.Visibility = ExportButton.Visibility = Visibility.Collapsed;
            AddButton.Visibility = Visibility.Collapsed;
            #endregion
            TreeListButton.Click += TreeListButton_Click;
            FoldersTree.KeyDown += TreeFilesFoldersList_KeyDown;
            // Flat mode hides the folder tree and splitter and stretches the file list across both
            // grid columns; the context menu is attached only in tree mode.
            if (IsUseFlatList)
            {
                FoldersTree.Visibility = Visibility.Collapsed;
                splitter_Vert.Visibility = Visibility.Collapsed;
                Grid.SetColumn(FileList, 0);
                Grid.SetColumnSpan(FileList, 2);
            }
            else
            {
                ContextMenuService.SetContextMenu(FileList, GetCurrentContextMenu());
            }

            // Saves a changed file through SaveChangedFile as a Save action, which also stamps its
            // CreationDate with the current time.
            SaveChangedFileDescription = file => SaveChangedFile(file, StorageActionTypes.Save);
        }
      
        /// <summary>
        /// Created lazily, so a null user state on load completion just leads to a fresh, empty
        /// args object on the next access.
        /// </summary>
        public StorageActionArgs StorageActionArgs { get { return _args ?? (_args = new StorageActionArgs()); } }
        public IStorageManager StorageManager { get; set; }
        public StorageContentTypes ContentType { get; set; }
        public string ProjectName { get; set; }

        public Action<ObjectDescriptionListControl, StorageFileDescription, Stream> ExportAction
        {
            get { return _exportAction; }
            set
            {
                _exportAction = value;
                // A null delegate collapses the button, so the click handler's own null check only
                // guards a call made while the button is hidden.
                ExportButton.Visibility = _exportAction != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public Action<ObjectDescriptionListControl, FileInfo, StorageFileDescription> ImportAction
        {
            get { return _importAction; }
            set
            {
                _importAction = value;
                ImportButton.Visibility = _importAction != null ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Saves the currently selected file with the given action type.
        /// </summary>
        private void SaveChangedFile(StorageActionTypes actionType)
        {
            SaveChangedFile(SelectedFileDescription, actionType);
        }

        /// <summary>
        /// Fills the shared args and sends them to the storage manager; fileDescription must not be
        /// null because its CreationDate is set before the call, and this modifies the caller's
        /// object.
        /// </summary>
        private void SaveChangedFile(StorageFileDescription fileDescription, StorageActionTypes actionType)
        {
            StorageActionArgs.ActionType = actionType;
            StorageActionArgs.ContentType = ContentType;
            StorageActionArgs.FileDescription = fileDescription;
            StorageActionArgs.FileDescription.CreationDate = DateTime.Now;
            // The args go both serialized, as the request body, and as the object itself, as the
            // user state returned with the completion.
            StorageManager.Invoke(this,
                                  XmlSerializationUtility.Obj2XmlStr(StorageActionArgs),
                                  StorageActionArgs);
        }

        /// <summary>
        /// Switches between the flat and tree layouts and rebuilds the file list to match.
        /// </summary>
        private void TreeListButton_Click(object sender, RoutedEventArgs e)
        {
            IsUseFlatList = !IsUseFlatList;
            if (IsUseFlatList)
            {
                FoldersTree.Visibility = Visibility.Collapsed;
                splitter_Vert.Visibility = Visibility.Collapsed;
                Grid.SetColumn(FileList, 0);
                Grid.SetColumnSpan(FileList, 2);
                // The flat layout has no folder to move into, so the context menu is removed and
                // the list is rebuilt with no folder and no parent node.
                ContextMenuService.SetContextMenu(FileList, null);
                CreateFileListFromFolder(null, null);
            }
            else
            {
                // Going back to tree mode puts the list in row 2, column 1, and restores the tree,
                // splitter and the one cached context menu.
                Grid.SetRow(FileList, 2);
                Grid.SetColumn(FileList, 1);
                FoldersTree.Visibility = Visibility.Visible;
                splitter_Vert.Visibility = Visibility.Visible;
                ContextMenuService.SetContextMenu(FileList, GetCurrentContextMenu());
                // The list is rebuilt from the selected tree folder only when one exists;
                // otherwise the flat listing stays.
                var selectedTreeNode = FoldersTree.GetSelectedFolder();
                if (selectedTreeNode != null)
                {
                    CreateFileListFromFolder(selectedTreeNode.TagContent as StorageFolderDescription, selectedTreeNode.ParrentFolderTreeNode);
                }
            }
        }

        /// <summary>
        /// Enter acts like a double click; Delete asks for confirmation and then raises
        /// DeleteButtonClick.
        /// </summary>
        private void TreeFilesFoldersList_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                OnMouseDoubleClick();
            }

            if (e.Key == Key.Delete)
            {
                // The prompt is prefixed with the selected folder's text, or an empty string with
                // no folder, while the event raised after OK carries the selected file
                // description.
                var selectedFolder = FoldersTree.GetSelectedFolder();
                LanvafenMessageWindow.Show(this, (selectedFolder != null ? selectedFolder.Text : string.Empty) + "\r\n" + Localization.DeleteCurrent_Question, Localization.MessageBox_Warning,
                    MessageWindowButtons.OkCancel,
                    result =>
                    {
                        if (result.Result != MessageWindowResultKind.OK)
                        {
                            return;
                        }

                        OnDeleteButtonClick();
                    });
            }
        }

        /// <summary>
        /// Starts an asynchronous load of the folder structure for ContentType and ProjectName; the
        /// result arrives in StorageManager_InvokeCompleted.
        /// </summary>
        public void LoadFolderStructure()
        {
            StorageActionArgs.ActionType = StorageActionTypes.GetFolders;
            StorageActionArgs.ContentType = ContentType;
            StorageActionArgs.ProjectName = ProjectName;
            StorageActionArgs.Content = "";
            // The handler is attached for every load and is detached as soon as the load
            // completes, with or without an error.
            StorageManager.InvokeCompleted += StorageManager_InvokeCompleted;
            StorageManager.Invoke(this, 
                XmlSerializationUtility.Obj2XmlStr(StorageActionArgs),
                StorageActionArgs);
        }

        /// <summary>
        /// Runs once per load: logs a transport error or an error result and stops, otherwise
        /// deserializes the root folder, normalizes it and raises the root-folder-loaded event.
        /// </summary>
        void StorageManager_InvokeCompleted(object sender, Lanvafen.Olap.Core.Common.DataLoaderEventArgs e)
        {
            StorageManager.InvokeCompleted -= StorageManager_InvokeCompleted;
            if (e.Error != null)
            {
                LogManager.LogError(this, e.Error);
                return;
            }

            // The call can succeed and still return a result marked as an error; its content is
            // logged as the error text.
            if (e.Result.ContentType == InvokeContentType.Error)
            {
                LogManager.LogError(this, e.Result.Content);
                return;
            }
            // The shared args become the object sent with the request; if the user state is not a
            // StorageActionArgs the field becomes null and is recreated on next use.
            _args = e.UserState as StorageActionArgs;
            RootFolderDescription = XmlSerializationUtility.XmlStr2Obj<StorageFolderDescription>(e.Result.Content);
            // A root deserialized without a name gets the fixed placeholder name "[RootFolder]".
            if (string.IsNullOrEmpty(RootFolderDescription.FolderName))
                RootFolderDescription.FolderName = "[RootFolder]";
            FixRootFolderDescription();
            OnRootFolderLoadedEvent(new RootFolderEventArgs { Folder = RootFolderDescription });
        }

        /// <summary>
        /// Существует ошибка, которая возникла при добавлении системной папки при импорте файлов:
        /// после обновления папок не очищается ObservableCollection c
        /// папками, хранящимися в свойствах RootFolderDescription.Folders.
        /// Метод должен сформировать структуру (RootFolderDescription): пользовательские папки,
        /// системные папки
        /// </summary>
        private void FixRootFolderDescription()
        {
            // isSystemFoldersAdded is true whenever the top level does not hold exactly two
            // folders, and only then are folders added or the tree reassigned.
            bool isSystemFoldersAdded = RootFolderDescription.Folders.Count != 2;
            // With two top folders only the names change: the one flagged IsSystem becomes the
            // shared folder and the other the user folder; if both are flagged, the second check
            // wins and index 1 is the shared one; if neither is, the names stay.
            if (RootFolderDescription.Folders.Count == 2) // есть 2 папки верхнего уровня
            {
                if (RootFolderDescription.Folders[0].IsSystem)
                {
                    RootFolderDescription.Folders[0].FolderName = Localization.Storage_Global;
                    RootFolderDescription.Folders[1].FolderName = Localization.Storage_User;
                }

                if (RootFolderDescription.Folders[1].IsSystem)
                {
                    RootFolderDescription.Folders[1].FolderName = Localization.Storage_Global;
                    RootFolderDescription.Folders[0].FolderName = Localization.Storage_User;
                }
            }
            if (isSystemFoldersAdded)
            {
                // With no top folders both are created, shared first and user second; the loop
                // runs over the empty collection, so nothing is moved into them.
                if (RootFolderDescription.Folders.Count == 0) // нет папок верхнего уровня
                {
                    var systemfolder = new StorageFolderDescription(Localization.Storage_Global, null,
                                                                    isSystemFolder: true);
                    var userFolder = new StorageFolderDescription(Localization.Storage_User);
                    foreach (var folder in RootFolderDescription.Folders)
                    {
                        if (folder.IsSystem)  systemfolder.Folders.Add(folder); else userFolder.Folders.Add(folder);
                    }
                    RootFolderDescription.Folders.Clear();
                    RootFolderDescription.Folders.Add(systemfolder);
                    RootFolderDescription.Folders.Add(userFolder);
                    
                }
                else if (RootFolderDescription.Folders.Count == 1)// есть только одна папка верхнего уровня
                {
                    // flag stays true only when the single folder's name matches neither localized
                    // name, and then IsSystem decides which name it takes and which folder is
                    // added.
                    bool flag = true;
                    if (RootFolderDescription.Folders[0].FolderName == Localization.Storage_Global)
                    {
                        var userFolder = new StorageFolderDescription(Localization.Storage_User);
                        RootFolderDescription.Folders.Add(userFolder);
                        flag = false;
                    }
                    // After a shared folder named Storage_Global gets its user sibling, index 0
                    // still holds the shared name, so this check matches only if both localized
                    // names are the same.
                    if (RootFolderDescription.Folders[0].FolderName == Localization.Storage_User)
                    {
                        var systemfolder = new StorageFolderDescription(Localization.Storage_Global, null,
                                                                            isSystemFolder: true);
                        RootFolderDescription.Folders.Add(systemfolder);
                        flag = false;
                    }
                    // For example, one top folder flagged IsSystem with any other name is renamed
                    // Storage_Global and a new Storage_User folder is appended, giving [shared,
                    // user]; an unflagged one gives [user, shared].
                    if (flag)
                    {
                        if (RootFolderDescription.Folders[0].IsSystem)
                        {
                            RootFolderDescription.Folders[0].FolderName = Localization.Storage_Global;
                            var userFolder = new StorageFolderDescription(Localization.Storage_User);
                            RootFolderDescription.Folders.Add(userFolder);
                        }
                        else
                        {
                            RootFolderDescription.Folders[0].FolderName = Localization.Storage_User;
                            var systemfolder = new StorageFolderDescription(Localization.Storage_Global, null,
                                                                                isSystemFolder: true);
                            RootFolderDescription.Folders.Add(systemfolder);
                        }
                    }
                }
                // With more than two top folders nothing above changes, but the tree is still
                // given the root.
                FoldersTree.RootFolderDescription = RootFolderDescription;
            }
        }

        /// <summary>
        /// Returns null when no tree node is selected or the node's tag is not a folder
        /// description.
        /// </summary>
        public StorageFolderDescription GetSelectedFolderDescription()
        {
            var selectedTreeNode = FoldersTree.GetSelectedFolder();
            if (selectedTreeNode == null)
                return null;
            return selectedTreeNode.TagContent as StorageFolderDescription;
        }

        /// <summary>
        /// Asks for a target file, prefilled with the selected object's name, and gives the open
        /// stream to ExportAction.
        /// </summary>
        private void ExportButton_Click(object sender, RoutedEventArgs e)
        {
            if (ExportAction == null)
                return;
            var saveDialog = new SaveFileDialog
            {
                DefaultExt = "xml", 
                Filter = Localization.Entity_FileDialogFilter
            };

            // The name is prefilled only when a file is selected and has a non-empty name;
            // otherwise the dialog opens blank.
            if (SelectedFileDescription != null && !string.IsNullOrEmpty(SelectedFileDescription.Description.Name))
            {
                saveDialog.FileName = SelectedFileDescription.Description.Name;
            }

            // ShowDialog returns a nullable bool, so only an explicit true counts as confirmation.
            if (saveDialog.ShowDialog() == true)
            {
                // OpenFile creates or overwrites the chosen file and the stream is not closed
                // here, so ExportAction owns it; SelectedFileDescription can be null, though
                // Refresh disables the button with no selection.
                ExportAction(this, SelectedFileDescription, saveDialog.OpenFile());
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            if (ImportAction == null)
                return;
            ShowFileEditorDialog();
        }

        /// <summary>
        /// Opens a modal window holding a FileImportEditor; validation and the import itself happen
        /// in its Closing handler.
        /// </summary>
        private void ShowFileEditorDialog()
        {
            var fileEditor = new  FloatingWindow
            {
                MinHeight = 200,
                MinWidth = 300,
                Height = 350,
                Width = 400,
                Title = Localization.LoadSettings_ToolTip,
                Content = new FileImportEditor(),
                WindowStartupLocation = WindowStartupLocation.Manual,
                Buttons = CommonWindowButtons.OkCancelButtons
            };
            fileEditor = LanvafenWindowUtils.InitWindow(fileEditor, this);
            // Closing, not Closed, is used so that setting Cancel keeps the window open for the
            // user to correct the input.
            fileEditor.Closing += FileEditorDialogClosed;
            fileEditor.ShowDialog();
        }

        /// <summary>
        /// On OK, checks the editor's input in order (object and source present, valid name,
        /// content of the right type, then name clash) and calls ImportAction; a failed check
        /// cancels the close.
        /// </summary>
        private void FileEditorDialogClosed(object sender, CancelEventArgs e)
        {
            var window = (FloatingWindow)sender;
            // Any result other than an explicit true closes the window without importing.
            if (!window.DialogResult.HasValue || !window.DialogResult.Value)
                return;
            var fileEditor = (FileImportEditor)window.Content;
            var storage = fileEditor.Storage;
            var fileInfo = fileEditor.FileInfoSource;
            // Both the storage object and the source file are required; a missing one keeps the
            // dialog open without a message.
            if (storage == null || fileInfo == null)
            {
                e.Cancel = true;
                return;
            }
            if (!FileUtils.IsFileNameValid(storage.Name))
            {
                garsaNex.UI.MessageWindow.Show(
                    Localization.InvalidFileName_Message, Localization.Error, MessageWindowButtons.OK, null);
                e.Cancel = true;
                return;
            }

            var fileDescription = new StorageFileDescription
            {
                ContentFileName = storage.Name,
                Description = storage,
                CreationDate = DateTime.Now
            };

            // A file whose text does not match ContentType is refused with an error naming the
            // expected content type.
            if (!IsFileValidForImport(fileInfo))
            {
                LanvafenMessageWindow.Show(null,
                    string.Format(Localization.ImportXmlLayout_DeserializeType_Error,ContentType),
                    Localization.Error, MessageWindowButtons.OK,
                    null);
                e.Cancel = true;
                return;
            }
                // A name already in the list, in any folder, needs an OK in a confirmation before
                // ImportAction runs; otherwise the import runs at once.
                if (IsExist(fileDescription))
                {
                garsaNex.UI.MessageWindow.Show(Localization.ObjectSaveDialog_AlreadyExist_Message, Localization.MessageBox_Warning, MessageWindowButtons.OkCancel,
                                                result =>
                                                {
                                                    if (result.Result != MessageWindowResultKind.OK)
                                                    {
                                                        e.Cancel = true;
                                                        return;
                                                    }
                                                    ImportAction(this, fileInfo, fileDescription);
                                                });
                return;
                }
            ImportAction(this, fileInfo, fileDescription);
        }

        /// <summary>
        /// Reads the whole file as text and accepts it only if it contains the type name tied to
        /// ContentType; an empty file is refused.
        /// </summary>
        private bool IsFileValidForImport(FileInfo fileInfo)
        {
            string content;
            using (var fs = fileInfo.OpenRead())
            using (var readerFile = new StreamReader(fs))
            {
                content = readerFile.ReadToEnd();
                readerFile.Close();
            }

            if (string.IsNullOrEmpty(content))
                return false;

            // Text holding both the Mdx and the pivot layout wrapper names is refused for Olap, so
            // a file with both is accepted only as a pivot table.
            if (content.Contains(typeof(MdxLayoutWrapper).Name) && 
                ContentType == StorageContentTypes.Olap && 
                !content.Contains(typeof(DynamicPivotGridLayoutWrapper).Name))
            {
                return true;
            }

            // The checks are substring matches on type names, so a name anywhere in the text
            // counts, not only in a type declaration.
            if (content.Contains(typeof(DynamicPivotGridLayoutWrapper).Name) &&
                ContentType == StorageContentTypes.PivotTable)
            {
                return true;
            }

            if (content.Contains(typeof (KPIViewerLayoutWrapper).Name) &&
                ContentType == StorageContentTypes.Kpi)
            {
                return true;
            }
            if (content.Contains(typeof (Lanvafen.AgOlap.Controls.Choices.MemberChoiceWrapper).Name) &&
                ContentType == StorageContentTypes.Choices)
            {
                return true;
            }
            if (content.Contains(typeof (Lanvafen.AgOlap.Controls.MdxDesigner.CalculatedMembers.CustomCalculationLayout).Name) &&
                ContentType == StorageContentTypes.Calculations)
            {
                return true;
            }
            if (content.Contains(typeof (Lanvafen.AgOlap.Controls.ValueCopy.Wrappers.ValueCopySettingsWrapper).Name) &&
                ContentType == StorageContentTypes.ValueCopy)
            {
                return true;
            }
            if (content.Contains(typeof (SparkLineCellStyleOptions).Name) &&
                ContentType == StorageContentTypes.SparkLines)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when any file in the list has the same name, compared with case-sensitive ordinal
        /// string equality and regardless of folder.
        /// </summary>
        private bool IsExist(StorageFileDescription storageFileDescription)
        {
            return List.Any(fileDescription => fileDescription.Description.Name == storageFileDescription.Description.Name);
        }

        public override void Refresh()
        {
            base.Refresh();
            // Export works on the selected file, so its button is enabled only while one is
            // selected.
            ExportButton.IsEnabled = SelectedFileDescription != null;
        }

        public override TreeNode<StorageFileDescription> BuildTreeNode(StorageFileDescription item)
        {
            // A file with no content file name gets the error icon instead of the normal file
            // icon.
            var icon = UriResources.Images.FileExtension16;
            if (string.IsNullOrEmpty(item.ContentFileName))
                icon = UriResources.Images.FileError16;
            return new TreeNode<StorageFileDescription>(item.Description.Name, icon, item);
        }

        public override bool Contains(string name)
        {
            // Returns false, rather than throwing, while the list has not been set.
            return List != null && List.Any(descr => descr.Description.Name == name);
        }

        /// <summary>
        /// Raised from the base toolbar handlers, each carrying SelectedFileDescription, which can
        /// be null.
        /// </summary>
        public event EventHandler<CustomEventArgs<StorageFileDescription>> CreateNewButtonClick;
        public event EventHandler<CustomEventArgs<StorageFileDescription>> DeleteButtonClick;
        public event EventHandler<CustomEventArgs<StorageFileDescription>> DeleteAllButtonClick;

        protected override void OnAddButtonClick()
        {
            if (CreateNewButtonClick != null) CreateNewButtonClick(this, new CustomEventArgs<StorageFileDescription>(SelectedFileDescription));
        }
        

        protected override void OnDeleteButtonClick()
        {
            if (DeleteButtonClick != null) DeleteButtonClick(this, new CustomEventArgs<StorageFileDescription>(SelectedFileDescription));
        }

        protected override void OnDeleteAllButtonClick()
        {
            if (DeleteAllButtonClick != null) DeleteAllButtonClick(this, new CustomEventArgs<StorageFileDescription>(SelectedFileDescription));
        }

        private MenuItem _moveFileToFolderContextMenuItem;
        private ContextMenu _objectListContextMenu;
        /// <summary>
        /// Builds the context menu and its one move-to-folder item on first call and returns the
        /// same instance later, so toggling layouts does not add handlers again.
        /// </summary>
        private ContextMenu GetCurrentContextMenu()
        {
            if (_objectListContextMenu == null)
            {
                _objectListContextMenu = new ContextMenu();
                _moveFileToFolderContextMenuItem = new MenuItem { Header = Localization.MoveFileToFolder, 
                    Tag = StorageActionTypes.Save, 
                    Icon = UriResources.Images.MoveFileToFolder16 };
                _moveFileToFolderContextMenuItem.Click += MoveFileToFolderFolder_ContextMenuItem_Click;
                _objectListContextMenu.Items.Add(_moveFileToFolderContextMenuItem);
                // The item's enabled state is recomputed each time the menu opens.
                _objectListContextMenu.Opened += (sender, args) => UpdateMenu();
            }

            return _objectListContextMenu;
        }

        /// <summary>
        /// Opens a folder picker over the loaded root; closing it runs the move, and saving a
        /// changed folder structure reloads the tree.
        /// </summary>
        private void MoveFileToFolderFolder_ContextMenuItem_Click(object sender, EventArgs e)
        {
            var folderChoiceCtrl = new Lanvafen.AgOlap.Controls.Choices.FolderChoicePopUp() { RootFolder = RootFolderDescription };
            folderChoiceCtrl.SetStorageManager(StorageManager, ContentType, ProjectName);
            folderChoiceCtrl.FolderChoiceClosed += folderChoiceCtrl_FolderChoiceClosed;
            // Handlers are attached to each new popup, so each open of the menu item wires only
            // its own instance.
            folderChoiceCtrl.ChoiceControl.FolderStructureSavedEvent += ChoiceControl_FolderStructureSavedEvent;
            folderChoiceCtrl.ShowDialog();
        }

        /// <summary>
        /// Finds a file that would clash with the move: first a same-named file already in the
        /// target folder, then a same-named file on the target's side whose IsSystem differs from
        /// the moving file's; null if there is none.
        /// </summary>
        private StorageFileDescription ExistingFileInFolderToMove(StorageFileDescription file, StorageFolderDescription folderDescription)
        {
            foreach (var fileInList in List)
            {
                if (fileInList.Description.Name == file.Description.Name && fileInList.FolderId == folderDescription.Id)
                {
                    return fileInList;
                }
            }
            // For example, moving a user file named A into a shared folder matches a shared file
            // named A even if it sits in a different shared folder.
            foreach (var fileInList in List)
            {
                if (fileInList.Description.Name == file.Description.Name &&
                    fileInList.Description.IsSystem == folderDescription.IsSystem && 
                    fileInList.Description.IsSystem != file.Description.IsSystem)
                {
                    return fileInList;
                }
            }
            return null;
        }


        public event EventHandler FolderChoiceCtrlClosed;
        protected virtual void OnFolderChoiceCtrlClosed()
        {
            if (FolderChoiceCtrlClosed != null)
                FolderChoiceCtrlClosed(this, EventArgs.Empty);
        }

        /// <summary>
        /// After a confirmed choice with a file selected, moves the file to the chosen folder,
        /// asking first when a clashing file exists; FolderChoiceCtrlClosed is raised on every path
        /// out, including a cancelled picker.
        /// </summary>
        private void folderChoiceCtrl_FolderChoiceClosed(object sender, EventArgs e)
        {
            var currentFolderChoiceCtrl = sender as Lanvafen.AgOlap.Controls.Choices.FolderChoicePopUp;
            // Nothing is moved unless the picker was confirmed and a file is selected.
            if (currentFolderChoiceCtrl != null && 
                currentFolderChoiceCtrl.DialogResult && 
                SelectedFileDescription != null)
            {
                var folderToMove = currentFolderChoiceCtrl.SelectedFolder.TagContent as StorageFolderDescription;
                if (folderToMove != null)
                {
                    var fileDescriptionToMove = GetSelectedFileDescription();
                    if (fileDescriptionToMove != null)
                    {
                        #region Перемещение тех чего нет
                        // A file already in the chosen folder only gets a warning.
                        if (fileDescriptionToMove.FolderId == folderToMove.Id)
                        {
                            LanvafenMessageWindow.Show(this, Localization.MsgFileAlreadyInFolder,
                                                                Localization.MessageBox_Warning, MessageWindowButtons.OK,
                                                                null);
                            OnFolderChoiceCtrlClosed();
                            return;
                        }
                        // The action type is Save inside one side and MoveFileToFolder across
                        // sides, and it is used in both branches below.
                        var existingFile = ExistingFileInFolderToMove(fileDescriptionToMove, folderToMove);
                        // A move between the user's side and the shared one moves the stored object across.
                        var actionType = SelectedFileDescription.Description.IsSystem != folderToMove.IsSystem ? StorageActionTypes.MoveFileToFolder : StorageActionTypes.Save;
                        if (existingFile != null)
                        {
                            LanvafenMessageWindow.Show(this, Localization.ObjectSaveDialog_AlreadyExist_Message,
                                                                Localization.MessageBox_Warning, MessageWindowButtons.OkCancel,
                                                                result =>
                                                                {
                                                                    if (result.Result != MessageWindowResultKind.OK)
                                                                    {
                                                                        return;
                                                                    }
                                                                    // ChangeFolderIdInList has to run before the
                                                                    // selected file's FolderId is changed, because it
                                                                    // finds the matching entries by that old FolderId.
                                                                    ChangeFolderIdInList(folderToMove);
                                                                    SelectedFileDescription.FolderId = folderToMove.Id;
                                                                    SelectedFileDescription.CreationDate = DateTime.Now;
                                                                    SelectedFileDescription.Description.IsSystem = folderToMove.IsSystem;
                                                                    // The clashing entry leaves the local list before
                                                                    // the save, so the rebuilt list shows the moved file
                                                                    // in its place.
                                                                    List.Remove(existingFile);
                                                                    SaveChangedFile(actionType);
                                                                    var currentFolder = FoldersTree.GetSelectedFolder();
                                                                    if (currentFolder != null)
                                                                    {
                                                                        CreateFileListFromFolder(currentFolder.TagContent as StorageFolderDescription, currentFolder.ParrentFolderTreeNode);
                                                                    }
                                                                });
                        }
                        else
                        {
                        #endregion
                            // Same steps as the confirmed branch, minus removing a clashing entry.
                            ChangeFolderIdInList(folderToMove);
                            SelectedFileDescription.FolderId = folderToMove.Id;
                            SelectedFileDescription.CreationDate = DateTime.Now;
                            SelectedFileDescription.Description.IsSystem = folderToMove.IsSystem;
                            SaveChangedFile(actionType);
                            var currentFolder = FoldersTree.GetSelectedFolder();
                            if (currentFolder != null)
                            {
                                CreateFileListFromFolder(currentFolder.TagContent as StorageFolderDescription,
                                                         currentFolder.ParrentFolderTreeNode);
                            }
                        }
                    }
                }
            }
            OnFolderChoiceCtrlClosed();
        }

        /// <summary>
        /// Gives every list entry that matches the selected file's folder, name and content file
        /// name the new folder's Id and IsSystem, and the current time.
        /// </summary>
        private void ChangeFolderIdInList(StorageFolderDescription selectedFolderDescription)
        {
            foreach (var file in List)
            {
                var fileDescription = file;
                // All three fields must match, so same-named files in other folders or with other
                // content files are left alone.
                if (fileDescription != null && fileDescription.FolderId == SelectedFileDescription.FolderId &&
                    fileDescription.Description.Name == SelectedFileDescription.Description.Name &&
                    fileDescription.ContentFileName == SelectedFileDescription.ContentFileName)
                {
                    fileDescription.FolderId = selectedFolderDescription.Id;
                    fileDescription.CreationDate = DateTime.Now;
                    fileDescription.Description.IsSystem = selectedFolderDescription.IsSystem;
                }
            }
        }

        /// <summary>
        /// Reloads the tree after the picker saves a changed folder structure, so new or renamed
        /// folders appear.
        /// </summary>
        private void ChoiceControl_FolderStructureSavedEvent(object sender, EventArgs e)
        {
            LoadFolderStructure();
        }

        /// <summary>
        /// Reads the selection straight from the list box; returns null when the selected item is
        /// not a FilesListBoxItem.
        /// </summary>
        private StorageFileDescription GetSelectedFileDescription()
        {
            var selectedItem = FileList.filesListBox.SelectedItem as Lanvafen.AgOlap.Controls.List.FilesListBoxItem;
            if (selectedItem != null)
                return selectedItem.FileDescription;
            return null;
        }

        /// <summary>
        /// The item starts disabled and is enabled only for the owner of the selected file while a
        /// list box item is selected.
        /// </summary>
        private void UpdateMenu()
        {
            _moveFileToFolderContextMenuItem.IsEnabled = false;
            // The owner check compares User with CurrentUser ignoring case under the current
            // culture.
            if (SelectedFileDescription != null && String.Compare(SelectedFileDescription.User, SelectedFileDescription.CurrentUser, StringComparison.CurrentCultureIgnoreCase) == 0)
                _moveFileToFolderContextMenuItem.IsEnabled = GetSelectedFileDescription() != null;
        }


    }
}
