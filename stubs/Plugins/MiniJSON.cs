// Stand-in for the Facebook SDK's Facebook.MiniJSON: parses JSON (through the LitJson package) into plain objects.
using System.Collections.Generic;
using LitJson;

namespace Facebook.MiniJSON {
	public static class Json {
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, then string, long, double, bool or null.
		/// </summary>
		public static object Deserialize(string json) {
			// LitJson reads only an object or an array at the top, so the value is read as an array's only item.
			return Convert(JsonMapper.ToObject("[" + json + "]")[0]);
		}

		private static object Convert(JsonData data) {
			if (data == null) {
				return null;
			}
			if (data.IsObject) {
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				foreach (string key in data.Keys) {
					dictionary[key] = Convert(data[key]);
				}
				return dictionary;
			}
			if (data.IsArray) {
				List<object> list = new List<object>();
				for (int i = 0; i < data.Count; i++) {
					list.Add(Convert(data[i]));
				}
				return list;
			}
			if (data.IsString) {
				return (string)data;
			}
			if (data.IsInt) {
				return (long)(int)data;
			}
			if (data.IsLong) {
				return (long)data;
			}
			if (data.IsDouble) {
				return (double)data;
			}
			return (bool)data;
		}
	}
}
