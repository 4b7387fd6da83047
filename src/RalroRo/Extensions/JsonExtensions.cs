using System;
using System.IO;
using LitJson;

namespace RalroRo.Extensions
{
	/// <summary>
	/// JSON through the project's mapping (JsonIgnore honoured, consts never mapped).
	/// </summary>
	public static class JsonExtensions
	{
		public static string ToJson(this object obj)
		{
			return JsonIgnoreMapper.ToJson(obj);
		}

		public static T FromJsonString<T>(this string json)
		{
			return (T)JsonIgnoreMapper.ToObject(typeof(T), json);
		}

		/// <summary>
		/// Reads the file at the path.
		/// </summary>
		public static T FromJson<T>(this string path)
		{
			return File.ReadAllText(path).FromJsonString<T>();
		}

		public static object FromJsonStringReflection(this Type type, string json)
		{
			return JsonIgnoreMapper.ToObject(type, json);
		}
	}
}
