namespace Lanvafen.AgOlap.Controls.PivotEditorForm.Contract.MetaData
{
    #region Using Directives

    #endregion

    /// <summary>
    /// Pairs a hierarchy unique name with the MDX set template used when choosing tree elements for
    /// query design. Both values are fixed at construction.
    /// </summary>
    public class SetToHierarchyForQueryDesign
    {
        public SetToHierarchyForQueryDesign(string hierarchy, string setTemplate)
        {
            Hierarchy = hierarchy;
            SetTemplate = setTemplate;
        }

        /// <summary>
        /// uniqualName Hierarchy
        /// </summary>
        public string Hierarchy { get; private set; }

        /// <summary>
        /// Запрос на set для выбора элементов дерева
        /// </summary>
        public string SetTemplate { get; private set; }
    }

    /// <summary>
    /// Mutable pair of hierarchy and default member unique names.
    /// </summary>
    public class HieararchyDefaultMember
    {
        /// <summary>
        /// uniqualName Hierarchy
        /// </summary>
        public string Hierarchy { get; set; }

        /// <summary>
        /// активный элемент на иерархии. uniqualName Element
        /// </summary>
        public string DefaultMember { get; set; }
    }

    /// <summary>
    /// Pairs a hierarchy with a sub-cube set. NewSelectPositionsCommand maps Hierarchy to Set,
    /// skips null hierarchies, and lets a later duplicate replace an earlier one.
    /// </summary>
    public class SetToHierarchyForSubCubeDesign
    {
        public SetToHierarchyForSubCubeDesign(string hierarchy, string set)
        {
            Hierarchy = hierarchy;
            Set = set;
        }

        /// <summary>
        /// uniqualName Hierarchy
        /// </summary>
        public string Hierarchy { get; private set; }

        /// <summary>
        /// Запрос на set для выбора элементов дерева
        /// </summary>
        public string Set { get; private set; }
    }
}
