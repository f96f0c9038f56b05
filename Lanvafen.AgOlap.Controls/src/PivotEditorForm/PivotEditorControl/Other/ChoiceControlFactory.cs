/*
 * Creates member and measure choice controls preset with the cube name, connection and a subcube
 * MDX text, then gives each one its data loader from a callback that receives the new control. The
 * subcube text comes from the provider's subcube string and the set mapped to the hierarchy in the
 * list passed to the constructor, optionally expanded per member with GENERATE. The overloads
 * taking setSubCube additionally wrap the cube name in a filtering subselect.
 */
namespace Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Other
{
    using System;
    using System.Linq;
    using System.Windows.Controls;
    using System.Collections.Generic;

    using Lanvafen.AgOlap.Controls.Choices;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData;
    using Lanvafen.AgOlap.Controls.PivotEditorForm.PivotEditorControl.Mdx;
    using Lanvafen.Olap.Core.Interfaces;

    /// <summary>
    /// Creates controls that include all desing rules of subCube
    /// </summary>
    public class ChoiceControlFactory
    {
        private readonly List<SetToHierarchyForSubCubeDesign> _setToHierarchyForSubCube;
        public ChoiceControlFactory(
            string cubeName,
            string connection,
            Func<Control, IDataLoader> getNewOlapDataLoader,
            ISubSelectProvider subCubeProvider,
            List<SetToHierarchyForSubCubeDesign> setToHierarchyForSubCube
            )
        {
            _setToHierarchyForSubCube = setToHierarchyForSubCube;
            this.CubeName = cubeName;
            this.Connection = connection;
            this.GetNewOlapDataLoader = getNewOlapDataLoader;
            this.SubCubeProvider = subCubeProvider;
        }

        public string CubeName { get; private set; }
        public string Connection { get; set; }
        public Func<Control, IDataLoader> GetNewOlapDataLoader { get; private set; }

        public ISubSelectProvider SubCubeProvider { get; private set; }

        /// <summary>
        /// Creates new instance of member choice control
        /// </summary>
        /// <returns></returns>
        public MemberChoiceControl CreateMemberChoiceControl(
            string hierarchyUniqueName = null,
            string setMembersLeft = null,
            bool useHierarchySubcube = true)
        {
            // With useHierarchySubcube false the control gets an empty subcube, ignoring both the
            // provider and the hierarchy sets.
            MemberChoiceControl choice = new MemberChoiceControl()
                                             {
                                                 CubeName = this.CubeName,
                                                 MultiSelect = true,
                                                 UseContextMenu = true,
                                                 Connection = this.Connection,
                                                 SubCube = useHierarchySubcube ? GetSubCube(hierarchyUniqueName, setMembersLeft) : string.Empty
                                             };
            // The loader is created after the control because the callback needs the control
            // instance.
            choice.OlapDataLoader = this.GetNewOlapDataLoader(choice);

            return choice;
        }

        /// <summary>
        /// Returns the provider's subcube string unless a set is mapped to the hierarchy; then it
        /// builds a SELECT over that set, reading from the plain cube name or from the provider's
        /// subcube in parentheses when there is one.
        /// </summary>
        private string GetSubCube(string hierarchyUniqueName, string setMembersLeft)
        {
            string subCubeFilter = SubCubeProvider == null ? null : SubCubeProvider.SubCubeString;

            string subCube;
            // SingleOrDefault yields null when no entry matches and throws when two entries name
            // the same hierarchy.
            var set = _setToHierarchyForSubCube.Where(p => p.Hierarchy == hierarchyUniqueName).Select(p=>p.Set).SingleOrDefault();
            
            if (string.IsNullOrEmpty(setMembersLeft))
            {
                if (string.IsNullOrEmpty(set))
                {
                    subCube = subCubeFilter;
                }
                else
                {
                    subCube = string.Format("SELECT {{({0})}} on 0 FROM {1}",
                        set,
                        string.IsNullOrEmpty(subCubeFilter) ? this.CubeName : string.Format("({0})", subCubeFilter));
                }
            }
            else if (string.IsNullOrEmpty(set))
            {
                subCube = subCubeFilter;
            }
            else
            {
                // Example: setMembersLeft "[D].[A]", set "X", no provider subcube and cube "Sales"
                // give "SELECT GENERATE({[D].[A]},X) ON 0 FROM Sales"; the cube name is used
                // without brackets.
                subCube = string.Format("SELECT GENERATE({{{0}}},{1}) ON 0 FROM {2}",
                    setMembersLeft,
                    set,
                    string.IsNullOrEmpty(subCubeFilter) ? this.CubeName : string.Format("({0})", subCubeFilter));
            }
            return subCube;
        }
        /// <summary>
        /// Creates new instance of meadsure choice control
        /// </summary>
        /// <returns></returns>
        public MeasureChoiceCtrl CreateMeasureChoiceControl(string hierarchyUniqueName = null, string setMembersLeft = null)
        {
            MeasureChoiceCtrl choice = new MeasureChoiceCtrl()
            {
                CubeName = this.CubeName,
                IsMultiSelect = true,
                Connection = this.Connection,
                SubCube = SubCubeProvider == null ? null : SubCubeProvider.SubCubeString,
            };

            // This overwrites the initializer value, so the measure control ends with the same
            // subcube text a member control gets when the hierarchy subcube is used.
            choice.SubCube = GetSubCube(hierarchyUniqueName, setMembersLeft);
            
            choice.OlapDataLoader = this.GetNewOlapDataLoader(choice);

            return choice;
        }

        /// <summary>
        /// Creates new instance of member choice control
        /// with Mdx expression that instead of cube name
        /// used as cube parameter
        /// </summary>
        /// <returns></returns>
        public MemberChoiceControl CreateMemberChoiceControl(string setSubCube, string hierarchyUniqueName, string setMembersLeft)
        {
            MemberChoiceControl choice = CreateMemberChoiceControl(hierarchyUniqueName, setMembersLeft);

            // Every occurrence of the cube name text in the existing subcube is replaced, not only
            // the FROM target. Example: "SELECT {(X)} on 0 FROM Sales" with setSubCube "Y" becomes
            // "SELECT {(X)} on 0 FROM ( SELECT {(Y)} on 0 FROM Sales )"; text without the cube
            // name stays unchanged.
            string selectSubCube = string.Format("( SELECT {{({0})}} on 0 FROM {1} )", setSubCube, this.CubeName);
            choice.SubCube = string.IsNullOrEmpty(choice.SubCube) ? selectSubCube : choice.SubCube.Replace(this.CubeName, selectSubCube);

            return choice;
        }

        /// <summary>
        /// Creates new instance of measure choice control
        /// with Mdx expression that instead of cube name
        /// used as cube parameter
        /// </summary>
        /// <returns></returns>
        public MeasureChoiceCtrl CreateMeasureChoiceControl(string setSubCube, string hierarchyUniqueName, string setMembersLeft)
        {
            var choice = CreateMeasureChoiceControl(hierarchyUniqueName, setMembersLeft);
            
            string selectSubCube = string.Format("( SELECT {{({0})}} on 0 FROM {1} )", setSubCube, this.CubeName);
            // Same wrapping as for the member control; with no subcube text the wrapped select
            // alone becomes the subcube.
            choice.SubCube = string.IsNullOrEmpty(choice.SubCube) ? selectSubCube : choice.SubCube.Replace(this.CubeName, selectSubCube);

            return choice;
        }
    }
}
