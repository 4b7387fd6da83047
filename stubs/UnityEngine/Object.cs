// Stand-in for the Unity engine (UnityEngine.dll): Object, GameObject, Component, Transform, MonoBehaviour
// and ScriptableObject. The lifecycle itself lives in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName = "";

		public virtual string name
		{
			get { return objectName; }
			set { objectName = value; }
		}

		// A destroyed object compares equal to null, as in Unity.
		static bool IsNull(Object o)
		{
			return ReferenceEquals(o, null) || o.destroyed;
		}

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public override bool Equals(object o) { return this == (o as Object); }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static Object Instantiate(Object original)
		{
			return Engine.Clone(original, false, Vector3.zero, Quaternion.identity);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Engine.Clone(original, true, position, rotation);
		}

		public static void Destroy(Object obj, float t)
		{
			if (obj) Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		/// <summary>
		/// Does nothing, whereas Unity keeps the object alive through a scene load; LoadLevel here
		/// removes no objects anyway.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!Engine.Live(go)) continue;
				T c = go.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal Transform tr;
		internal bool active = true;
		internal bool isAsset;
		int layerValue;

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = new Transform();
			Attach(tr);
			Engine.objects.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return tr; } }
		public int layer { get { return layerValue; } set { layerValue = value; } }
		public bool activeSelf { get { return active; } }

		internal bool activeInHierarchy
		{
			get { return active && ((object)tr.parentT == null || tr.parentT.go.activeInHierarchy); }
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = Engine.Live(this);
			active = value;
			Engine.LiveChanged(this, was);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		internal Component AddComponent(Type type)
		{
			Component c = (Component)Engine.Create(type);
			Attach(c);
			if (Engine.Live(this)) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			return (T)(object)GetComponent(typeof(T));
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		// Active objects only, self first, depth-first preorder (as Unity).
		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components)
				if (!c.destroyed && c is T) list.Add((T)(object)c);
			foreach (Transform t in go.tr.children) Collect(t.go, list);
		}

		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.objects.ToArray())
				if (Engine.Live(go) && go.name == name) return go;
			return null;
		}

		// Reaches a method taking the argument, or one taking none.
		public void SendMessage(string methodName, object value)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour && !c.destroyed) Engine.Send(c, methodName, value, true);
		}

		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class Component : Object
	{
		internal GameObject go;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return (object)go == null ? null : go.tr; } }

		public override string name
		{
			get { return (object)go == null ? base.name : go.name; }
			set { if ((object)go == null) base.name = value; else go.name = value; }
		}

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public Component GetComponent(Type type) { return go.GetComponent(type); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }

		public Camera camera { get { return GetComponent<Camera>(); } }
		public Rigidbody2D rigidbody2D { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		internal Vector3 localPos;
		internal Vector3 localScl = Vector3.one;
		internal Quaternion rot = Quaternion.identity;

		internal static Vector3 Mul(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		internal static Vector3 Div(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x == 0f ? a.x : a.x / b.x, b.y == 0f ? a.y : a.y / b.y, b.z == 0f ? a.z : a.z / b.z);
		}

		// Keeps the world position and scale, as Unity does.
		public Transform parent
		{
			get { return parentT; }
			set
			{
				if (ReferenceEquals(value, parentT)) return;
				Vector3 wp = position, ws = lossyScale;
				bool was = Engine.Live(go);
				if ((object)parentT != null) parentT.children.Remove(this);
				parentT = value;
				if ((object)value != null) value.children.Add(this);
				position = wp;
				localScl = (object)value == null ? ws : Div(ws, value.lossyScale);
				Engine.LiveChanged(go, was);
			}
		}

		public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
		public Vector3 localScale { get { return localScl; } set { localScl = value; } }
		public Quaternion rotation { get { return rot; } set { rot = value; } }

		public Vector3 position
		{
			// The world position is the parent's position plus the local position scaled by the
			// parent's lossy scale, with rotation playing no part, whereas Unity also turns the
			// offset by the parent's rotation; for example, a parent at (10, 0, 0) with scale 2
			// and a local position of (1, 1, 0) gives (12, 2, 0).
			get { return (object)parentT == null ? localPos : parentT.position + Mul(parentT.lossyScale, localPos); }
			set { localPos = (object)parentT == null ? value : Div(value - parentT.position, parentT.lossyScale); }
		}

		public Vector3 lossyScale
		{
			get { return (object)parentT == null ? localScl : Mul(parentT.lossyScale, localScl); }
		}

		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
	}

	public class MonoBehaviour : Component
	{
		internal bool awoken;
		internal bool onEnableCalled;
		internal bool started;

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Engine.StartCoroutine(this, routine, null);
		}

		// Finds the IEnumerator method by name (private or virtual too).
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			IEnumerator routine = Engine.Send(this, methodName, value, value != null) as IEnumerator;
			return Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in Engine.coroutines.ToArray())
				if (c.owner == this && c.method == methodName) Engine.Finish(c);
		}

		public void Invoke(string methodName, float time)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, rate = -1f });
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, rate = repeatRate });
		}

		public void CancelInvoke(string methodName)
		{
			Engine.invokes.RemoveAll(i => ReferenceEquals(i.owner, this) && i.method == methodName);
		}

		public static void print(object message) { Debug.Log(message); }
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			T so = (T)Activator.CreateInstance(typeof(T), true);
			Engine.others.Add(so);
			Engine.Send(so, "Awake", null, false);
			Engine.Send(so, "OnEnable", null, false);
			return so;
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal string method;
		internal bool done;
		internal object wait;
		internal float until;
		internal int frame;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}

	public class MissingReferenceException : Exception
	{
		public MissingReferenceException(string message) : base(message) { }
	}
}
