using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.General.Tree;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.Choices
{
    /// <summary>
    /// Member picker of a hierarchy: its members as a tree that loads each level on opening through
    /// the data loader. With MultiSelect the members and the hierarchy's levels have check boxes;
    /// otherwise the selected member is the choice. Gives the choice as an MDX set and as
    /// MemberChoiceSettings.
    /// </summary>
    public class MemberChoiceControl : AgControlBase, IChoiceControl
    {
        private readonly MemberChoiceSelection _selection = new MemberChoiceSelection();
        private readonly WrapPanel _levelsPanel = new WrapPanel();
        private readonly TreeView _tree = new TreeView();
        private int _loadsRunning;
        /// <summary>
        /// Raised by each initialization, so that answers to an earlier one are dropped.
        /// </summary>
        private int _generation;

        public MemberChoiceControl()
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition());
            Grid.SetRow(_tree, 1);
            grid.Children.Add(_levelsPanel);
            grid.Children.Add(_tree);
            _tree.SelectedItemChanged += OnTreeSelectedItemChanged;
            Content = grid;
        }

        public string Connection { get; set; }

        /// <summary>
        /// The same as Connection.
        /// </summary>
        public string ConnectionString
        {
            get { return Connection; }
            set { Connection = value; }
        }

        public string CubeName { get; set; }

        /// <summary>
        /// The sub-cube queried instead of the cube when it is not empty.
        /// </summary>
        public string SubCube { get; set; }

        public string HierarchyUniqueName { get; set; }

        /// <summary>
        /// The level whose members are the roots of the tree; the hierarchy's first level when empty.
        /// </summary>
        public string StartLevelUniqueName { get; set; }

        public bool MultiSelect { get; set; }

        /// <summary>
        /// Gives the tree a context menu that clears the choice.
        /// </summary>
        public bool UseContextMenu { get; set; }

        public MemberChoiceControlOptions Options { get; set; }

        public IDataLoader OlapDataLoader { get; set; }

        /// <summary>
        /// Shows load errors to the user; they are logged in any case.
        /// </summary>
        public IUIService UIService { get; set; }

        /// <summary>
        /// The choice as an MDX set; {} when nothing is chosen.
        /// </summary>
        public string SelectedSet
        {
            get { return _selection.GetSet(); }
        }

        public List<MemberChoiceSettings> SelectedInfo
        {
            get { return _selection.GetSelectedInfo(); }
        }

        public bool IsReadyToSelection
        {
            get { return !_selection.IsEmpty; }
        }

        public bool IsBusy
        {
            get { return _loadsRunning > 0; }
        }

        public event EventHandler SelectionChanged;

        public event EventHandler IsBusyChanged;

        /// <summary>
        /// Raised when InitializeAndSelect has loaded the members of its set and chosen them.
        /// </summary>
        public event EventHandler MembersForFiltersLoaded;

        public void Initialize()
        {
            InitializeAndSelect(null);
        }

        /// <summary>
        /// Loads the tree anew and chooses the members of the set, or nothing when it is empty.
        /// </summary>
        public void InitializeAndSelect(string set)
        {
            string missing = string.IsNullOrEmpty(Connection) ? Localization.Connection_PropertyDesc
                : string.IsNullOrEmpty(CubeName) ? Localization.CubeName_PropertyDesc
                : string.IsNullOrEmpty(HierarchyUniqueName) ? "HierarchyUniqueName"
                : OlapDataLoader == null ? "OlapDataLoader" : null;
            if (missing != null)
            {
                string error = string.Format(Localization.ControlPropertyNotInitialized_Message, missing);
                LogManager.LogError(this, error);
                throw new ArgumentException(error);
            }

            _generation++;
            _selection.Clear();
            _tree.Items.Clear();
            _levelsPanel.Children.Clear();
            _tree.ContextMenu = UseContextMenu ? CreateContextMenu() : null;
            if (MultiSelect)
            {
                LoadLevels();
            }
            LoadMembers(_tree.Items, string.IsNullOrEmpty(StartLevelUniqueName)
                ? HierarchyUniqueName + ".Levels(0).Members"
                : StartLevelUniqueName + ".Members", 0);

            if (!string.IsNullOrEmpty(set))
            {
                Load(QueryMembers(string.Format("SELECT {{{0}}} ON 0 FROM {1}", set, From)), members =>
                {
                    foreach (var member in MultiSelect ? members : members.Take(1))
                    {
                        _selection.SetSelected(member, true);
                    }
                    RefreshChecks(_tree.Items);
                    OnSelectionChanged();
                    var handler = MembersForFiltersLoaded;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                });
            }
            OnSelectionChanged();
        }

        private string From
        {
            get
            {
                return string.IsNullOrEmpty(SubCube)
                    ? OlapHelper.ConvertToQueryStyle(CubeName)
                    : OlapHelper.ConvertSubCubeToQueryStyle(SubCube);
            }
        }

        private Task<List<MemberData>> QueryMembers(string query)
        {
            return OlapDataLoader.CreateLoadTask(CommandHelper.CreateMdxQueryArgs(Connection, query), ReadMembers);
        }

        /// <summary>
        /// The members of the first axis in their order on it.
        /// </summary>
        private static List<MemberData> ReadMembers(CellSetData cellSet)
        {
            if (cellSet == null || cellSet.Axes.Count == 0)
            {
                return new List<MemberData>();
            }
            var axis = cellSet.Axes[0];
            return axis.Positions.Select(p => axis.Members[p.Members[0].Id]).ToList();
        }

        /// <summary>
        /// Runs loaded on the UI thread with the task's result, unless a later initialization
        /// began meanwhile; a failure is logged and shown, and runs failed.
        /// </summary>
        private void Load<T>(Task<T> task, Action<T> loaded, Action<Exception> failed = null)
        {
            int generation = _generation;
            SetBusy(1);
            task.ContinueWith(t =>
            {
                SetBusy(-1);
                if (generation != _generation)
                {
                    return;
                }
                if (t.IsFaulted)
                {
                    var error = t.Exception.GetBaseException();
                    LogManager.LogError(this, error);
                    if (UIService != null)
                    {
                        UIService.ShowError(error);
                    }
                    if (failed != null)
                    {
                        failed(error);
                    }
                    return;
                }
                loaded(t.Result);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void SetBusy(int change)
        {
            bool wasBusy = IsBusy;
            _loadsRunning += change;
            var handler = IsBusyChanged;
            if (wasBusy != IsBusy && handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds the members of the set to items, from start on: all of them, or a page of
        /// Options.PageSize followed by a node that loads the next page when selected.
        /// </summary>
        private void LoadMembers(ItemCollection items, string set, int start)
        {
            int pageSize = Options != null ? Options.PageSize : 0;
            var wait = CreateSpecialItem(SpecialNodes.Wait, new WaitTreeControl { Text = Localization.Loading });
            items.Add(wait);
            string members = pageSize > 0 ? string.Format("SUBSET({{{0}}}, {1}, {2})", set, start, pageSize) : "{" + set + "}";
            Load(QueryMembers(string.Format("SELECT {0} ON 0 FROM {1}", members, From)), loaded =>
            {
                items.Remove(wait);
                foreach (var member in loaded)
                {
                    items.Add(CreateMemberItem(member));
                }
                if (pageSize > 0 && loaded.Count == pageSize)
                {
                    var next = CreateSpecialItem(SpecialNodes.LoadNext, "...");
                    next.Selected += (sender, args) => Dispatcher.BeginInvoke(new Action(() =>
                    {
                        items.Remove(next);
                        LoadMembers(items, set, start + pageSize);
                    }));
                    items.Add(next);
                }
            }, error =>
            {
                items.Remove(wait);
                items.Add(CreateSpecialItem(SpecialNodes.Error, error.Message));
            });
        }

        private static TreeViewItem CreateSpecialItem(SpecialNodes kind, object header)
        {
            return new TreeViewItem { Header = header, Tag = kind };
        }

        /// <summary>
        /// A member with children gets a waiting node, replaced by its children on first opening.
        /// </summary>
        private TreeViewItem CreateMemberItem(MemberData member)
        {
            var item = new TreeViewItem { Tag = member, Header = member.Caption };
            if (MultiSelect)
            {
                var check = new CheckBox { Content = member.Caption, IsChecked = _selection.IsSelected(member) };
                check.Click += (sender, args) =>
                {
                    _selection.SetSelected(member, check.IsChecked == true);
                    RefreshChecks(_tree.Items);
                    OnSelectionChanged();
                };
                item.Header = check;
            }
            if (member.ChildCount > 0)
            {
                var wait = CreateSpecialItem(SpecialNodes.Wait, new WaitTreeControl { Text = Localization.Loading });
                item.Items.Add(wait);
                RoutedEventHandler expanded = null;
                expanded = (sender, args) =>
                {
                    // Expanded bubbles up from the children, which are not this member's opening.
                    if (args.OriginalSource != item)
                    {
                        return;
                    }
                    item.Expanded -= expanded;
                    item.Items.Remove(wait);
                    LoadMembers(item.Items, member.UniqueName + ".Children", 0);
                };
                item.Expanded += expanded;
            }
            return item;
        }

        /// <summary>
        /// Level check boxes from the cube's metadata: the hierarchy's levels from the start level
        /// down.
        /// </summary>
        private void LoadLevels()
        {
            var args = CommandHelper.CreateGetCubeMetadataArgs(Connection, CubeName, MetadataQueryType.GetCubeMetadata);
            Load(OlapDataLoader.CreateLoadTask(args), content =>
            {
                var cube = CubeDefInfo.Deserialize(content);
                var hierarchy = cube == null ? null : cube.GetHierarchy(HierarchyUniqueName);
                if (hierarchy == null)
                {
                    return;
                }
                var startLevel = hierarchy.Levels.FirstOrDefault(l => l.UniqueName == StartLevelUniqueName);
                foreach (var level in hierarchy.Levels.Where(l => startLevel == null || l.LevelNumber >= startLevel.LevelNumber))
                {
                    var levelInfo = level;
                    var check = new CheckBox { Content = level.Caption, Margin = new Thickness(2, 2, 8, 4), IsChecked = _selection.IsLevelSelected(level.UniqueName) };
                    check.Click += (sender, e) =>
                    {
                        _selection.SetLevelSelected(levelInfo, check.IsChecked == true);
                        RefreshChecks(_tree.Items);
                        OnSelectionChanged();
                    };
                    _levelsPanel.Children.Add(check);
                }
            });
        }

        /// <summary>
        /// Sets the members' check boxes to the choice, which a level or clearing changes for many.
        /// </summary>
        private void RefreshChecks(ItemCollection items)
        {
            foreach (var item in items.OfType<TreeViewItem>())
            {
                var member = item.Tag as MemberData;
                var check = item.Header as CheckBox;
                if (member != null && check != null)
                {
                    check.IsChecked = _selection.IsSelected(member);
                }
                RefreshChecks(item.Items);
            }
        }

        private System.Windows.Controls.ContextMenu CreateContextMenu()
        {
            var clear = new MenuItem { Header = Localization.ContextMenu_ClearSelected };
            clear.Click += (sender, e) =>
            {
                _selection.Clear();
                foreach (var check in _levelsPanel.Children.OfType<CheckBox>())
                {
                    check.IsChecked = false;
                }
                RefreshChecks(_tree.Items);
                OnSelectionChanged();
            };
            // Qualified: Lanvafen.AgOlap.Controls.ContextMenu is a namespace.
            var menu = new System.Windows.Controls.ContextMenu();
            menu.Items.Add(clear);
            return menu;
        }

        /// <summary>
        /// Without MultiSelect the selected member is the choice.
        /// </summary>
        private void OnTreeSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var item = _tree.SelectedItem as TreeViewItem;
            var member = item == null ? null : item.Tag as MemberData;
            if (MultiSelect || member == null)
            {
                return;
            }
            _selection.Clear();
            _selection.SetSelected(member, true);
            OnSelectionChanged();
        }

        protected virtual void OnSelectionChanged()
        {
            var handler = SelectionChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
