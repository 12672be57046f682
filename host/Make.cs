// Helpers the scene builders share: objects made in code, and placeholders for the inspector
// fields that a scene leaves unset (blank art, empty UI objects).
using System;
using System.Reflection;
using UnityEngine;

public static class Make {
	/// <summary>A new object under parent (or at the root) with these components.</summary>
	public static GameObject Obj(string name, GameObject parent = null, params Type[] components) {
		GameObject go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>A new object under parent with one component, returned.</summary>
	public static T Add<T>(string name, GameObject parent = null) where T : Component {
		return Obj(name, parent).AddComponent<T>();
	}

	/// <summary>Fills each null public field of the component: an asset with a blank one, a
	/// GameObject or a component with a new child object named after the field.</summary>
	public static T Fill<T>(T component) where T : Component {
		foreach (FieldInfo f in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance)) {
			if (f.GetValue(component) != null && !(f.GetValue(component) is UnityEngine.Object o && o == null)) continue;
			f.SetValue(component, Placeholder(f.FieldType, f.Name, component.gameObject));
		}
		return component;
	}

	static object Placeholder(Type type, string name, GameObject parent) {
		if (type == typeof(GameObject)) return Obj(name, parent);
		if (typeof(Component).IsAssignableFrom(type)) return Obj(name, parent, type).GetComponent(type);
		if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return Activator.CreateInstance(type);
		if (type.IsArray && typeof(UnityEngine.Object).IsAssignableFrom(type.GetElementType())) return Array.CreateInstance(type.GetElementType(), 0);
		return null;
	}
}
