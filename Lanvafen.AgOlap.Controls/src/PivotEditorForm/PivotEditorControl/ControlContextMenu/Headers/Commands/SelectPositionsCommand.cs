/*
 * Lets the user pick members or measures to insert as new positions, starting from either a member
 * header (MemberEventData) or a hierarchy header (HierarchyHeaderEventArgs). Execute routes by
 * argument type to a ShowChoiceControl overload, which opens a measure chooser for measure
 * hierarchies and a member chooser otherwise. On confirmation, the chooser goes to AddPositions:
 * directly for hierarchy headers, and through the overridable MemberChoiceNextStep for member
 * headers. The mode and subcube flag fixed at construction choose the caption, where the subcube
 * string comes from, and which AddElements overload is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lanvafen.AgOlap.Controls.Choices;
using Lanvafen.AgOlap.Controls.General;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.BLL;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Args;
using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Update;
using Lanvafen.AgOlap.Utils;
using Lanvafen.Olap.Core.Data;
using Lanvafen.Olap.Core.Helpers;
using garsaNex.Core.Monads;
using garsaNex.UI;

namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.ControlContextMenu.Headers.Commands
{
    internal class SelectPositionsCommand : SelectPositionsCommandBase
    {
        /// <summary>
        /// Selects between generating new structure and copying the existing one, both for the
        /// caption and in AddPositions.
        /// </summary>
        readonly InsertPositionsMode _mode;
        /// <summary>
        /// When true, the subcube is built for the hierarchy and the tuple prefix; when false, it
        /// is taken from the editor's SubCubeProvider.
        /// </summary>
        readonly bool _useHierarchySubcube;
        #region .ctor

        public SelectPositionsCommand(PivotEditorCntrl pivotEditor,InsertPositionsMode mode,bool useHierarchySubcube) : base(pivotEditor)
        {
            _mode = mode;
            _useHierarchySubcube = useHierarchySubcube;
        }
        #endregion
        public override string Caption
        {
            get
            {
                // CopyStructure has a single caption whatever the subcube flag, and any mode not
                // listed throws ArgumentOutOfRangeException.
                switch(_mode)
                {
                    case InsertPositionsMode.CopyStructure:
                        return ControlLocalization.AddElementsCopyStructureMode;
                    case InsertPositionsMode.GenerateStructure:
                        if (!_useHierarchySubcube) return ControlLocalization.AddElementsGenerateStructureModeNoSubcube;
                        return ControlLocalization.AddElementsGenerateStructureMode;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        protected UpdateSource UpdateSource { get { return PivotEditor.UpdateSource; } }


        #region IMenuItemCommand Members

        /// <summary>
        /// Both type tests run, and an argument of neither type does nothing.
        /// </summary>
        public override void Execute(object parameter)
        {
            var menuResult = parameter as MemberEventData;
            if (menuResult != null)
            {
                ShowChoiceControl(menuResult);
            }

            var result = parameter as HierarchyHeaderEventArgs;
            if (result != null)
            {
                ShowChoiceControl(result);
            }
        }

        /// <summary>
        /// Limits the measure chooser to the header's current hierarchy and to the members to the
        /// left of it in the tuple.
        /// </summary>
        protected virtual MeasureChoiceCtrl CreateMeasureChoiceControl(MemberEventData headerData)
        {
            return CreateMeasureChoiceControl(headerData.CurrentHierarchy.UniqueName,GetTupleMembersLeft(headerData));
        }
        protected virtual MemberChoiceControl CreateMemberChoiceControl(MemberEventData headerData)
        {
            return CreateMemberChoiceControl(headerData.CurrentHierarchy.UniqueName, GetTupleMembersLeft(headerData),_useHierarchySubcube);
        }

        /// <summary>
        /// Walks the current position's members from just before MemberDataPositionIndex back to
        /// the first, resolving each Id through the axis member table. Example: with index 2 and
        /// member Ids 7 then 4, the loop takes Id 4 first, giving "(name of 4,name of 7)". With
        /// index 0 the list stays empty and null is returned.
        /// </summary>
        protected string GetTupleMembersLeft(MemberEventData headerData)
        {
            List<string> members = new List<string>();
            for (int i = headerData.MemberDataPositionIndex - 1; i >= 0; i--)
            {
                int member_index = headerData.CurrentPosition.Members[i].Id;
                members.Add(headerData.Axis.Members[member_index].UniqueName);
            }
            if (members.Any()) return String.Format("({0})", String.Join(",", members));
            return null;
        }
        /// <summary>
        /// An overridable step between confirmation and insertion, which by default adds the
        /// positions at once.
        /// </summary>
        protected virtual void MemberChoiceNextStep(MemberEventData headerData, AgControlBase control)
        {
            AddPositions(headerData, control);
        }

        #endregion

        private garsaNex.UI.FloatingWindow CreateMeasureChoiceWindow(MemberEventData headerData)
        {
            var choice = CreateMeasureChoiceControl(headerData);
            choice.Initialize();
            return CreateFloatingWindow(headerData.Data.Caption, choice);
        }

        private garsaNex.UI.FloatingWindow CreateMemberChoiceWindow(MemberEventData headerData)
        {
            var choice = CreateMemberChoiceControl(headerData);
            choice.HierarchyUniqueName = headerData.Data.HierarchyUniqueName;
            if (headerData.Data != null)
            {
                // Opens the chooser with the clicked member already selected.
                choice.InitializeAndSelect(headerData.Data.UniqueName);
            }
            else
            {
                choice.Initialize();
            }
            return CreateFloatingWindow(headerData.Data.Caption, choice);
        }

        private garsaNex.UI.FloatingWindow CreateMeasureChoiceWindow(HierarchyHeaderEventArgs headerData)
        {
            var choice = CreateMeasureChoiceControl(headerData.Hierarchy.UniqueName, null);
            choice.Initialize();
            return CreateFloatingWindow(headerData.Hierarchy.Caption, choice);
        }

        private garsaNex.UI.FloatingWindow CreateMemberChoiceWindow(HierarchyHeaderEventArgs headerData)
        {
            var choice = CreateMemberChoiceControl(headerData.Hierarchy.UniqueName, null,_useHierarchySubcube);
            choice.HierarchyUniqueName = headerData.Hierarchy.UniqueName;
            choice.Initialize();
            return CreateFloatingWindow(headerData.Hierarchy.Caption, choice);
        }

        private void ShowChoiceControl(HierarchyHeaderEventArgs headerData)
        {
            var window = !headerData.Hierarchy.UniqueName.IsMeasure() ? CreateMemberChoiceWindow(headerData) : CreateMeasureChoiceWindow(headerData);

            window.ShowDialog(windowResult =>
            {
                // Comparing a nullable bool with true treats both cancel (false) and null as "do
                // nothing".
                if (windowResult == true)
                {
                    AddPositions(headerData, (AgControlBase) window.Content);
                }
            });
        }

        private void ShowChoiceControl(MemberEventData headerData)
        {
            var window = !headerData.Data.HierarchyUniqueName.IsMeasure() ? CreateMemberChoiceWindow(headerData) : CreateMeasureChoiceWindow(headerData);

            window.ShowDialog(windowResult =>
            {
                if (windowResult == true)
                {
                    MemberChoiceNextStep(headerData, (AgControlBase)window.Content);
                }
            });
        }

        private void AddPositions(MemberEventData headerData, AgControlBase control)
        {
            // A measure chooser adds its selected measures and stops, and a control that is
            // neither a measure chooser nor a member chooser is ignored.
            var choice = control as MeasureChoiceCtrl;
            if (choice != null)
            {
                UpdateSkeletonManager.AddElements(headerData, choice.SelectedMeasures);
                return;
            }
            var memberChoice = control as MemberChoiceControl;
            if (memberChoice == null) return;
            // With the flag set, the subcube comes from the hierarchy plus the tuple prefix to its
            // left. Otherwise it is the provider's SubCubeString, read through Return with null as
            // the fallback argument.
            var subcube = _useHierarchySubcube ? GetSubCube(headerData.CurrentHierarchy.UniqueName, GetTupleMembersLeft(headerData)) : PivotEditor.SubCubeProvider.Return(p => p.SubCubeString, null);

            // GenerateStructure inserts just after the header's last position, relative to
            // CurrentPosition. For example, a header spanning positions 4 to 6 inserts at 7. The
            // other modes go to the overload that takes the header data and the mode.
            if (_mode == InsertPositionsMode.GenerateStructure)
            {
                UpdateSkeletonManager.AddElements(headerData.CurrentHierarchy, headerData.Axis,
                                                  memberChoice.SelectedSet, subcube, headerData.CurrentPosition,
                                                  headerData.IndexInAxisLastPosition + 1);
            }
            else
            {
                UpdateSkeletonManager.AddElements(headerData, _mode, memberChoice.SelectedSet, subcube);
            }
        }

        private void AddPositions(HierarchyHeaderEventArgs headerData, AgControlBase control)
        {
            var choice = control as MeasureChoiceCtrl;
            if (choice != null)
            {
                UpdateSkeletonManager.AddElements(headerData, choice.SelectedMeasures);
                return;
            }
            var memberChoice = control as MemberChoiceControl;
            if (memberChoice == null) return;
            // A hierarchy header has no clicked member, so no tuple prefix is passed when the
            // subcube is built.
            var subcube = _useHierarchySubcube ? GetSubCube(headerData.Hierarchy.UniqueName, null) : PivotEditor.SubCubeProvider.Return(p => p.SubCubeString, null);
            // Passes no reference position and index 0, unlike the member-header path, which
            // anchors after the header's last position.
            UpdateSkeletonManager.AddElements(
                headerData.Hierarchy, headerData.AxisData,
                memberChoice.SelectedSet, subcube, null, 0);
        }
    }
}
