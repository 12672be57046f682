// Stand-in for the engine's GameObject: components, active state, tag/layer, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true, prefab, keep;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; private set; }

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			components.Add(transform);
			Engine.objects.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => selfActive;
		public bool activeInHierarchy => !destroyed && !prefab && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) {
			if (selfActive == value) return;
			Engine.ChangeActive(this, () => selfActive = value);
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t && !c.destroyed) return t;
			return default;
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type) {
			if (typeof(Transform).IsAssignableFrom(type)) {
				if (type == typeof(RectTransform) && !(transform is RectTransform)) {
					Transform old = transform, t = new RectTransform { gameObject = this, lp = old.lp, lr = old.lr, ls = old.ls, par = old.par };
					t.children.AddRange(old.children);
					foreach (Transform ch in t.children) ch.par = t;
					if (old.par != null) old.par.children[old.par.children.IndexOf(old)] = t;
					components[0] = transform = t;
				}
				return transform;
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			if (c is Behaviour b && activeInHierarchy) Engine.Activate(b);
			return c;
		}

		/// <summary>
		/// The name is compared whole here. Unity also accepts a slash-separated hierarchy path,
		/// such as a parent's name, a slash and then a child's name.
		/// </summary>
		public static GameObject Find(string name) {
			foreach (GameObject g in Engine.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
	}
}
