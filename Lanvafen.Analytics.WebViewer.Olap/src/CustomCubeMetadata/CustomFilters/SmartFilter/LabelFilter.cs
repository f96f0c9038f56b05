/*
 * Describes a label filter on one member property of a level and turns it into a localized,
 * readable sentence. Parse builds the text in three steps: the quoted localized property name,
 * then the lowercased localized operator chosen by FilterType, then one or two quoted operands
 * taken from Text1 and Text2. All wording comes from Localization.ResourceManager, so GetString
 * returns text for the current UI culture.
 */
using Newtonsoft.Json;
using Lanvafen.AgOlap;
using System;
using System.Text;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
	public class LabelFilter : TreeNodeFilterDescription
	{
		public static string TypeName = "labelFilter";

		[JsonProperty("filterType")]
		public LabelDataFilterType FilterType { get; set; }
		[JsonProperty("text1")]
		public string Text1 { get; set; }
		[JsonProperty("text2")]
		public string Text2 { get; set; }
		[JsonProperty("levelPropertyName")]
		public string LevelPropertyName { get; set; }
		/// <summary>
		/// The property is get-only and returns the static TypeName, so Newtonsoft writes
		/// "typeName" when serializing but has nothing to set when reading.
		/// </summary>
		[JsonProperty("typeName")]
		public override string Type
		{
			get { return TypeName; }
		}

		public override string Parse()
		{
			System.Resources.ResourceManager manager = Localization.ResourceManager;
			string text = "";

			// These three checks are separate ifs rather than else-ifs, but at most one can match
			// because the names differ. The comparison ignores case, so "caption" and "CAPTION"
			// both match. If none match, including a null name, text stays empty and is rendered
			// as ''.
			if (string.Equals(LevelPropertyName, "Caption", StringComparison.CurrentCultureIgnoreCase)) {
				text = manager.GetString("Olap_Caption");
			}
			if (string.Equals(LevelPropertyName, "Name", StringComparison.CurrentCultureIgnoreCase))
			{
				text = manager.GetString("Olap_Name");
			}
			if (string.Equals(LevelPropertyName, "UNIQUE_NAME", StringComparison.CurrentCultureIgnoreCase))
			{
				text = manager.GetString("Olap_UniqueName");
			}
			text = string.Format("'{0}'", text);

			// оператор фильтрации
			string operation = "";
			// The comparison and range types reuse the ValueFilter_ resource keys that ValueFilter
			// also uses, while the text-matching types use LabelFilter_ keys. Any other enum value
			// throws NotImplementedException.
			switch (FilterType)
			{
				case LabelDataFilterType.Equal:
					operation = manager.GetString("ValueFilter_Equal");
					break;
				case LabelDataFilterType.NotEqual:
					operation = manager.GetString("ValueFilter_NotEqual");
					break;
				case LabelDataFilterType.Greater:
					operation = manager.GetString("ValueFilter_Greater");
					break;
				case LabelDataFilterType.GreaterOrEqual:
					operation = manager.GetString("ValueFilter_GreaterOrEqual");
					break;
				case LabelDataFilterType.Less:
					operation = manager.GetString("ValueFilter_Less");
					break;
				case LabelDataFilterType.LessOrEqual:
					operation = manager.GetString("ValueFilter_LessOrEqual");
					break;
				case LabelDataFilterType.Between:
					operation = manager.GetString("ValueFilter_Between");
					break;
				case LabelDataFilterType.BetweenNotIncluding:
					operation = manager.GetString("ValueFilter_BetweenNotIncluding");
					break;
				case LabelDataFilterType.NotBetween:
					operation = manager.GetString("ValueFilter_NotBetween");
					break;
				case LabelDataFilterType.NotBetweenNotIncluding:
					operation = manager.GetString("ValueFilter_NotBetweenNotIncluding");
					break;
				case LabelDataFilterType.BeginWith:
					operation = manager.GetString("LabelFilter_BeginWith");
					break;
				case LabelDataFilterType.NotBeginWith:
					operation = manager.GetString("LabelFilter_NotBeginWith");
					break;
				case LabelDataFilterType.EndWith:
					operation = manager.GetString("LabelFilter_EndWith");
					break;
				case LabelDataFilterType.NotEndWith:
					operation = manager.GetString("LabelFilter_NotEndWith");
					break;
				case LabelDataFilterType.Contain:
					operation = manager.GetString("LabelFilter_Contain");
					break;
				case LabelDataFilterType.NotContain:
					operation = manager.GetString("LabelFilter_NotContain");
					break;
				default:
					throw new NotImplementedException();
			}

			// ToLower applies only to the space and operator string, so the quoted property name
			// already in text keeps its case.
			text += string.Format(" {0}", operation).ToLower();

			// значения для фильтрации
			switch (FilterType)
			{
				// The four range types take two operands joined by the localized "and". For
				// example, Between with Text1 "A" and Text2 "M" gives "'<name>' <between> 'A'
				// <and> 'M'". Every other type appends only Text1 and ignores Text2, and a null
				// Text1 formats as ''.
				case LabelDataFilterType.Between:
				case LabelDataFilterType.BetweenNotIncluding:
				case LabelDataFilterType.NotBetween:
				case LabelDataFilterType.NotBetweenNotIncluding:
					text += string.Format(" '{0}' {1} '{2}'",
						Text1, manager.GetString("Filter_Label_And"), Text2);
					break;
				default:
					text += string.Format(" '{0}'", Text1);
					break;
			}

			return text;
		}
	}
}
