// Stand-in for the Unity engine (UnityEngine.dll): Resources (the game's Resources folder copied next to
// the program, plus prefabs the host registers), TextAsset, AudioClip and AudioSource.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		/// <summary>
		/// Only adds the clip's name to EngineHost.PlayedSounds and plays nothing, unlike Unity,
		/// which creates a temporary object with an AudioSource at the position and plays the clip
		/// there.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip != null) EngineHost.PlayedSounds.Add(clip.name);
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		public static Object Load(string path)
		{
			GameObject prefab;
			if (prefabs.TryGetValue(path, out prefab) && prefab) return prefab;
			Object o;
			if (cache.TryGetValue(path, out o) && o) return o;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
			string name = Path.GetFileName(path);
			if (File.Exists(file + ".json")) o = new TextAsset { text = File.ReadAllText(file + ".json") };
			else if (File.Exists(file + ".wav")) o = new AudioClip();
			else if (File.Exists(file + ".asset")) o = LoadAsset(file + ".asset", name);
			else return null;
			o.name = name;
			Engine.others.Add(o);
			cache[path] = o;
			return o;
		}

		public static Object Load(string path, Type type)
		{
			Object o = Load(path);
			GameObject go = o as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		/// <summary>
		/// Does nothing and returns nothing here, unlike Unity, which unloads assets no longer
		/// referenced and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }

		static ScriptableObject LoadAsset(string file, string name)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
			{
				string typeName = doc.RootElement.GetProperty("m_Script").GetString();
				Type type = null;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					if (type == null) type = a.GetType(typeName);
				ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
				so.name = name;
				Fill(so, doc.RootElement);
				Engine.Send(so, "Awake", null, false);
				Engine.Send(so, "OnEnable", null, false);
				return so;
			}
		}

		static void Fill(object target, JsonElement json)
		{
			foreach (FieldInfo f in Engine.CopiedFields(target.GetType()))
			{
				JsonElement v;
				if (json.TryGetProperty(f.Name, out v)) f.SetValue(target, Read(v, f.FieldType));
			}
		}

		static object Read(JsonElement v, Type type)
		{
			if (v.ValueKind == JsonValueKind.Null) return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string)) return v.GetString();
			if (type.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
			if (type == typeof(bool)) return v.GetBoolean();
			if (type.IsPrimitive) return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
			if (type.IsArray)
			{
				Array a = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
				int i = 0;
				foreach (JsonElement e in v.EnumerateArray()) a.SetValue(Read(e, type.GetElementType()), i++);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement e in v.EnumerateArray()) list.Add(Read(e, type.GetGenericArguments()[0]));
				return list;
			}
			object o = Activator.CreateInstance(type, true);
			Fill(o, v);
			return o;
		}
	}
}
