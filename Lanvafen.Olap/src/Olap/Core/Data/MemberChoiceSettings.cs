using System.Collections.Generic;
using System.Xml.Serialization;
using Lanvafen.Olap.Core.Types;
using Newtonsoft.Json;

namespace Lanvafen.Olap.Core.Data
{
    /// <summary>
    /// One node of a member choice: a member, how it is chosen, and the choices below it.
    /// </summary>
    public class MemberChoiceSettings
    {
        public MemberChoiceSettings()
        {
            Children = new List<MemberChoiceSettings>();
        }

        public MemberChoiceSettings(MemberData member, SelectStates selectState)
            : this()
        {
            UniqueName = member.UniqueName;
            Caption = member.Caption;
            HierarchyUniqueName = member.HierarchyUniqueName;
            SelectState = selectState;
        }

        public string UniqueName { get; set; }

        public string Caption { get; set; }

        public string HierarchyUniqueName { get; set; }

        public SelectStates SelectState { get; set; }

        public List<MemberChoiceSettings> Children { get; set; }

        /// <summary>
        /// The member as the member choice loaded it; not stored with the choice.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public MemberData Info { get; set; }

        /// <summary>
        /// True when the choice is one member: one node, with nothing chosen below it.
        /// </summary>
        public static bool IsSingleSelection(List<MemberChoiceSettings> selection)
        {
            return selection != null && selection.Count == 1 && selection[0].Children.Count == 0;
        }
    }
}
