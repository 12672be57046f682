// Stand-in for the HOTween tweening library: To() moves named fields/properties over scaled game time, stepped by Engine.tweenStep.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Holoville.HOTween {
	public class TweenParms {
		internal readonly List<(string name, object value)> props = new List<(string, object)>();
		public TweenParms Prop(string propName, object endVal) { props.Add((propName, endVal)); return this; }
	}

	public class Tweener {
		internal object target;
		internal float duration;
		internal double elapsed;
		internal List<(Func<object> get, Action<object> set, object from, object to)> props = new List<(Func<object>, Action<object>, object, object)>();
	}

	public static class HOTween {
		static readonly List<Tweener> tweens = new List<Tweener>();

		public static Tweener To(object target, float duration, TweenParms parms) {
			Engine.tweenStep = Step;
			var tw = new Tweener { target = target, duration = duration };
			foreach (var (name, value) in parms.props) {
				Type t = target.GetType();
				PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				FieldInfo f = p == null ? t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				if (p == null && f == null) throw new ArgumentException("HOTween: no member " + name + " on " + t.Name);
				Func<object> get = p != null ? () => p.GetValue(target) : () => f.GetValue(target);
				Action<object> set = p != null ? v => p.SetValue(target, v) : v => f.SetValue(target, v);
				tw.props.Add((get, set, get(), value));
			}
			tweens.Add(tw);
			return tw;
		}

		static void Step(float dt) {
			foreach (Tweener tw in tweens.ToArray()) {
				if (tw.target is UnityEngine.Object o && !o) { tweens.Remove(tw); continue; }
				tw.elapsed += dt;
				float k = tw.duration <= 0 ? 1f : (float)Math.Min(1.0, tw.elapsed / tw.duration + 1e-9);
				float e = -k * (k - 2f);
				foreach (var p in tw.props) p.set(Lerp(p.from, p.to, e, k >= 1f));
				if (k >= 1f) tweens.Remove(tw);
			}
		}

		static object Lerp(object a, object b, float t, bool end) {
			if (end) return b;
			switch (a) {
				case float x: return x + (Convert.ToSingle(b) - x) * t;
				case Vector3 v: return v + ((Vector3)b - v) * t;
				case Vector2 v: return v + ((Vector2)b - v) * t;
				case Color c: Color d = (Color)b; return new Color(c.r + (d.r - c.r) * t, c.g + (d.g - c.g) * t, c.b + (d.b - c.b) * t, c.a + (d.a - c.a) * t);
				// Types other than float, Vector2, Vector3 and Color jump straight to the end
				// value, whereas HOTween also tweens ints, quaternions, rects and strings.
				default: return b;
			}
		}
	}
}

namespace Holoville.HOTween.Core {
	internal static class Unused { }
}
namespace Holoville.HOTween.Plugins.Core {
	internal static class Unused { }
}
