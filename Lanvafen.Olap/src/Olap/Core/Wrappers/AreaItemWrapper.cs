using System.Xml.Serialization;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.Olap.Core.Wrappers
{
    /// <summary>
    /// One item of a layout area (rows, columns, data or filters). Subclasses say what the item
    /// stands for; AreaItemType names the kind in the JSON form of a layout.
    /// </summary>
    [XmlInclude(typeof(Hierarchy_AreaItemWrapper))]
    [XmlInclude(typeof(Level_AreaItemWrapper))]
    [XmlInclude(typeof(Measure_AreaItemWrapper))]
    [XmlInclude(typeof(Kpi_AreaItemWrapper))]
    [XmlInclude(typeof(NamedSet_AreaItemWrapper))]
    [XmlInclude(typeof(CalculatedMember_AreaItemWrapper))]
    [XmlInclude(typeof(CalculatedNamedSet_AreaItemWrapper))]
    [XmlInclude(typeof(Values_AreaItemWrapper))]
    public abstract class AreaItemWrapper
    {
        public string Caption { get; set; }

        public AreaItemWrapperType AreaItemType { get; set; }

        /// <summary>
        /// Takes the caption of the cube's object that the item stands for, when the cube has it.
        /// </summary>
        public void SyncCaption(CubeDefInfo cube)
        {
            var info = cube != null ? FindInfo(cube) : null;
            if (info != null)
                Caption = info.Caption;
        }

        /// <summary>
        /// The cube's object that the item stands for; null for an item that stands for none.
        /// </summary>
        protected virtual InfoBase FindInfo(CubeDefInfo cube)
        {
            return null;
        }
    }
}
