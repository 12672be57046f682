// Stand-in for the engine's Transform and RectTransform: hierarchy and world = parent * local math.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		internal Vector3 lp;
		internal Quaternion lr = Quaternion.identity;
		internal Vector3 ls = Vector3.one;
		internal Transform par;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get => lp; set => lp = value; }
		public Quaternion localRotation { get => lr; set => lr = value; }
		public Vector3 localScale { get => ls; set => ls = value; }
		public Transform parent {
			get => par;
			set {
				if (ReferenceEquals(value, par)) return;
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				Engine.ChangeActive(gameObject, () => {
					par?.children.Remove(this);
					par = value;
					par?.children.Add(this);
				});
				position = p;
				rotation = r;
				Vector3 ps = par == null ? Vector3.one : par.lossyScale;
				ls = new Vector3(Div(s.x, ps.x), Div(s.y, ps.y), Div(s.z, ps.z));
			}
		}
		public Vector3 position {
			get => par == null ? lp : par.TransformPoint(lp);
			set => lp = par == null ? value : par.InverseTransformPoint(value);
		}
		public Quaternion rotation {
			get => par == null ? lr : par.rotation * lr;
			set => lr = par == null ? value : Quaternion.Inverse(par.rotation) * value;
		}
		public Vector3 eulerAngles => rotation.eulerAngles;
		public Vector3 lossyScale => par == null ? ls : Vector3.Scale(par.lossyScale, ls);
		public Vector3 right => rotation * Vector3.right;
		public Transform root => par == null ? this : par.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Only direct children are matched here, by exact name; Unity's FindChild, like
		/// Transform.Find, also follows a slash-separated path.
		/// </summary>
		public Transform FindChild(string name) {
			foreach (Transform c in children) if (c.name == name) return c;
			return null;
		}
		public IEnumerator GetEnumerator() => new List<Transform>(children).GetEnumerator();

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 v = lr * Vector3.Scale(ls, p) + lp;
			return par == null ? v : par.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			if (par != null) p = par.InverseTransformPoint(p);
			p = Quaternion.Inverse(lr) * (p - lp);
			return new Vector3(Div(p.x, ls.x), Div(p.y, ls.y), Div(p.z, ls.z));
		}
		public Vector3 InverseTransformPoint(float x, float y, float z) => InverseTransformPoint(new Vector3(x, y, z));
		static float Div(float a, float b) => b == 0 ? 0 : a / b;
	}

	/// <summary>
	/// Adds nothing here, unlike Unity's RectTransform, which has anchors, pivot and size.
	/// </summary>
	public sealed class RectTransform : Transform { }
}
