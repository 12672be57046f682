// Stand-in for the engine's Object base: name, destroyed-equals-null, Destroy, Instantiate, FindObjectOfType.
using System;

namespace UnityEngine {
	public class Object {
		static int counter;
		internal readonly int id = ++counter;
		internal bool destroyed;
		string _name = "";
		public virtual string name { get => _name; set => _name = value; }

		public static bool operator ==(Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => (object)o != null && !o.destroyed;
		public override bool Equals(object o) => ReferenceEquals(this, o);
		public override int GetHashCode() => id;
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static void Destroy(Object obj) => Destroy(obj, 0f);
		public static void Destroy(Object obj, float t) { if ((object)obj != null) Engine.pendingDestroys.Add((obj, Engine.time + t)); }
		public static void DestroyObject(Object obj) => Destroy(obj, 0f);
		public static void DestroyImmediate(Object obj) { if ((object)obj != null) Engine.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? (obj as Component)?.gameObject;
			// The root is marked here even when a child is passed. Unity applies this only to root
			// objects and logs a warning for a child.
			if (go != null) go.transform.root.gameObject.keep = true;
		}
		public static Object FindObjectOfType(Type type) => Engine.FindActive(type);
		public static Object Instantiate(Object original) => Engine.Clone(original);
	}
}
