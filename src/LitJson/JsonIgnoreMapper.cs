using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace LitJson
{
    /// <summary>
    /// The project's JSON mapping on the package's reader and writer. Writes public instance fields
    /// and public read-write properties; for engine objects (MonoBehaviour, ScriptableObject) only
    /// their public and [SerializeField] fields. Consts and statics are never mapped, and a member
    /// is skipped in each direction its JsonIgnore names. Reading ignores unknown keys.
    /// </summary>
    public static class JsonIgnoreMapper
    {
        private static readonly Dictionary<Type, List<PropertyMetadata>> members = new Dictionary<Type, List<PropertyMetadata>>();

        public static string ToJson(object obj)
        {
            JsonWriter writer = new JsonWriter();
            Write(obj, writer);
            return writer.ToString();
        }

        public static object ToObject(Type type, string json)
        {
            JsonReader reader = new JsonReader(json);
            reader.Read();
            return Read(type, reader);
        }

        private static List<PropertyMetadata> Members(Type type)
        {
            lock (members)
            {
                List<PropertyMetadata> list;
                if (members.TryGetValue(type, out list))
                    return list;

                list = new List<PropertyMetadata>();
                bool engineObject = typeof(UnityEngine.Object).IsAssignableFrom(type);
                // Instance members only, so consts (static by nature) are never seen. An engine
                // object's own fields stop at the engine's classes.
                for (Type t = type; t != null && !(engineObject && t.Assembly == typeof(UnityEngine.Object).Assembly); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                            list.Add(Metadata(f, true, f.FieldType));
                    }
                }
                if (!engineObject)
                {
                    foreach (PropertyInfo p in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                    {
                        if (p.GetGetMethod() != null && p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                            list.Add(Metadata(p, false, p.PropertyType));
                    }
                }
                members.Add(type, list);
                return list;
            }
        }

        private static PropertyMetadata Metadata(MemberInfo info, bool isField, Type type)
        {
            JsonIgnoreAttribute ignore = (JsonIgnoreAttribute)Attribute.GetCustomAttribute(info, typeof(JsonIgnoreAttribute));
            PropertyMetadata m = new PropertyMetadata();
            m.Info = info;
            m.IsField = isField;
            m.Type = type;
            m.Ignore = ignore == null ? JsonIgnoreWhen.Never : ignore.Usage;
            return m;
        }

        private static void Write(object obj, JsonWriter writer)
        {
            switch (Convert.GetTypeCode(obj))
            {
                case TypeCode.Empty:
                    writer.Write((string)null);
                    return;
                case TypeCode.String:
                case TypeCode.Char:
                    writer.Write(obj.ToString());
                    return;
                case TypeCode.Boolean:
                    writer.Write((bool)obj);
                    return;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    writer.Write(Convert.ToDouble(obj));
                    return;
                case TypeCode.DateTime:
                    writer.Write(((DateTime)obj).ToString("o", CultureInfo.InvariantCulture));
                    return;
                case TypeCode.Object:
                    break;
                default:
                    // Integers, and enums as their number.
                    writer.Write(Convert.ToInt64(obj));
                    return;
            }

            if (obj is IDictionary)
            {
                writer.WriteObjectStart();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    writer.WritePropertyName(entry.Key.ToString());
                    Write(entry.Value, writer);
                }
                writer.WriteObjectEnd();
            }
            else if (obj is IEnumerable)
            {
                writer.WriteArrayStart();
                foreach (object item in (IEnumerable)obj)
                    Write(item, writer);
                writer.WriteArrayEnd();
            }
            else
            {
                writer.WriteObjectStart();
                foreach (PropertyMetadata m in Members(obj.GetType()))
                {
                    if ((m.Ignore & JsonIgnoreWhen.Serializing) != 0)
                        continue;
                    writer.WritePropertyName(m.Info.Name);
                    Write(m.IsField ? ((FieldInfo)m.Info).GetValue(obj) : ((PropertyInfo)m.Info).GetValue(obj, null), writer);
                }
                writer.WriteObjectEnd();
            }
        }

        /// <summary>
        /// Reads the value at the reader's current token; ends on that value's last token.
        /// </summary>
        private static object Read(Type type, JsonReader reader)
        {
            if (reader.Token == JsonToken.Null)
                return null;

            if (reader.Token == JsonToken.ArrayStart)
            {
                Type item = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(item));
                while (reader.Read() && reader.Token != JsonToken.ArrayEnd)
                    list.Add(Read(item, reader));
                if (!type.IsArray)
                    return list;
                Array array = Array.CreateInstance(item, list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            if (reader.Token == JsonToken.ObjectStart)
            {
                object obj = Activator.CreateInstance(type);
                IDictionary dictionary = obj as IDictionary;
                while (reader.Read() && reader.Token != JsonToken.ObjectEnd)
                {
                    string name = (string)reader.Value;
                    reader.Read();
                    if (dictionary != null)
                    {
                        dictionary[name] = Read(type.GetGenericArguments()[1], reader);
                        continue;
                    }
                    PropertyMetadata m = Members(type).Find(p => p.Info.Name == name && (p.Ignore & JsonIgnoreWhen.Deserializing) == 0);
                    if (m.Info == null)
                        Skip(reader);
                    else if (m.IsField)
                        ((FieldInfo)m.Info).SetValue(obj, Read(m.Type, reader));
                    else
                        ((PropertyInfo)m.Info).SetValue(obj, Read(m.Type, reader), null);
                }
                return obj;
            }

            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsEnum)
                return reader.Value is string ? Enum.Parse(target, (string)reader.Value) : Enum.ToObject(target, reader.Value);
            if (target == typeof(DateTime))
                return DateTime.Parse((string)reader.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (target == typeof(object))
                return reader.Value;
            return Convert.ChangeType(reader.Value, target, CultureInfo.InvariantCulture);
        }

        private static void Skip(JsonReader reader)
        {
            int depth = 0;
            do
            {
                if (reader.Token == JsonToken.ObjectStart || reader.Token == JsonToken.ArrayStart)
                    depth++;
                else if (reader.Token == JsonToken.ObjectEnd || reader.Token == JsonToken.ArrayEnd)
                    depth--;
            }
            while (depth > 0 && reader.Read());
        }
    }
}
