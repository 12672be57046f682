// Stand-in for the engine's Input, Touch, Screen and on-screen keyboard: state the host sets.
using System.Collections.Generic;

namespace UnityEngine {
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch {
		public Vector2 position, deltaPosition;
		public TouchPhase phase;
	}

	public static class Input {
		static Touch[] current = new Touch[0];
		static Vector3 mouse;

		public static void SetTouches(params Touch[] touches) {
			current = touches ?? new Touch[0];
			if (current.Length > 0) mouse = current[0].position;
		}
		/// <summary>
		/// This stub always gives 0, whatever the name. Unity reads the named axis and throws for
		/// one that isn't set up.
		/// </summary>
		public static float GetAxis(string name) => 0f;
		public static int touchCount => current.Length;
		public static Touch[] touches => (Touch[])current.Clone();
		public static Touch GetTouch(int index) => current[index];
		public static Vector3 mousePosition => mouse;
		static bool First(int button, params TouchPhase[] phases) => button == 0 && current.Length > 0 && System.Array.IndexOf(phases, current[0].phase) >= 0;
		public static bool GetMouseButtonDown(int button) => First(button, TouchPhase.Began);
		public static bool GetMouseButton(int button) => First(button, TouchPhase.Began, TouchPhase.Moved, TouchPhase.Stationary);
		public static bool GetMouseButtonUp(int button) => First(button, TouchPhase.Ended);
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 1920 by 1080 here, where Unity reports the actual screen size.
		/// </summary>
		public static int width => 1920;
		public static int height => 1080;
	}

	public sealed class TouchScreenKeyboard {
		public static bool visible => false;
	}
}
