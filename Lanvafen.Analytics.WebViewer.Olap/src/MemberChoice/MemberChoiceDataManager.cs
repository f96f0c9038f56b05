using System.Collections.Generic;
using Lanvafen.Analytics.WebViewer.Olap.CustomCellSetData;

namespace Lanvafen.Analytics.WebViewer.Olap.MemberChoice
{
    /// <summary>
    /// The members that the member choice lists: those of a query's axis, with their ancestors.
    /// </summary>
    public class MemberChoiceDataManager
    {
        private readonly OlapDataProvider _olapDataProvider;

        public MemberChoiceDataManager(OlapDataProvider olapDataProvider)
        {
            _olapDataProvider = olapDataProvider;
        }

        public List<MemberDataExtended> GetMembers(string query, int axis)
        {
            return MemberChoiceHelper.GetDataMembers(_olapDataProvider.GetAdomdCellSet(query), axis);
        }
    }
}
