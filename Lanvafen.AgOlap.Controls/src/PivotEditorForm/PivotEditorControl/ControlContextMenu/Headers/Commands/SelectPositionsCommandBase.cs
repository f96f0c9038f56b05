/*
 * Builds the member and measure choice controls, and the window that hosts them, for the menu
 * commands that select positions. Each control gets the editor's cube name and connection. Its
 * subcube MDX comes from GetSubCube, which combines the editor's subcube provider with any set the
 * editor registers for the hierarchy. Each control's data loader is assigned only after the
 * control exists, because the editor's DataLoaderProvider takes the control itself.
 * CreateFloatingWindow then places such a control in a fixed-size window with OK and Cancel
 * buttons.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other;
using garsaNex.Core.Data.Mdx;
using garsaNex.Core.Monads;
using garsaNex.UI;
using Lanvafen.AgOlap.Controls.Buttons;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using Lanvafen.Olap.Core.Interfaces;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    /// <summary>
    /// Команда выбора позиций, по которым будет срез
    /// </summary>
    internal abstract class SelectPositionsCommandBase : MenuItemBaseCommand
    {
        /// <summary>
        /// Элемент управления, инициализирющий выбор позиций
        /// </summary>
        private readonly PivotEditorCntrl _pivotEditor;

        /// <summary>
        /// Класс команды выбора позиций получает в качестве параметра редактор сводной таблицы.
        /// </summary>
        protected SelectPositionsCommandBase(PivotEditorCntrl pivotEditor)
        {
            _pivotEditor = pivotEditor;
        }
        /// <summary>
        /// Создает новый MemberChoiceControl
        /// </summary>
        protected virtual MemberChoiceControl CreateMemberChoiceControl(string hierarchyUniqueName = null, string setMembersLeft = null, bool useHierarchySubcube = true)
        {
            // With useHierarchySubcube false, both the hierarchy's registered set and
            // setMembersLeft are ignored, and the control gets only the provider's own subcube
            // string.
            var memberChoiceControl = new MemberChoiceControl
                {
                    CubeName = CubeName,
                    MultiSelect = true,
                    UseContextMenu = true,
                    Connection = Connection,
                    LogManager = _pivotEditor.LogService,
                    UIService = _pivotEditor.UIService,
                    SubCube = useHierarchySubcube
                    ? GetSubCube(hierarchyUniqueName, setMembersLeft)
                    : SubCubeProvider.Return(s => s.SubCubeString, null),
                };

           memberChoiceControl.OlapDataLoader = GetNewOlapDataLoader(memberChoiceControl);
           return memberChoiceControl;
        }
        private string CubeName
        {
            get { return _pivotEditor.CubeName; }
        }
        private string Connection
        {
            get { return _pivotEditor.Connection; }
        }
        private ISubSelectProvider SubCubeProvider
        {
            get { return _pivotEditor.SubCubeProvider; }
        }
        /// <summary>
        /// Возвращает подкуб с учетом множества, заданного для иерархии.
        /// </summary>
        protected string GetSubCube(string hierarchyUniqueName, string setMembersLeft)
        {
            // A missing provider and an empty subcube string are treated alike below: in both
            // cases a built query reads FROM the bare cube name.
            string subCube = SubCubeProvider == null ? null : SubCubeProvider.SubCubeString;
            string mdx;

            string setToHierarchy = null;
            // SingleOrDefault gives null when no entry matches the hierarchy, and throws
            // InvalidOperationException when two entries share the same hierarchy name.
            if (_pivotEditor.SetToHierarchyForSubCube != null)
            {
                setToHierarchy = _pivotEditor
                                     .SetToHierarchyForSubCube
                                     .Where(p => p.Hierarchy == hierarchyUniqueName)
                                     .Select(p=>p.Set)
                                     .SingleOrDefault();
            }

            // Without a registered set the result is just the provider's subcube, whatever
            // setMembersLeft holds, so both outer branches end the same way in that case.
            if (string.IsNullOrEmpty(setMembersLeft))
            {
                if (string.IsNullOrEmpty(setToHierarchy))
                {
                    mdx = subCube;
                }
                else
                {
                    // Doubled braces are literal: set X, no subcube and cube Sales give "SELECT
                    // {(X)} on 0 FROM Sales", while an existing subcube S is nested as "FROM (S)".
                    mdx = string.Format(
                          "SELECT {{({0})}} on 0 FROM {1}",
                          setToHierarchy,
                          string.IsNullOrEmpty(subCube) ? CubeName : string.Format("({0})", subCube));
                }
            }
            else
            {
                if (string.IsNullOrEmpty(setToHierarchy))
                {
                    mdx = subCube;
                }
                else
                {
                    // GENERATE applies the hierarchy set to each member of the left set: left set
                    // L, set X and subcube S give "SELECT GENERATE({L},X) ON 0 FROM (S)".
                    mdx = string.Format(
                          "SELECT GENERATE({{{0}}},{1}) ON 0 FROM {2}",
                          setMembersLeft,
                          setToHierarchy,
                          string.IsNullOrEmpty(subCube) ? CubeName : string.Format("({0})", subCube));
                }
            }

            return mdx;
        }

        /// <summary>
        /// The startup location is manual, so placement is left to the caller; header becomes the
        /// title and content fills the body.
        /// </summary>
        protected FloatingWindow CreateFloatingWindow(string header, FrameworkElement content)
        {
            var window = new FloatingWindow
                             {
                                 WindowStartupLocation = WindowStartupLocation.Manual,
                                 Buttons = CommonWindowButtons.OkCancelButtons,
                                 Width = 600,
                                 Height = 550,
                                 Title = header,
                                 Content = content
                             };
            return window;
        }

        protected virtual MeasureChoiceCtrl CreateMeasureChoiceControl(string hierarchyUniqueName = null, string setMembersLeft = null)
        {
            var measureChoiceControl = new MeasureChoiceCtrl
                                        {
                                            CubeName = CubeName,
                                            IsMultiSelect = true,
                                            Connection = Connection,
                                            SubCube = SubCubeProvider == null ? null : SubCubeProvider.SubCubeString,
                                        };

            // This replaces the SubCube set in the initializer. The two values differ only when
            // the editor registers a set for hierarchyUniqueName, and with the default null name
            // only entries whose Hierarchy is null match.
            measureChoiceControl.SubCube = GetSubCube(hierarchyUniqueName, setMembersLeft);
            measureChoiceControl.OlapDataLoader = GetNewOlapDataLoader(measureChoiceControl);
            return measureChoiceControl;
        }

        /// <summary>
        /// Delegates to the editor's DataLoaderProvider, passing the control that the loader will
        /// serve.
        /// </summary>
        private IDataLoader GetNewOlapDataLoader(Control control)
        {
            return _pivotEditor.DataLoaderProvider(control);
        }

        protected PivotEditorCntrl PivotEditor
        {
            get
            {
                return _pivotEditor;
            }
        }

        /// <summary>
        /// Gives subclasses the editor's UpdateSkeletonManager, read through PivotEditor on each
        /// access.
        /// </summary>
        protected UpdateSkeletonManager UpdateSkeletonManager
        {
            get { return PivotEditor.UpdateSkeletonManager; }
        }
    }
}
