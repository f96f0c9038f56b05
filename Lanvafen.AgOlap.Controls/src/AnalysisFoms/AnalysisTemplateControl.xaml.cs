/*
 * Lets the user set up an analysis and exposes the choices as dependency properties: the member
 * set, how many members to take, whether they come from the top or the bottom, and the sort
 * direction. Initialize stores the cube metadata, passes it to the two choice controls and
 * subscribes to hierarchy selection changes. When a hierarchy or level is picked, it becomes
 * MemberSet and the list of properties to sort by is rebuilt. The list holds three fixed member
 * properties and, for a level, that level's own properties that pass a filter. GetItemSortBy then
 * reads either that list or the measure choice, depending on which one is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Lanvafen.AgOlap.Controls.General.ItemControls;
using Lanvafen.Olap.Core.Metadata;
using Lanvafen.Olap.Core.Types;

namespace Lanvafen.AgOlap.Controls.AnalysisFoms
{
	public partial class AnalysisTemplateControl : UserControl
	{
		/// <summary>
		/// These are dependency properties so the XAML can bind to them. Maximum starts at 10000
		/// and MemberCount starts at 0.
		/// </summary>
		public static readonly DependencyProperty MemberSetProperty =
			DependencyProperty.Register("MemberSet", typeof(InfoBase), typeof(AnalysisTemplateControl), new PropertyMetadata(null));
		public static readonly DependencyProperty MaximumProperty =
			DependencyProperty.Register("Maximum", typeof(double), typeof(AnalysisTemplateControl), new PropertyMetadata(10000d));
		public static readonly DependencyProperty MemberCountProperty =
			DependencyProperty.Register("MemberCount", typeof(double), typeof(AnalysisTemplateControl), new PropertyMetadata(0d));
		public static readonly DependencyProperty SubsetTypeProperty =
			DependencyProperty.Register("SubsetType", typeof(SubsetTypes), typeof(AnalysisTemplateControl), new PropertyMetadata(SubsetTypes.Top));
		public static readonly DependencyProperty SortTypeProperty =
			DependencyProperty.Register("SortType", typeof(SortTypes), typeof(AnalysisTemplateControl), new PropertyMetadata(SortTypes.Descending));

		public AnalysisTemplateControl()
		{
			InitializeComponent();
			// The defaults above are the buttons that the XAML checks: First and Descending.
			FirstElementsRadioButton.Checked += (s, e) => SubsetType = SubsetTypes.Top;
			LastElementsRadioButton.Checked += (s, e) => SubsetType = SubsetTypes.Bottom;
			SortAscendingRadioButton.Checked += (s, e) => SortType = SortTypes.Asc;
			SortDescendingRadioButton.Checked += (s, e) => SortType = SortTypes.Descending;
		}

		public InfoBase MemberSet
		{
			get { return (InfoBase)GetValue(MemberSetProperty); }
			set { SetValue(MemberSetProperty, value); }
		}

		public double Maximum
		{
			get { return (double)GetValue(MaximumProperty); }
			set { SetValue(MaximumProperty, value); }
		}

		public double MemberCount
		{
			get { return (double)GetValue(MemberCountProperty); }
			set { SetValue(MemberCountProperty, value); }
		}

		public SubsetTypes SubsetType
		{
			get { return (SubsetTypes)GetValue(SubsetTypeProperty); }
			set { SetValue(SubsetTypeProperty, value); }
		}

		public SortTypes SortType
		{
			get { return (SortTypes)GetValue(SortTypeProperty); }
			set { SetValue(SortTypeProperty, value); }
		}

		public CubeDefInfo CubeInfo { get; set; }

		public void Initialize(CubeDefInfo info)
		{
			CubeInfo = info;
			SortByMeasureChoice.CubeInfo = info;
			HierarchyChoice.CubeInfo = info;
			// The handler is removed before it is added, so calling Initialize more than once
			// still leaves exactly one subscription.
			HierarchyChoice.SelectedDataChanged -= HierarchyChoiceOnSelectedDataChanged;
			HierarchyChoice.SelectedDataChanged += HierarchyChoiceOnSelectedDataChanged;
		}

		private void HierarchyChoiceOnSelectedDataChanged(object sender, EventArgs eventArgs)
		{
			// If the selection is neither a level nor a hierarchy, for example null, MemberSet is
			// still updated but the property list keeps its previous entries.
			InfoBase selected = HierarchyChoice.SelectedInfo;
			MemberSet = selected;
			HierarchyInfo hierarchy = selected as HierarchyInfo;
			LevelInfo level = selected as LevelInfo;
			if (level != null)
			{
				InitParameters(level.LevelProperties);
			}
			else if (hierarchy != null)
			{
				InitParametersbyDefaultProperties();
			}
			// Selecting the first entry means GetItemSortBy finds a selected item whenever the
			// list is enabled.
			if (parameterControl.Items.Count > 0)
			{
				parameterControl.SelectedIndex = 0;
			}
		}

		/// <summary>
		/// Looks up the hierarchy in CubeInfo by unique name and collects the properties of all its
		/// levels in level order, keeping duplicates.
		/// </summary>
		private List<LevelPropertyInfo> GetLevelProperties(HierarchyInfo hierarchyInfo)
		{
			List<LevelPropertyInfo> properties = new List<LevelPropertyInfo>();
			foreach (LevelInfo level in CubeInfo.GetHierarchy(hierarchyInfo.UniqueName).Levels)
			{
				properties.AddRange(level.LevelProperties);
			}
			return properties;
		}

		/// <summary>
		/// Rebuilds the list from the three fixed entries, then appends the level's own properties.
		/// </summary>
		private void InitParameters(List<LevelPropertyInfo> parameters)
		{
			InitParametersbyDefaultProperties();
			List<LevelPropertyInfo> defaults = new List<LevelPropertyInfo>
			{
				new LevelPropertyInfo(Localization.Olap_Caption, "Caption"),
				new LevelPropertyInfo(Localization.Olap_Name, "Name"),
				new LevelPropertyInfo(Localization.Olap_UniqueName, "UNIQUE_NAME")
			};
			// These copies of the three fixed names are the only names the check below compares
			// against.
			List<LevelPropertyInfo> requir = new List<LevelPropertyInfo>(defaults.Count);
			defaults.ForEach(item => requir.Add(new LevelPropertyInfo(item.Caption, item.Name)));
			if (parameters != null)
			{
				// GroupBy keeps groups in order of first appearance, so for each Name only the
				// first property in the list survives.
				foreach (LevelPropertyInfo prop in parameters.GroupBy(pr => pr.Name).Select(pr => pr.First()))
				{
					if (!FoundRequiredProperty(requir, prop))
					{
						// Non-system properties always pass. A system property passes only if its
						// lowercased name starts with "key" or it is CUSTOM_ROLLUP or
						// UNARY_OPERATOR, so a system "KEY0" is shown but a system "LEVEL_NUMBER"
						// is not.
						if (!prop.IsSystem
							|| (prop.IsSystem && prop.Name.ToLower().StartsWith("key")
								|| (prop.IsSystem && prop.Name == "CUSTOM_ROLLUP" || prop.IsSystem && prop.Name == "UNARY_OPERATOR")))
						{
							LevelPropertyItemControl itemControl = new LevelPropertyItemControl(prop);
							parameterControl.Items.Add(itemControl);
						}
						defaults.Add(prop);
					}
				}
			}
		}

		/// <summary>
		/// Clears the list and adds the three fixed entries, so every rebuild starts from the same
		/// base.
		/// </summary>
		private void InitParametersbyDefaultProperties()
		{
			parameterControl.Items.Clear();
			MemberPropertyInfo caption = new MemberPropertyInfo(Localization.Olap_Caption, "Caption");
			MemberPropertyInfo name = new MemberPropertyInfo(Localization.Olap_Name, "Name");
			MemberPropertyInfo uniqueName = new MemberPropertyInfo(Localization.Olap_UniqueName, "UNIQUE_NAME");
			parameterControl.Items.Add(new MemberPropertyItemControl(caption));
			parameterControl.Items.Add(new MemberPropertyItemControl(name));
			parameterControl.Items.Add(new MemberPropertyItemControl(uniqueName));
		}

		private bool FoundRequiredProperty(IEnumerable<LevelPropertyInfo> parameters, LevelPropertyInfo prop)
		{
			// The comparison is ordinal and case-sensitive, so "caption" does not match "Caption".
			return parameters.Any(info => string.CompareOrdinal(info.Name, prop.Name) == 0);
		}

		/// <summary>
		/// The property list takes priority over the measure choice. The result is a
		/// LevelPropertyInfo, a MemberPropertyInfo, a MeasureInfo, or null when neither control is
		/// enabled.
		/// </summary>
		public object GetItemSortBy()
		{
			if (parameterControl.IsEnabled)
			{
				// Property entries added by InitParameters are LevelPropertyItemControl; the three
				// default entries are MemberPropertyItemControl.
				var levelProperty = parameterControl.SelectedItem as LevelPropertyItemControl;
				// An entry that is not a LevelPropertyItemControl is taken to be one of the
				// MemberPropertyItemControl entries.
				return levelProperty != null ? (object)levelProperty.Info : ((MemberPropertyItemControl)parameterControl.SelectedItem).Info;
			}
			if (SortByMeasureChoice.IsEnabled)
			{
				return CubeInfo.GetMeasure(SortByMeasureChoice.SelectedUniqueName);
			}
			return null;
		}
	}
}
