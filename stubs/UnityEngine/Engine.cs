// Stand-in for the Unity engine (UnityEngine.dll): the player loop (lifecycle messages, coroutines,
// Invoke, delayed Destroy, Instantiate) and EngineHost, the host's controls (not Unity API).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public class AndroidCall
	{
		public string ClassName;
		public string Method;
		public object[] Args;
	}

	public static class EngineHost
	{
		public static NetworkReachability Reachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static SystemLanguage Language { get; set; } = SystemLanguage.English;
		// A development build, as Unity's editor runs; false for a release build.
		public static bool DebugBuild { get; set; } = true;
		public static string PersistentDataPath { get; set; } = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent")).FullName;
		public static List<AndroidCall> AndroidCalls { get; } = new List<AndroidCall>();
		public static string LoadedLevel { get; internal set; }
		public static string OpenedURL { get; internal set; }
		public static List<string> PlayedSounds { get; } = new List<string>();
		internal static readonly Dictionary<string, object> androidAnswers = new Dictionary<string, object>();
		internal static int screenWidth = 480, screenHeight = 800;

		public static void RunFrame(float deltaTime)
		{
			Engine.RunFrame(deltaTime);
		}

		public static void SetMouse(float x, float y, bool held)
		{
			Input.hostMouse = new Vector3(x, y, 0f);
			Input.hostHeld = held;
		}

		public static void PressKey(KeyCode key)
		{
			Input.pendingKeys.Add(key);
		}

		public static void SetScreenSize(int width, int height)
		{
			screenWidth = width;
			screenHeight = height;
		}

		public static void RegisterPrefab(string path, GameObject prefab)
		{
			MarkAsset(prefab);
			prefab.active = true;
			Resources.prefabs[path] = prefab;
		}

		static void MarkAsset(GameObject go)
		{
			go.isAsset = true;
			foreach (Transform t in go.tr.children) MarkAsset(t.go);
		}

		public static void SetAndroidAnswer(string method, object value)
		{
			androidAnswers[method] = value;
		}

		public static void Reset()
		{
			foreach (GameObject go in Engine.objects)
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			foreach (Object o in Engine.others) o.destroyed = true;
			Engine.objects.Clear();
			Engine.others.Clear();
			Engine.coroutines.Clear();
			Engine.invokes.Clear();
			Engine.destroys.Clear();
			Resources.prefabs.Clear();
			Resources.cache.Clear();
			Input.Clear();
			Time.time = 0f;
			Time.deltaTime = 0f;
			// realtimeSinceStartup keeps counting, as the process's clock does.
			Time.timeScale = 1f;
			AndroidCalls.Clear();
			androidAnswers.Clear();
			PlayedSounds.Clear();
			LoadedLevel = null;
			OpenedURL = null;
			SetScreenSize(480, 800);
			Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			Language = SystemLanguage.English;
			DebugBuild = true;
		}
	}

	internal static class Engine
	{
		internal class Invocation
		{
			public MonoBehaviour owner;
			public string method;
			public float at;
			public float rate;
		}

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> others = new List<Object>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		static int frame;

		internal static bool Live(GameObject go)
		{
			return go != null && !go.destroyed && !go.isAsset && go.activeInHierarchy;
		}

		static MethodInfo FindMethod(Type type, string name, bool withArg)
		{
			string key = type.AssemblyQualifiedName + ":" + name + ":" + withArg;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					int n = m.GetParameters().Length;
					if (m.Name != name || n > 1 || m.IsGenericMethodDefinition) continue;
					if (found == null || n == (withArg ? 1 : 0)) found = m;
				}
			}
			methods[key] = found;
			return found;
		}

		// Calls a message by name; an exception is logged, as Unity does.
		internal static object Send(object target, string name, object arg, bool withArg)
		{
			MethodInfo m = FindMethod(target.GetType(), name, withArg);
			if (m == null) return null;
			try
			{
				return m.Invoke(target, m.GetParameters().Length == 1 ? new object[] { arg } : null);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogError(e.InnerException);
				return null;
			}
		}

		// Awake once, then OnEnable if the object is still active.
		internal static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb == null || mb.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Send(mb, "Awake", null, false);
			}
			if (!mb.onEnableCalled && !mb.destroyed && Live(mb.go))
			{
				mb.onEnableCalled = true;
				Send(mb, "OnEnable", null, false);
			}
		}

		internal static void LiveChanged(GameObject go, bool was)
		{
			bool now = Live(go);
			if (was == now) return;
			if (now) Activate(go);
			else Deactivate(go);
		}

		// Parents before children, in component order.
		static void Activate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!Live(go)) return;
				Wake(c);
			}
			foreach (Transform t in go.tr.children.ToArray())
				if (Live(t.go)) Activate(t.go);
		}

		static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb == null) continue;
				StopCoroutines(mb);
				if (mb.onEnableCalled)
				{
					mb.onEnableCalled = false;
					Send(mb, "OnDisable", null, false);
				}
			}
			foreach (Transform t in go.tr.children.ToArray())
				if (t.go.active) Deactivate(t.go);
		}

		static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (Coroutine c in coroutines.ToArray())
				if (ReferenceEquals(c.owner, mb)) Finish(c);
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (owner.destroyed || ((object)owner.go != null && !Live(owner.go)))
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine, method = method };
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			co.frame = frame;
			bool more;
			try
			{
				more = co.routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogError(e);
				more = false;
			}
			if (!more)
			{
				Finish(co);
				return;
			}
			co.wait = co.routine.Current;
			WaitForSeconds w = co.wait as WaitForSeconds;
			if (w != null) co.until = Time.time + w.seconds;
		}

		internal static void Finish(Coroutine co)
		{
			co.done = true;
			coroutines.Remove(co);
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || ((object)co.owner.go != null && !Live(co.owner.go)))
				{
					Finish(co);
					continue;
				}
				bool ready;
				if (co.wait is WaitForEndOfFrame) ready = endOfFrame;
				else if (endOfFrame || co.frame == frame) ready = false;
				else if (co.wait is WaitForSeconds) ready = Time.time >= co.until;
				else if (co.wait is Coroutine) ready = ((Coroutine)co.wait).done;
				else ready = true;
				if (ready) Step(co);
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToArray())
			{
				while (invokes.Contains(i) && Time.time >= i.at)
				{
					if (i.owner.destroyed || i.rate <= 0f) invokes.Remove(i);
					else i.at += i.rate;
					if (!i.owner.destroyed) Send(i.owner, i.method, null, false);
				}
			}
		}

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				if (Live(go))
					foreach (Component c in go.components.ToArray())
						if (c is MonoBehaviour) list.Add((MonoBehaviour)c);
			return list;
		}

		static bool Runs(MonoBehaviour mb)
		{
			return !mb.destroyed && mb.onEnableCalled && Live(mb.go);
		}

		/// <summary>
		/// This loop sends only Start and Update to behaviours, while Unity's player loop also
		/// sends FixedUpdate, LateUpdate and OnGUI each frame.
		/// </summary>
		internal static void RunFrame(float deltaTime)
		{
			frame++;
			Time.deltaTime = deltaTime * Time.timeScale;
			Time.time += Time.deltaTime;
			Time.realtimeSinceStartup += deltaTime;
			Input.BeginFrame();
			List<MonoBehaviour> list = Behaviours();
			foreach (MonoBehaviour mb in list)
			{
				if (mb.started || !Runs(mb)) continue;
				mb.started = true;
				IEnumerator routine = Send(mb, "Start", null, false) as IEnumerator;
				if (routine != null) StartCoroutine(mb, routine, null);
			}
			foreach (MonoBehaviour mb in list)
				if (mb.started && Runs(mb)) Send(mb, "Update", null, false);
			ResumeCoroutines(false);
			RunInvokes();
			ResumeCoroutines(true);
			foreach (KeyValuePair<Object, float> d in destroys.ToArray())
			{
				if (Time.time < d.Value) continue;
				destroys.Remove(d);
				DestroyNow(d.Key);
			}
			Input.EndFrame();
		}

		static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			Component comp = obj as Component;
			if (go != null)
			{
				if (Live(go)) Deactivate(go);
				if ((object)go.tr.parentT != null) go.tr.parentT.children.Remove(go.tr);
				go.tr.parentT = null;
				Kill(go);
			}
			else if (comp != null && !(comp is Transform))
			{
				MonoBehaviour mb = comp as MonoBehaviour;
				if ((object)mb != null)
				{
					StopCoroutines(mb);
					if (mb.onEnableCalled)
					{
						mb.onEnableCalled = false;
						Send(mb, "OnDisable", null, false);
					}
				}
				if (comp.go != null) comp.go.components.Remove(comp);
				comp.destroyed = true;
				if ((object)mb != null && mb.awoken) Send(mb, "OnDestroy", null, false);
			}
			else obj.destroyed = true;
		}

		static void Kill(GameObject go)
		{
			go.destroyed = true;
			objects.Remove(go);
			foreach (Component c in go.components.ToArray())
			{
				c.destroyed = true;
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && mb.awoken) Send(mb, "OnDestroy", null, false);
			}
			foreach (Transform t in go.tr.children.ToArray()) Kill(t.go);
		}

		internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
		{
			GameObject src = original as GameObject;
			if (src == null) src = ((Component)original).go;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject copy = CopyTree(src, map);
			foreach (KeyValuePair<object, object> pair in map)
				if (!(pair.Key is GameObject) && !(pair.Key is Transform)) CopyFields(pair.Key, pair.Value, map);
			copy.name = src.name + "(Clone)";
			copy.tr.localPos = place ? position : src.tr.position;
			copy.tr.rot = place ? rotation : src.tr.rot;
			copy.active = src.active;
			if (Live(copy)) Activate(copy);
			return (Object)map[original];
		}

		static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject copy = new GameObject(src.name);
			copy.active = false;
			copy.layer = src.layer;
			copy.tr.localPos = src.tr.localPos;
			copy.tr.localScl = src.tr.localScl;
			copy.tr.rot = src.tr.rot;
			map[src] = copy;
			map[src.tr] = copy.tr;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Create(c.GetType());
				copy.Attach(n);
				map[c] = n;
			}
			foreach (Transform t in src.tr.children)
			{
				GameObject child = CopyTree(t.go, map);
				child.tr.parentT = copy.tr;
				copy.tr.children.Add(child.tr);
				child.active = t.go.active;
			}
			return copy;
		}

		// A component without a parameterless constructor is made as Unity makes it: no constructor of its
		// own runs, the nearest base's parameterless one (and so the base field initialisers) does.
		internal static object Create(Type type)
		{
			if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			object o = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
			Type t = type.BaseType;
			while (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) t = t.BaseType;
			t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null).Invoke(o, null);
			return o;
		}

		static bool Serialized(FieldInfo f)
		{
			return !f.IsLiteral && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false)
				&& (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (Serialized(f)) yield return f;
		}

		internal static IEnumerable<FieldInfo> CopiedFields(Type type)
		{
			// The engine's own stored-value components copy their public fields too.
			if (type.Assembly == typeof(Object).Assembly)
				return type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			return SerializedFields(type);
		}

		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			foreach (FieldInfo f in CopiedFields(from.GetType()))
			{
				object v;
				if (CopyValue(f.GetValue(from), f.FieldType, map, out v)) f.SetValue(to, v);
			}
		}

		// False when the value is not one Unity serializes (the copy keeps its own default).
		static bool CopyValue(object v, Type type, Dictionary<object, object> map, out object result)
		{
			result = null;
			if (typeof(Object).IsAssignableFrom(type))
			{
				object mapped;
				result = v != null && map.TryGetValue(v, out mapped) ? mapped : v;
				return true;
			}
			// Any struct is copied whole here, whereas Unity carries a struct of the game's own
			// across only if it is marked [Serializable].
			if (type.IsValueType || type == typeof(string))
			{
				result = v;
				return true;
			}
			// Through the recursive call, an array or list whose elements are themselves arrays or
			// lists is copied too, whereas Unity does not serialize such nested containers at all.
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				if (v == null) return true;
				Array a = (Array)v;
				Array n = Array.CreateInstance(et, a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e;
					if (!CopyValue(a.GetValue(i), et, map, out e)) return false;
					n.SetValue(e, i);
				}
				result = n;
				return true;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type et = type.GetGenericArguments()[0];
				if (v == null) return true;
				IList n = (IList)Activator.CreateInstance(type);
				foreach (object item in (IList)v)
				{
					object e;
					if (!CopyValue(item, et, map, out e)) return false;
					n.Add(e);
				}
				result = n;
				return true;
			}
			// Plain [Serializable] classes of the game, as Unity: not generic, not the framework's own.
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType
				&& type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type))
			{
				// A null field stays null in the copy, whereas Unity serializes such a class
				// inline and gives the clone a fresh instance instead.
				if (v == null) return true;
				// The copy takes the value's runtime type, whereas Unity serializes by the field's
				// declared type, so there a derived instance comes back as that declared type.
				result = Activator.CreateInstance(v.GetType(), true);
				CopyFields(v, result, map);
				return true;
			}
			return false;
		}
	}
}
