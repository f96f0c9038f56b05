/*
 * Wraps one OLAP member for the slider, keeping its member data and copying its caption at
 * construction for display.
 */
using Lanvafen.Olap.Core.Data;

namespace Lanvafen.AgOlap.Controls
{
    public class MemberSliderItem
    {
        public MemberSliderItem(MemberData memberData)
        {
            MemberData = memberData;
            Caption = memberData.Caption;
        }
        public MemberData MemberData
        {
            get;
            private set;
        }

        public string Caption
        {
            get;
            private set;
        }
    }
}
