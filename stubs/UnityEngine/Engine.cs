// Stand-in for the engine's player loop: object registry, scenes, frames, messages, coroutines, destroys, cloning; also Time and Debug.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Engine {
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<(Object obj, double at)> pendingDestroys = new List<(Object, double)>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		internal static string pendingScene;
		internal static double time;
		static double fixedAcc;
		static int frameCount;
		public static Action<float> tweenStep;
		public static string SceneName { get; private set; }
		public static IEnumerable<GameObject> AllObjects => objects.Where(g => !g.destroyed).ToList();

		public static void RegisterScene(string name, Action builder) { scenes[name] = builder; }

		public static void LoadScene(string name) {
			foreach (GameObject g in objects.ToArray())
				if (!g.destroyed && g.transform.par == null && !g.keep) DestroyNow(g);
			objects.RemoveAll(g => g.destroyed);
			SceneName = name;
			if (scenes.TryGetValue(name, out Action builder)) builder();
			else Debug.Log("scene " + name + " is not built yet");
		}

		public static void Frame(float realSeconds = 1f / 60f) {
			frameCount++;
			float dt = realSeconds * Time.timeScale;
			Time.deltaTime = dt;
			time += dt;
			for (bool any = true; any;) {
				any = false;
				foreach (Behaviour b in Behaviours())
					if (!b.started && Live(b)) { b.started = any = true; Send(b, "Start"); }
			}
			fixedAcc += dt;
			// Every owed fixed step runs, with no cap like Unity's Time.maximumDeltaTime.
			while (fixedAcc >= Time.fixedDeltaTime - 1e-9) {
				fixedAcc -= Time.fixedDeltaTime;
				Time.deltaTime = Time.fixedDeltaTime;
				foreach (Behaviour b in Behaviours()) if (b.started && Live(b)) Send(b, "FixedUpdate");
				Physics2D.Step(Time.fixedDeltaTime);
			}
			Time.deltaTime = dt;
			// LateUpdate is never sent, unlike Unity, which calls it on each behaviour after every
			// Update.
			foreach (Behaviour b in Behaviours()) if (b.started && Live(b)) Send(b, "Update");
			tweenStep?.Invoke(dt);
			StepCoroutines();
			foreach (var p in pendingDestroys.ToArray())
				if (p.at <= time + 1e-9) { pendingDestroys.Remove(p); DestroyNow(p.obj); }
			objects.RemoveAll(g => g.destroyed);
			if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadScene(s); }
		}

		public static void Run(float realSeconds) {
			int n = Math.Max(1, (int)Math.Round(realSeconds * 60f));
			for (int i = 0; i < n; i++) Frame();
		}

		public static void Reset() {
			foreach (GameObject g in objects) {
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			objects.Clear();
			pendingDestroys.Clear();
			coroutines.Clear();
			pendingScene = null;
			SceneName = null;
			time = 0; fixedAcc = 0;
			Time.timeScale = 1f;
			Time.deltaTime = 0;
			Input.SetTouches();
			PlayerPrefs.cache = null;
			Physics2D.Clear();
		}

		public static Component FindActive(Type t) {
			foreach (GameObject g in objects)
				if (g.activeInHierarchy)
					foreach (Component c in g.components) if (!c.destroyed && t.IsInstanceOfType(c)) return c;
			return null;
		}

		public static GameObject MakePrefab(GameObject go) {
			go.prefab = true;
			foreach (Transform c in go.transform.children) MakePrefab(c.gameObject);
			return go;
		}

		static bool Live(Behaviour b) => !b.destroyed && b.enabledFlag && b.gameObject.activeInHierarchy;

		static List<Behaviour> Behaviours() {
			var list = new List<Behaviour>();
			foreach (GameObject g in objects)
				if (!g.destroyed) foreach (Component c in g.components) if (c is MonoBehaviour b) list.Add(b);
			return list;
		}

		// Messages: found by reflection on the behaviour's class and its bases, public or not.
		internal static void Send(Component c, string msg, params object[] args) {
			if (!(c is MonoBehaviour mb) || c.destroyed) return;
			Type type = c.GetType();
			if (!methods.TryGetValue((type, msg), out MethodInfo m)) {
				for (Type t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
					m = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(x => x.Name == msg && (x.GetParameters().Length == 0 || x.GetParameters().Length == args.Length));
				methods[(type, msg)] = m;
			}
			if (m == null) return;
			try {
				object r = m.Invoke(c, m.GetParameters().Length == 0 ? null : args);
				if (r is IEnumerator e) StartCoroutine(mb, e);
			} catch (TargetInvocationException ex) {
				Console.Error.WriteLine(ex.InnerException);
			}
		}

		internal static void Activate(Behaviour b) {
			if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
			if (b.enabledFlag && !b.destroyed) Send(b, "OnEnable");
		}

		static void Subtree(GameObject g, List<GameObject> list) {
			list.Add(g);
			foreach (Transform c in g.transform.children) Subtree(c.gameObject, list);
		}

		internal static void ChangeActive(GameObject go, Action change) {
			var list = new List<GameObject>();
			Subtree(go, list);
			bool[] before = list.Select(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < list.Count; i++) {
				bool now = list[i].activeInHierarchy;
				if (now == before[i]) continue;
				foreach (Component c in list[i].components.ToArray()) {
					if (!(c is Behaviour b) || b.destroyed) continue;
					if (now) Activate(b);
					else {
						if (b.enabledFlag) Send(b, "OnDisable");
						foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
					}
				}
			}
		}

		internal static void DestroyNow(Object o) {
			if (o.destroyed) return;
			if (o is GameObject g) {
				bool active = g.activeInHierarchy;
				foreach (Transform ch in g.transform.children.ToArray()) DestroyNow(ch.gameObject);
				foreach (Component c in g.components.ToArray()) {
					if (c is Behaviour b) Dying(b, active);
					c.destroyed = true;
				}
				g.transform.par?.children.Remove(g.transform);
				g.destroyed = true;
			} else if (o is Component c) {
				// Destroying a Transform is silently ignored here, while Unity refuses it with an
				// error.
				if (c is Transform) return;
				if (c is Behaviour b) Dying(b, c.gameObject.activeInHierarchy);
				c.destroyed = true;
				c.gameObject.components.Remove(c);
			} else o.destroyed = true;
		}

		static void Dying(Behaviour b, bool active) {
			if (active && b.enabledFlag && b.awoken) Send(b, "OnDisable");
			if (b.awoken) Send(b, "OnDestroy");
		}

		// Coroutines: run at once up to the first yield, then resumed each frame after Update.
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.Log("no coroutine on inactive " + owner.name);
				return null;
			}
			var co = new Coroutine { owner = owner };
			co.stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co) {
			co.wait = null;
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool moved;
				try { moved = top.MoveNext(); } catch (Exception ex) { Console.Error.WriteLine(ex); co.done = true; return; }
				if (co.owner.destroyed) { co.done = true; return; }
				if (!moved) { co.stack.Pop(); continue; }
				object cur = top.Current;
				if (cur is IEnumerator sub) { co.stack.Push(sub); continue; }
				co.frame = frameCount;
				co.wait = cur;
				if (cur is WaitForSeconds w) co.resumeAt = time + w.seconds;
				return;
			}
			co.done = true;
		}

		static void StepCoroutines() {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.owner.destroyed) co.done = true;
				if (co.done || co.frame >= frameCount) continue;
				if (co.wait is WaitForSeconds && time + 1e-9 < co.resumeAt) continue;
				if (co.wait is Coroutine other && !other.done) continue;
				if (co.wait is WWW www) www.WaitDone();
				Step(co);
			}
			coroutines.RemoveAll(co => co.done);
		}

		// Instantiate: clone the hierarchy, copy serialized fields, re-point references inside the clone.
		internal static Object Clone(Object original) {
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			if (src == null) throw new ArgumentException("Instantiate: not a GameObject or Component");
			var map = new Dictionary<Object, Object>();
			var made = new List<GameObject>();
			GameObject root = CloneTree(src, null, map, made);
			root.name = src.name + "(Clone)";
			// A clone of an inactive prefab comes out active here, while Unity's Instantiate keeps
			// the prefab's inactive state.
			root.selfActive = src.selfActive || src.prefab;
			foreach (var pair in map.ToArray())
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			foreach (GameObject g in made)
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray()) if (c is Behaviour b && !b.destroyed) Activate(b);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<GameObject> made) {
			var dst = new GameObject(src.name) { tag = src.tag, layer = src.layer, selfActive = src.selfActive };
			made.Add(dst);
			map[src] = dst;
			if (src.transform is RectTransform) dst.AddComponent(typeof(RectTransform));
			Transform t = dst.transform;
			map[src.transform] = t;
			t.lp = src.transform.lp; t.lr = src.transform.lr; t.ls = src.transform.ls;
			if (parent != null) { t.par = parent; parent.children.Add(t); }
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				var n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = dst;
				dst.components.Add(n);
				map[c] = n;
			}
			foreach (Transform ch in src.transform.children) CloneTree(ch.gameObject, t, map, made);
			return dst;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
			if (src is Behaviour b) ((Behaviour)dst).enabledFlag = b.enabledFlag;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool stub = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
					// Outside the stubs only public fields are copied, [NonSerialized] ones
					// included, whereas Unity also copies private [SerializeField] fields and
					// skips [NonSerialized] ones.
					if (f.IsInitOnly || (!stub && !f.IsPublic) || !Serialized(f.FieldType)) continue;
					f.SetValue(dst, CopyValue(f.GetValue(src), map));
				}
			}
		}

		static bool Serialized(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Lists, and structs and classes outside UnityEngine, are not copied, so a clone keeps
			// its own initial values for them; Unity copies lists and [Serializable] types.
			if (t.IsValueType) return t.Namespace == "UnityEngine";
			return t.IsArray && Serialized(t.GetElementType());
		}

		static object CopyValue(object v, Dictionary<Object, Object> map) {
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array a) {
				Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) copy.SetValue(CopyValue(a.GetValue(i), map), i);
				return copy;
			}
			return v;
		}
	}

	public static class Time {
		public static float time => (float)Engine.time;
		public static float deltaTime { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine("log: " + message); }
	}
}
