// Stand-in for the engine's 2D physics: bodies moved by their velocities, collider bounds, trigger/collision messages, OverlapPoint, joints, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public sealed class Rigidbody2D : Component {
		public float mass = 1f, gravityScale = 1f, angularVelocity;
		public bool isKinematic;
		public Vector2 velocity, centerOfMass;
		/// <summary>
		/// Velocity changes at once here, so 10 on a mass of 2 over 0.02 s adds 0.1. Unity holds
		/// the force until the next physics step. AddTorque divides by mass, where Unity uses
		/// rotational inertia.
		/// </summary>
		public void AddForce(Vector2 force) { velocity += force / mass * Time.fixedDeltaTime; }
		public void AddTorque(float torque) { angularVelocity += torque / mass * Time.fixedDeltaTime; }
	}

	public class Collider2D : Behaviour {
		public bool isTrigger;
		public Vector2 offset;
		public Rigidbody2D attachedRigidbody {
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		/// <summary>
		/// Every shape is tested as an axis-aligned box here. A circle uses its bounding square and
		/// a polygon a fixed 1 by 1 square, while Unity tests the real shapes.
		/// </summary>
		internal virtual Vector2 Half => new Vector2(0.5f, 0.5f);
		// World axis-aligned box: the local shape's corners taken through the transform.
		internal void WorldBox(out Vector2 min, out Vector2 max) {
			min = new Vector2(float.MaxValue, float.MaxValue); max = new Vector2(float.MinValue, float.MinValue);
			Vector2 h = Half;
			for (int i = 0; i < 4; i++) {
				Vector3 p = transform.TransformPoint(new Vector3(offset.x + (i % 2 == 0 ? -h.x : h.x), offset.y + (i < 2 ? -h.y : h.y), 0));
				min = new Vector2(Math.Min(min.x, p.x), Math.Min(min.y, p.y));
				max = new Vector2(Math.Max(max.x, p.x), Math.Max(max.y, p.y));
			}
		}
	}
	public sealed class BoxCollider2D : Collider2D {
		public Vector2 size = new Vector2(1f, 1f);
		internal override Vector2 Half => size / 2f;
	}
	public sealed class CircleCollider2D : Collider2D {
		public float radius = 0.5f;
		internal override Vector2 Half => new Vector2(radius, radius);
	}
	public sealed class PolygonCollider2D : Collider2D { }

	public struct ContactPoint2D {
		public Vector2 normal;
	}
	public class Collision2D {
		public GameObject gameObject;
		public Vector2 relativeVelocity;
		public ContactPoint2D[] contacts;
	}

	public struct JointAngleLimits2D {
		public float min, max;
	}
	public sealed class HingeJoint2D : Behaviour {
		public Rigidbody2D connectedBody;
		public Vector2 anchor, connectedAnchor;
		public JointAngleLimits2D limits;
		public bool useLimits;
	}

	public struct LayerMask {
		int mask;
		public static implicit operator int(LayerMask m) => m.mask;
		public static implicit operator LayerMask(int i) => new LayerMask { mask = i };
		/// <summary>
		/// Built-in layers other than Default are blank here, so NameToLayer gives -1 for UI or
		/// Water, which Unity maps to 5 and 4.
		/// </summary>
		static readonly string[] names = { "Default", "", "", "", "", "", "", "", "Ground", "Player", "ProjectileStick", "DontCollidePlayer" };
		public static int NameToLayer(string name) => Array.IndexOf(names, name);
	}

	public static class Physics2D {
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		internal static void Clear() { touching.Clear(); }

		static List<Collider2D> Colliders() {
			var list = new List<Collider2D>();
			foreach (GameObject g in Engine.objects)
				if (g.activeInHierarchy) foreach (Component c in g.components) if (c is Collider2D col && col.enabledFlag && !col.destroyed) list.Add(col);
			return list;
		}

		public static Collider2D OverlapPoint(Vector2 point) {
			Collider2D best = null;
			foreach (Collider2D c in Colliders()) {
				c.WorldBox(out Vector2 min, out Vector2 max);
				if (point.x < min.x || point.x > max.x || point.y < min.y || point.y > max.y) continue;
				float z = c.transform.position.z, bz = best == null ? 0 : best.transform.position.z;
				if (best == null || z < bz || (z == bz && c.id > best.id)) best = c;
			}
			return best;
		}

		internal static void Step(float dt) {
			foreach (GameObject g in Engine.objects) {
				if (!g.activeInHierarchy) continue;
				Rigidbody2D rb = g.GetComponent<Rigidbody2D>();
				if (rb == null || rb.isKinematic) continue;
				// Bodies move only by velocity here, with no gravity or collision response. Unity
				// applies gravity scaled by gravityScale and pushes solid colliders apart.
				g.transform.position += (Vector3)(rb.velocity * dt);
				if (rb.angularVelocity != 0) g.transform.rotation = Quaternion.Euler(0, 0, rb.angularVelocity * dt) * g.transform.rotation;
			}
			List<Collider2D> cols = Colliders();
			var boxes = new (Vector2 min, Vector2 max, Rigidbody2D rb)[cols.Count];
			for (int i = 0; i < cols.Count; i++) {
				cols[i].WorldBox(out Vector2 min, out Vector2 max);
				boxes[i] = (min, max, cols[i].attachedRigidbody);
			}
			var now = new HashSet<(Collider2D, Collider2D)>();
			var events = new List<Action>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++) {
					Collider2D a = cols[i], b = cols[j];
					var (amin, amax, ra) = boxes[i];
					var (bmin, bmax, rb) = boxes[j];
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					if (amin.x >= bmax.x || bmin.x >= amax.x || amin.y >= bmax.y || bmin.y >= amax.y) continue;
					var key = (a, b);
					now.Add(key);
					bool was = touching.Contains(key);
					if (a.isTrigger || b.isTrigger) {
						string msg = was ? "OnTriggerStay2D" : "OnTriggerEnter2D";
						events.Add(() => { Deliver(a, ra, msg, b); Deliver(b, rb, msg, a); });
					} else if (!was) {
						Vector2 ca = (amin + amax) / 2f, cb = (bmin + bmax) / 2f;
						float ox = Math.Min(amax.x, bmax.x) - Math.Max(amin.x, bmin.x), oy = Math.Min(amax.y, bmax.y) - Math.Max(amin.y, bmin.y);
						Vector2 n = ox < oy ? new Vector2(ca.x >= cb.x ? 1 : -1, 0) : new Vector2(0, ca.y >= cb.y ? 1 : -1);
						Vector2 va = Motion(ra), vb = Motion(rb);
						events.Add(() => {
							Deliver(a, ra, "OnCollisionEnter2D", Hit(b, vb - va, n));
							Deliver(b, rb, "OnCollisionEnter2D", Hit(a, va - vb, -n));
						});
					}
				}
			foreach (var key in touching)
				if (!now.Contains(key) && (key.Item1.isTrigger || key.Item2.isTrigger) && key.Item1 && key.Item2) {
					Collider2D a = key.Item1, b = key.Item2;
					events.Add(() => { Deliver(a, a.attachedRigidbody, "OnTriggerExit2D", b); Deliver(b, b.attachedRigidbody, "OnTriggerExit2D", a); });
				}
			touching = now;
			foreach (Action e in events) e();
		}

		// A body's motion in the world: its own velocity and that of each body carrying it.
		static Vector2 Motion(Rigidbody2D body) {
			Vector2 v = Vector2.zero;
			for (Transform t = body == null ? null : body.transform; t != null; t = t.parent)
				if (t.gameObject.GetComponent<Rigidbody2D>() is Rigidbody2D r) v += r.velocity;
			return v;
		}

		static Collision2D Hit(Collider2D other, Vector2 rel, Vector2 normal) =>
			new Collision2D { gameObject = other.gameObject, relativeVelocity = rel, contacts = new[] { new ContactPoint2D { normal = normal } } };

		static void Deliver(Collider2D self, Rigidbody2D body, string msg, object arg) {
			if (!self || !self.gameObject.activeInHierarchy) return;
			foreach (Component c in self.gameObject.components.ToArray()) Engine.Send(c, msg, arg);
			if (body && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
				foreach (Component c in body.gameObject.components.ToArray()) Engine.Send(c, msg, arg);
		}
	}
}
