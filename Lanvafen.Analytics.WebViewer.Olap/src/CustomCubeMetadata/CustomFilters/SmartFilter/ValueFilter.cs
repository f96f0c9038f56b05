/*
 * Describes a comparison or range filter on members by a measure's numeric value, and renders it
 * as localized text. Parse starts from MeasureUniqueName, appends the lowercased localized
 * operator chosen by FilterType, then adds one or two quoted numbers. The operator resource keys
 * are the same ones LabelFilter uses for its comparison and range types.
 */
using Newtonsoft.Json;
using Lanvafen.AgOlap;
using System;

namespace Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter
{
	public class ValueFilter : TreeNodeFilterDescription
	{
		public static string TypeName = "valueFilter";

		[JsonProperty("filterType")]
		public ValueDataFilterType FilterType { get; set; }
		[JsonProperty("num1")]
		public double Num1 { get; set; }
		[JsonProperty("num2")]
		public double Num2 { get; set; }
		[JsonProperty("measureUniqueName")]
		public string MeasureUniqueName { get; set; }
		[JsonProperty("typeName")]
		public override string Type
		{
			get { return TypeName; }
		}

		public override string Parse()
		{
			System.Resources.ResourceManager manager = Localization.ResourceManager;
			// A null measure name concatenates as empty, so the text would then begin with the
			// space before the operator.
			string text = MeasureUniqueName;

			// оператор фильтрации
			string operation = "";
			// Here an unlisted type throws ArgumentOutOfRangeException, whereas LabelFilter and
			// TopFilter throw NotImplementedException.
			switch (FilterType)
			{
				case ValueDataFilterType.Equal:
					operation = manager.GetString("ValueFilter_Equal");
					break;
				case ValueDataFilterType.NotEqual:
					operation = manager.GetString("ValueFilter_NotEqual");
					break;
				case ValueDataFilterType.Greater:
					operation = manager.GetString("ValueFilter_Greater");
					break;
				case ValueDataFilterType.GreaterOrEqual:
					operation = manager.GetString("ValueFilter_GreaterOrEqual");
					break;
				case ValueDataFilterType.Less:
					operation = manager.GetString("ValueFilter_Less");
					break;
				case ValueDataFilterType.LessOrEqual:
					operation = manager.GetString("ValueFilter_LessOrEqual");
					break;
				case ValueDataFilterType.Between:
					operation = manager.GetString("ValueFilter_Between");
					break;
				case ValueDataFilterType.BetweenNotIncluding:
					operation = manager.GetString("ValueFilter_BetweenNotIncluding");
					break;
				case ValueDataFilterType.NotBetween:
					operation = manager.GetString("ValueFilter_NotBetween");
					break;
				case ValueDataFilterType.NotBetweenNotIncluding:
					operation = manager.GetString("ValueFilter_NotBetweenNotIncluding");
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
			
			// ToLower affects only the operator part, so the measure unique name keeps its case.
			text += string.Format(" {0}", operation).ToLower();

			// значения для фильтрации
			switch (FilterType)
			{
				// The range types print both numbers joined by the localized "and". For example,
				// Between with Num1 10 and Num2 20.5 on measure M gives "M <between> '10' <and>
				// '20.5'". The numbers are formatted with the current culture, so 20.5 appears as
				// 20,5 where the comma is the decimal separator. Other types ignore Num2, and an
				// unset Num1 prints as '0'.
				case ValueDataFilterType.Between:
				case ValueDataFilterType.BetweenNotIncluding:
				case ValueDataFilterType.NotBetween:
				case ValueDataFilterType.NotBetweenNotIncluding:
					text += string.Format(" '{0}' {1} '{2}'", 
						Num1, manager.GetString("Filter_Label_And"), Num2);
					break;
				default:
					text += string.Format(" '{0}'", Num1);
					break;
			}
			
			return text;
		}
	}
}
