/*
 * A storage browser control built entirely in code. It has a toolbar with add, tree/list toggle
 * and delete buttons, a search box, a folder tree on the left and a file list on the right.
 * Initialize stores the caller's item list and gives the shared RootFolderDescription to the
 * folder tree. Picking a folder, typing in the filter or double-clicking a folder row all rebuild
 * the right-hand list through CreateFileListFromFolder, which refills filesListInfo and rebinds
 * it. Selection and double-click reach owners through events, and add and delete are forwarded to
 * virtual hooks that derived classes override.
 */
namespace Lanvafen.AgOlap.Controls.General
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;
	using System.Windows.Media;
	using Lanvafen.AgOlap.Controls.Choices;
	using Lanvafen.AgOlap.Controls.General.Tree;
	using Lanvafen.AgOlap.Controls.List;
	using garsaNex.XamlCore.Theming;
	using garsaNex.UI;
	using garsaNex.UI.Controls;
	using garsaNex.UI.Controls.ToolBar;
	using Lanvafen.AgOlap.Utils;
	using Lanvafen.Olap.Core.Storage;
	using Lanvafen.Olap.Core.Types;
	using Localization = Lanvafen.AgOlap.Localization;

	/// <summary>
	/// Base control for browsing stored objects of type T. Items in List are read as
	/// StorageFileDescription when rows are built, so any element that is not one is skipped where
	/// a null check exists.
	/// </summary>
	public class ObjectsListControlBase<T> : UserControl where T : class, new()
	{
		private Grid LayoutRoot;
		protected FilesListBox FileList;
		public StorageFileDescription SelectedFileDescription { get; set; }
		/// <summary>
		/// The right-hand list's rows: folder rows and file rows. CreateFileListFromFolder clears
		/// and refills this list on every rebuild, and the same instance is then bound again as
		/// ItemsSource.
		/// </summary>
		protected List<CustomTreeNode> StorageFilesFoldersList = new List<CustomTreeNode>();
		protected List<FilesListBoxItem> filesListInfo = new List<FilesListBoxItem>();
		protected FolderChoiceCtrl FoldersTree;
		/// <summary>
		/// Root of the folder hierarchy that is passed to FoldersTree.Initialize. FixFilesListItems
		/// expects its Folders to hold at least two entries, a system folder and a user folder.
		/// </summary>
		protected StorageFolderDescription RootFolderDescription = new StorageFolderDescription("[RootFolder]", null, false);
		/// <summary>
		/// Optional callback that derived classes set to persist a file description whose FolderId
		/// was reassigned by FixFilesListItems.
		/// </summary>
		protected Action<StorageFileDescription> SaveChangedFileDescription;
		private EventHandler<RootFolderEventArgs> rootFolderLoaded;
		private Grid grdIsWaiting;
		protected ToolBarControl ToolBar;
		protected ToolBarButton AddButton;
		protected ToolBarButton DeleteButton;
		protected ToolBarToggleButton TreeListButton;
		private EventHandler mouseDoubleClick;
		private EventHandler<SelectionEventArgs> selectionChanged;

		public event EventHandler<RootFolderEventArgs> RootFolderLoadedEvent
		{
			// Subscribes without a lock: it combines the handler into a snapshot, then swaps it in
			// with CompareExchange only if the field still holds that snapshot, and retries when
			// another thread changed it in between.
			add
			{
				EventHandler<RootFolderEventArgs> a = this.rootFolderLoaded;
				EventHandler<RootFolderEventArgs> a2;
				while(true)
				{
					a2 = a;
					EventHandler<RootFolderEventArgs> value2 = (EventHandler<RootFolderEventArgs>)Delegate.Combine(a2, value);
					a = System.Threading.Interlocked.CompareExchange<EventHandler<RootFolderEventArgs>>(ref this.rootFolderLoaded, value2, a2);
					if((object)a == (object)a2)
					{
						break;
					}
				}
			}
			// Same retry loop as add, but removes the handler from the snapshot before the
			// compare-and-swap.
			remove
			{
				EventHandler<RootFolderEventArgs> a = this.rootFolderLoaded;
				EventHandler<RootFolderEventArgs> a2;
				while(true)
				{
					a2 = a;
					EventHandler<RootFolderEventArgs> value2 = (EventHandler<RootFolderEventArgs>)Delegate.Remove(a2, value);
					a = System.Threading.Interlocked.CompareExchange<EventHandler<RootFolderEventArgs>>(ref this.rootFolderLoaded, value2, a2);
					if((object)a == (object)a2)
					{
						break;
					}
				}
			}
		}

		protected virtual void OnRootFolderLoadedEvent(RootFolderEventArgs e)
		{
			// Reads the field once into a local so a handler removed on another thread cannot
			// leave a null between the check and the call.
			EventHandler<RootFolderEventArgs> rootFolderLoadedEvent = this.rootFolderLoaded;
			if((object)rootFolderLoadedEvent != null)
			{
				rootFolderLoadedEvent(this, e);
			}
		}

		public event EventHandler MouseDoubleClick
		{
			add
			{
				EventHandler a = this.mouseDoubleClick;
				EventHandler a2;
				while(true)
				{
					a2 = a;
					EventHandler value2 = (EventHandler)Delegate.Combine(a2, value);
					a = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.mouseDoubleClick, value2, a2);
					if((object)a == (object)a2)
					{
						break;
					}
				}
			}
			remove
			{
				EventHandler a = this.mouseDoubleClick;
				EventHandler a2;
				while(true)
				{
					a2 = a;
					EventHandler value2 = (EventHandler)Delegate.Remove(a2, value);
					a = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.mouseDoubleClick, value2, a2);
					if((object)a == (object)a2)
					{
						break;
					}
				}
			}
		}

		public event EventHandler<SelectionEventArgs> SelectionChanged
		{
			add
			{
				EventHandler<SelectionEventArgs> a = this.selectionChanged;
				EventHandler<SelectionEventArgs> a2;
				while(true)
				{
					a2 = a;
					EventHandler<SelectionEventArgs> value2 = (EventHandler<SelectionEventArgs>)Delegate.Combine(a2, value);
					a = System.Threading.Interlocked.CompareExchange<EventHandler<SelectionEventArgs>>(ref this.selectionChanged, value2, a2);
					if((object)a == (object)a2)
					{
						break;
					}
				}
			}
			remove
			{
				EventHandler<SelectionEventArgs> a = this.selectionChanged;
				EventHandler<SelectionEventArgs> a2;
				while(true)
				{
					a2 = a;
					EventHandler<SelectionEventArgs> value2 = (EventHandler<SelectionEventArgs>)Delegate.Remove(a2, value);
					a = System.Threading.Interlocked.CompareExchange<EventHandler<SelectionEventArgs>>(ref this.selectionChanged, value2, a2);
					if((object)a == (object)a2)
					{
						break;
					}
				}
			}
		}

		protected virtual void OnSelectionChanged(SelectionEventArgs e)
		{
			EventHandler<SelectionEventArgs> selectionChanged = this.selectionChanged;
			if((object)selectionChanged != null)
			{
				selectionChanged(this, e);
			}
		}

		/// <summary>
		/// Forwards the IsEnabledChanged notifications of the delete button, so owners can mirror
		/// whether deletion is currently allowed.
		/// </summary>
		public event DependencyPropertyChangedEventHandler DeleteButton_IsEnabledChanged;
		private bool m_IsWaiting;
		/// <summary>
		/// Setting true shows the busy overlay, switches to the wait cursor and disables the whole
		/// control. Setting false reverses all three. Assigning the current value again does
		/// nothing.
		/// </summary>
		public bool IsWaiting
		{
			get
			{
				return this.m_IsWaiting;
			}
			set
			{
				if(this.m_IsWaiting != value)
				{
					if(value)
					{
						base.Cursor = Cursors.Wait;
						this.grdIsWaiting.Visibility = Visibility.Visible;
					}
					else
					{
						base.Cursor = Cursors.Arrow;
						this.grdIsWaiting.Visibility = Visibility.Collapsed;
					}
					base.IsEnabled = !value;
					this.m_IsWaiting = value;
				}
			}
		}

		private List<T> m_List;
		public List<T> List
		{
			get
			{
				// Created lazily on first read, so this getter never returns null, even before
				// Initialize has run.
				return this.m_List ?? (this.m_List = new List<T>());
			}
		}
		private SearchBox filterBox;
		/// <summary>
		/// The search text kept in lower case. An empty value means no filtering, and a non-empty
		/// one switches CreateFileListFromFolder to a search across all folders.
		/// </summary>
		private string FilesFilter { get; set; }
		/// <summary>
		/// When set, the list ignores folders and shows every item of m_List as a file row.
		/// </summary>
		protected bool IsUseFlatList = false;

		protected GridSplitter splitter_Vert;

		ILogService m_LogManager;

		public ObjectsListControlBase()
		{
			// Three rows (toolbar, filter box, main area) and two columns (a 200-pixel folder tree
			// and the file list taking the rest).
			this.LayoutRoot = new Grid();
			this.LayoutRoot.RowDefinitions.Add(new RowDefinition
			{
				Height = GridLength.Auto
			});
			this.LayoutRoot.RowDefinitions.Add(new RowDefinition
			{
				Height = GridLength.Auto
			});
			this.LayoutRoot.RowDefinitions.Add(new RowDefinition());
			this.LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition
			{
				Width = new GridLength(200.0)
			});
			this.LayoutRoot.ColumnDefinitions.Add(new ColumnDefinition());
			this.ToolBar = new ToolBarControl();
			this.LayoutRoot.Children.Add(this.ToolBar);
			Grid.SetRow(this.ToolBar, 0);
			Grid.SetColumn(this.ToolBar, 0);
			Grid.SetColumnSpan(this.ToolBar, 2);
			this.AddButton = Lanvafen.AgOlap.Controls.ToolBar.LanvafenToolBar.BuildToolbarButton(Localization.Toolbar_NewButton_ToolTip, null);
			this.AddButton.Margin = new Thickness(0.0);
			this.AddButton.Content = UiHelper.CreateIcon(UriResources.Images.New16);
			this.AddButton.Click += new RoutedEventHandler(this.m_AddButton_Click);
			ToolTipService.SetToolTip(this.AddButton, Localization.Toolbar_NewButton_ToolTip);
			this.ToolBar.Items.Add(this.AddButton);
			this.TreeListButton = Lanvafen.AgOlap.Controls.ToolBar.LanvafenToolBar.BuildToolbarToggleButton(Localization.Toolbar_TreeListButton_ToolTip, null);
			this.TreeListButton.Content = UiHelper.CreateIcon(UriResources.Images.FilesList);
			ToolTipService.SetToolTip(this.TreeListButton, Localization.Toolbar_TreeListButton_ToolTip);
			this.ToolBar.Items.Add(this.TreeListButton);
			this.DeleteButton = Lanvafen.AgOlap.Controls.ToolBar.LanvafenToolBar.BuildToolbarButton(Localization.Toolbar_DeleteButton_ToolTip, null);
			this.DeleteButton.Content = UiHelper.CreateIcon(UriResources.Images.RemoveCross16);
			this.DeleteButton.Click += new RoutedEventHandler(this.m_DeleteButton_Click);
			// Starts disabled. It is enabled only when a selected file belongs to the current
			// user.
			this.DeleteButton.IsEnabled = false;
            ToolTipService.SetToolTip(this.DeleteButton, Localization.Toolbar_DeleteButton_ToolTip);
			this.ToolBar.Items.Add(this.DeleteButton);
            this.DeleteButton.IsEnabledChanged += OnDeleteButton_IsEnabledChanged;
            ToolBarItemSeparator s = new ToolBarItemSeparator();
			this.ToolBar.Items.Add(s);
            filterBox = new SearchBox() 
			{ 
				WatermarkText = Localization.SearchBox_Filter, 
				Margin = new Thickness(0, 1, 0, 1)
			};
			filterBox.ActualSearchTextChanged += new EventHandler(filterBox_ActualSearchTextChanged);
			this.LayoutRoot.Children.Add(filterBox);
			Grid.SetRow(filterBox, 1);
			Grid.SetColumn(filterBox, 0);
			Grid.SetColumnSpan(filterBox, 2);
			this.grdIsWaiting = new Grid
			{
				Opacity = 0.55,
				Visibility = Visibility.Collapsed
			};
			ThemeManager.AssignThemeResource(this.grdIsWaiting, Panel.BackgroundProperty, "LanvafenControls.ObjectsListControlBase.Background_Disabled");
			BusyControl busyControl = new BusyControl
			{
				Text = Localization.Loading
			};
			this.grdIsWaiting.Children.Add(busyControl);
			this.LayoutRoot.Children.Add(this.grdIsWaiting);
			// Spans every row and column so the overlay covers the whole layout, here 3 rows by 2
			// columns.
			Grid.SetColumnSpan(this.grdIsWaiting, (this.LayoutRoot.ColumnDefinitions.Count > 0) ? this.LayoutRoot.ColumnDefinitions.Count : 1);
			Grid.SetRowSpan(this.grdIsWaiting, (this.LayoutRoot.RowDefinitions.Count > 0) ? this.LayoutRoot.RowDefinitions.Count : 1);
			this.FoldersTree = new FolderChoiceCtrl(false)
			{
				Margin = new Thickness(0, 0, 5, 0),
			};
			this.FoldersTree.SelectedFolderChanged += new EventHandler(this.FoldersTree_ApplySelection);
			this.LayoutRoot.Children.Add(this.FoldersTree);
			Grid.SetRow(this.FoldersTree, 2);
			Grid.SetColumn(this.FoldersTree, 0);
             
			// Placed at the right edge of column 0, so dragging it resizes the 200-pixel folder
			// column against the file list.
			this.splitter_Vert = new GridSplitter { IsTabStop = false };
			this.LayoutRoot.Children.Add(this.splitter_Vert);
			Grid.SetColumn(this.splitter_Vert, 0);
			Grid.SetRow(this.splitter_Vert, 2);
			this.splitter_Vert.Background = new SolidColorBrush(Colors.Transparent);
			this.splitter_Vert.HorizontalAlignment = HorizontalAlignment.Right;
			this.splitter_Vert.VerticalAlignment = VerticalAlignment.Stretch;

			this.FileList = new FilesListBox
			{
				Margin = new Thickness(1, 0, 0, 0)
			};
			ThemeManager.AssignThemeResource(FileList, Control.BorderBrushProperty, ThemeKeyword.ControlBorderBrush);
			ThemeManager.AssignThemeResource(FileList, Control.ForegroundProperty, ThemeKeyword.ControlForeground);
			this.FileList.filesListBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(this.filesListBox_SelectionChanged);
			this.FileList.MouseDoubleClick += new EventHandler(this.FileList_MouseDoubleClick);
			// Single selection, because the selection handler and the delete prompt work with one
			// file at a time.
			this.FileList.filesListBox.SelectionMode = DataGridSelectionMode.Single;
			this.LayoutRoot.Children.Add(this.FileList);
			Grid.SetRow(this.FileList, 2);
			Grid.SetColumn(this.FileList, 1);
			base.Content = LayoutRoot;
		}

		/// <summary>
		/// Points the tree at the given storage and content type before saving, so the folder
		/// structure is written to that target.
		/// </summary>
		public void SaveFolderStructure(Lanvafen.Olap.Core.Interfaces.IStorageManager storageManager, StorageContentTypes contentType, string projectName)
		{
			if(FoldersTree != null)
			{
				this.FoldersTree.SetStorageManager(storageManager, contentType, projectName);
				this.FoldersTree.SaveFolderStructure();
			}
		}

		public void SetStorageManager(Lanvafen.Olap.Core.Interfaces.IStorageManager storageManager, StorageContentTypes contentType, string projectName)
		{
			if(FoldersTree != null)
			{
				this.FoldersTree.SetStorageManager(storageManager, contentType, projectName);
			}
		}

		/// <summary>
		/// Runs when the tree's selected folder changes. It disables delete, since no file is
		/// selected yet, reports the folder to SelectionChanged, then lists that folder's contents.
		/// </summary>
		private void FoldersTree_ApplySelection(object sender, EventArgs e)
		{
			FolderTreeNode folderNode = this.FoldersTree.GetSelectedFolder();
			if(folderNode != null)
			{
				StorageFolderDescription folderDescription = folderNode.TagContent as StorageFolderDescription;
				this.DeleteButton.IsEnabled = false;
				this.OnSelectionChanged(new SelectionEventArgs { Folder = folderDescription });
				this.CreateFileListFromFolder(folderDescription, folderNode);
			}
		}

		void filterBox_ActualSearchTextChanged(object sender, EventArgs e)
		{
			// Lower-cased once here so that CreateFileItem can match against lower-cased file
			// names.
			FilesFilter = this.filterBox.ActualSearchText.ToLower();
			FolderTreeNode folderNode = this.FoldersTree.GetSelectedFolder();
			if(folderNode != null)
			{
				// Rebuilds the list for the selected folder; with a non-empty filter the folder
				// only matters once the filter is cleared again.
				CreateFileListFromFolder(folderNode.TagContent as StorageFolderDescription, folderNode.ParrentFolderTreeNode);
			}
		}

		protected virtual void OnMouseDoubleClick()
		{
			EventHandler mouseDoubleClick = this.mouseDoubleClick;
			if(mouseDoubleClick != null)
			{
				mouseDoubleClick(this, EventArgs.Empty);
			}
		}

		private void FileList_MouseDoubleClick(object sender, EventArgs e)
		{
			// A row with no FileDescription is a folder row. Double-clicking it opens that folder
			// instead of raising MouseDoubleClick.
			if(this.FileList.filesListBox.SelectedItem is FilesListBoxItem selectedFileItem)
			{
				if(selectedFileItem.FileDescription == null)
				{
					ExpandSelectToRootFolder(selectedFileItem.ParrentFolderNode, selectedFileItem.FolderDescription);
					return;
				}
				this.OnMouseDoubleClick();
			}
		}
	   
		private void filesListBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			// Only the first newly selected item counts. Removals alone leave
			// SelectedFileDescription and the button state unchanged.
			if(e.AddedItems.Count > 0)
			{
				if(e.AddedItems[0] is FilesListBoxItem item)
				{
					StorageFileDescription fileDescription = item.FileDescription;

					if(fileDescription != null)
					{
						// Ownership is compared case-insensitively, so a file with User "admin"
						// and CurrentUser "Admin" can be deleted.
						bool isEnabled = fileDescription.User.Equals(fileDescription.CurrentUser, StringComparison.OrdinalIgnoreCase);
						this.DeleteButton.IsEnabled = isEnabled;
						this.SelectedFileDescription = fileDescription;
						this.OnSelectionChanged(new SelectionEventArgs { File = fileDescription });
					}
					else
					{
						this.DeleteButton.IsEnabled = false;
					}
				}
			}
		}

        private void OnDeleteButton_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            DependencyPropertyChangedEventHandler handler = DeleteButton_IsEnabledChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

		public virtual ILogService LogManager
		{
			get {
				// Falls back to a DefaultLogManager on this control's dispatcher the first time it
				// is read without having been set.
				return m_LogManager ?? (m_LogManager = new DefaultLogManager(this.Dispatcher));
			}
			set
			{
				m_LogManager = value;
			}
		}

		private void m_DeleteButton_Click(object sender, RoutedEventArgs e)
		{
			string deleteItemName;
			// With no file selected the prompt names the selected tree folder instead, if there is
			// one.
			if(this.SelectedFileDescription != null && this.SelectedFileDescription.Description != null)
			{
				deleteItemName = String.Format("[{0}]", this.SelectedFileDescription.Description.Name);
			}
			else
			{
				var selectedFolder = this.FoldersTree.GetSelectedFolder();
				deleteItemName = selectedFolder != null ? selectedFolder.Text : string.Empty;
			}
			// The prompt puts the item name on its own line above the question.
			// OnDeleteButtonClick runs only after the user confirms with OK.
			LanvafenMessageWindow.Show(this, deleteItemName + "\r\n" + Localization.DeleteCurrent_Question
					  , Localization.MessageBox_Warning, MessageWindowButtons.OKCancel,
				result =>
				{
					if(result.Result == MessageWindowResultKind.OK)
						this.OnDeleteButtonClick();
				});
		}

		private void m_AddButton_Click(object sender, RoutedEventArgs e)
		{
			this.OnAddButtonClick();
		}

		/// <summary>
		/// Hook for derived classes. The base version does nothing.
		/// </summary>
		protected virtual void OnAddButtonClick()
		{
		}

		protected virtual void OnDeleteButtonClick()
		{
		}

		protected virtual void OnDeleteAllButtonClick()
		{
			this.Initialize(null);
		}

		public virtual void Refresh()
		{
		}

		/// <summary>
		/// Rebuilds filesListInfo from m_List and rebinds it. Which branch runs depends on
		/// IsUseFlatList, then on whether a filter is set, then on whether a folder was given.
		/// </summary>
		protected void CreateFileListFromFolder(StorageFolderDescription folderDescription, FolderTreeNode parrentFolderNode)
		{
			this.filesListInfo.Clear();

			if(this.IsUseFlatList)
			{
				// Unbinding first makes the list box take the same List instance again as a new
				// source, since List raises no change notifications.
				this.FileList.filesListBox.ItemsSource = null;
				for(int i = 1; i <= this.m_List.Count; i++)
				{
					StorageFileDescription itemFile = this.m_List[i - 1] as StorageFileDescription;
					this.CreateFileItem(itemFile);
				}
				var comparer = new FilesListBoxItemComparer();
				this.filesListInfo.Sort(comparer);
				this.FileList.filesListBox.ItemsSource = this.filesListInfo;
				return;
			}

			if(string.IsNullOrEmpty(FilesFilter))
			{
				// With no folder, the list shows the root's top-level folders plus files that have
				// no FolderId.
				if(folderDescription == null)
				{
					foreach(StorageFolderDescription folder in RootFolderDescription.Folders)
					{
						FilesListBoxItem folderItem = new FilesListBoxItem
						{
							FileImage = UriResources.Images.Folder16,
							FileName = folder.FolderName,
							ParrentFolderNode = this.FoldersTree.RootFolderNodeUser,
							FolderDescription = folder
						};
						filesListInfo.Add(folderItem);
					}
					for(int i = 1; i <= this.m_List.Count; i++)
					{
						StorageFileDescription itemFile = this.m_List[i - 1] as StorageFileDescription;
						if(itemFile != null && string.IsNullOrEmpty(itemFile.FolderId))
						{
							this.CreateFileItem(itemFile);
						}
					}
				}
				else
				{
					// Shows the folder's subfolders, linked to parrentFolderNode for double-click
					// navigation, followed by files whose FolderId equals the folder's Id.
					foreach(var item in folderDescription.Folders)
					{
						FilesListBoxItem folderItem = new FilesListBoxItem
						{
							FileImage = UriResources.Images.Folder16,
							FileName = item.FolderName,
							ParrentFolderNode = parrentFolderNode,
							FolderDescription = item
						};
						filesListInfo.Add(folderItem);
					}
					for(int i = 1; i <= this.m_List.Count; i++)
					{
						StorageFileDescription itemFile = this.m_List[i - 1] as StorageFileDescription;
						if(itemFile != null && !string.IsNullOrEmpty(itemFile.FolderId) && itemFile.FolderId == folderDescription.Id)
						{
							this.CreateFileItem(itemFile);
						}
					}
				}
			}
			else
			{
				// With a filter set, no folder rows are shown. Every file with a FolderId is
				// tested against the filter, whichever folder it is in.
				for(int i = 1; i <= this.m_List.Count; i++)
				{
					StorageFileDescription itemFile = this.m_List[i - 1] as StorageFileDescription;
					if(itemFile != null && !string.IsNullOrEmpty(itemFile.FolderId))
					{
						this.CreateFileItem(itemFile);
					}
				}
			}

			this.FileList.filesListBox.ItemsSource = null;

			var comparer1 = new FilesListBoxItemComparer();
			this.filesListInfo.Sort(comparer1);

			// The folder check in FixFilesListItems runs only on the first non-flat rebuild of
			// this control's life.
			if(!IsFilesFixed)
			{
				FixFilesListItems(folderDescription);
				IsFilesFixed = true;
			}

			this.FileList.filesListBox.ItemsSource = this.filesListInfo;
		}

		private bool IsFilesFixed = false;

		private void FixFilesListItems(StorageFolderDescription folderDescription)
		{
			string systemFolderId = string.Empty;
			string userFolderId = string.Empty;
			// Works out which of the first two root folders is the system one and which is the
			// user one. If neither is marked system, both ids stay empty.
			if(RootFolderDescription.Folders[0].IsSystem)
			{
				systemFolderId = RootFolderDescription.Folders[0].Id;
				userFolderId = RootFolderDescription.Folders[1].Id;
			}
			if(RootFolderDescription.Folders[1].IsSystem)
			{
				systemFolderId = RootFolderDescription.Folders[1].Id;
				userFolderId = RootFolderDescription.Folders[0].Id;
			}
			for(int i = 1; i <= this.m_List.Count; i++)
			{
				var itemFile = this.m_List[i - 1] as StorageFileDescription;
				if(itemFile != null)
				{
					// A file the tree cannot place in any folder is moved to the system or user
					// folder according to its description's IsSystem flag. It is added to the
					// current list if that is the folder being shown, and then passed to
					// SaveChangedFileDescription.
					if (!this.FoldersTree.ContainsFileInFolder(itemFile))
					{
						itemFile.FolderId = itemFile.Description.IsSystem ? systemFolderId : userFolderId;
						if (itemFile.FolderId == folderDescription.Id)
						{
							this.AddFileItem(itemFile);
						}
						if(SaveChangedFileDescription != null)
						{
							SaveChangedFileDescription(itemFile);
						}
					}
				}
			}
		}

		private void CreateFileItem(StorageFileDescription fileDescription)
		{
			// A file passes when no filter is set or when its lower-cased ContentFileName contains
			// the filter. For example, filter "sales" matches "Q1_Sales.xml".
			if(!string.IsNullOrEmpty(FilesFilter) && fileDescription.ContentFileName.ToLower().Contains(this.FilesFilter) ||
				string.IsNullOrEmpty(FilesFilter))
			{
				var isFilesFilter = string.IsNullOrEmpty(FilesFilter) ? true :
							(string.IsNullOrEmpty(FilesFilter)) ? false :
								fileDescription.ContentFileName.ToLower().Contains(FilesFilter.ToLower());
				if(isFilesFilter)
				{
					AddFileItem(fileDescription);
				}
			}
		}

		private void AddFileItem(StorageFileDescription fileDescription)
		{
			// Builds a file row. The creation date is shown with minutes and no seconds, in the
			// form yyyy-MM-dd HH:mm.
			FilesListBoxItem fileItem = new FilesListBoxItem
			{
				FileImage = UriResources.Images.File16,
				FileName = fileDescription.Description.Name,
				DateCreated = fileDescription.CreationDate.ToString("yyyy-MM-dd HH:mm"),
				IsGlobalSetting = fileDescription.Description.IsSystem,
				User = fileDescription.User,
				FileDescription = fileDescription
			};
			filesListInfo.Add(fileItem);
		}

		/// <summary>
		/// Expands the node and then each ancestor in turn up to the top, so the node becomes
		/// visible in the tree.
		/// </summary>
		protected void ExpandToRootFolder(FolderTreeNode folderTreeNode)
		{
			folderTreeNode.IsExpanded = true;
			if(folderTreeNode.ParrentFolderTreeNode != null)
			{
				ExpandToRootFolder(folderTreeNode.ParrentFolderTreeNode);
			}
		}

		protected void ExpandSelectToRootFolder(FolderTreeNode folderTreeNode, StorageFolderDescription folderDescription)
		{
			// Searches only the direct children of the given node, or of the user root when null,
			// for a folder with a matching Id. When none matches, nothing changes.
			FolderTreeNode baseFolderNode = folderTreeNode ?? this.FoldersTree.RootFolderNodeUser;

			foreach(FolderTreeNode childFolder in baseFolderNode.Items)
			{
				if((childFolder.TagContent is StorageFolderDescription folder) && folder.Id == folderDescription.Id)
				{
					ExpandToRootFolder(childFolder);
					childFolder.IsSelected = true;
					CreateFileListFromFolder(folder, childFolder);
					return;
				}
			}
		}

		public void ReInitialize()
		{
			this.Initialize(this.List);
		}

		/// <summary>
		/// Returns at once on a null list, keeping the current items. Otherwise it reloads the tree
		/// from RootFolderDescription and lists the tree's current folder, if it has one.
		/// </summary>
		public void Initialize(List<T> list)
		{
			if(list == null)
				return;

			this.m_List = list;
			
			this.FoldersTree.Initialize(RootFolderDescription, null);
			if(this.FoldersTree.CurrentFolder != null)
			{
				CreateFileListFromFolder(FoldersTree.CurrentFolder, FoldersTree.GetSelectedFolder().ParrentFolderTreeNode);
			}
		}

		public void Initialize(List<T> list, StorageFolderDescription setFolder)
		{
			if(list == null)
				return;

			this.m_List = list;

			// setFolder is passed to the tree as the folder to select. If the tree ends up with no
			// current folder, the second root folder is listed under the user root node.
			this.FoldersTree.Initialize(RootFolderDescription, setFolder);
			if(this.FoldersTree.CurrentFolder == null)
			{
				CreateFileListFromFolder(RootFolderDescription.Folders[1], FoldersTree.RootFolderNodeUser);
			}
			else
				CreateFileListFromFolder(FoldersTree.CurrentFolder, FoldersTree.GetSelectedFolder().ParrentFolderTreeNode);
		}

		/// <summary>
		/// Removes the item only from List. The visible rows stay as they are until the list is
		/// rebuilt.
		/// </summary>
		public void DeleteItem(T item)
		{
			if(item != null && this.List.Contains(item))
			{
				this.List.Remove(item);
			}
		}

		/// <summary>
		/// Default node labelled "Node" that carries the item. Derived classes can override it to
		/// build a better node.
		/// </summary>
		public virtual TreeNode<T> BuildTreeNode(T item)
		{
			return new TreeNode<T>("Node", null, item);
		}

		/// <summary>
		/// The base version never reports a match. Derived classes override it to look up an item
		/// by name.
		/// </summary>
		public virtual bool Contains(string name)
		{
			return false;
		}
	}
}
