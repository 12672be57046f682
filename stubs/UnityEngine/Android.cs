// Stand-in for the engine's Android bridge: records each call as "Method(arg1,arg2)".
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class AndroidJavaObject : IDisposable {
		public static List<string> calls = new List<string>();
		protected static void Record(string method, object[] args) { calls.Add(method + "(" + string.Join(",", args) + ")"); }
		public void Call(string methodName, params object[] args) { Record(methodName, args); }
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass(string className) { }
		public T CallStatic<T>(string methodName, params object[] args) {
			Record(methodName, args);
			// No Java code runs, and non-object results are default, unlike Unity's real return
			// values.
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : default;
		}
	}
}
