// Stand-in for ADOMD.NET's MemberPropertyCollection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.AnalysisServices.AdomdClient
{
    public sealed class MemberPropertyCollection : ReadOnlyCollection<MemberProperty>
    {
        internal MemberPropertyCollection(IList<MemberProperty> properties)
            : base(properties)
        {
        }

        /// <summary>Throws ArgumentException for a name that the collection lacks; Find gives null instead.</summary>
        public MemberProperty this[string index]
        {
            get
            {
                var property = Find(index);
                if (property == null)
                    throw new ArgumentException(string.Format("The member has no property '{0}'.", index), "index");
                return property;
            }
        }

        public MemberProperty Find(string index)
        {
            return this.FirstOrDefault(p => string.Equals(p.Name, index, StringComparison.OrdinalIgnoreCase));
        }
    }
}
