using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Lanvafen.Olap.Common.Utilities.Serialization
{
    /// <summary>
    /// XML (XmlSerializer) and JSON forms of the objects that the OLAP service and its clients
    /// exchange and store.
    /// </summary>
    public static class XmlSerializationUtility
    {
        private static readonly ConcurrentDictionary<Tuple<Type, string>, XmlSerializer> Serializers =
            new ConcurrentDictionary<Tuple<Type, string>, XmlSerializer>();

        private static XmlSerializer GetSerializer(Type type, string xmlNamespace)
        {
            return Serializers.GetOrAdd(Tuple.Create(type, xmlNamespace ?? string.Empty),
                key => new XmlSerializer(key.Item1, key.Item2));
        }

        public static string Obj2XmlStr(object obj)
        {
            return Obj2XmlStr(obj, null);
        }

        /// <summary>
        /// The object as XML, its elements in xmlNamespace when one is given.
        /// </summary>
        public static string Obj2XmlStr(object obj, string xmlNamespace)
        {
            if (obj == null)
                return null;
            using (var writer = new StringWriter())
            {
                GetSerializer(obj.GetType(), xmlNamespace).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// The object that xml holds, whatever namespace it was written in; default when xml is empty
        /// or holds another type.
        /// </summary>
        public static T XmlStr2Obj<T>(this string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return default(T);
            using (var reader = XmlReader.Create(new StringReader(xml)))
            {
                reader.MoveToContent();
                var serializer = GetSerializer(typeof(T), reader.NamespaceURI);
                if (!serializer.CanDeserialize(reader))
                    return default(T);
                return (T)serializer.Deserialize(reader);
            }
        }

        /// <summary>
        /// Reads JSON written by DataContractJsonSerializer into plain objects: arrays become
        /// object[], integers int (or long), other numbers double.
        /// </summary>
        public static T DeserializeFromJSON<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, new PlainObjectConverter());
        }

        /// <summary>
        /// As DeserializeFromJSON; current is kept when json is empty.
        /// </summary>
        public static T FromJSON<T>(T current, string json)
        {
            return string.IsNullOrEmpty(json) ? current : DeserializeFromJSON<T>(json);
        }

        private class PlainObjectConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(object);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                return ToPlain(JToken.Load(reader));
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override bool CanWrite
            {
                get { return false; }
            }

            private static object ToPlain(JToken token)
            {
                switch (token.Type)
                {
                    case JTokenType.Array:
                        return token.Select(ToPlain).ToArray();
                    case JTokenType.Integer:
                        var value = token.Value<long>();
                        return value >= int.MinValue && value <= int.MaxValue ? (object)(int)value : value;
                    case JTokenType.Null:
                        return null;
                    default:
                        return ((JValue)token).Value;
                }
            }
        }
    }
}
