/*
 * Gathers an ABC analysis setup from its child controls and hands it to StandardFormBuilder to
 * produce a layout. Initialize must run before Build, because Build reads CubeInfo to look up the
 * chosen measure.
 */
using System;
using System.Windows.Controls;
using Lanvafen.Olap.Core.Managers;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Wrappers;

namespace Lanvafen.AgOlap.Controls.AnalysisFoms
{
	public partial class AbcAnalysisControl : UserControl
	{
		public AbcAnalysisControl()
		{
			InitializeComponent();
		}

		public CubeDefInfo CubeInfo { get; set; }

		public void Initialize(CubeDefInfo info)
		{
			CubeInfo = info;
			MeasureChoiceControl.CubeInfo = info;
			AnalysisControl.Initialize(info);
		}

		public MdxLayoutWrapper Build()
		{
			MeasureInfo measure = CubeInfo.GetMeasure(MeasureChoiceControl.SelectedUniqueName);
			// Convert.ToInt32 on the double MemberCount rounds to the nearest integer, with ties
			// going to the even number, so 2.5 becomes 2 and 3.5 becomes 4.
			return StandardFormBuilder.BuildAbcAnalysisLayout(
				new MdxLayoutWrapper(),
				measure,
				AnalysisControl.MemberSet,
				Convert.ToInt32(AnalysisControl.MemberCount),
				AnalysisControl.SubsetType,
				AnalysisControl.GetItemSortBy(),
				AnalysisControl.SortType,
				Convert.ToInt32(GroupAPercent.Value),
				Convert.ToInt32(GroupBPercent.Value));
		}
	}
}
