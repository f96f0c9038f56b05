/*
 * Builds and opens context menus when the pivot grid reports a right click on a member header or
 * on a property header. The constructor subscribes both handlers to grid events reached through
 * the editor, and every piece of state read later comes from that editor. For a member header,
 * GenerateMenuItems picks commands from the editor's modify flags, its list of unmodifiable
 * hierarchies and the cube's custom properties. The handler then wraps each command in a menu
 * item, recursing through GetMenuItems for nested sub-items, and passes the clicked header data as
 * every command parameter. The property-header menu holds only the show/hide item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other;
using Lanvafen.Olap.Mdx;
using MenuItem = garsaNex.UI.Controls.MenuItem;
using garsaNex.Core.Extensions;
using garsaNex.XamlCore.CommandCore;
using garsaNex.UI.Controls;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers
{
    using ContextMenu = garsaNex.UI.Controls.ContextMenu;

    /// <summary>
    /// Вспомогательный класс, предназначенный для обработки вызова контекстного меню для тегов измерений, в том числе, для ячеек "свойств"
    /// </summary>
    internal class HeaderContextMenuController
    {
        private readonly PivotEditorCntrl _pivotEditor;

        public HeaderContextMenuController(PivotEditorCntrl pivotEditor)
        {
            _pivotEditor = pivotEditor;
            // Nothing here removes these subscriptions, so the grid's events keep this controller
            // reachable for as long as the grid holds them.
            PivotTable.MemberPanelRightClick += PivotTableMemberPanelRightClick;
            PivotTable.PropertyHeaderRightClick += PivotTableOnPropertyHeaderRightClick;
        }

        private CubeMetadataProvider CubeMetadataProvider
        {
            get { return _pivotEditor.CubeMetaDataController; }
        }

        private CustomPropertiesController CustomPropertiesController
        {
            get { return _pivotEditor.CustomPropsController; }
        }

        private PivotEditorGrid PivotTable
        {
            get { return _pivotEditor._pivotTable; }
        }

        private List<string> UnmodifiedHierarchies
        {
            get { return _pivotEditor.UnmodifiedHierarchies; }
        }

        private IEnumerable<MenuItemBaseCommand> GenerateMenuItems(MemberEventData headerData)
        {
            // This check runs before any command is built, so it throws even for headers whose
            // hierarchy has no custom properties.
            if (CustomPropertiesController == null)
                throw new NullReferenceException("CustomPropertiesController");

            var menuItems = new List<MenuItemBaseCommand>();

            // A header counts as editable only if its axis allows changes and its hierarchy is not
            // listed as unmodifiable. Example: a Columns header with CanModifyColumns true and an
            // unlisted hierarchy gives false. The same header with CanModifyColumns false, or a
            // header on neither Rows nor Columns, gives true.
            var isReadonly = !(((headerData.Location == AxesLocation.Columns)
                                && _pivotEditor.CanModifyColumns)
                               || ((headerData.Location == AxesLocation.Rows) && _pivotEditor.CanModifyRows)) ||
                             UnmodifiedHierarchies.Contains(headerData.CurrentHierarchy.UniqueName);

            // The editing commands are added first, so when present they appear at the top of the
            // command list, ahead of the properties item.
            if (isReadonly == false)
            {
                menuItems.AddRange(
                    new List<MenuItemBaseCommand>
                        {
                            new AddNewPositionsCommand(_pivotEditor, headerData),
                            new RemovePositionCommand(_pivotEditor, headerData),
                            new ReplaceMemberDataTransferDataCommand(_pivotEditor, headerData)
                        }
                    );
            }

            // Added for read-only and editable headers alike, so the list returned is never empty.
            menuItems.Add(new ShowPropertiesCommand());

            // The lookup key is the hierarchy name taken from the header's data, while the
            // read-only check above uses CurrentHierarchy.
            var customProps = CubeMetadataProvider.GetCustomProperties(headerData.Data.HierarchyUniqueName);

            if (customProps.Any())
            {
                // Custom properties add an item only for editable headers; for a read-only header
                // the lookup still runs but its result is dropped.
                if (isReadonly == false)
                    menuItems.Add(new ShowCustomPropsCommand(customProps, CustomPropertiesController));
            }
            return menuItems;
        }

        /// <summary>
        /// Recursion stops at commands whose SubItems is null, and an empty subMenu gives an empty
        /// list. The same data object is the command parameter at every depth.
        /// </summary>
        private IEnumerable<MenuItem> GetMenuItems(IEnumerable<IMenuItemCommand> subMenu, MemberEventData data)
        {
            var menuItems = new List<MenuItem>();
            foreach (var subItem in subMenu)
            {
                MenuItem menuItem;
                // The checked state is copied once when the item is built, so later changes to the
                // command's IsChecked do not reach this item.
                var isChecked = subItem as IMenuCheckBoxItemCommand;
                if (isChecked != null)
                {
                    menuItem = new CheckBoxMenuItem
                        {
                            Header = isChecked.Caption,
                            Command = subItem,
                            CommandParameter = data,
                            IsChecked = isChecked.IsChecked
                        };
                }
                else
                {
                    menuItem = new MenuItem()
                        {
                            Header = subItem.Caption,
                            Command = subItem,
                            CommandParameter = data
                        };
                }
                if (subItem.SubItems != null)
                {
                    menuItem.Items.AddRange(GetMenuItems(subItem.SubItems, data));
                }
                menuItems.Add(menuItem);
            }
            return menuItems;
        }

        private void PivotTableMemberPanelRightClick(object sender, MemberEventArgs e)
        {
            var menuItems = GenerateMenuItems(e.Data);
            var menu = new ContextMenu();
            // The show/hide item is added before the generated commands, so it sits at the top of
            // the menu. A click on a Columns header maps to AxisType.Rows and the rows caption;
            // any other location maps to Columns.
            if (_pivotEditor.AllowHideRowsColumns)
            {
                var axisType = (e.Data.Location == AxesLocation.Columns)
                                   ? AxisType.Rows
                                   : AxisType.Columns;
                menu.Items.Add(new MenuItem()
                    {
                        Header = axisType == AxisType.Rows
                        ? Localization.PivotEditor_ShowHideColumnsAreaRows
                        : Localization.PivotEditor_ShowHideRowsAreaColumns,
                        Command = new RelayCommand(() => PivotTable.ShowDefinitionsDialog(axisType))
                    }
                    );
            }
            // The top level is built the same way GetMenuItems builds nested levels, with the
            // clicked header's data as each command parameter.
            foreach (var item in menuItems)
            {
                MenuItem menuItem;

                var isChecked = item as IMenuCheckBoxItemCommand;
                if (isChecked != null)
                {
                    menuItem = new CheckBoxMenuItem
                    {
                        Header = item.Caption,
                        Command = item,
                        CommandParameter = e.Data,
                        IsChecked = isChecked.IsChecked
                    };
                }
                else
                {
                    menuItem = new MenuItem()
                    {
                        Header = item.Caption,
                        Command = item,
                        CommandParameter = e.Data
                    };
                }

                if (item.SubItems != null)
                {
                    var subMenuItems = GetMenuItems(item.SubItems, e.Data);
                    menuItem.Items.AddRange(subMenuItems);
                }

                menu.Items.Add(menuItem);
            }
           

            // Opening needs no emptiness check, because GenerateMenuItems always supplies the
            // properties command.
            menu.IsOpen = true;
        }

        private void PivotTableOnPropertyHeaderRightClick(object sender, PropertyHeaderEventArgs e)
        {
            var contextMenu = new ContextMenu();

            if (_pivotEditor.AllowHideRowsColumns)
            {
                // Here the axis comes straight from the event, not inverted as it is for member
                // headers.
                var axisType = e.AxisType;
                contextMenu.Items.Add(new MenuItem()
                {
                    Header = axisType == AxisType.Rows
                        ? Localization.PivotEditor_ShowHideColumnsAreaRows
                        : Localization.PivotEditor_ShowHideRowsAreaColumns,
                    Command = new RelayCommand(() => PivotTable.ShowDefinitionsDialog(axisType))
                }
                );
            }

            // When show/hide is not allowed the menu has no items and is never opened.
            if (contextMenu.Items.OfType<object>().Any())
            {
                contextMenu.IsOpen = true;
            }
        }
    }
}
