/*
 * Json.NET converter that rebuilds a list of TreeNodeFilterDescription from a JSON array, choosing
 * each element's concrete filter class from its typeName field. Reading and writing are
 * asymmetric: ReadJson dispatches by typeName and always returns a list, while WriteJson hands the
 * value back to the serializer unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Lanvafen.Analytics.WebViewer.Olap.CustomCubeMetadata.CustomFilters.SmartFilter;
using System;
using System.Collections.Generic;

namespace Lanvafen.Analytics.WebViewer.Olap.Utility
{
    /// <summary>
    /// Конвертер для десериализации объекта TreeNodeFilterDescription
    /// </summary>
    public class SmartCustomFilterConverter : JsonConverter
    {
        /// <summary>
        /// Может ли объект быть сконвертирован конвертером
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <returns>Логическое значение</returns>
        public override bool CanConvert(Type objectType)
        {
            // Accepts every type, so the type check is left to whatever attaches this converter.
            return true;
        }

        /// <summary>
        /// Читает объект из JSON
        /// </summary>
        /// <param name="reader">JSON-ридер</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="existingValue">Существующее значение объекта</param>
        /// <param name="serializer">Сериализатор JSON</param>
        /// <returns>Объект</returns>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The input must be a JSON array; the whole array is loaded before any element is
            // deserialized, and objectType and existingValue are ignored.
            JArray jArray = JArray.Load(reader);
            List<TreeNodeFilterDescription> filters = new List<TreeNodeFilterDescription>();

            foreach (JToken jItem in jArray)
            {
                // Dispatch compares typeName exactly against each class's TypeName constant; each
                // concrete filter is deserialized through the same serializer, so its settings and
                // converters apply to the element's own properties.
                var typeName = jItem["typeName"].ToString();
                if (typeName == FilterGroupDescription.TypeName)
                {
                    filters.Add((TreeNodeFilterDescription)serializer.Deserialize<FilterGroupDescription>(jItem.CreateReader()));
                }
                else if (typeName == LabelFilter.TypeName)
                {
                    filters.Add((TreeNodeFilterDescription)serializer.Deserialize<LabelFilter>(jItem.CreateReader()));
                }
                else if (typeName == TopFilter.TypeName)
                {
                    filters.Add((TreeNodeFilterDescription)serializer.Deserialize<TopFilter>(jItem.CreateReader()));
                }
                else if (typeName == ValueFilter.TypeName)
                {
                    filters.Add((TreeNodeFilterDescription)serializer.Deserialize<ValueFilter>(jItem.CreateReader()));
                }
                else 
                {
                    // An unrecognized typeName aborts the whole read, so no partial list is
                    // returned.
                    throw new InvalidOperationException();
                }

            }

            return filters;
        }

        /// <summary>
        /// Пишет объект в виде JSON
        /// </summary>
        /// <param name="writer">JSON-объект</param>
        /// <param name="value">Значение</param>
        /// <param name="serializer">Сериализатор JSON</param>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            serializer.Serialize(writer, value);
        }
    }
}
