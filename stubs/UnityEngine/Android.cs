// Stand-in for the Unity engine (UnityEngine.dll): the Android Java bridge. There is no Java VM: every
// call is recorded in EngineHost.AndroidCalls and logged; the result is the default unless a test set one.
namespace UnityEngine
{
	public class AndroidJavaObject
	{
		readonly string className;

		internal AndroidJavaObject(string className)
		{
			this.className = className;
		}

		void Record(string method, object[] args)
		{
			EngineHost.AndroidCalls.Add(new AndroidCall { ClassName = className, Method = method, Args = args });
			Debug.Log("Android: " + className + "." + method + "(" + string.Join(", ", args) + ")");
		}

		static T Answer<T>(string method)
		{
			object value;
			return EngineHost.androidAnswers.TryGetValue(method, out value) ? (T)value : default(T);
		}

		public void Call(string methodName, params object[] args) { Record(methodName, args); }

		public T Call<T>(string methodName, params object[] args)
		{
			Record(methodName, args);
			return Answer<T>(methodName);
		}

		public void CallStatic(string methodName, params object[] args) { Record(methodName, args); }

		public T GetStatic<T>(string fieldName)
		{
			Record(fieldName, new object[0]);
			if (EngineHost.androidAnswers.ContainsKey(fieldName) || typeof(T) != typeof(AndroidJavaObject)) return Answer<T>(fieldName);
			return (T)(object)new AndroidJavaObject(className + "." + fieldName);
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
