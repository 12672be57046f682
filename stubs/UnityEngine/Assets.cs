// Stand-in for the engine's state-only components and assets: renderers, sprites, particles, text mesh, animation, audio, textures, camera.
using System.Collections.Generic;

namespace UnityEngine {
	public class Renderer : Component {
		public bool enabled = true;
		public int sortingLayerID, sortingOrder;
	}
	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite;
		public Color color = Color.white;
	}
	public sealed class ParticleSystemRenderer : Renderer { }
	public sealed class Sprite : Object { }

	public sealed class ParticleSystem : Component {
		public bool enableEmission = true;
		public void Play() { }
	}

	public sealed class TextMesh : Component {
		public string text = "";
		public Color color = Color.white;
	}

	public enum WrapMode { Default = 0, Once = 1, Loop = 2 }
	public sealed class AnimationClip : Object {
		public WrapMode wrapMode;
	}
	public sealed class AnimationState {
		public float speed = 1f;
	}
	public sealed class Animation : Behaviour {
		public AnimationClip clip;
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		public AnimationState this[string name] {
			get {
				// Any name gets a state, made on first use, where Unity gives null for a name the
				// Animation has no clip for.
				if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState();
				return s;
			}
		}
		/// <summary>
		/// Always true, and nothing plays; Unity returns false when no animation of that name
		/// exists.
		/// </summary>
		public bool Play(string animation) => true;
		public void Stop() { }
	}

	public sealed class AudioClip : Object { }
	public sealed class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public int playCount;
		/// <summary>
		/// Only counts plays and makes no sound.
		/// </summary>
		public void Play() { playCount++; }
	}
	public sealed class AudioListener : Behaviour {
		public static float volume = 1f;
		public static bool pause;
	}

	public sealed class Texture2D : Object {
		Dictionary<(int, int), Color> pixels = new Dictionary<(int, int), Color>();
		public Texture2D(int width, int height) { }
		public Color GetPixel(int x, int y) => pixels.TryGetValue((x, y), out Color c) ? c : Color.white;
		public void SetPixel(int x, int y, Color color) { pixels[(x, y)] = color; }
	}

	public sealed class Camera : Behaviour {
		public float orthographicSize = 5f;
		public float aspect => (float)Screen.width / Screen.height;
		public static Camera main {
			get {
				foreach (GameObject g in Engine.objects)
					if (g.tag == "MainCamera" && g.activeInHierarchy) {
						Camera c = g.GetComponent<Camera>();
						if (c != null && c.enabledFlag) return c;
					}
				return null;
			}
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			Vector3 p = transform.position;
			return new Vector3(p.x + (v.x * 2f - 1f) * orthographicSize * aspect, p.y + (v.y * 2f - 1f) * orthographicSize, p.z + v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		public Vector3 WorldToViewportPoint(Vector3 w) {
			Vector3 p = transform.position;
			return new Vector3(((w.x - p.x) / (orthographicSize * aspect) + 1f) / 2f, ((w.y - p.y) / orthographicSize + 1f) / 2f, w.z - p.z);
		}
	}
}
