/*
 * Turns objects into JSON text and back by walking them with reflection. ToJson recurses through
 * Write into the package's JsonWriter. ToObject parses the text into JsonData with JsonMapper and
 * recurses through Read, guided by the target type. Both directions choose fields through Fields,
 * which drops a field when its JsonIgnore flags share a bit with the current direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

namespace LitJson
{
    /// <summary>
    /// The project's JSON mapping on the package's writer and JsonData. Writes an object's public
    /// instance fields (so never its consts), less those whose JsonIgnore names Serializing, and
    /// reads back those whose JsonIgnore does not name Deserializing; keys no such field has are
    /// passed over. Lists and dictionaries map to arrays and objects, a DateTime to its round-trip
    /// ("o") text, and strings, bools, ints and doubles to themselves.
    /// </summary>
    public static class JsonIgnoreMapper
    {
        public static string ToJson (object obj)
        {
            JsonWriter writer = new JsonWriter ();
            Write (obj, writer);
            return writer.ToString ();
        }

        public static object ToObject (Type type, string json)
        {
            return Read (type, JsonMapper.ToObject (json));
        }

        private static IEnumerable<FieldInfo> Fields (Type type, JsonIgnoreWhen direction)
        {
            foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public))
            {
                JsonIgnoreAttribute ignore = (JsonIgnoreAttribute)Attribute.GetCustomAttribute (field, typeof (JsonIgnoreAttribute));
                // A field without the attribute always passes; Usage is tested as flags, so one
                // attribute can name both directions.
                if (ignore == null || (ignore.Usage & direction) == 0)
                    yield return field;
            }
        }

        private static void Write (object obj, JsonWriter writer)
        {
            // DateTime is tested before the primitive branch because it is not a primitive and
            // would otherwise be written field by field.
            if (obj == null)
                writer.Write ((string)null);
            else if (obj is DateTime)
                writer.Write (((DateTime)obj).ToString ("o", CultureInfo.InvariantCulture));
            else if (obj is string || obj.GetType ().IsPrimitive)
                new JsonData (obj).ToJson (writer);
            else if (obj is IDictionary)
            {
                writer.WriteObjectStart ();
                foreach (DictionaryEntry entry in (IDictionary)obj)
                {
                    // Each key is cast to string, so a written dictionary must be keyed by
                    // strings.
                    writer.WritePropertyName ((string)entry.Key);
                    Write (entry.Value, writer);
                }
                writer.WriteObjectEnd ();
            }
            else if (obj is IList)
            {
                writer.WriteArrayStart ();
                foreach (object item in (IList)obj)
                    Write (item, writer);
                writer.WriteArrayEnd ();
            }
            else
            {
                // Any other object becomes a JSON object of its selected fields, with each value
                // written recursively.
                writer.WriteObjectStart ();
                foreach (FieldInfo field in Fields (obj.GetType (), JsonIgnoreWhen.Serializing))
                {
                    writer.WritePropertyName (field.Name);
                    Write (field.GetValue (obj), writer);
                }
                writer.WriteObjectEnd ();
            }
        }

        private static object Read (Type type, JsonData data)
        {
            if (data == null)
                return null;

            if (data.IsArray)
            {
                // The target type must be constructible without arguments and generic, with the
                // element type as its first type argument, as List<T> is.
                IList list = (IList)Activator.CreateInstance (type);
                foreach (JsonData item in data)
                    list.Add (Read (type.GetGenericArguments ()[0], item));
                return list;
            }

            if (data.IsObject)
            {
                object obj = Activator.CreateInstance (type);
                if (obj is IDictionary)
                {
                    foreach (string key in data.Keys)
                        ((IDictionary)obj)[key] = Read (type.GetGenericArguments ()[1], data[key]);
                }
                else
                {
                    foreach (FieldInfo field in Fields (type, JsonIgnoreWhen.Deserializing))
                    {
                        // A field whose key is missing from the JSON keeps the value the
                        // constructor gave it.
                        if (data.ContainsKey (field.Name))
                            field.SetValue (obj, Read (field.FieldType, data[field.Name]));
                    }
                }
                return obj;
            }

            if (type == typeof (DateTime))
                return DateTime.Parse ((string)data, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (data.IsString)
                return (string)data;
            if (data.IsBoolean)
                return (bool)data;
            // A number the parser marks as double comes back as a double, and any other number as
            // an int. Example: 2.5 gives the double 2.5, and 3 gives the int 3.
            return data.IsDouble ? (object)(double)data : (int)data;
        }
    }
}
